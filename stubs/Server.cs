// Stand-in for the application server's report data definition business object, its service
// contract and its data sets. The real server can't be had here: this plain stand-in keeps its
// rows in memory for the life of the process, shared by every proxy as one server's database
// would be, and computes each answer from its arguments and those rows.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Epicor.ServiceModel.Channels;
using Ice.BO;

namespace Ice.Contracts
{
    public interface RptDataDefSvcContract
    {
    }
}

namespace Ice.Bpm.Context
{
    public class ContextDataSet : DataSet
    {
    }
}

namespace Ice.BO
{
    /// <summary>
    /// A data set built from table specs "Table:Key1,Key2|Column1,Column2": a column ending in # is
    /// a number, one ending in ? is a flag, the others are text; none is null.
    /// </summary>
    public abstract class TableSpecDataSet : DataSet
    {
        protected TableSpecDataSet(params string[] specs)
        {
            foreach (string spec in specs)
            {
                string[] parts = spec.Split(':', '|');
                DataTable table = Tables.Add(parts[0]);
                table.PrimaryKey = AddColumns(table, parts[1]);
                AddColumns(table, parts[2]);
            }
        }

        static DataColumn[] AddColumns(DataTable table, string names)
        {
            return names.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(name =>
            {
                Type type = name.EndsWith("#") ? typeof(int) : name.EndsWith("?") ? typeof(bool) : typeof(string);
                DataColumn column = table.Columns.Add(name.TrimEnd('#', '?'), type);
                column.DefaultValue = type == typeof(string) ? string.Empty : Activator.CreateInstance(type);
                return column;
            }).ToArray();
        }
    }

    public class RptDataDefDataSet : TableSpecDataSet
    {
        public RptDataDefDataSet() : base(
            "RptDataDef:RptDefID|RptDescription,RptTypeID,QueryID",
            "RptTable:RptDefID,RptTableID|SystemCode,ZDataTableID",
            "RptRelation:RptDefID,RelationID|",
            "RptRelationField:RptDefID,RelationID,SeqNum#|",
            "RptLiterals:RptDefID,SeqNum#|",
            "RptCalcField:RptDefID,RptTableID,FieldName|SystemCode,ZDataTableID,DataType",
            "RptExclude:RptDefID,RptTableID,FieldName|SystemCode,ZDataTableID",
            "RptLinkTable:RptDefID,RptTableID,RptLinkID|SystemCode,ZDataTableID",
            "RptLinkField:RptDefID,RptTableID,RptLinkID,ZLookupID|SystemCode,ZDataTableID",
            "RptWhereItem:RptDefID,RptTableID,SeqNum#|SystemCode,ZDataTableID,FieldName",
            "RptCriteriaSet:RptDefID,RptCriteriaSetID|Description",
            "RptCriteriaFilter:RptDefID,RptCriteriaSetID,SeqNum#|Selected?,PromptID#",
            "RptCriteriaMapping:RptDefID,RptCriteriaSetID,RptTableID|",
            "RptCriteriaPrompt:RptDefID,RptCriteriaSetID,PromptID#|",
            "RptCriteriaPromptValue:RptDefID,RptCriteriaSetID,PromptID#,ItemID#|DisplayOrder#")
        {
        }
    }

    public class RptDataDefListDataSet : TableSpecDataSet
    {
        public RptDataDefListDataSet() : base("RptDataDefList:RptDefID|RptDescription,RptTypeID")
        {
        }
    }

    public class DefUsedTablesDataSet : TableSpecDataSet
    {
        public DefUsedTablesDataSet() : base("UsedTables:RptTableID|SystemCode,ZDataTableID", "UsedFields:RptTableID,FieldName|")
        {
        }
    }

    public class ElectronicInterfacesListDataSet : TableSpecDataSet
    {
        public ElectronicInterfacesListDataSet() : base("ElectronicInterfacesList:Company,EFTHeadUID#|Name")
        {
        }
    }
}

