/*
 * Wraps the report data definition business object proxy for client forms. It creates the proxy on
 * demand, keeps lazily built working, list and search datasets, and passes calls through using the
 * datasets it owns. Most public methods follow one pattern: ask OnBeforeAdapterMethod with the
 * method's name, call the proxy only when it returns true, then call OnAfterAdapterMethod with the
 * same name. Methods that build or change definition rows hand the proxy the working
 * RptDataDefData so results land in that shared dataset, while list, schema and lookup queries
 * return their own values. rptDataDefBO is assigned only in OnCreateImpl, so proxy calls need that
 * to have run first. Error handling differs by method: some rethrow, while others show an
 * ExceptionBox and return null, false or an empty string.
 */
using Ice.Lib.Framework;
using Ice.Lib.Searches;
using Epicor.ServiceModel.Channels;
using System;
using System.Reflection;
using System.Data;
using Ice.Lib;
using Ice.Lib.Adapters;
using Ice.Lib.ClassAttribute;

namespace Ice.Adapters
{
    /// <summary>
    /// Adapter for the RptDataDef table keyed by RptDefID; it also serves as an ISearch source,
    /// with its search datasets kept apart from the working ones.
    /// </summary>
    public class RptDataDefAdapter : EpiBaseAdapter, IEpiAdapter, ISearch
    {
        
        /// <summary>
        /// Lazy init of member.
        /// </summary>
        Ice.BO.DefUsedTablesDataSet _defUsedTablesData;
        /// <summary>
        /// Lazy init of member.
        /// </summary>
        private Ice.BO.DefUsedTablesDataSet defUsedTablesData 
        {
            get
            {
                // Built on first read and given the security extended properties before it is
                // returned, so callers of the getter never see null.
                if (_defUsedTablesData == null)
                {
                    _defUsedTablesData = new Ice.BO.DefUsedTablesDataSet();
                    setDSExtendedPropsForSecurity(_defUsedTablesData);
                }
                return _defUsedTablesData;
            }
            set
            {
                // Assigning through the setter stores the dataset as given and skips the security
                // setup that the getter applies to one it builds itself.
                _defUsedTablesData = value;
            }
        }

        /// <summary>
        /// These overrides give the base search support its table, key column and starts-with
        /// column; like supplies the table-qualified form RptDataDef.RptDefID.
        /// </summary>
        protected override string primaryTable { get { return "RptDataDef"; } }
        protected override string primaryColumn { get { return "RptDefID"; } }
        protected override string startsWithColumn { get { return "RptDefID"; } }
        protected override string like { get { return "RptDataDef.RptDefID"; } }
        /// <summary>
        /// The title is looked up from the string resources each time it is read, so it follows the
        /// current language.
        /// </summary>
        protected override string searchFormName { get { return EpiString.GetString("RptDataDefSearch"); } }

        /// <summary>
        /// Public Properiety for Data Def Used Tables
        /// </summary>
        public Ice.BO.DefUsedTablesDataSet DefinitionUsedTablesData
        {
            // This is the same instance that GetDataDefUsedTables fills and ClearDataDefData
            // empties, so anything bound to it sees those changes in place.
            get { return defUsedTablesData; }
        }


        /// <summary>
        /// Nothing extra to release here; the proxy and datasets are disposed in Dispose(bool).
        /// </summary>
        protected override void OnDispose()
        {
            
        }
		
        /// <summary>
        /// Left empty because each lazily built dataset calls setDSExtendedPropsForSecurity itself
        /// when it is created.
        /// </summary>
        protected override void OnSetExtendedPropsForSecurity()
        {
            
        }

        /// <summary>
        /// Abstract OnGetByID method provided to each BaseAdapter derived adapter to reduce code duplication.
        /// </summary>
        protected override DataSet OnGetByID(string ID)
        {
            // Returns the proxy's dataset as is; it is not merged into RptDataDefData here.
            return rptDataDefBO.GetByID(ID);
        }

        /// <summary>
        /// Abstract OnDeleteByID method provided to each BaseAdapter derived adapter to reduce code duplication.
        /// </summary>
        protected override void OnDeleteByID(string ID)
        {
            // Deletes on the server by key only; the local working dataset is not changed by this
            // method.
            rptDataDefBO.DeleteByID(ID);
        }

        /// <summary>
        /// Abstract OnGetList method provided to each BaseAdapter derived adapter to reduce code duplication.
        /// </summary>
        protected override DataSet OnGetList(string whereClause, SearchOptions opts, out bool MorePages)
        {
            // Paging comes straight from the search options: PageSize and AbsolutePage pass
            // through unchanged, and MorePages is filled by the proxy.
            return rptDataDefBO.GetList(whereClause, opts.PageSize, opts.AbsolutePage, out MorePages);
        }

        /// <summary>
        /// Abstract OnGetRows method provided to each BaseAdapter derived adapter to reduce code duplication.
        /// </summary>
        protected override DataSet OnGetRows(SearchOptions opts, out bool MorePages, params string[] whereClauses)
        {
			// The proxy's GetRows takes exactly 17 where clauses in fixed positions, so any other
			// count throws before the call; for example, passing 16 raises
			// TargetParameterCountException instead of shifting clauses into the wrong arguments.
			if(whereClauses.Length != 17)
            {
                        throw new TargetParameterCountException();
            }
            return rptDataDefBO.GetRows(whereClauses[0], whereClauses[1], whereClauses[2], whereClauses[3], whereClauses[4], whereClauses[5], whereClauses[6], whereClauses[7], whereClauses[8], whereClauses[9], whereClauses[10], whereClauses[11], whereClauses[12], whereClauses[13], whereClauses[14], whereClauses[15], whereClauses[16], opts.PageSize, opts.AbsolutePage, out MorePages);
        }

