using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Epicor.ServiceModel.Channels;
using Ice.Adapters;
using Ice.Lib.Framework;
using Ice.Lib.Searches;
using Ice.Proxy.BO;
using Xunit;

// The server stand-in is one store for the whole process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The launching form of the host: it holds the session.</summary>
    public class LaunchForm : Form, ILaunch
    {
        public object Session { get; } = new Ice.Core.Session();
    }

    public class AdapterTests
    {
        static RptDataDefAdapter Connected()
        {
            RptDataDefAdapter adapter = new RptDataDefAdapter(new LaunchForm());
            adapter.BOConnect();
            return adapter;
        }

        static DataTable Table(RptDataDefAdapter adapter, string name)
        {
            return adapter.RptDataDefData.Tables[name];
        }

        static DataRow Last(DataTable table)
        {
            return table.Rows[table.Rows.Count - 1];
        }

        /// <summary>Saves a definition with one report table reading a data table, as a user would.</summary>
        static RptDataDefAdapter Saved(string rptDefID, string rptTypeID = "")
        {
            RptDataDefAdapter adapter = Connected();
            adapter.GetNewRptDataDef();
            DataRow definition = Last(Table(adapter, "RptDataDef"));
            definition["RptDefID"] = rptDefID;
            definition["RptDescription"] = "Definition " + rptDefID;
            definition["RptTypeID"] = rptTypeID;
            adapter.GetNewRptTable(rptDefID);
            Last(Table(adapter, "RptTable"))["RptTableID"] = "T1";
            Last(Table(adapter, "RptTable"))["ZDataTableID"] = "Customer";
            adapter.Update();
            return adapter;
        }

        static string ErrorsOf(Action action)
        {
            TextWriter error = Console.Error;
            StringWriter written = new StringWriter();
            Console.SetError(written);
            try
            {
                action();
            }
            finally
            {
                Console.SetError(error);
            }
            return written.ToString();
        }

        [Fact]
        public void ConnectCreatesTheBusinessObjectWithTheSession()
        {
            LaunchForm form = new LaunchForm();
            RptDataDefAdapter adapter = new RptDataDefAdapter(form);
            Assert.Null(adapter.BpmContext);
            adapter.BOConnect();
            RptDataDefImpl bo = Assert.IsType<RptDataDefImpl>(adapter.BusinessObject);
            Assert.Same(form.Session, bo.Session);
            Assert.Equal(ImplBase<Ice.Contracts.RptDataDefSvcContract>.UriPath, bo.Uri);
            Assert.Equal("Ice.BO.RptDataDef", adapter.BusinessObjectName);
            adapter.BpmContext = new Ice.Bpm.Context.ContextDataSet();
            Assert.Same(adapter.BpmContext, bo.BpmContext);
        }

        [Fact]
        public void NewDefinitionIsSavedByUpdate()
        {
            RptDataDefAdapter adapter = Connected();
            Assert.False(adapter.DoesRptExist("NEW2"));
            Saved("NEW2");
            Assert.True(adapter.DoesRptExist("NEW2"));
            adapter.GetByID("NEW2");
            Assert.Equal("Definition NEW2", Table(adapter, "RptDataDef").Rows[0]["RptDescription"]);
        }

        [Fact]
        public void StructureRowsAreKeyedByTheirArgumentsAndSaved()
        {
            RptDataDefAdapter adapter = Saved("STR3");
            adapter.GetNewRptRelation("STR3");
            Last(Table(adapter, "RptRelation"))["RelationID"] = "R1";
            adapter.GetNewRptRelationField("STR3", "R1");
            adapter.GetNewRptRelationField("STR3", "R1");
            adapter.GetNewRptLiterals("STR3");
            adapter.GetNewRptCalcField("STR3", "T1", "ICE", "Customer");
            Last(Table(adapter, "RptCalcField"))["FieldName"] = "Total";
            adapter.GetNewRptExclude("STR3", "T1", "ICE", "Customer");
            adapter.GetNewRptLinkTable("STR3", "T1", "Customer", "ICE", "L1");
            adapter.GetNewRptLinkField("STR3", "T1", "Customer", "ICE", "L1", "Z1");
            adapter.GetNewRptWhereItem("STR3", "T1", "ICE", "Customer");
            adapter.Update();

            RptDataDefAdapter reader = Connected();
            reader.GetByID("STR3");
            Assert.Equal(new object[] { 1, 2 }, Table(reader, "RptRelationField").Rows.Cast<DataRow>().Select(r => r["SeqNum"]));
            Assert.Equal(1, Table(reader, "RptLiterals").Rows[0]["SeqNum"]);
            Assert.Equal("Total", Table(reader, "RptCalcField").Rows[0]["FieldName"]);
            Assert.Equal("Customer", Table(reader, "RptExclude").Rows[0]["ZDataTableID"]);
            Assert.Equal(new object[] { "STR3", "T1", "L1", "ICE", "Customer" }, Table(reader, "RptLinkTable").Rows[0].ItemArray);
            Assert.Equal(new object[] { "STR3", "T1", "L1", "Z1", "ICE", "Customer" }, Table(reader, "RptLinkField").Rows[0].ItemArray);
            Assert.Equal("ICE", Table(reader, "RptWhereItem").Rows[0]["SystemCode"]);
        }

        [Fact]
        public void CriteriaSetsAreBuiltCheckedDuplicatedAndDeleted()
        {
            RptDataDefAdapter adapter = Saved("CRT4");
            adapter.GetNewRptCriteriaSet("CRT4");
            Last(Table(adapter, "RptCriteriaSet"))["RptCriteriaSetID"] = "S1";
            adapter.GetNewRptCriteriaFilter("CRT4", "S1");
            adapter.GetNewRptCriteriaFilter("CRT4", "S1");
            Table(adapter, "RptCriteriaFilter").Rows[1]["Selected"] = true;
            adapter.GetNewRptCriteriaMapping("CRT4", "S1", "T1");
            adapter.GetNewRptCriteriaPrompt("CRT4", "S1");
            for (int i = 0; i < 3; i++)
            {
                adapter.GetNewRptCriteriaPromptValue("CRT4", "S1", 1);
            }
            Assert.True(adapter.ChangeDropDownPromptDisplayOrder("CRT4", "S1", 1, 3, 1));
            Assert.Equal(new object[] { 2, 3, 1 }, Table(adapter, "RptCriteriaPromptValue").Rows.Cast<DataRow>().Select(r => r["DisplayOrder"]));
            bool anyCreated = false;
            Assert.True(adapter.CreateRptCriteriaPromptsforSelected(ref anyCreated));
            Assert.True(anyCreated);
            Assert.Equal(2, Table(adapter, "RptCriteriaFilter").Rows[1]["PromptID"]);
            adapter.Update();

            Assert.True(adapter.DoesRptCriteriaSetExists("CRT4", "S1"));
            Assert.True(adapter.DoesExistsRptCriteriaMappingbyRptTableID("CRT4", "T1"));
            Assert.False(adapter.DoesExistsRptCriteriaMappingbyRptTableID("CRT4", "T2"));
            Ice.BO.RptDataDefDataSet duplicate = adapter.DuplicateRptCriteriaSet("CRT4", "S1", "S2", "Copy");
            Assert.Equal(6, duplicate.Tables["RptCriteriaPromptValue"].Rows.Count);
            Assert.True(adapter.DoesRptCriteriaSetExists("CRT4", "S2"));

            adapter.GetByID("CRT4");
            Assert.True(adapter.DeleteAllCriteriaSets("CRT4"));
            adapter.Update();
            Assert.False(adapter.DoesRptCriteriaSetExists("CRT4", "S1"));
            Assert.False(adapter.DoesRptCriteriaSetExists("CRT4", "S2"));
        }

        [Fact]
        public void DefinitionsAreLoadedAndDeleted()
        {
            RptDataDefAdapter adapter = Saved("DEL5A");
            Saved("DEL5B");
            adapter.GetByID("DEL5A");
            Assert.Equal("T1", Table(adapter, "RptTable").Rows[0]["RptTableID"]);
            Table(adapter, "RptDataDef").Rows[0].Delete();
            adapter.Delete();
            Assert.False(adapter.DoesRptExist("DEL5A"));
            Assert.Empty(((RptDataDefImpl)adapter.BusinessObject).GetDataDefUsedTables("DEL5A", false).Tables["UsedTables"].Rows);
            adapter.DeleteByID("DEL5B");
            Assert.False(adapter.DoesRptExist("DEL5B"));
        }

        [Fact]
        public void ListsRowsAndSearchFollowTheWhereClauses()
        {
            Saved("LST6A");
            RptDataDefAdapter adapter = Saved("LST6B");
            SearchOptions opts = new SearchOptions { NamedSearch = new NamedSearch(), PageSize = 1, AbsolutePage = 2 };
            opts.NamedSearch.WhereClauses["BaseList"] = "RptDefID LIKE 'LST6*'";
            bool morePages;
            adapter.GetList(opts, out morePages);
            Assert.Equal("LST6B", adapter.RptDataDefList.Tables[0].Rows.Cast<DataRow>().Single()["RptDefID"]);
            Assert.False(morePages);

            string[] whereClauses = new string[17];
            whereClauses[0] = "RptDefID = 'LST6A'";
            whereClauses[1] = "RptTableID = 'T9'";
            adapter.GetRows(new SearchOptions(), out morePages, whereClauses);
            Assert.Same(adapter.RptDataDefData, adapter.GetCurrentDataSet(DataSetMode.Data));
            Assert.Equal("LST6A", Table(adapter, "RptDataDef").Rows.Cast<DataRow>().Single()["RptDefID"]);
            Assert.Empty(Table(adapter, "RptTable").Rows);

            Assert.Equal(DialogResult.OK, adapter.InvokeSearch(opts));
            Assert.Equal("LST6B", adapter.GetCurrentSearchDataSet(SearchDataSetMode.List).Tables[0].Rows[0]["RptDefID"]);
        }

        [Fact]
        public void AReportListsOnlyItsDefinitions()
        {
            RptDataDefAdapter adapter = Saved("REP7A");
            Saved("REP7B");
            RptDataDefImpl.ReportDataDefs.Rows.Add("REPORT7", "REP7A");
            bool morePages;
            Assert.Equal("REP7A", adapter.GetRptDataDefList("RptDefID LIKE 'REP7*'", "REPORT7", 0, 0, out morePages).Tables[0].Rows.Cast<DataRow>().Single()["RptDefID"]);
            SearchOptions opts = new SearchOptions { NamedSearch = new NamedSearch() };
            opts.NamedSearch.WhereClauses["BaseList"] = "RptDefID LIKE 'REP7*'";
            Assert.Equal(2, adapter.GetListByReportSearch(opts, out morePages).Tables[0].Rows.Count);
            opts.CustomArgs["ReportID"] = "REPORT7";
            Assert.Equal(1, adapter.GetListByReportSearch(opts, out morePages).Tables[0].Rows.Count);
        }

        [Fact]
        public void DuplicateCopiesTheDefinition()
        {
            RptDataDefAdapter adapter = Saved("DUP8");
            Ice.BO.RptDataDefDataSet copy = adapter.DuplicateRpt("DUP8", "DUP8C", "Copy");
            Assert.Equal("Copy", copy.Tables["RptDataDef"].Rows[0]["RptDescription"]);
            adapter.GetByID("DUP8C");
            Assert.Equal("T1", Table(adapter, "RptTable").Rows[0]["RptTableID"]);
        }

        [Fact]
        public void ExportedDefinitionImportsBack()
        {
            RptDataDefAdapter adapter = Saved("EXP9");
            string reportData = adapter.ExportReport("EXP9");
            adapter.DeleteByID("EXP9");
            Assert.Equal(new[] { "EXP9" }, adapter.ImportReport(reportData));
            adapter.GetByID("EXP9");
            Assert.Equal("Customer", Table(adapter, "RptTable").Rows[0]["ZDataTableID"]);
        }

        [Fact]
        public void QueryDataSourceIsSetAndValidated()
        {
            RptDataDefAdapter adapter = Saved("QRY10");
            Assert.Throws<InvalidOperationException>(() => adapter.ValidateBAQDataSource("QRY10"));
            adapter.GetByID("QRY10");
            string queryID = " Q1 ";
            string opMessage;
            Assert.True(adapter.OnChangeQueryID(ref queryID, out opMessage));
            Assert.Equal("Q1", Table(adapter, "RptDataDef").Rows[0]["QueryID"]);
            adapter.Update();
            Assert.True(adapter.ValidateBAQDataSource("QRY10"));
        }

        [Fact]
        public void UsedTablesFieldsAndSchemaFollowTheDefinition()
        {
            RptDataDefAdapter adapter = Saved("USE11");
            adapter.GetByID("USE11");
            adapter.GetNewRptTable("USE11");
            Last(Table(adapter, "RptTable"))["RptTableID"] = "Calc";
            adapter.GetNewRptCalcField("USE11", "T1", "", "Customer");
            Last(Table(adapter, "RptCalcField"))["FieldName"] = "Total";
            adapter.GetNewRptWhereItem("USE11", "T1", "", "Customer");
            Last(Table(adapter, "RptWhereItem"))["FieldName"] = "CustNum";
            adapter.Update();

            Assert.True(adapter.GetDataDefUsedTables("USE11", false));
            Assert.Equal(2, adapter.DefinitionUsedTablesData.Tables["UsedTables"].Rows.Count);
            Assert.True(adapter.GetDataDefUsedTables("USE11", true));
            Assert.Equal("T1", adapter.DefinitionUsedTablesData.Tables["UsedTables"].Rows.Cast<DataRow>().Single()["RptTableID"]);
            object[] clearedTables = null;
            adapter.BeforeClearDataSet += (sender, e) => clearedTables = e.Tables.ToArray();
            adapter.ClearDataDefData();
            Assert.Equal(new object[] { "UsedTables", "UsedFields" }, clearedTables);
            Assert.Empty(adapter.DefinitionUsedTablesData.Tables["UsedTables"].Rows);

            Ice.BO.DefUsedTablesDataSet fields = adapter.GetFieldsUsedByReportTable("USE11", "T1", "", "Customer");
            Assert.Equal(new[] { "Total", "CustNum" }, fields.Tables["UsedFields"].Rows.Cast<DataRow>().Select(r => r["FieldName"]));
            DataSet schema = adapter.GetReportDataSchema("USE11");
            Assert.Equal("Total", schema.Tables["T1"].Columns[0].ColumnName);
            Assert.Empty(schema.Tables["Calc"].Columns);
        }

        [Fact]
        public void LookUpsAnswerByType()
        {
            RptDataDefAdapter adapter = Connected();
            Assert.Equal("logical", adapter.GetFieldType("ICE", "RptCriteriaFilter", "Selected"));
            Assert.Equal("character", adapter.GetFieldType("ICE", "RptDataDef", "RptDefID"));
            Assert.Equal("=,<>", adapter.GetOperatorList("logical"));
            Assert.Contains("Today", adapter.GetTokenList("date").Split(','));
        }

        [Fact]
        public void ElectronicInterfacesConnectOnDemand()
        {
            RptDataDefImpl.ElectronicInterfaces.Rows.Add("EI13", 5, "Bank transfer");
            RptDataDefAdapter adapter = new RptDataDefAdapter(new LaunchForm());
            bool morePages;
            Assert.Equal("Bank transfer", adapter.GetElectronicInterfaceList("Company = 'EI13'", 0, 0, out morePages).Tables[0].Rows[0]["Name"]);
            Assert.Contains("Bank transfer", adapter.GetEICalculators("EI13", 5));
        }

        [Fact]
        public void CancelledMethodsAnswerAsTheirCodeSays()
        {
            RptDataDefAdapter adapter = Saved("CAN14");
            adapter.GetNewRptCriteriaSet("CAN14");
            adapter.GetNewRptCriteriaMapping("CAN14", "", "T1");
            adapter.Update();
            adapter.BeforeAdapterMethod += (sender, e) => e.Cancel = true;
            bool anyCreated = false;
            string queryID = "Q";
            string opMessage;
            Assert.False(adapter.GetNewRptTable("CAN14"));
            Assert.False(adapter.ValidateBAQDataSource("CAN14"));
            Assert.False(adapter.CreateRptCriteriaPromptsforSelected(ref anyCreated));
            Assert.True(adapter.DoesRptExist("NONE14"));
            Assert.True(adapter.DoesRptCriteriaSetExists("CAN14", "NONE"));
            Assert.False(adapter.DoesExistsRptCriteriaMappingbyRptTableID("CAN14", "T1"));
            Assert.True(adapter.OnChangeQueryID(ref queryID, out opMessage));
            Assert.True(adapter.DeleteAllCriteriaSets("CAN14"));
            Assert.Empty(adapter.ImportReport("not a report"));
            Assert.Null(adapter.ExportReport("CAN14"));
            Assert.Null(adapter.DuplicateRptCriteriaSet("CAN14", "", "S2", "Copy"));
            Assert.Equal("", adapter.GetFieldType("ICE", "RptDataDef", "RptDefID"));
            Assert.Equal(1, Table(adapter, "RptTable").Rows.Count);
            Assert.Equal("", Table(adapter, "RptDataDef").Rows[0]["QueryID"]);
            Assert.False(adapter.RptDataDefData.HasChanges());
        }

        [Fact]
        public void FailuresAreShownAndAnswerAsTheirCodeSays()
        {
            RptDataDefAdapter adapter = Saved("ERR14");
            RptDataDefAdapter unconnected = new RptDataDefAdapter(new LaunchForm());
            bool morePages;
            string opMessage;
            string queryID = "Q";
            string errors = ErrorsOf(() =>
            {
                Assert.Null(adapter.DuplicateRpt("ERR14", "ERR14", "Taken"));
                Assert.Null(adapter.GetRptDataDefList("RptDefID ==", "", 0, 0, out morePages));
                Assert.Equal("", adapter.GetOperatorList("unknown"));
                Assert.Equal("", adapter.GetEICalculators("NONE", 1));
                Assert.False(Connected().OnChangeQueryID(ref queryID, out opMessage));
                Assert.Null(unconnected.GetFieldsUsedByReportTable("ERR14", "T1", "", ""));
                Assert.Null(unconnected.GetReportDataSchema("ERR14"));
                Assert.False(unconnected.DeleteAllCriteriaSets("ERR14"));
                Assert.False(unconnected.DoesExistsRptCriteriaMappingbyRptTableID("ERR14", "T1"));
            });
            Assert.Contains("Report data definition ERR14 already exists.", errors);
            Assert.Contains("GetListException", errors);
            Assert.Equal(9, errors.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Length);

            Assert.Throws<InvalidOperationException>(() => adapter.DuplicateRptCriteriaSet("ERR14", "NONE", "S2", "Copy"));
            Assert.Throws<NullReferenceException>(() => unconnected.GetNewRptTable("ERR14"));
            Assert.Throws<System.Reflection.TargetParameterCountException>(() => adapter.GetRows(new SearchOptions(), out morePages, "RptDefID = 'ERR14'"));
        }

        [Fact]
        public void HooksSeeTheMethodNamesAndTheAfterHookRunsWhenTheServerFails()
        {
            RptDataDefAdapter unconnected = new RptDataDefAdapter(new LaunchForm());
            string before = null;
            string after = null;
            unconnected.BeforeAdapterMethod += (sender, e) => before = e.MethodName;
            unconnected.AfterAdapterMethod += (sender, e) => after = e.MethodName;
            bool anyCreated = false;
            Assert.False(unconnected.CreateRptCriteriaPromptsforSelected(ref anyCreated));
            Assert.Equal("CreateCriteriaPromptsforSelected", before);
            Assert.Equal("CreateCriteriaPromptsforSelected", after);
        }

        [Fact]
        public void DisposeReleasesTheBusinessObject()
        {
            RptDataDefAdapter adapter = Connected();
            RptDataDefImpl bo = (RptDataDefImpl)adapter.BusinessObject;
            adapter.Dispose();
            Assert.Null(adapter.BusinessObject);
            Assert.Null(bo.Session);
        }
    }
}
