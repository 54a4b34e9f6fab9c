// Stand-in for the host client framework: the session, the adapter base with its search and
// hooks, the error box, the string table, class attributes and the service channel. The real
// framework belongs to the host client program, which can't be had here; this plain stand-in holds
// only what the client library calls, each member doing its plain work.
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Ice.Lib.Adapters;
using Ice.Lib.Searches;

namespace Ice.Core
{
    /// <summary>The user's session with the application server.</summary>
    public class Session
    {
    }
}

namespace Ice.Lib
{
    public static class EpiString
    {
        /// <summary>No string table is written here: the key is returned.</summary>
        public static string GetString(string key)
        {
            return key;
        }
    }
}

namespace Ice.Lib.ClassAttribute
{
    public static class ClassAttributeHandler
    {
        /// <summary>The server keeps no class attributes here, so there is nothing to load.</summary>
        public static void GetAttributes(DataSet ds, string className, string classNamespace, Ice.Core.Session session)
        {
        }
    }
}

namespace Ice.Lib.Searches
{
    public enum SearchDataSetMode { List, Data }

    public class NamedSearch
    {
        public Hashtable WhereClauses { get; } = new Hashtable();
    }

    public class SearchOptions
    {
        /// <summary>Rows a page; 0 means all rows.</summary>
        public int PageSize { get; set; }
        public int AbsolutePage { get; set; }
        public NamedSearch NamedSearch { get; set; }
        public Hashtable CustomArgs { get; } = new Hashtable();
    }

    public interface ISearch
    {
        DialogResult InvokeSearch(SearchOptions opts);
    }
}

namespace Ice.Lib.Adapters
{
    public interface IEpiAdapter
    {
        void BOConnect();
        void GetList(SearchOptions opts, out bool morePages);
        DataSet GetCurrentDataSet(Ice.Lib.Framework.DataSetMode dsMode);
    }
}

namespace Epicor.ServiceModel.Channels
{
    /// <summary>The client proxy of a business object service.</summary>
    public abstract class ImplBase<TContract> : IDisposable
    {
        public static string UriPath
        {
            get { return typeof(TContract).FullName.Replace('.', '/'); }
        }

        protected ImplBase(Ice.Core.Session session, string uriPath)
        {
            Session = session;
            Uri = uriPath;
        }

        public Ice.Core.Session Session { get; private set; }
        public string Uri { get; private set; }
        public Ice.Bpm.Context.ContextDataSet BpmContext { get; set; }

        /// <summary>Closes the channel: the proxy lets go of its session.</summary>
        public void Dispose()
        {
            Session = null;
        }
    }

    public static class WCFServiceSupport
    {
        public static T CreateImpl<T>(Ice.Core.Session session, string uriPath)
        {
            return (T)Activator.CreateInstance(typeof(T), session, uriPath);
        }
    }
}

namespace Ice.Lib.Framework
{
    public enum DataSetMode { List, Data }

    /// <summary>A form that launches adapters: it holds the user's session.</summary>
    public interface ILaunch
    {
        object Session { get; }
    }

    public static class ExceptionBox
    {
        // No dialog is shown, so nothing blocks: the error goes to standard error.
        public static void Show(Exception ex)
        {
            Console.Error.WriteLine(ex.Message);
        }

        public static void Show(Exception ex, string caption)
        {
            Console.Error.WriteLine(caption + ": " + ex.Message);
        }
    }

    public class EpiSearchForm : Form
    {
        /// <summary>This stand-in's search form has no grid, so it has no columns to clear.</summary>
        public void ClearEpiSearchColumns()
        {
        }
    }

    public class AdapterMethodEventArgs : CancelEventArgs
    {
        public AdapterMethodEventArgs(string methodName)
        {
            MethodName = methodName;
        }

        public string MethodName { get; private set; }
    }

    public class ClearDataSetEventArgs : EventArgs
    {
        public ClearDataSetEventArgs(ArrayList tables)
        {
            Tables = tables;
        }

        public ArrayList Tables { get; private set; }
    }

    /// <summary>Base of the adapters through which a form works with a business object.</summary>
    public abstract class EpiBaseAdapter : IEpiAdapter, ISearch, IDisposable
    {
        protected object sender;
        protected bool isConnected;
        protected EpiSearchForm oSearchForm;