        protected override void OnUpdate()
        {
            // Sends the whole working dataset, so every pending change in it goes to the server in
            // one call.
            rptDataDefBO.Update(rptDataDefData);
        }

        protected override void OnDelete()
        {
            // Delete goes through the same Update call as OnUpdate and passes no key, so whatever
            // is to be removed must already be reflected in RptDataDefData.
            rptDataDefBO.Update(rptDataDefData);
        }
        
        /// <summary>
        /// Adds a new definition row to the working dataset through the proxy. Returns false only
        /// when OnBeforeAdapterMethod declines; a proxy failure is rethrown, so callers get the
        /// exception rather than false, and OnAfterAdapterMethod is skipped in that case.
        /// </summary>
        public bool GetNewRptDataDef() 
        {
            bool retVal = true;
            try
            {
                if (OnBeforeAdapterMethod("GetNewRptDataDef"))
                {
                    
                    rptDataDefBO.GetNewRptDataDef(rptDataDefData);
                    OnAfterAdapterMethod("GetNewRptDataDef");
                }
                else
                {
                    retVal = false;
                }
            }
            catch
            {
                retVal = false;
                throw;
            }
            return retVal;
            
        }
        /// <summary>
        /// Same pattern as GetNewRptDataDef; rptDefID is passed so the proxy knows which definition
        /// the new relation row belongs to.
        /// </summary>
        public bool GetNewRptRelation(string rptDefID) 
        {
            bool retVal = true;
            try
            {
                if (OnBeforeAdapterMethod("GetNewRptRelation"))
                {
                    
                    rptDataDefBO.GetNewRptRelation(rptDataDefData, rptDefID);
                    OnAfterAdapterMethod("GetNewRptRelation");
                }
                else
                {
                    retVal = false;
                }
            }
            catch
            {
                retVal = false;
                throw;
            }
            return retVal;
            
        }
        /// <summary>
        /// Needs both the definition and the relation ID, since the new field row is created for an
        /// existing relation.
        /// </summary>
        public bool GetNewRptRelationField(string rptDefID,string relationID) 
        {
            bool retVal = true;
            try
            {
                if (OnBeforeAdapterMethod("GetNewRptRelationField"))
                {
                    
                    rptDataDefBO.GetNewRptRelationField(rptDataDefData, rptDefID,relationID);
                    OnAfterAdapterMethod("GetNewRptRelationField");
                }
                else
                {
                    retVal = false;
                }
            }
            catch
            {
                retVal = false;
                throw;
            }
            return retVal;
            
        }
        /// <summary>
        /// Same declined-returns-false, failure-rethrows pattern; the new literal row goes into the
        /// working dataset.
        /// </summary>
        public bool GetNewRptLiterals(string rptDefID) 
        {
            bool retVal = true;
            try
            {
                if (OnBeforeAdapterMethod("GetNewRptLiterals"))
                {
                    
                    rptDataDefBO.GetNewRptLiterals(rptDataDefData, rptDefID);
                    OnAfterAdapterMethod("GetNewRptLiterals");
                }
                else
                {
                    retVal = false;
                }
            }
            catch
            {
                retVal = false;
                throw;
            }
            return retVal;
            
        }
        /// <summary>
        /// Adds a report table row for the given definition through the proxy, into the working
        /// dataset.
        /// </summary>
        public bool GetNewRptTable(string rptDefID) 
        {
            bool retVal = true;
            try
            {
                if (OnBeforeAdapterMethod("GetNewRptTable"))
                {
                    
                    rptDataDefBO.GetNewRptTable(rptDataDefData, rptDefID);
                    OnAfterAdapterMethod("GetNewRptTable");
                }
                else
                {
                    retVal = false;
                }
            }
            catch
            {
                retVal = false;
                throw;
            }
            return retVal;
            
        }
        /// <summary>
        /// The four identifiers pass to the proxy in the same order they are declared here.
        /// </summary>
        public bool GetNewRptCalcField(string rptDefID,string rptTableID,string systemCode,string zdataTableID) 
        {
            bool retVal = true;
            try
            {
                if (OnBeforeAdapterMethod("GetNewRptCalcField"))
                {
                    
                    rptDataDefBO.GetNewRptCalcField(rptDataDefData, rptDefID,rptTableID,systemCode,zdataTableID);
                    OnAfterAdapterMethod("GetNewRptCalcField");
                }
                else
                {
                    retVal = false;
                }
            }
            catch
            {
                retVal = false;
                throw;
            }
            return retVal;
            
        }
        /// <summary>
        /// Same argument order as GetNewRptCalcField: definition, report table, system code, data
        /// table.
        /// </summary>
        public bool GetNewRptExclude(string rptDefID,string rptTableID,string systemCode,string zdataTableID) 
        {
            bool retVal = true;
            try
            {
                if (OnBeforeAdapterMethod("GetNewRptExclude"))
                {
                    
                    rptDataDefBO.GetNewRptExclude(rptDataDefData, rptDefID,rptTableID,systemCode,zdataTableID);
                    OnAfterAdapterMethod("GetNewRptExclude");
                }
                else
                {
                    retVal = false;
                }
            }
            catch
            {
                retVal = false;
                throw;
            }
            return retVal;
            
        }
        /// <summary>
        /// Arguments are reordered for the proxy: this method takes zdataTableID third and
        /// rptLinkID fifth, but the proxy receives rptLinkID third and zdataTableID fifth, so check
        /// both signatures when changing either.
        /// </summary>
        public bool GetNewRptLinkTable(string rptDefID,string rptTableID,string zdataTableID,string systemCode,string rptLinkID) 
        {
            bool retVal = true;
            try
            {
                if (OnBeforeAdapterMethod("GetNewRptLinkTable"))
                {
                    
                    rptDataDefBO.GetNewRptLinkTable(rptDataDefData, rptDefID,rptTableID,rptLinkID,systemCode,zdataTableID);
                    OnAfterAdapterMethod("GetNewRptLinkTable");
                }
                else
                {
                    retVal = false;
                }
            }
            catch
            {
                retVal = false;
                throw;
            }
            return retVal;
            
        }
        /// <summary>
        /// Same reordering as GetNewRptLinkTable, with zlookupID passed last in both: rptLinkID
        /// moves to third place and zdataTableID to fifth for the proxy.
        /// </summary>
        public bool GetNewRptLinkField(string rptDefID,string rptTableID,string zdataTableID,string systemCode,string rptLinkID,string zlookupID) 
        {
            bool retVal = true;
            try
            {
                if (OnBeforeAdapterMethod("GetNewRptLinkField"))
                {
                    
                    rptDataDefBO.GetNewRptLinkField(rptDataDefData, rptDefID,rptTableID,rptLinkID,systemCode,zdataTableID,zlookupID);
                    OnAfterAdapterMethod("GetNewRptLinkField");
                }
                else
                {
                    retVal = false;
                }
            }
            catch
            {
                retVal = false;
                throw;
            }
            return retVal;
            
        }
        /// <summary>
        /// Parameters reach the proxy in declared order, matching GetNewRptCalcField.
        /// </summary>
        public bool GetNewRptWhereItem(string rptDefID,string rptTableID,string systemCode,string zdataTableID) 
        {
            bool retVal = true;
            try
            {
                if (OnBeforeAdapterMethod("GetNewRptWhereItem"))
                {
                    
                    rptDataDefBO.GetNewRptWhereItem(rptDataDefData, rptDefID,rptTableID,systemCode,zdataTableID);
                    OnAfterAdapterMethod("GetNewRptWhereItem");
                }
                else
                {
                    retVal = false;
                }
            }
            catch
            {
                retVal = false;
                throw;
            }
            return retVal;
            
        }
        /// <summary>
        /// Creates a new criteria set row for the definition in the working dataset.
        /// </summary>
        public bool GetNewRptCriteriaSet(string rptDefID) 
        {
            bool retVal = true;
            try
            {
                if (OnBeforeAdapterMethod("GetNewRptCriteriaSet"))
                {
                    
                    rptDataDefBO.GetNewRptCriteriaSet(rptDataDefData, rptDefID);
                    OnAfterAdapterMethod("GetNewRptCriteriaSet");
                }
                else
                {
                    retVal = false;
                }
            }
            catch
            {
                retVal = false;
                throw;
            }
            return retVal;
            
        }
        /// <summary>
        /// The criteria set ID selects the set that the new filter row is added to.
        /// </summary>
        public bool GetNewRptCriteriaFilter(string rptDefID,string rptCriteriaSetID) 
        {
            bool retVal = true;
            try
            {
                if (OnBeforeAdapterMethod("GetNewRptCriteriaFilter"))
                {
                    
                    rptDataDefBO.GetNewRptCriteriaFilter(rptDataDefData, rptDefID,rptCriteriaSetID);
                    OnAfterAdapterMethod("GetNewRptCriteriaFilter");
                }
                else
                {
                    retVal = false;
                }
            }
            catch
            {
                retVal = false;
                throw;
            }
            return retVal;
            
        }
        /// <summary>
        /// Takes the report table as well as the criteria set, so the new mapping row ties the two
        /// together.
        /// </summary>
        public bool GetNewRptCriteriaMapping(string rptDefID,string rptCriteriaSetID,string rptTableID) 
        {
            bool retVal = true;
            try
            {
                if (OnBeforeAdapterMethod("GetNewRptCriteriaMapping"))
                {
                    
                    rptDataDefBO.GetNewRptCriteriaMapping(rptDataDefData, rptDefID,rptCriteriaSetID,rptTableID);
                    OnAfterAdapterMethod("GetNewRptCriteriaMapping");
                }
                else
                {
                    retVal = false;
                }
            }
            catch
            {
                retVal = false;
                throw;
            }
            return retVal;
            
        }
        /// <summary>
        /// Same pattern; the prompt row is created for the given definition and criteria set.
        /// </summary>
        public bool GetNewRptCriteriaPrompt(string rptDefID,string rptCriteriaSetID) 
        {
            bool retVal = true;
            try
            {
                if (OnBeforeAdapterMethod("GetNewRptCriteriaPrompt"))
                {
                    
                    rptDataDefBO.GetNewRptCriteriaPrompt(rptDataDefData, rptDefID,rptCriteriaSetID);
                    OnAfterAdapterMethod("GetNewRptCriteriaPrompt");
                }
                else
                {
                    retVal = false;
                }
            }
            catch
            {
                retVal = false;
                throw;
            }
            return retVal;
            
        }
        /// <summary>
        /// promptID is numeric, unlike the string keys above, and names the prompt the new value
        /// row belongs to.
        /// </summary>
        public bool GetNewRptCriteriaPromptValue(string rptDefID,string rptCriteriaSetID,int promptID) 
        {
            bool retVal = true;
            try
            {
                if (OnBeforeAdapterMethod("GetNewRptCriteriaPromptValue"))
                {
                    
                    rptDataDefBO.GetNewRptCriteriaPromptValue(rptDataDefData, rptDefID,rptCriteriaSetID,promptID);
                    OnAfterAdapterMethod("GetNewRptCriteriaPromptValue");
                }
                else
                {
                    retVal = false;
                }
            }
            catch
            {
                retVal = false;
                throw;
            }
            return retVal;
            
        }