namespace Ice.Proxy.BO
{
    public class RptDataDefImpl : ImplBase<Ice.Contracts.RptDataDefSvcContract>
    {
        /// <summary>The server's definitions; every access holds its lock.</summary>
        static readonly RptDataDefDataSet Db = new RptDataDefDataSet();

        /// <summary>Which definitions each report uses.</summary>
        public static readonly DataTable ReportDataDefs = new DataTable("ReportDataDef") { Columns = { "ReportID", "RptDefID" } };

        /// <summary>The electronic interface formats.</summary>
        public static readonly DataTable ElectronicInterfaces = new ElectronicInterfacesListDataSet().Tables[0];

        /// <summary>The data dictionary: the schema of the server's own data sets.</summary>
        static readonly DataSet[] Dictionary = { Db, new RptDataDefListDataSet(), new DefUsedTablesDataSet(), new ElectronicInterfacesListDataSet() };

        static readonly Dictionary<Type, string> FieldTypes = new Dictionary<Type, string>
        {
            { typeof(string), "character" }, { typeof(int), "integer" }, { typeof(bool), "logical" },
            { typeof(DateTime), "date" }, { typeof(decimal), "decimal" }
        };

        static readonly Dictionary<string, string> Operators = new Dictionary<string, string>
        {
            { "character", "=,<>,<,<=,>,>=,BEGINS,MATCHES" }, { "integer", "=,<>,<,<=,>,>=" },
            { "decimal", "=,<>,<,<=,>,>=" }, { "date", "=,<>,<,<=,>,>=" }, { "logical", "=,<>" }
        };

        static readonly Dictionary<string, string> Tokens = new Dictionary<string, string>
        {
            { "character", "CurrentCompany,CurrentUser" }, { "date", "Today,FirstDayOfMonth,LastDayOfMonth" }
        };

        public RptDataDefImpl(Ice.Core.Session session, string uriPath) : base(session, uriPath)
        {
        }

        public RptDataDefDataSet GetByID(string rptDefID)
        {
            lock (Db)
            {
                Definition(rptDefID);
                RptDataDefDataSet ds = Copy(table => Where(table, "RptDefID", rptDefID));
                ds.AcceptChanges();
                return ds;
            }
        }

        public void DeleteByID(string rptDefID)
        {
            lock (Db)
            {
                foreach (DataTable table in Db.Tables)
                {
                    foreach (DataRow row in Where(table, "RptDefID", rptDefID))
                    {
                        row.Delete();
                    }
                }
                Db.AcceptChanges();
            }
        }

        public RptDataDefListDataSet GetList(string whereClause, int pageSize, int absolutePage, out bool morePages)
        {
            return GetRptDataDefList(whereClause, string.Empty, pageSize, absolutePage, out morePages);
        }

        public RptDataDefListDataSet GetRptDataDefList(string whereClause, string reportID, int pageSize, int absolutePage, out bool morePages)
        {
            lock (Db)
            {
                DataRow[] definitions = Db.Tables["RptDataDef"].Select(whereClause, "RptDefID")
                    .Where(row => reportID.Trim().Length == 0 || Where(ReportDataDefs, "ReportID,RptDefID", reportID, row["RptDefID"]).Any()).ToArray();
                RptDataDefListDataSet list = new RptDataDefListDataSet();
                foreach (DataRow row in Page(definitions, pageSize, absolutePage, out morePages))
                {
                    list.Tables[0].Rows.Add(row["RptDefID"], row["RptDescription"], row["RptTypeID"]);
                }
                list.AcceptChanges();
                return list;
            }
        }