        /// <summary>Raised before a guarded adapter method; a handler that cancels stops it.</summary>
        public event EventHandler<AdapterMethodEventArgs> BeforeAdapterMethod;
        public event EventHandler<AdapterMethodEventArgs> AfterAdapterMethod;
        public event EventHandler<ClearDataSetEventArgs> BeforeClearDataSet;

        protected EpiBaseAdapter(object sender)
        {
            this.sender = sender;
            onConstruct();
        }

        public Ice.Core.Session Session
        {
            get { return (Ice.Core.Session)((ILaunch)sender).Session; }
        }

        protected abstract string primaryTable { get; }
        protected abstract string primaryColumn { get; }
        protected abstract string startsWithColumn { get; }
        protected abstract string like { get; }
        protected abstract string searchFormName { get; }
        protected abstract string serviceNamespace { get; }
        public abstract string BusinessObjectName { get; }
        public abstract object BusinessObject { get; }
        public abstract Ice.Bpm.Context.ContextDataSet BpmContext { get; set; }

        public abstract DataSet GetCurrentDataSet(DataSetMode dsMode);
        public abstract DataSet GetCurrentSearchDataSet(SearchDataSetMode dsMode);
        public abstract void FormatGridColumns(SearchOptions opts);
        protected abstract void onConstruct();
        protected abstract void onBOConnect();
        protected abstract void OnCreateImpl();
        protected abstract void setPrimarySearchFormName();
        protected abstract void OnDispose();
        protected abstract void OnSetExtendedPropsForSecurity();
        protected abstract DataSet OnGetByID(string ID);
        protected abstract void OnDeleteByID(string ID);
        protected abstract DataSet OnGetList(string whereClause, SearchOptions opts, out bool MorePages);
        protected abstract DataSet OnGetRows(SearchOptions opts, out bool MorePages, params string[] whereClauses);
        protected abstract void OnUpdate();
        protected abstract void OnDelete();

        public void BOConnect()
        {
            OnCreateImpl();
            onBOConnect();
            isConnected = true;
        }

        public void GetByID(string id)
        {
            Fill(GetCurrentDataSet(DataSetMode.Data), OnGetByID(id));
        }

        public void GetList(SearchOptions opts, out bool morePages)
        {
            Fill(GetCurrentDataSet(DataSetMode.List), OnGetList(BaseListWhereClause(opts), opts, out morePages));
        }

        public void GetRows(SearchOptions opts, out bool morePages, params string[] whereClauses)
        {
            Fill(GetCurrentDataSet(DataSetMode.Data), OnGetRows(opts, out morePages, whereClauses));
        }

        public void Update()
        {
            OnUpdate();
        }

        public void Delete()
        {
            OnDelete();
        }

        public void DeleteByID(string id)
        {
            OnDeleteByID(id);
        }

        /// <summary>Fills the list search data set and titles the search form; it shows no window.</summary>
        public DialogResult InvokeSearch(SearchOptions opts)
        {
            setPrimarySearchFormName();
            if (oSearchForm == null)
            {
                oSearchForm = new EpiSearchForm();
            }
            bool morePages;
            Fill(GetCurrentSearchDataSet(SearchDataSetMode.List), OnGetList(BaseListWhereClause(opts), opts, out morePages));
            FormatGridColumns(opts);
            return DialogResult.OK;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                OnDispose();
            }
        }

        protected bool OnBeforeAdapterMethod(string methodName)
        {
            AdapterMethodEventArgs args = new AdapterMethodEventArgs(methodName);
            BeforeAdapterMethod?.Invoke(this, args);
            return !args.Cancel;
        }

        protected void OnAfterAdapterMethod(string methodName)
        {
            AfterAdapterMethod?.Invoke(this, new AdapterMethodEventArgs(methodName));
        }

        protected void OnBeforeClearDataSet(ArrayList tables)
        {
            BeforeClearDataSet?.Invoke(this, new ClearDataSetEventArgs(tables));
        }

        protected void setDSExtendedPropsForSecurity(DataSet ds)
        {
            OnSetExtendedPropsForSecurity();
        }

        static string BaseListWhereClause(SearchOptions opts)
        {
            if (opts.NamedSearch != null && opts.NamedSearch.WhereClauses.ContainsKey("BaseList"))
            {
                return opts.NamedSearch.WhereClauses["BaseList"].ToString();
            }
            return string.Empty;
        }

        static void Fill(DataSet target, DataSet source)
        {
            target.Clear();
            target.Merge(source);
        }
    }
}