        /// <summary>
        /// Format the columns on search form.
        /// </summary>
        /// <param name="opts">SearchOptions.</param>
        public override void FormatGridColumns(SearchOptions opts)
        {
            // Removes any previously configured columns and retitles the form; no columns are
            // added back here.
            oSearchForm.ClearEpiSearchColumns();
            oSearchForm.Text = EpiString.GetString("RptDataDefSearch");
            
        }

        #region Generated Methods and Properties

		/// <summary>
        /// Lazy init of member.
        /// </summary>
        Ice.BO.RptDataDefDataSet _rptDataDefData;
        /// <summary>
        /// Lazy init of member.
        /// </summary>
        private Ice.BO.RptDataDefDataSet rptDataDefData 
        {
            get
            {
                if (_rptDataDefData == null)
                {
                    _rptDataDefData = new Ice.BO.RptDataDefDataSet();
                    // Class attributes for RptDataDef are applied using the sender's session, so
                    // sender must be an ILaunch or the cast throws on first access.
                    ClassAttributeHandler.GetAttributes(_rptDataDefData, "RptDataDef", "Ice.BO", (Ice.Core.Session)((ILaunch)sender).Session);
                    setDSExtendedPropsForSecurity(_rptDataDefData);
                }
                return _rptDataDefData;
            }
            set
            {
                _rptDataDefData = value;
            }
        }
		/// <summary>
        /// Lazy init of member.
        /// </summary>
        Ice.BO.RptDataDefDataSet _rptDataDefDataSearch;
        /// <summary>
        /// Lazy init of member.
        /// </summary>
        private Ice.BO.RptDataDefDataSet rptDataDefDataSearch 
        {
            get
            {
                // Separate from rptDataDefData so a search can fill this copy without disturbing
                // the working data.
                if (_rptDataDefDataSearch == null)
                {
                    _rptDataDefDataSearch = new Ice.BO.RptDataDefDataSet();
                    ClassAttributeHandler.GetAttributes(_rptDataDefDataSearch, "RptDataDef", "Ice.BO", (Ice.Core.Session)((ILaunch)sender).Session);
                    setDSExtendedPropsForSecurity(_rptDataDefDataSearch);
                }
                return _rptDataDefDataSearch;
            }
            set
            {
                _rptDataDefDataSearch = value;
            }
        }
		/// <summary>
        /// Lazy init of member.
        /// </summary>
        Ice.BO.RptDataDefListDataSet _rptDataDefList;
        /// <summary>
        /// Lazy init of member.
        /// </summary>
        private Ice.BO.RptDataDefListDataSet rptDataDefList 
        {
            get
            {
                // Built and prepared the same way as the working dataset, but holding list rows.
                if (_rptDataDefList == null)
                {
                    _rptDataDefList = new Ice.BO.RptDataDefListDataSet();
                    ClassAttributeHandler.GetAttributes(_rptDataDefList, "RptDataDef", "Ice.BO", (Ice.Core.Session)((ILaunch)sender).Session);
                    setDSExtendedPropsForSecurity(_rptDataDefList);
                }
                return _rptDataDefList;
            }
            set
            {
                _rptDataDefList = value;
            }
        }
		/// <summary>
        /// Lazy init of member.
        /// </summary>
        Ice.BO.RptDataDefListDataSet _rptDataDefListSearch;
        /// <summary>
        /// Lazy init of member.
        /// </summary>
        private Ice.BO.RptDataDefListDataSet rptDataDefListSearch 
        {
            get
            {
                // Search counterpart of rptDataDefList, used only when GetCurrentSearchDataSet is
                // asked for list mode.
                if (_rptDataDefListSearch == null)
                {
                    _rptDataDefListSearch = new Ice.BO.RptDataDefListDataSet();
                    ClassAttributeHandler.GetAttributes(_rptDataDefListSearch, "RptDataDef", "Ice.BO", (Ice.Core.Session)((ILaunch)sender).Session);
                    setDSExtendedPropsForSecurity(_rptDataDefListSearch);
                }
                return _rptDataDefListSearch;
            }
            set
            {
                _rptDataDefListSearch = value;
            }
        }