        /// <summary>The definitions that match the first clause, with their rows that match the clause of each table.</summary>
        public RptDataDefDataSet GetRows(string whereClauseRptDataDef, string whereClauseRptTable, string whereClauseRptRelation,
            string whereClauseRptRelationField, string whereClauseRptLiterals, string whereClauseRptCalcField, string whereClauseRptExclude,
            string whereClauseRptLinkTable, string whereClauseRptLinkField, string whereClauseRptWhereItem, string whereClauseRptCriteriaSet,
            string whereClauseRptCriteriaFilter, string whereClauseRptCriteriaMapping, string whereClauseRptCriteriaPrompt,
            string whereClauseRptCriteriaPromptValue, string whereClauseExtra1, string whereClauseExtra2,
            int pageSize, int absolutePage, out bool morePages)
        {
            string[] whereClauses = { whereClauseRptDataDef, whereClauseRptTable, whereClauseRptRelation, whereClauseRptRelationField,
                whereClauseRptLiterals, whereClauseRptCalcField, whereClauseRptExclude, whereClauseRptLinkTable, whereClauseRptLinkField,
                whereClauseRptWhereItem, whereClauseRptCriteriaSet, whereClauseRptCriteriaFilter, whereClauseRptCriteriaMapping,
                whereClauseRptCriteriaPrompt, whereClauseRptCriteriaPromptValue };
            lock (Db)
            {
                List<object> ids = Page(Db.Tables["RptDataDef"].Select(whereClauseRptDataDef, "RptDefID"), pageSize, absolutePage, out morePages)
                    .Select(row => row["RptDefID"]).ToList();
                RptDataDefDataSet ds = Copy(table => table.Select(whereClauses[Db.Tables.IndexOf(table)]).Where(row => ids.Contains(row["RptDefID"])));
                ds.AcceptChanges();
                return ds;
            }
        }

        /// <summary>Stores the added, changed and deleted rows by key; a deleted definition takes its rows along.</summary>
        public void Update(RptDataDefDataSet ds)
        {
            lock (Db)
            {
                foreach (DataTable table in ds.Tables)
                {
                    DataTable stored = Db.Tables[table.TableName];
                    foreach (DataRow row in table.Rows)
                    {
                        if (row.RowState == DataRowState.Deleted)
                        {
                            object[] key = stored.PrimaryKey.Select(column => row[column.ColumnName, DataRowVersion.Original]).ToArray();
                            stored.Rows.Find(key)?.Delete();
                            if (table.TableName == "RptDataDef")
                            {
                                DeleteByID((string)key[0]);
                            }
                        }
                        else if (row.RowState != DataRowState.Unchanged)
                        {
                            stored.LoadDataRow(row.ItemArray, true);
                        }
                    }
                }
                Db.AcceptChanges();
                ds.AcceptChanges();
            }
        }

        public void GetNewRptDataDef(RptDataDefDataSet ds)
        {
            AddRow(ds, "RptDataDef", null, string.Empty);
        }

        public void GetNewRptTable(RptDataDefDataSet ds, string rptDefID)
        {
            AddRow(ds, "RptTable", null, "RptDefID", rptDefID);
        }

        public void GetNewRptRelation(RptDataDefDataSet ds, string rptDefID)
        {
            AddRow(ds, "RptRelation", null, "RptDefID", rptDefID);
        }

        public void GetNewRptRelationField(RptDataDefDataSet ds, string rptDefID, string relationID)
        {
            AddRow(ds, "RptRelationField", "SeqNum", "RptDefID,RelationID", rptDefID, relationID);
        }

        public void GetNewRptLiterals(RptDataDefDataSet ds, string rptDefID)
        {
            AddRow(ds, "RptLiterals", "SeqNum", "RptDefID", rptDefID);
        }

        public void GetNewRptCalcField(RptDataDefDataSet ds, string rptDefID, string rptTableID, string systemCode, string zdataTableID)
        {
            AddRow(ds, "RptCalcField", null, "RptDefID,RptTableID,SystemCode,ZDataTableID", rptDefID, rptTableID, systemCode, zdataTableID);
        }

        public void GetNewRptExclude(RptDataDefDataSet ds, string rptDefID, string rptTableID, string systemCode, string zdataTableID)
        {
            AddRow(ds, "RptExclude", null, "RptDefID,RptTableID,SystemCode,ZDataTableID", rptDefID, rptTableID, systemCode, zdataTableID);
        }

