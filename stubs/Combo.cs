// Stand-in for the host client framework's combo controls: a drop-down bound to a row through a
// data view, and a combo that retrieves its list through an adapter when it is dropped down. The
// real controls belong to the host client program, which can't be had here; this plain stand-in
// builds on the WinForms ComboBox and holds only what the client library calls.
using System;
using System.Data;
using System.Windows.Forms;
using Ice.Lib.Adapters;
using Ice.Lib.Searches;

namespace Ice.Lib.Framework
{
    /// <summary>A view of the data a control is bound to, with its current row.</summary>
    public class EpiDataView
    {
        public DataView dataView;
        public int Row;

        public bool HasRow
        {
            get { return dataView != null && Row >= 0 && Row < dataView.Count; }
        }
    }

    public class EpiUltraCombo : ComboBox
    {
        public delegate void BeforeOnDemandRetrieve();

        public BeforeOnDemandRetrieve BeforeOnDemandRetrieveDelegate { get; set; }
        public EpiDataView EpiDV { get; set; }
        public string EpiDisplayMember { get; set; }
        public string EpiValueMember { get; set; }
        public string EpiSort { get; set; }
        public string TableName { get; set; }
        public string[] EpiColumns { get; set; }
    }

    /// <summary>Fills a combo's data set through an adapter's GetList.</summary>
    public class EpiRetriever
    {
        readonly IEpiAdapter adapter;
        readonly DataSet target;
        SearchOptions searchOptions;

        public EpiRetriever(IEpiAdapter adapter, DataSet target)
        {
            this.adapter = adapter;
            this.target = target;
        }

        public void SetUpForRetriveOnDemand(SearchOptions opts)
        {
            searchOptions = opts;
        }

        public void Retrieve()
        {
            bool morePages;
            adapter.BOConnect();
            adapter.GetList(searchOptions, out morePages);
            target.Clear();
            target.Merge(adapter.GetCurrentDataSet(DataSetMode.List), false, MissingSchemaAction.Ignore);
        }
    }

    public abstract class EpiRetrieverCombo : EpiUltraCombo
    {
        protected EpiRetrieverCombo()
        {
            InitializeRetrieverCombo();
            DataTable table = string.IsNullOrEmpty(TableName) ? TheDataSet.Tables[0] : TheDataSet.Tables[TableName];
            DataSource = new DataView(table, string.Empty, EpiSort, DataViewRowState.CurrentRows);
            DisplayMember = EpiDisplayMember;
            ValueMember = EpiValueMember;
        }

        public DataSet TheDataSet { get; set; }
        public string SearchFilter { get; set; } = string.Empty;
        public EpiRetriever Retriever { get; private set; }

        /// <summary>The form the combo sits on.</summary>
        public object Sender
        {
            get { return FindForm(); }
        }

        protected SearchOptions SequencerParams
        {
            get
            {
                SearchOptions opts = new SearchOptions { NamedSearch = new NamedSearch() };
                opts.NamedSearch.WhereClauses["BaseList"] = SearchFilter;
                return opts;
            }
        }

        protected abstract void InitializeRetrieverCombo();
        protected abstract IEpiAdapter GetAdapter();

        protected override void OnDropDown(EventArgs e)
        {
            if (Retriever == null)
            {
                Retriever = new EpiRetriever(GetAdapter(), TheDataSet);
                Retriever.SetUpForRetriveOnDemand(SequencerParams);
            }
            BeforeOnDemandRetrieveDelegate?.Invoke();
            if (((DataView)DataSource).Count == 0 || Equals(TheDataSet.ExtendedProperties["Invalidated"], true))
            {
                Retriever.Retrieve();
                TheDataSet.ExtendedProperties["Invalidated"] = false;
            }
            base.OnDropDown(e);
        }
    }
}