		protected override string serviceNamespace 
		{ 
			get 
			{ 
				// Turns each slash in the service path into a colon; for example, a path a/b/c
				// becomes a:b:c.
				return ImplBase<Ice.Contracts.RptDataDefSvcContract>.UriPath.Replace('/', ':'); 
			} 
		} 
		
		/// <summary>
		/// Lazy Creation of the BO
		/// </summary>        
	  	Ice.Proxy.BO.RptDataDefImpl rptDataDefBO;

		/// <summary>
		/// Lazy Creation of the BO
		/// </summary>        
        protected override void OnCreateImpl()
		{
			// The only place the proxy is created; Dispose later sets it back to null.
			rptDataDefBO = WCFServiceSupport.CreateImpl<Ice.Proxy.BO.RptDataDefImpl>(this.Session, ImplBase<Ice.Contracts.RptDataDefSvcContract>.UriPath);
		}
		
		/// <summary>
		/// Get or sets the Bpm.Context for the Business Object
		///
		/// Used in special casses where the BPM Context is staic in the client and 
		/// the adapter doesn't automatically update it from other services.
		/// </summary>
		public override Ice.Bpm.Context.ContextDataSet BpmContext
		{
			get 
			{
				// Before the proxy exists the getter returns null and the setter drops the value,
				// so a context set too early is lost.
				if (rptDataDefBO != null) 
				{
					return rptDataDefBO.BpmContext;
				}
				return null;
			}
			set
			{
				if (rptDataDefBO != null) 
				{
					rptDataDefBO.BpmContext = value;
				}
			}
		}
        