        public void GetNewRptLinkTable(RptDataDefDataSet ds, string rptDefID, string rptTableID, string rptLinkID, string systemCode, string zdataTableID)
        {
            AddRow(ds, "RptLinkTable", null, "RptDefID,RptTableID,RptLinkID,SystemCode,ZDataTableID", rptDefID, rptTableID, rptLinkID, systemCode, zdataTableID);
        }

        public void GetNewRptLinkField(RptDataDefDataSet ds, string rptDefID, string rptTableID, string rptLinkID, string systemCode, string zdataTableID, string zlookupID)
        {
            AddRow(ds, "RptLinkField", null, "RptDefID,RptTableID,RptLinkID,SystemCode,ZDataTableID,ZLookupID", rptDefID, rptTableID, rptLinkID, systemCode, zdataTableID, zlookupID);
        }

        public void GetNewRptWhereItem(RptDataDefDataSet ds, string rptDefID, string rptTableID, string systemCode, string zdataTableID)
        {
            AddRow(ds, "RptWhereItem", "SeqNum", "RptDefID,RptTableID,SystemCode,ZDataTableID", rptDefID, rptTableID, systemCode, zdataTableID);
        }

        public void GetNewRptCriteriaSet(RptDataDefDataSet ds, string rptDefID)
        {
            AddRow(ds, "RptCriteriaSet", null, "RptDefID", rptDefID);
        }

        public void GetNewRptCriteriaFilter(RptDataDefDataSet ds, string rptDefID, string rptCriteriaSetID)
        {
            AddRow(ds, "RptCriteriaFilter", "SeqNum", "RptDefID,RptCriteriaSetID", rptDefID, rptCriteriaSetID);
        }

        public void GetNewRptCriteriaMapping(RptDataDefDataSet ds, string rptDefID, string rptCriteriaSetID, string rptTableID)
        {
            AddRow(ds, "RptCriteriaMapping", null, "RptDefID,RptCriteriaSetID,RptTableID", rptDefID, rptCriteriaSetID, rptTableID);
        }

        public void GetNewRptCriteriaPrompt(RptDataDefDataSet ds, string rptDefID, string rptCriteriaSetID)
        {
            AddRow(ds, "RptCriteriaPrompt", "PromptID", "RptDefID,RptCriteriaSetID", rptDefID, rptCriteriaSetID);
        }

        public void GetNewRptCriteriaPromptValue(RptDataDefDataSet ds, string rptDefID, string rptCriteriaSetID, int promptID)
        {
            DataRow row = AddRow(ds, "RptCriteriaPromptValue", "ItemID", "RptDefID,RptCriteriaSetID,PromptID", rptDefID, rptCriteriaSetID, promptID);
            row["DisplayOrder"] = row["ItemID"];
        }

        public bool DoesRptExist(string rptDefID)
        {
            lock (Db)
            {
                return Where(Db.Tables["RptDataDef"], "RptDefID", rptDefID).Any();
            }
        }

        public bool DoesRptCriteriaSetExists(string rptDefID, string rptCriteriaSetID)
        {
            lock (Db)
            {
                return Where(Db.Tables["RptCriteriaSet"], "RptDefID,RptCriteriaSetID", rptDefID, rptCriteriaSetID).Any();
            }
        }

        public bool DoesExistsRptCriteriaMappingbyRptTableID(string rptDefID, string rptTableID)
        {
            lock (Db)
            {
                return Where(Db.Tables["RptCriteriaMapping"], "RptDefID,RptTableID", rptDefID, rptTableID).Any();
            }
        }

        /// <summary>Marks the definition's criteria rows in ds deleted.</summary>
        public void DeleteAllCriteriaSets(RptDataDefDataSet ds, string rptDefID)
        {
            foreach (DataTable table in ds.Tables)
            {
                if (table.TableName.StartsWith("RptCriteria"))
                {
                    foreach (DataRow row in Where(table, "RptDefID", rptDefID))
                    {
                        row.Delete();
                    }
                }
            }
        }

