// The host's part: a launching form that saves report data definitions through the adapter, lists
// them, and shows a drop-down of the definitions of one report type.
// Run as: Example.exe TYPE ID=TYPE ...
using System;
using System.Data;
using System.Windows.Forms;
using Ice.Adapters;
using Ice.Adapters.Controls;
using Ice.Lib.Framework;
using Ice.Lib.Searches;

namespace Example
{
    class LaunchForm : Form, ILaunch
    {
        readonly Ice.Core.Session session = new Ice.Core.Session();

        public object Session
        {
            get { return session; }
        }

        public LaunchForm(string[] args)
        {
            // The adapter takes this form as its sender and reads the session through
            // ILaunch.Session. It is disposed once the list is printed, before the window opens.
            using (RptDataDefAdapter adapter = new RptDataDefAdapter(this))
            {
                adapter.BOConnect();
                DataTable definitions = adapter.RptDataDefData.Tables["RptDataDef"];
                // Starts at 1 because args[0] is the report type that the combo filters on. Each
                // later argument must hold an '='. For "R1=T1" the ID is R1 and the type is T1;
                // any text after a second '=' is dropped.
                for (int i = 1; i < args.Length; i++)
                {
                    string[] idAndType = args[i].Split('=');
                    adapter.GetNewRptDataDef();
                    // The row that GetNewRptDataDef just added is taken to be the table's last
                    // row.
                    DataRow row = definitions.Rows[definitions.Rows.Count - 1];
                    row["RptDefID"] = idAndType[0];
                    row["RptTypeID"] = idAndType[1];
                    adapter.Update();
                }
                bool morePages;
                // Default options have no NamedSearch, so the base list where clause is empty.
                // PageSize 0 means every row.
                adapter.GetList(new SearchOptions(), out morePages);
                foreach (DataRow row in adapter.RptDataDefList.Tables[0].Rows)
                {
                    Console.WriteLine(row["RptDefID"] + " " + row["RptTypeID"]);
                }
            }

            // A one-row table gives the combo's view its row. The EpiDataView's Row stays 0, which
            // points at this row; with no arguments its type is the empty string.
            DataTable bound = new DataTable();
            bound.Columns.Add("RptTypeID");
            bound.Rows.Add(args.Length > 0 ? args[0] : string.Empty);
            Text = "Report data definitions";
            Controls.Add(new RptDataDefCombo { FilterColumnID = "RptTypeID", EpiDV = new EpiDataView { dataView = bound.DefaultView }, Width = 200 });
        }

        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new LaunchForm(args));
        }
    }
}