		/// <summary>
        /// This is your latest working copy of your in memory data.
        /// </summary>
        public Ice.BO.RptDataDefDataSet RptDataDefData 
        {
            // Goes through the lazy getter, so it is never null from outside, even after Dispose
            // has released the previous instance.
            get { return rptDataDefData; }
        }
		
        /// <summary>
        /// This is your latest list searched from the createion of this class or call to RptDataDefAdapter.GetList().
        /// </summary>
        public Ice.BO.RptDataDefListDataSet RptDataDefList 
        {
            // Also lazily built; reading it before any list call gives an empty list dataset.
            get { return rptDataDefList; }
        }
        public override string BusinessObjectName 
        {
            get { return "Ice.BO.RptDataDef";}
        }
        
        /// <summary>
        /// Returns the actual business object.
        /// </summary>
        public override object BusinessObject 
        {
            // Null until OnCreateImpl has run and again after Dispose.
            get {return rptDataDefBO;}
        }
        
        /// <summary>
        /// Returns the current search dataset based on the ds mode.
        /// </summary>
        /// <param name="dsMode">SearchDataSetMode</param>
        /// <returns>DataSet</returns> 
        public override DataSet GetCurrentSearchDataSet(SearchDataSetMode dsMode)
        {
            // Search modes use the separate search datasets, so searching does not overwrite the
            // working data or list; any other mode gets a new empty DataSet on each call.
            switch (dsMode)
            {
                case SearchDataSetMode.List:
                    return rptDataDefListSearch;
                case SearchDataSetMode.Data:
                    return rptDataDefDataSearch;
                default:
                    return new DataSet();
            }
        }
        /// <summary>
        /// Returns the current dataset based on the ds mode.
        /// </summary>
        /// <param name="dsMode">DataSetMode</param>
        /// <returns>DataSet</returns> 
        public override DataSet GetCurrentDataSet(DataSetMode dsMode)
        {
            // List and Data return the shared working datasets; any other mode returns a fresh
            // empty DataSet that belongs to no one.
            switch (dsMode)
            {
                case DataSetMode.List:
                    return rptDataDefList;
                case DataSetMode.Data:
                    return rptDataDefData;
                default:
                    return new DataSet();
            }
        }
        #endregion
        /// <summary>
        /// Constructor to take the client object (form)
        /// </summary>
        /// <param name="Sender"></param>
        public RptDataDefAdapter(object Sender) : base(Sender)
        {
            // Empty Constructor
        }

        /// <summary>
        /// Releases the business object and the datasets.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The datasets are released here only when the proxy exists; if the adapter never
            // created one, none of them is disposed by this method.
            if (disposing && rptDataDefBO != null)
            {
                rptDataDefBO.Dispose();
                if (rptDataDefData != null)
                {
                    _rptDataDefData.Dispose();
                    _rptDataDefData = null;
                }
                if (_rptDataDefDataSearch != null)
                {
                    _rptDataDefDataSearch.Dispose();
                    _rptDataDefDataSearch = null;
                }
                if (_rptDataDefList != null)
                {
                    _rptDataDefList.Dispose();
                    _rptDataDefList = null;
                }
                if (_rptDataDefListSearch != null)
                {
                    _rptDataDefListSearch.Dispose();
                    _rptDataDefListSearch = null;
                }
                // Cleared after the datasets so that BusinessObject and BpmContext report no proxy
                // from here on.
                rptDataDefBO = null;
            }
            base.Dispose(disposing);
        }
        
        protected override void onBOConnect() 
        {
        }

        /// <summary>
        /// Called when the construct occurs.
        /// </summary>
        protected override void onConstruct()
        {
            // Replaces the used-tables dataset through the setter, which does not apply the
            // security extended properties that the lazy getter would.
            defUsedTablesData = new Ice.BO.DefUsedTablesDataSet();
        }

        /// <summary>
        /// Setup of the primary search form name to clear and show.
        /// </summary>
        protected override void setPrimarySearchFormName()
        {
         
        }