        /// <summary>Moves the source item of a prompt to the target item's place in the display order.</summary>
        public void ChangeDropDownPromptDisplayOrder(RptDataDefDataSet ds, string rptDefID, string rptCriteriaSetID, int promptID, int sourceItemID, int targetItemID)
        {
            List<DataRow> items = Where(ds.Tables["RptCriteriaPromptValue"], "RptDefID,RptCriteriaSetID,PromptID", rptDefID, rptCriteriaSetID, promptID)
                .OrderBy(row => (int)row["DisplayOrder"]).ToList();
            List<object> displayOrders = items.Select(row => row["DisplayOrder"]).ToList();
            DataRow source = items.Single(row => (int)row["ItemID"] == sourceItemID);
            int target = items.FindIndex(row => (int)row["ItemID"] == targetItemID);
            items.Remove(source);
            items.Insert(target, source);
            for (int i = 0; i < items.Count; i++)
            {
                items[i]["DisplayOrder"] = displayOrders[i];
            }
        }

        /// <summary>Adds a prompt for each selected filter of ds that has none.</summary>
        public void CreateRptCriteriaPromptsforSelected(RptDataDefDataSet ds, ref bool anyRptCriteriaPromptCreated)
        {
            anyRptCriteriaPromptCreated = false;
            foreach (DataRow filter in ds.Tables["RptCriteriaFilter"].Select("Selected = true AND PromptID = 0"))
            {
                DataRow prompt = AddRow(ds, "RptCriteriaPrompt", "PromptID", "RptDefID,RptCriteriaSetID", filter["RptDefID"], filter["RptCriteriaSetID"]);
                filter["PromptID"] = prompt["PromptID"];
                anyRptCriteriaPromptCreated = true;
            }
        }

