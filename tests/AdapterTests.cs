/*
 * Exercises RptDataDefAdapter end to end. Each test builds an adapter over a LaunchForm whose
 * Session goes to the business object on BOConnect, edits rows in RptDataDefData through the
 * GetNew* calls, saves with Update, and reads back through a reload or a fresh adapter. Connected,
 * Saved, Table and Last give the common setup, and ErrorsOf captures what adapter calls write to
 * Console.Error. Every test uses its own definition IDs, so rows saved by other tests in the
 * shared store don't match its lookups. The assertions pin return values on success, when
 * BeforeAdapterMethod cancels a call, and when the server call fails.
 */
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
        /// <summary>
        /// Each form gets a new session; the tests check that the business object receives this
        /// same instance on connect and that it is cleared from the business object on dispose.
        /// </summary>
        public object Session { get; } = new Ice.Core.Session();
    }

    public class AdapterTests
    {
        /// <summary>
        /// Most adapter calls need the business object, which exists only after BOConnect; on an
        /// unconnected adapter some calls report failure while GetNewRptTable throws
        /// NullReferenceException.
        /// </summary>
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

        /// <summary>
        /// GetNew* calls append a row, so the last row is the one just created; an empty table
        /// throws here.
        /// </summary>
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
            // The table row is requested for the same ID the definition was given, so both rows
            // are saved together by the single Update below.
            adapter.GetNewRptTable(rptDefID);
            Last(Table(adapter, "RptTable"))["RptTableID"] = "T1";
            Last(Table(adapter, "RptTable"))["ZDataTableID"] = "Customer";
            adapter.Update();
            return adapter;
        }

        static string ErrorsOf(Action action)
        {
            // The previous writer is kept so the finally block can restore it even when an
            // assertion inside the action throws; otherwise later tests would keep writing into
            // this StringWriter.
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
            // BpmContext is null on a new adapter; it is set only after connecting, so the check
            // below shows the adapter passes the value on to the business object rather than only
            // storing it.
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
            // Checked before Saved so the later true result comes from that save; it also shows
            // this adapter sees rows saved by another adapter instance.
            Assert.False(adapter.DoesRptExist("NEW"));
            Saved("NEW");
            Assert.True(adapter.DoesRptExist("NEW"));
            // This adapter holds no rows of its own, so after GetByID row 0 is the saved
            // definition.
            adapter.GetByID("NEW");
            Assert.Equal("Definition NEW", Table(adapter, "RptDataDef").Rows[0]["RptDescription"]);
        }

        [Fact]
        public void StructureRowsAreKeyedByTheirArgumentsAndSaved()
        {
            // Saved leaves definition STR with report table T1 in the adapter, which every child
            // row below names.
            RptDataDefAdapter adapter = Saved("STR");
            adapter.GetNewRptRelation("STR");
            Last(Table(adapter, "RptRelation"))["RelationID"] = "R1";
            // Two relation fields under the same relation are numbered by the adapter, reading
            // back as SeqNum 1 and 2.
            adapter.GetNewRptRelationField("STR", "R1");
            adapter.GetNewRptRelationField("STR", "R1");
            adapter.GetNewRptLiterals("STR");
            adapter.GetNewRptCalcField("STR", "T1", "ICE", "Customer");
            Last(Table(adapter, "RptCalcField"))["FieldName"] = "Total";
            adapter.GetNewRptExclude("STR", "T1", "ICE", "Customer");
            // The argument order differs from the row's column order: arguments STR, T1, Customer,
            // ICE, L1 come back as columns STR, T1, L1, ICE, Customer.
            adapter.GetNewRptLinkTable("STR", "T1", "Customer", "ICE", "L1");
            adapter.GetNewRptLinkField("STR", "T1", "Customer", "ICE", "L1", "Z1");
            adapter.GetNewRptWhereItem("STR", "T1", "ICE", "Customer");
            adapter.Update();

            // A fresh adapter reads back, so the assertions see what Update stored rather than
            // rows still held by the writer.
            RptDataDefAdapter reader = Connected();
            reader.GetByID("STR");
            // Values are compared as boxed ints, so SeqNum must hold int values; a long or string
            // 1 would not compare equal.
            Assert.Equal(new object[] { 1, 2 }, Table(reader, "RptRelationField").Rows.Cast<DataRow>().Select(r => r["SeqNum"]));
            Assert.Equal(1, Table(reader, "RptLiterals").Rows[0]["SeqNum"]);
            Assert.Equal("Total", Table(reader, "RptCalcField").Rows[0]["FieldName"]);
            Assert.Equal("Customer", Table(reader, "RptExclude").Rows[0]["ZDataTableID"]);
            Assert.Equal(new object[] { "STR", "T1", "L1", "ICE", "Customer" }, Table(reader, "RptLinkTable").Rows[0].ItemArray);
            Assert.Equal(new object[] { "STR", "T1", "L1", "Z1", "ICE", "Customer" }, Table(reader, "RptLinkField").Rows[0].ItemArray);
            Assert.Equal("ICE", Table(reader, "RptWhereItem").Rows[0]["SystemCode"]);
        }

        [Fact]
        public void CriteriaSetsAreBuiltCheckedDuplicatedAndDeleted()
        {
            RptDataDefAdapter adapter = Saved("CRT");
            adapter.GetNewRptCriteriaSet("CRT");
            Last(Table(adapter, "RptCriteriaSet"))["RptCriteriaSetID"] = "S1";
            adapter.GetNewRptCriteriaFilter("CRT", "S1");
            adapter.GetNewRptCriteriaFilter("CRT", "S1");
            // Only the second filter is marked Selected, so only it gets a prompt from
            // CreateRptCriteriaPromptsforSelected.
            Table(adapter, "RptCriteriaFilter").Rows[1]["Selected"] = true;
            adapter.GetNewRptCriteriaMapping("CRT", "S1", "T1");
            adapter.GetNewRptCriteriaPrompt("CRT", "S1");
            for (int i = 0; i < 3; i++)
            {
                // Three values for prompt 1 get DisplayOrder 1, 2 and 3 in row order.
                adapter.GetNewRptCriteriaPromptValue("CRT", "S1", 1);
            }
            // Moves prompt 1's value from DisplayOrder 3 to 1 and shifts the others down one, so
            // rows ordered 1, 2, 3 now read 2, 3, 1.
            Assert.True(adapter.ChangeDropDownPromptDisplayOrder("CRT", "S1", 1, 3, 1));
            Assert.Equal(new object[] { 2, 3, 1 }, Table(adapter, "RptCriteriaPromptValue").Rows.Cast<DataRow>().Select(r => r["DisplayOrder"]));
            bool anyCreated = false;
            Assert.True(adapter.CreateRptCriteriaPromptsforSelected(ref anyCreated));
            Assert.True(anyCreated);
            // The prompt from GetNewRptCriteriaPrompt holds ID 1, so the prompt created for the
            // selected filter takes 2.
            Assert.Equal(2, Table(adapter, "RptCriteriaFilter").Rows[1]["PromptID"]);
            adapter.Update();

            Assert.True(adapter.DoesRptCriteriaSetExists("CRT", "S1"));
            Assert.True(adapter.DoesExistsRptCriteriaMappingbyRptTableID("CRT", "T1"));
            Assert.False(adapter.DoesExistsRptCriteriaMappingbyRptTableID("CRT", "T2"));
            // The returned dataset holds S1's three prompt values and S2's three copies, six rows
            // in all.
            Ice.BO.RptDataDefDataSet duplicate = adapter.DuplicateRptCriteriaSet("CRT", "S1", "S2", "Copy");
            Assert.Equal(6, duplicate.Tables["RptCriteriaPromptValue"].Rows.Count);
            Assert.True(adapter.DoesRptCriteriaSetExists("CRT", "S2"));

            // Reloaded so the data includes S2, saved by the duplicate call; the delete then
            // removes both sets.
            adapter.GetByID("CRT");
            Assert.True(adapter.DeleteAllCriteriaSets("CRT"));
            adapter.Update();
            Assert.False(adapter.DoesRptCriteriaSetExists("CRT", "S1"));
            Assert.False(adapter.DoesRptCriteriaSetExists("CRT", "S2"));
        }

        [Fact]
        public void DefinitionsAreLoadedAndDeleted()
        {
            RptDataDefAdapter adapter = Saved("DELA");
            Saved("DELB");
            adapter.GetByID("DELA");
            Assert.Equal("T1", Table(adapter, "RptTable").Rows[0]["RptTableID"]);
            // Delete sends rows already marked deleted; afterwards the definition is gone and the
            // business object finds no used tables for it.
            Table(adapter, "RptDataDef").Rows[0].Delete();
            adapter.Delete();
            Assert.False(adapter.DoesRptExist("DELA"));
            Assert.Empty(((RptDataDefImpl)adapter.BusinessObject).GetDataDefUsedTables("DELA", false).Tables["UsedTables"].Rows);
            // DeleteByID needs no loaded data; the ID alone names the definition.
            adapter.DeleteByID("DELB");
            Assert.False(adapter.DoesRptExist("DELB"));
        }

        [Fact]
        public void ListsRowsAndSearchFollowTheWhereClauses()
        {
            Saved("LSTA");
            RptDataDefAdapter adapter = Saved("LSTB");
            // PageSize 1 and AbsolutePage 2 over the matches LSTA and LSTB give only LSTB, and
            // morePages is false because no page follows.
            SearchOptions opts = new SearchOptions { NamedSearch = new NamedSearch(), PageSize = 1, AbsolutePage = 2 };
            opts.NamedSearch.WhereClauses["BaseList"] = "RptDefID LIKE 'LST*'";
            bool morePages;
            adapter.GetList(opts, out morePages);
            Assert.Equal("LSTB", adapter.RptDataDefList.Tables[0].Rows.Cast<DataRow>().Single()["RptDefID"]);
            Assert.False(morePages);

            // GetRows takes one clause per dataset table in a fixed-size array; here index 0
            // narrows RptDataDef to LSTA and index 1 narrows RptTable to a table ID that doesn't
            // exist, which leaves RptTable empty.
            string[] whereClauses = new string[17];
            whereClauses[0] = "RptDefID = 'LSTA'";
            whereClauses[1] = "RptTableID = 'T9'";
            adapter.GetRows(new SearchOptions(), out morePages, whereClauses);
            // GetRows fills RptDataDefData, and GetCurrentDataSet returns that same instance for
            // DataSetMode.Data.
            Assert.Same(adapter.RptDataDefData, adapter.GetCurrentDataSet(DataSetMode.Data));
            Assert.Equal("LSTA", Table(adapter, "RptDataDef").Rows.Cast<DataRow>().Single()["RptDefID"]);
            Assert.Empty(Table(adapter, "RptTable").Rows);

            // With the same paged options, InvokeSearch answers OK and leaves the LSTB page as the
            // list search data.
            Assert.Equal(DialogResult.OK, adapter.InvokeSearch(opts));
            Assert.Equal("LSTB", adapter.GetCurrentSearchDataSet(SearchDataSetMode.List).Tables[0].Rows[0]["RptDefID"]);
        }

        [Fact]
        public void AReportListsOnlyItsDefinitions()
        {
            RptDataDefAdapter adapter = Saved("REPA");
            Saved("REPB");
            // ReportDataDefs is static, so this link stays for the rest of the process; REPORT
            // links only REPA.
            RptDataDefImpl.ReportDataDefs.Rows.Add("REPORT", "REPA");
            bool morePages;
            Assert.Equal("REPA", adapter.GetRptDataDefList("RptDefID LIKE 'REP*'", "REPORT", 0, 0, out morePages).Tables[0].Rows.Cast<DataRow>().Single()["RptDefID"]);
            SearchOptions opts = new SearchOptions { NamedSearch = new NamedSearch() };
            opts.NamedSearch.WhereClauses["BaseList"] = "RptDefID LIKE 'REP*'";
            // With no ReportID custom argument the search is not narrowed to a report and both REP
            // definitions match; adding it leaves only REPA.
            Assert.Equal(2, adapter.GetListByReportSearch(opts, out morePages).Tables[0].Rows.Count);
            opts.CustomArgs["ReportID"] = "REPORT";
            Assert.Equal(1, adapter.GetListByReportSearch(opts, out morePages).Tables[0].Rows.Count);
        }

        [Fact]
        public void DuplicateCopiesTheDefinition()
        {
            RptDataDefAdapter adapter = Saved("DUP");
            // The copy is returned with the new description and is also saved, since GetByID then
            // finds it with its table.
            Ice.BO.RptDataDefDataSet copy = adapter.DuplicateRpt("DUP", "DUPC", "Copy");
            Assert.Equal("Copy", copy.Tables["RptDataDef"].Rows[0]["RptDescription"]);
            adapter.GetByID("DUPC");
            Assert.Equal("T1", Table(adapter, "RptTable").Rows[0]["RptTableID"]);
        }

        [Fact]
        public void ExportedDefinitionImportsBack()
        {
            RptDataDefAdapter adapter = Saved("EXP");
            // Once EXP is deleted the export string is the only copy of it, so finding its data
            // table after import shows ImportReport rebuilt the definition; ImportReport returns
            // the imported IDs.
            string reportData = adapter.ExportReport("EXP");
            adapter.DeleteByID("EXP");
            Assert.Equal(new[] { "EXP" }, adapter.ImportReport(reportData));
            adapter.GetByID("EXP");
            Assert.Equal("Customer", Table(adapter, "RptTable").Rows[0]["ZDataTableID"]);
        }

        [Fact]
        public void QueryDataSourceIsSetAndValidated()
        {
            RptDataDefAdapter adapter = Saved("QRY");
            // With no query set on the definition, validation throws rather than returning false.
            Assert.Throws<InvalidOperationException>(() => adapter.ValidateBAQDataSource("QRY"));
            adapter.GetByID("QRY");
            // The padded ID " Q1 " is stored trimmed as Q1, and true means the change was
            // accepted.
            string queryID = " Q1 ";
            string opMessage;
            Assert.True(adapter.OnChangeQueryID(ref queryID, out opMessage));
            Assert.Equal("Q1", Table(adapter, "RptDataDef").Rows[0]["QueryID"]);
            // Validation passes only after this save, so ValidateBAQDataSource checks the stored
            // definition by ID.
            adapter.Update();
            Assert.True(adapter.ValidateBAQDataSource("QRY"));
        }

        [Fact]
        public void UsedTablesFieldsAndSchemaFollowTheDefinition()
        {
            RptDataDefAdapter adapter = Saved("USE");
            adapter.GetByID("USE");
            // Calc gets no calc fields or where items, so the used-table lookups below can tell it
            // apart from T1.
            adapter.GetNewRptTable("USE");
            Last(Table(adapter, "RptTable"))["RptTableID"] = "Calc";
            adapter.GetNewRptCalcField("USE", "T1", "", "Customer");
            Last(Table(adapter, "RptCalcField"))["FieldName"] = "Total";
            adapter.GetNewRptWhereItem("USE", "T1", "", "Customer");
            Last(Table(adapter, "RptWhereItem"))["FieldName"] = "CustNum";
            adapter.Update();

            // With false both T1 and Calc are listed; with true only T1, the table with fields, is
            // listed.
            Assert.True(adapter.GetDataDefUsedTables("USE", false));
            Assert.Equal(2, adapter.DefinitionUsedTablesData.Tables["UsedTables"].Rows.Count);
            Assert.True(adapter.GetDataDefUsedTables("USE", true));
            Assert.Equal("T1", adapter.DefinitionUsedTablesData.Tables["UsedTables"].Rows.Cast<DataRow>().Single()["RptTableID"]);
            object[] clearedTables = null;
            // The handler records which tables the clear event names; ClearDataDefData raises it
            // for UsedTables and UsedFields and then empties them.
            adapter.BeforeClearDataSet += (sender, e) => clearedTables = e.Tables.ToArray();
            adapter.ClearDataDefData();
            Assert.Equal(new object[] { "UsedTables", "UsedFields" }, clearedTables);
            Assert.Empty(adapter.DefinitionUsedTablesData.Tables["UsedTables"].Rows);

            Ice.BO.DefUsedTablesDataSet fields = adapter.GetFieldsUsedByReportTable("USE", "T1", "", "Customer");
            // Calc field names come before where item field names in the result.
            Assert.Equal(new[] { "Total", "CustNum" }, fields.Tables["UsedFields"].Rows.Cast<DataRow>().Select(r => r["FieldName"]));
            DataSet schema = adapter.GetReportDataSchema("USE");
            Assert.Equal("Total", schema.Tables["T1"].Columns[0].ColumnName);
            // T1's first schema column is its calc field, and a report table with no fields gets a
            // schema table with no columns.
            Assert.Empty(schema.Tables["Calc"].Columns);
        }

        [Fact]
        public void LookUpsAnswerByType()
        {
            RptDataDefAdapter adapter = Connected();
            // Field types come back as type words such as logical and character, and the operator
            // list for logical is only equals and not-equals.
            Assert.Equal("logical", adapter.GetFieldType("ICE", "RptCriteriaFilter", "Selected"));
            Assert.Equal("character", adapter.GetFieldType("ICE", "RptDataDef", "RptDefID"));
            Assert.Equal("=,<>", adapter.GetOperatorList("logical"));
            Assert.Contains("Today", adapter.GetTokenList("date").Split(','));
        }

        [Fact]
        public void ElectronicInterfacesConnectOnDemand()
        {
            // ElectronicInterfaces is static like ReportDataDefs. This adapter is never connected
            // explicitly, yet both calls below reach the business object.
            RptDataDefImpl.ElectronicInterfaces.Rows.Add("EI", 5, "Bank transfer");
            RptDataDefAdapter adapter = new RptDataDefAdapter(new LaunchForm());
            bool morePages;
            Assert.Equal("Bank transfer", adapter.GetElectronicInterfaceList("Company = 'EI'", 0, 0, out morePages).Tables[0].Rows[0]["Name"]);
            Assert.Contains("Bank transfer", adapter.GetEICalculators("EI", 5));
        }

        [Fact]
        public void CancelledMethodsAnswerAsTheirCodeSays()
        {
            RptDataDefAdapter adapter = Saved("CAN");
            adapter.GetNewRptCriteriaSet("CAN");
            adapter.GetNewRptCriteriaMapping("CAN", "", "T1");
            adapter.Update();
            // From here every adapter method is cancelled. The assertions record what each
            // cancelled call returns, which is not always false: the existence checks and
            // DeleteAllCriteriaSets answer true, and string and dataset results are empty or null.
            adapter.BeforeAdapterMethod += (sender, e) => e.Cancel = true;
            bool anyCreated = false;
            string queryID = "Q";
            string opMessage;
            Assert.False(adapter.GetNewRptTable("CAN"));
            Assert.False(adapter.ValidateBAQDataSource("CAN"));
            Assert.False(adapter.CreateRptCriteriaPromptsforSelected(ref anyCreated));
            Assert.True(adapter.DoesRptExist("NONE"));
            Assert.True(adapter.DoesRptCriteriaSetExists("CAN", "NONE"));
            Assert.False(adapter.DoesExistsRptCriteriaMappingbyRptTableID("CAN", "T1"));
            Assert.True(adapter.OnChangeQueryID(ref queryID, out opMessage));
            Assert.True(adapter.DeleteAllCriteriaSets("CAN"));
            Assert.Empty(adapter.ImportReport("not a report"));
            Assert.Null(adapter.ExportReport("CAN"));
            Assert.Null(adapter.DuplicateRptCriteriaSet("CAN", "", "S2", "Copy"));
            Assert.Equal("", adapter.GetFieldType("ICE", "RptDataDef", "RptDefID"));
            // The cancelled calls changed nothing: no table row was added, QueryID stays empty and
            // the data has no pending changes.
            Assert.Equal(1, Table(adapter, "RptTable").Rows.Count);
            Assert.Equal("", Table(adapter, "RptDataDef").Rows[0]["QueryID"]);
            Assert.False(adapter.RptDataDefData.HasChanges());
        }

        [Fact]
        public void FailuresAreShownAndAnswerAsTheirCodeSays()
        {
            RptDataDefAdapter adapter = Saved("ERR");
            RptDataDefAdapter unconnected = new RptDataDefAdapter(new LaunchForm());
            bool morePages;
            string opMessage;
            string queryID = "Q";
            string errors = ErrorsOf(() =>
            {
                // Each of the nine calls writes one line to Console.Error and returns a failure
                // value instead of throwing; here duplicating onto an existing ID returns null.
                Assert.Null(adapter.DuplicateRpt("ERR", "ERR", "Taken"));
                // An unparseable where clause makes the list call fail with a GetListException
                // message.
                Assert.Null(adapter.GetRptDataDefList("RptDefID ==", "", 0, 0, out morePages));
                Assert.Equal("", adapter.GetOperatorList("unknown"));
                Assert.Equal("", adapter.GetEICalculators("NONE", 1));
                Assert.False(Connected().OnChangeQueryID(ref queryID, out opMessage));
                // These unconnected adapters report failure instead of throwing, unlike
                // GetNewRptTable below.
                Assert.Null(unconnected.GetFieldsUsedByReportTable("ERR", "T1", "", ""));
                Assert.Null(unconnected.GetReportDataSchema("ERR"));
                Assert.False(unconnected.DeleteAllCriteriaSets("ERR"));
                Assert.False(unconnected.DoesExistsRptCriteriaMappingbyRptTableID("ERR", "T1"));
            });
            Assert.Contains("Report data definition ERR already exists.", errors);
            Assert.Contains("GetListException", errors);
            Assert.Equal(9, errors.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Length);

            // These failures are not caught: an unknown criteria set, a missing business object
            // and a single string where GetRows expects the clause array all throw.
            Assert.Throws<InvalidOperationException>(() => adapter.DuplicateRptCriteriaSet("ERR", "NONE", "S2", "Copy"));
            Assert.Throws<NullReferenceException>(() => unconnected.GetNewRptTable("ERR"));
            Assert.Throws<System.Reflection.TargetParameterCountException>(() => adapter.GetRows(new SearchOptions(), out morePages, "RptDefID = 'ERR'"));
        }

        [Fact]
        public void HooksSeeTheMethodNamesAndTheAfterHookRunsWhenTheServerFails()
        {
            // With no BOConnect the server call fails, yet both hooks still run; the name they see
            // lacks the Rpt of the adapter method's name.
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
            // Dispose drops the business object from the adapter and clears the session on it.
            adapter.Dispose();
            Assert.Null(adapter.BusinessObject);
            Assert.Null(bo.Session);
        }
    }
}