        /// <summary>
        /// Builds a list call from search options: the BaseList where clause of the named search,
        /// if present, and the ReportID custom argument, if present, each staying empty otherwise.
        /// For example, BaseList "RptTypeID = 'Base'", ReportID "R1", page size 50 and page 2
        /// become GetRptDataDefList with exactly those four values.
        /// </summary>
        public DataSet GetListByReportSearch(SearchOptions opts, out bool MorePages)
        {
            string whereClauseBase = string.Empty;
            string rptDefId = string.Empty;

            // Each level is checked in turn, so a missing named search, missing clause table or
            // missing BaseList key all leave the base clause empty.
            if (opts.NamedSearch != null)
                if (opts.NamedSearch.WhereClauses != null)
                    if (opts.NamedSearch.WhereClauses.ContainsKey("BaseList"))
                        whereClauseBase = opts.NamedSearch.WhereClauses["BaseList"].ToString();
            
            // CustomArgs is read without a null check, so opts must always carry one.
            if (opts.CustomArgs.Contains("ReportID"))
                rptDefId = opts.CustomArgs["ReportID"].ToString();
            
            return GetRptDataDefList(whereClauseBase, rptDefId, opts.PageSize, opts.AbsolutePage, out MorePages);
        }

        /// <summary>
        /// Collects every table name first and passes them to OnBeforeClearDataSet before clearing,
        /// so listeners learn which tables are about to empty while their rows still exist.
        /// </summary>
        public void ClearDataDefData() 
        {
            System.Collections.ArrayList 
                tables = new System.Collections.ArrayList();
            
            foreach(System.Data.DataTable table in defUsedTablesData.Tables)
            {
                tables.Add(table.TableName);
            }
            OnBeforeClearDataSet(tables);

            defUsedTablesData.Clear();
        }
        
      /// <summary>
        /// Get the acc fields used by a particular report table
        /// </summary>
        /// <param name="rptDefID"></param>
        /// <param name="reportTable"></param>
        /// <param name="systemCode"></param>
        /// <param name="zDataTableID"></param>
        /// <returns></returns>
		public Ice.BO.DefUsedTablesDataSet GetFieldsUsedByReportTable(string rptDefID, string reportTable, string systemCode, string zDataTableID) 
        {
			try
            {
			    // On failure the error is shown to the user and null is returned, so callers must
			    // test for null instead of catching.
			    return rptDataDefBO.GetFieldsUsedByReportTable(rptDefID,reportTable,systemCode,zDataTableID);
            }
            catch (Exception ex)
			{
				ExceptionBox.Show(ex);
                return null;
			}
		    
		}

        /// <summary>
        /// Gets the Report Data Def Schema in the form of a DataSet
        /// </summary>
        /// <param name="rptDefId">Report Definition Table ID</param>
        /// <returns></returns>
        public DataSet GetReportDataSchema(string rptDefId)
        {
            try
            {
                // Same show-and-return-null handling as GetFieldsUsedByReportTable; the adapter
                // hooks are not called for this method.
                return rptDataDefBO.GetReportDataSchema(rptDefId);
            }
            catch (Exception ex)
            {
                ExceptionBox.Show(ex);
                return null;
            }
        }

        /// <summary>
        /// Gets all the Calculators for an EIFormat
        /// </summary>
        /// <param name="eFTHeadCompany">EIFormat file company</param>
        /// <param name="eFTHeadUID">EIFormat file UID</param>
        /// <returns></returns>
        public string GetEICalculators(string eFTHeadCompany,int eFTHeadUID)
        {
            // Stays empty when the before-hook declines or the call fails, so an empty result does
            // not tell those cases apart.
            string returnXML = string.Empty;
            
            try
            {
                if (OnBeforeAdapterMethod("GetEICalculators"))
                {
                    returnXML = rptDataDefBO.GetEICalculators(eFTHeadCompany, eFTHeadUID);
                    OnAfterAdapterMethod("GetEICalculators");
                }
            }
            catch (Exception ex)
            {
                ExceptionBox.Show(ex);
            }
            
            return returnXML;
        }

        public bool DoesRptExist(string rptDefID)
        {
            // Defaults to true: if OnBeforeAdapterMethod declines, the definition is reported as
            // existing. Proxy exceptions are not caught here.
            bool exist = true;
            
            if (OnBeforeAdapterMethod("DoesRptExist"))
            {
                exist = rptDataDefBO.DoesRptExist(rptDefID);
                OnAfterAdapterMethod("DoesRptExist");
            }

            return exist;
        }

        public bool DoesRptCriteriaSetExists(string rptDefID, string rptCriteriaSetID)
        {
            // Same default of true as DoesRptExist, so a declined check reports that the criteria
            // set exists.
            bool exist = true;

            if (OnBeforeAdapterMethod("DoesRptCriteriaSetExists"))
            {
                exist = rptDataDefBO.DoesRptCriteriaSetExists(rptDefID, rptCriteriaSetID);
                OnAfterAdapterMethod("DoesRptCriteriaSetExists");
            }

            return exist;
        }