        public RptDataDefDataSet DuplicateRpt(string sourceRptDefID, string targetRptDefID, string targetRptDescription)
        {
            lock (Db)
            {
                Definition(sourceRptDefID);
                if (DoesRptExist(targetRptDefID))
                {
                    throw new InvalidOperationException("Report data definition " + targetRptDefID + " already exists.");
                }
                RptDataDefDataSet ds = Copy(table => Where(table, "RptDefID", sourceRptDefID));
                foreach (DataTable table in ds.Tables)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        row["RptDefID"] = targetRptDefID;
                    }
                }
                ds.Tables["RptDataDef"].Rows[0]["RptDescription"] = targetRptDescription;
                Update(ds);
                return ds;
            }
        }

        public RptDataDefDataSet DuplicateRptCriteriaSet(string sourceRptDefID, string sourceRptCriteriaSetID, string targetRptCriteriaSetID, string targetCriteriaDescription)
        {
            lock (Db)
            {
                if (!DoesRptCriteriaSetExists(sourceRptDefID, sourceRptCriteriaSetID))
                {
                    throw new InvalidOperationException("Criteria set " + sourceRptCriteriaSetID + " not found.");
                }
                if (DoesRptCriteriaSetExists(sourceRptDefID, targetRptCriteriaSetID))
                {
                    throw new InvalidOperationException("Criteria set " + targetRptCriteriaSetID + " already exists.");
                }
                RptDataDefDataSet ds = Copy(table => table.Columns.Contains("RptCriteriaSetID")
                    ? Where(table, "RptDefID,RptCriteriaSetID", sourceRptDefID, sourceRptCriteriaSetID) : Enumerable.Empty<DataRow>());
                foreach (DataTable table in ds.Tables)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        row["RptCriteriaSetID"] = targetRptCriteriaSetID;
                    }
                }
                ds.Tables["RptCriteriaSet"].Rows[0]["Description"] = targetCriteriaDescription;
                Update(ds);
                return GetByID(sourceRptDefID);
            }
        }

        /// <summary>The definition's rows as XML.</summary>
        public string ExportReport(string rptDefID)
        {
            return GetByID(rptDefID).GetXml();
        }

        /// <summary>Stores the definitions in XML made by ExportReport and returns their IDs.</summary>
        public string[] ImportReport(string reportData)
        {
            RptDataDefDataSet ds = new RptDataDefDataSet();
            ds.ReadXml(new StringReader(reportData));
            string[] ids = ds.Tables["RptDataDef"].Rows.Cast<DataRow>().Select(row => (string)row["RptDefID"]).ToArray();
            lock (Db)
            {
                string taken = ids.FirstOrDefault(DoesRptExist);
                if (taken != null)
                {
                    throw new InvalidOperationException("Report data definition " + taken + " already exists.");
                }
                Update(ds);
            }
            return ids;
        }

        /// <summary>Sets the trimmed query ID on the definition row of ds.</summary>
        public void OnChangeQueryID(RptDataDefDataSet ds, ref string queryID, out string opMessage)
        {
            queryID = queryID.Trim();
            ds.Tables["RptDataDef"].Rows[0]["QueryID"] = queryID;
            opMessage = string.Empty;
        }

        public void ValidateBAQDataSource(string rptDefID)
        {
            lock (Db)
            {
                if (Definition(rptDefID)["QueryID"].ToString().Trim().Length == 0)
                {
                    throw new InvalidOperationException("Report data definition " + rptDefID + " has no query data source.");
                }
            }
        }

        /// <summary>The definition's report tables; with onlyDBTables, only those that read a data table.</summary>
        public DefUsedTablesDataSet GetDataDefUsedTables(string rptDefID, bool onlyDBTables)
        {
            DefUsedTablesDataSet ds = new DefUsedTablesDataSet();
            lock (Db)
            {
                foreach (DataRow row in Where(Db.Tables["RptTable"], "RptDefID", rptDefID))
                {
                    if (!onlyDBTables || row["ZDataTableID"].ToString().Length > 0)
                    {
                        ds.Tables["UsedTables"].Rows.Add(row["RptTableID"], row["SystemCode"], row["ZDataTableID"]);
                    }
                }
            }
            ds.AcceptChanges();
            return ds;
        }

        /// <summary>The fields that the calc fields and where items of a report table name.</summary>
        public DefUsedTablesDataSet GetFieldsUsedByReportTable(string rptDefID, string reportTable, string systemCode, string zDataTableID)
        {
            DefUsedTablesDataSet ds = new DefUsedTablesDataSet();
            lock (Db)
            {
                foreach (string tableName in new[] { "RptCalcField", "RptWhereItem" })
                {
                    foreach (DataRow row in Where(Db.Tables[tableName], "RptDefID,RptTableID,SystemCode,ZDataTableID", rptDefID, reportTable, systemCode, zDataTableID))
                    {
                        ds.Tables["UsedFields"].LoadDataRow(new[] { reportTable, row["FieldName"] }, true);
                    }
                }
            }
            return ds;
        }

        /// <summary>A table for each report table of the definition, with a column for each of its calc fields.</summary>
        public DataSet GetReportDataSchema(string rptDefID)
        {
            DataSet schema = new DataSet();
            lock (Db)
            {
                foreach (DataRow reportTable in Where(Db.Tables["RptTable"], "RptDefID", rptDefID))
                {
                    DataTable table = schema.Tables.Add((string)reportTable["RptTableID"]);
                    foreach (DataRow field in Where(Db.Tables["RptCalcField"], "RptDefID,RptTableID", rptDefID, reportTable["RptTableID"]))
                    {
                        table.Columns.Add((string)field["FieldName"]);
                    }
                }
            }
            return schema;
        }

        /// <summary>The type of a column of the server's data sets, by its table and field name.</summary>
        public string GetFieldType(string systemCode, string dataTableID, string fieldName)
        {
            DataTable table = Dictionary.Select(ds => ds.Tables[dataTableID]).FirstOrDefault(found => found != null && found.Columns.Contains(fieldName));
            if (table == null)
            {
                throw new ArgumentException("Field " + dataTableID + "." + fieldName + " not found.");
            }
            return FieldTypes[table.Columns[fieldName].DataType];
        }

        public void GetOperatorList(string fieldType, out string operatorList)
        {
            operatorList = Operators[fieldType];
        }

        public string GetTokenList(string tokenDataType)
        {
            string tokenList;
            return Tokens.TryGetValue(tokenDataType, out tokenList) ? tokenList : string.Empty;
        }

        public ElectronicInterfacesListDataSet GetElectronicInterfaceList(string whereClause, int pageSize, int absolutePage, out bool morePages)
        {
            ElectronicInterfacesListDataSet list = new ElectronicInterfacesListDataSet();
            lock (Db)
            {
                foreach (DataRow row in Page(ElectronicInterfaces.Select(whereClause, "Company, EFTHeadUID"), pageSize, absolutePage, out morePages))
                {
                    list.Tables[0].ImportRow(row);
                }
            }
            list.AcceptChanges();
            return list;
        }

        /// <summary>The electronic interface format's row as XML.</summary>
        public string GetEICalculators(string eFTHeadCompany, int eFTHeadUID)
        {
            ElectronicInterfacesListDataSet format = new ElectronicInterfacesListDataSet();
            lock (Db)
            {
                DataRow row = Where(ElectronicInterfaces, "Company,EFTHeadUID", eFTHeadCompany, eFTHeadUID).FirstOrDefault();
                if (row == null)
                {
                    throw new InvalidOperationException("Electronic interface " + eFTHeadCompany + "/" + eFTHeadUID + " not found.");
                }
                format.Tables[0].ImportRow(row);
            }
            return format.GetXml();
        }

        /// <summary>The stored definition row; an unknown ID throws.</summary>
        static DataRow Definition(string rptDefID)
        {
            DataRow row = Where(Db.Tables["RptDataDef"], "RptDefID", rptDefID).FirstOrDefault();
            if (row == null)
            {
                throw new InvalidOperationException("Report data definition " + rptDefID + " not found.");
            }
            return row;
        }

        /// <summary>A new data set holding added copies of the stored rows that rows picks from each table.</summary>
        static RptDataDefDataSet Copy(Func<DataTable, IEnumerable<DataRow>> rows)
        {
            RptDataDefDataSet ds = new RptDataDefDataSet();
            foreach (DataTable table in Db.Tables)
            {
                foreach (DataRow row in rows(table))
                {
                    ds.Tables[table.TableName].Rows.Add(row.ItemArray);
                }
            }
            return ds;
        }

        /// <summary>The live rows of table whose columns hold the values.</summary>
        static List<DataRow> Where(DataTable table, string columns, params object[] values)
        {
            string[] names = columns.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            return table.Rows.Cast<DataRow>()
                .Where(row => row.RowState != DataRowState.Deleted && names.Select((name, i) => Equals(row[name], values[i])).All(equal => equal))
                .ToList();
        }

        /// <summary>
        /// Adds a row to the table of ds with the columns given; the number column, when named, takes the
        /// next free number among the stored rows and those of ds that share the row's other keys.
        /// </summary>
        static DataRow AddRow(DataSet ds, string tableName, string numberColumn, string columns, params object[] values)
        {
            DataTable table = ds.Tables[tableName];
            DataRow row = table.NewRow();
            string[] names = columns.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < names.Length; i++)
            {
                row[names[i]] = values[i];
            }
            if (numberColumn != null)
            {
                string[] keys = table.PrimaryKey.Select(column => column.ColumnName).Where(name => name != numberColumn).ToArray();
                object[] keyValues = keys.Select(name => row[name]).ToArray();
                lock (Db)
                {
                    row[numberColumn] = 1 + Where(table, string.Join(",", keys), keyValues)
                        .Concat(Where(Db.Tables[tableName], string.Join(",", keys), keyValues))
                        .Select(found => (int)found[numberColumn]).DefaultIfEmpty(0).Max();
                }
            }
            table.Rows.Add(row);
            return row;
        }

        /// <summary>The rows of a page, counted from 1; page size 0 means all rows.</summary>
        static IEnumerable<DataRow> Page(DataRow[] rows, int pageSize, int absolutePage, out bool morePages)
        {
            if (pageSize <= 0)
            {
                morePages = false;
                return rows;
            }
            int skip = pageSize * Math.Max(absolutePage - 1, 0);
            morePages = rows.Length > skip + pageSize;
            return rows.Skip(skip).Take(pageSize);
        }
    }
}
