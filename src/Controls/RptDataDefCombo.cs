using System;
using System.Data;
using Ice.BO;
using Ice.Lib.Framework;
using Ice.Lib.Adapters;

namespace Ice.Adapters.Controls
{
    public class RptDataDefCombo : EpiRetrieverCombo
    {
        #region General
        RptDataDefAdapter adapter;
        string filterColumnID = string.Empty;
        string reportColumnName = string.Empty;

        public string FilterColumnID
        {
            get
            {
                return filterColumnID;
            }
            set
            {
                // Assigning an empty string is ignored, so once a filter column is set it cannot
                // be cleared through this property.
                if (value != string.Empty)
                {
                    filterColumnID = value;
                }
            }
        }

        public string ReportColumnName
        {
            get
            {
                return reportColumnName;
            }
            set
            {
                // As with FilterColumnID, an empty value leaves the previous report column in
                // place.
                if (value != string.Empty)
                {
                    reportColumnName = value;
                }
            }
        }

        public string SearchFilter
        {
            get
            {
                return base.SearchFilter;
            }
            set
            {
                if (TheDataSet != null)
                {
                    // Setting the same filter again while rows are already loaded changes nothing,
                    // which avoids a second retrieve for the same data.
                    if (base.SearchFilter == value &&
                        TheDataSet.Tables[0].Rows.Count > 0)
                    {
                        return;
                    }
                    bool invalidated = true;
                    // The cached list is marked invalid only when the filter actually changes; an
                    // unchanged filter, or a blank one after a blank one, keeps the current rows.
                    if (base.SearchFilter == value || (value.Trim().Length == 0 && base.SearchFilter.Trim().Length == 0))
                    {
                        invalidated = false;
                    }

                    base.SearchFilter = value;

                    if (this.Retriever != null)
                    {
                        // The retriever is prepared again so the next on-demand retrieve uses the
                        // new filter's parameters.
                        this.Retriever.SetUpForRetriveOnDemand(base.SequencerParams);
                    }

                    // Uses the indexer when the key exists, because adding a key that is already
                    // there would throw.
                    if (TheDataSet.ExtendedProperties.ContainsKey("Invalidated"))
                    {
                        TheDataSet.ExtendedProperties["Invalidated"] = invalidated;
                    }
                    else
                    {
                        TheDataSet.ExtendedProperties.Add("Invalidated", invalidated); 
                    }
                }
            }
        }

        #endregion

        public RptDataDefCombo() 
        {
            this.BeforeOnDemandRetrieveDelegate = new EpiUltraCombo.BeforeOnDemandRetrieve(this.SetSearchFilter);
        }

        /// <summary>
        /// Initializes the retriever combo.
        /// </summary>
        protected override void InitializeRetrieverCombo()
        {
            this.TheDataSet = new RptDataDefListDataSet();
            this.EpiDisplayMember = "RptDefID";
            this.EpiValueMember = "RptDefID";
            this.EpiSort = "RptDefID";
            this.TableName = string.Empty;
            this.EpiColumns = new string[] { "RptDefID" };
        }

        /// <summary>
        /// Sets the search filter to the adapter and invokes the Onetim Retrieve of the Epi Combo.
        /// </summary>
        private void SetSearchFilter()
        {
            if (filterColumnID != string.Empty)
            {
                string filterColumnValue = string.Empty;

                if (EpiDV != null && EpiDV.HasRow)
                {
                    filterColumnValue = EpiDV.dataView[EpiDV.Row][filterColumnID].ToString();
                }

                if (filterColumnValue.Length > 0)
                {
                    // Single quotes are doubled so a value such as O'Neil stays inside the quoted
                    // literal of the where clause.
                    string escapedValue = filterColumnValue.Replace("'", "''");
                    // Filtering by report type also keeps definitions of type Base, so for a value
                    // X the clause is "RptTypeID = 'Base' or RptTypeID = 'X'".
                    if (filterColumnID.ToLower() == "rpttypeid")
                        SearchFilter = "RptTypeID = 'Base' or RptTypeID = '" + escapedValue + "'";
                    else
                        SearchFilter = filterColumnID + " = '" + escapedValue + "'";
                }
                else 
                {
                    // With no value in the bound row the filter is cleared and the list is not
                    // narrowed.
                    SearchFilter = string.Empty;
                }
            }

            // When a report column is set, the list is fetched directly through the combo's own
            // adapter using the report ID from the current row, instead of through the normal retriever.
            if (reportColumnName != string.Empty)
            {
                // The adapter is created and connected on the first retrieve and kept for the next.
                if (adapter == null)
                {
                    adapter = new RptDataDefAdapter(this.TopLevelControl);
                    adapter.BOConnect();
                }

                // With no current row the report ID stays empty, as the filter value does above.
                string reportID = string.Empty;
                if (EpiDV != null && EpiDV.HasRow)
                {
                    reportID = this.EpiDV.dataView[this.EpiDV.Row][reportColumnName].ToString();
                }
                bool morePages;
                // A page size and page of zero are passed here; the meaning of zero is decided by
                // the server.
                DataSet ds = adapter.GetRptDataDefList(SearchFilter, reportID, 0, 0, out morePages);
                
                ((DataView)base.DataSource).Table.DataSet.Clear();
                ((DataView)base.DataSource).Table.DataSet.Merge(ds, false, MissingSchemaAction.Ignore);
                ((DataView)base.DataSource).Table.DataSet.ExtendedProperties["Invalidated"] = false; 
            }
        }
        /// <summary>
        /// Gets a RptDataDefAdapter. 
        /// </summary>
        /// <returns></returns>
        protected override IEpiAdapter GetAdapter()
        {
            return new RptDataDefAdapter(this.Sender);
        }

        /// <summary>
        /// Releases the report list's adapter with the combo.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && adapter != null)
            {
                adapter.Dispose();
                adapter = null;
            }
            base.Dispose(disposing);
        }
    }
}