        public bool OnChangeQueryID(ref string queryID, out string opMessage) 
        {
            bool bReturn = true;
            // Set first so the out value is assigned on every path, including a declined call or
            // an exception. The proxy may also change queryID through the ref parameter.
            opMessage = string.Empty;
             try
            {
                if (OnBeforeAdapterMethod("OnChangeQueryID"))
                {
                    rptDataDefBO.OnChangeQueryID(rptDataDefData,ref queryID, out opMessage);
                    OnAfterAdapterMethod("OnChangeQueryID");
                }
            }
            catch (Exception ex)
            {
                // Returns false only on an exception, which is shown and not rethrown; a declined
                // call still returns true.
                bReturn = false;
                ExceptionBox.Show(ex);
            }
            return bReturn;
        }
        public bool DoesExistsRptCriteriaMappingbyRptTableID(string rptDefID, string rptTableID)
        {
            // Defaults to false, so a declined call and a failure both report that no mapping
            // exists.
            bool bReturn = false;
            try
            {
                if (OnBeforeAdapterMethod("DoesExistsRptCriteriaMappingbyRptTableID"))
                {
                    bReturn = rptDataDefBO.DoesExistsRptCriteriaMappingbyRptTableID(rptDefID , rptTableID);
                    OnAfterAdapterMethod("DoesExistsRptCriteriaMappingbyRptTableID");
                }
            }
            catch (Exception ex)
            {
                ExceptionBox.Show(ex);
            }
            return bReturn;
        }
        public bool DeleteAllCriteriaSets(string rptDefID)
        {
            // Returns true when the before-hook declines, even though nothing was deleted; only an
            // exception gives false.
            bool bReturn = true;
            try
            {
                if (OnBeforeAdapterMethod("DeleteAllCriteriaSets"))
                {
                    rptDataDefBO.DeleteAllCriteriaSets(rptDataDefData, rptDefID);
                    OnAfterAdapterMethod("DeleteAllCriteriaSets");
                }
            }
            catch (Exception ex)
            {
                bReturn = false;
                ExceptionBox.Show(ex);
            }
            return bReturn;
        }
        public bool ChangeDropDownPromptDisplayOrder(string rptDefID, string rptCriteriaSetID, int promptID, int sourceItemID, int targetItemID)
        {
            bool retVal = true;
            try
            {
                if (OnBeforeAdapterMethod("ChangeDropDownPromptDisplayOrder"))
                {

                    // Uses the public RptDataDefData property, which resolves to the same lazily
                    // built working dataset as the other calls.
                    rptDataDefBO.ChangeDropDownPromptDisplayOrder(RptDataDefData, rptDefID, rptCriteriaSetID, promptID, sourceItemID, targetItemID);
                    OnAfterAdapterMethod("ChangeDropDownPromptDisplayOrder");
                }
                else
                {
                    retVal = false;
                }
            }
            catch
            {
                retVal = false;
                throw;
            }
            return retVal;

        }

        /// <summary>
        /// Duplicates a report data definition.
        /// </summary>
        /// <param name="sourceRptDefID">Definition to copy</param>
        /// <param name="targetRptDefID">New definition ID</param>
        /// <param name="targetRptDescription">New definition description</param>
        /// <returns></returns>
        public Ice.BO.RptDataDefDataSet DuplicateRpt(string sourceRptDefID, string targetRptDefID, string targetRptDescription)
        {
            Ice.BO.RptDataDefDataSet dsDuplicate = null;
            try
            {
                // No before or after hooks here; on failure the error is shown and null is
                // returned.
                dsDuplicate = rptDataDefBO.DuplicateRpt(sourceRptDefID, targetRptDefID, targetRptDescription);
            }
            catch (Exception ex)
            {
                ExceptionBox.Show(ex);
            }
            return dsDuplicate;
        }

        /// <summary>
        /// Duplicates a criteria set of a report data definition.
        /// </summary>
        public Ice.BO.RptDataDefDataSet DuplicateRptCriteriaSet(string sourceRptDefID, string sourceRptCriteriaSetID, string targetRptCriteriaSetID, string targetCriteriaDescription)
        {
            Ice.BO.RptDataDefDataSet dsDuplicate = null;
            // Proxy errors are not caught and reach the caller; a declined call returns null.
            if (OnBeforeAdapterMethod("DuplicateRptCriteriaSet"))
            {
                dsDuplicate = rptDataDefBO.DuplicateRptCriteriaSet(sourceRptDefID, sourceRptCriteriaSetID, targetRptCriteriaSetID, targetCriteriaDescription);
                OnAfterAdapterMethod("DuplicateRptCriteriaSet");
            }
            return dsDuplicate;
        }

        public bool ValidateBAQDataSource(string rptDefId)
        {
            bool retVal = true;
            try
            {
                // Like the GetNew methods: declined returns false, and a proxy failure is rethrown
                // after retVal is set.
                if (OnBeforeAdapterMethod("ValidateBAQDataSource"))
                {
                    rptDataDefBO.ValidateBAQDataSource(rptDefId);
                    OnAfterAdapterMethod("ValidateBAQDataSource");
                }
                else
                {
                    retVal = false;
                }
            }
            catch 
            {
                retVal = false;
                throw;          
            }
            return retVal;
        }

        /// <summary>
        /// Returns the used tables for the data definition
        /// </summary>
        /// <param name="rptDefID">defimition</param>
        /// <param name="onlyDBTables"></param>
        /// <returns></returns>
        public bool GetDataDefUsedTables(string rptDefID, bool onlyDBTables)
        {
            bool bRetVal = false;
            try
            {
                // Cleared before the merge so rows from an earlier definition do not remain. If
                // the proxy call then fails, the dataset stays empty and false is returned.
                defUsedTablesData.Clear();
                // preserveChanges false lets incoming values overwrite local ones, and
                // MissingSchemaAction.Ignore drops any tables or columns the dataset does not
                // already define.
                defUsedTablesData.Merge(rptDataDefBO.GetDataDefUsedTables(rptDefID, onlyDBTables),false, MissingSchemaAction.Ignore);
                bRetVal = true;
            }
            catch (Exception ex)
            {
                ExceptionBox.Show(ex);
            }
            return bRetVal;
        
        }
        /// <summary>
        /// Gets the operator orperat for a fieldtype
        /// </summary>
        /// <param name="fieldType">fieldDatatype</param>
        /// <returns></returns>
        public string GetOperatorList(string fieldType)
        {
            string operatorList = string.Empty;
          
            try
            {
                // The result comes back through the out parameter; on failure it stays empty after
                // the error is shown.
                rptDataDefBO.GetOperatorList(fieldType, out operatorList);
            }
            catch (Exception ex)
            {
                ExceptionBox.Show(ex);
            }            
            return operatorList;
        }
      
        /// <summary>
        /// Get a list of records from the database
        /// </summary>
        /// <param name="whereClause"></param>               
        /// <param name="pageSize"></param>
        /// <param name="absolutePage"></param>
        /// <param name="morePages"></param>
        /// <returns></returns>
        public Ice.BO.RptDataDefListDataSet GetRptDataDefList(string whereClause, string reportID, int pageSize, int absolutePage, out bool morePages)
        {
            try
            {
                // On failure the error is shown with the GetListException text, morePages is
                // forced to false and null is returned, so callers that merge the result must
                // handle null.
                return rptDataDefBO.GetRptDataDefList(whereClause, reportID, pageSize, absolutePage, out morePages);
            }
            catch (Exception ex)
            {
                ExceptionBox.Show(ex, EpiString.GetString("GetListException"));
                morePages = false;
                return null;
            }
        }
        /// <summary>
        /// Get a list of EI Definitions (EFTHEad) records from the database
        /// </summary>
        /// <param name="whereClause"></param>               
        /// <param name="pageSize"></param>
        /// <param name="absolutePage"></param>
        /// <param name="morePages"></param>
        /// <returns></returns>

        public Ice.BO.ElectronicInterfacesListDataSet GetElectronicInterfaceList(string whereClause, int pageSize, int absolutePage, out bool morePages)
        {
            try
            {
                // Unlike the other methods here, this one connects on its own first, so it can run
                // on an adapter that has not yet been connected.
                if (!isConnected)
                    BOConnect();
               
                return rptDataDefBO.GetElectronicInterfaceList(whereClause, pageSize, absolutePage, out morePages);
            }
            catch (Exception ex)
            {
                ExceptionBox.Show(ex, EpiString.GetString("GetListException"));
                morePages = false;
                return null;
            }
        }

        public string ExportReport(string rptDefId)
        {
            // Returns null when the before-hook declines; proxy exceptions are not caught.
            if (OnBeforeAdapterMethod("ExportReport"))
            {
                string reportData = rptDataDefBO.ExportReport(rptDefId);
                OnAfterAdapterMethod("ExportReport");
                return reportData;
            }
            return null;
        }

        public string[] ImportReport(string reportData)
        {
            // Returns an empty array rather than null when declined, so callers can loop over the
            // result without a null check.
            if (OnBeforeAdapterMethod("ImportReport"))
            {
                string[] xmlReportData = rptDataDefBO.ImportReport(reportData);
                OnAfterAdapterMethod("ImportReport");
                return xmlReportData;
            }
            return new string[] { };
        }

        public string GetFieldType(string systemCode,string dataTableID,string fieldName)
        {
            string returnField = "";
            // Stays an empty string when the before-hook declines.
            if (OnBeforeAdapterMethod("GetFieldType"))
            {
                returnField = rptDataDefBO.GetFieldType(systemCode, dataTableID,fieldName);
                OnAfterAdapterMethod("GetFieldType");
            }
            return returnField;
        }


        public bool CreateRptCriteriaPromptsforSelected(ref bool anyRptCriteriaPromptCrated)
        {
            bool retVal = false;
            // The hooks get the name "CreateCriteriaPromptsforSelected", which differs from this
            // method's own name, so handlers keyed on names must use that string. The ref flag
            // passes through the proxy, which may change it.
            if (OnBeforeAdapterMethod("CreateCriteriaPromptsforSelected"))
            {
                try
                {
                    rptDataDefBO.CreateRptCriteriaPromptsforSelected(RptDataDefData, ref anyRptCriteriaPromptCrated);
                    retVal = true;
                }
                catch (Exception ex)
                {
                    ExceptionBox.Show(ex);
                }
                // Runs even after a failure, since the catch above only shows the error; retVal
                // stays false in that case.
                OnAfterAdapterMethod("CreateCriteriaPromptsforSelected");
            }
            return retVal;
        }

        /// <summary>
        /// Gets the token list for a token data type
        /// </summary>
        /// <param name="tokenDataType">token data type</param>
        /// <returns></returns>
        public string GetTokenList(string tokenDataType)
        {
            string tokenList = string.Empty;
            // Stays empty when the before-hook declines; proxy exceptions are not caught.
            if (OnBeforeAdapterMethod("GetTokenList"))
            {
                tokenList = rptDataDefBO.GetTokenList(tokenDataType);
                OnAfterAdapterMethod("GetTokenList");
            }
            return tokenList;
        }
    }
}
