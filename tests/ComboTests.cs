/*
 * Checks how RptDataDefCombo narrows its drop-down list. Save stores definitions with their types
 * through an adapter, OnForm binds a combo to a one-row table on a shown form, and DroppedDownList
 * opens and closes the drop-down and reads back the listed IDs. The filter value is read from the
 * bound row through FilterColumnID or ReportColumnName, and a changed value changes the list on
 * the next drop-down.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Ice.Adapters;
using Ice.Adapters.Controls;
using Ice.Lib.Framework;
using Ice.Proxy.BO;
using Xunit;

namespace Tests
{
    public class ComboTests
    {
        /// <summary>
        /// Arguments come in ID and type pairs, and each pair is saved with its own Update.
        /// </summary>
        static void Save(params string[] idsAndTypes)
        {
            RptDataDefAdapter adapter = new RptDataDefAdapter(new LaunchForm());
            adapter.BOConnect();
            DataTable definitions = adapter.RptDataDefData.Tables["RptDataDef"];
            for (int i = 0; i < idsAndTypes.Length; i += 2)
            {
                adapter.GetNewRptDataDef();
                definitions.Rows[definitions.Rows.Count - 1]["RptDefID"] = idsAndTypes[i];
                definitions.Rows[definitions.Rows.Count - 1]["RptTypeID"] = idsAndTypes[i + 1];
                adapter.Update();
            }
        }

        /// <summary>A combo on a shown launching form, bound to a one-row table of one column.</summary>
        static RptDataDefCombo OnForm(string column, string value)
        {
            DataTable bound = new DataTable();
            bound.Columns.Add(column);
            bound.Rows.Add(value);
            LaunchForm form = new LaunchForm();
            RptDataDefCombo combo = new RptDataDefCombo { EpiDV = new EpiDataView { dataView = bound.DefaultView } };
            form.Controls.Add(combo);
            form.Show();
            return combo;
        }

        static string[] DroppedDownList(RptDataDefCombo combo)
        {
            // Opening the drop-down fills Items, and closing it leaves them in place to be read.
            combo.DroppedDown = true;
            combo.DroppedDown = false;
            return combo.Items.Cast<DataRowView>().Select(row => (string)row["RptDefID"]).ToArray();
        }

        [Fact]
        public void FilterColumnNarrowsTheListToTheBoundRowsValue()
        {
            Save("C1", "AR", "C2", "Base", "C3", "AP", "C4", "O'Neil");
            RptDataDefCombo combo = OnForm("RptTypeID", "AR");
            DataTable bound = combo.EpiDV.dataView.Table;
            combo.FilterColumnID = "RptTypeID";
            // Type AR lists C1 and C2; C2's type Base is listed for every value, as with AP and
            // O'Neil below.
            Assert.Equal(new[] { "C1", "C2" }, DroppedDownList(combo));

            Save("C5", "AR");
            // C5 has type AR but was saved after the first drop-down, and it is not listed while
            // the value stays AR.
            Assert.Equal(new[] { "C1", "C2" }, DroppedDownList(combo));
            bound.Rows[0]["RptTypeID"] = "AP";
            Assert.Equal(new[] { "C2", "C3" }, DroppedDownList(combo));
            bound.Rows[0]["RptTypeID"] = "O'Neil";
            // A value containing an apostrophe still filters by exact match.
            Assert.Equal(new[] { "C2", "C4" }, DroppedDownList(combo));
            bound.Rows[0]["RptTypeID"] = "";
            // An empty value narrows nothing, so at least all five definitions are listed,
            // alongside any saved by other tests.
            Assert.Superset(new HashSet<string> { "C1", "C2", "C3", "C4", "C5" }, new HashSet<string>(DroppedDownList(combo)));
        }

        [Fact]
        public void FilterOnAnotherColumnTakesOnlyThatValue()
        {
            Save("F1", "", "F2", "");
            RptDataDefCombo combo = OnForm("RptDefID", "F2");
            combo.FilterColumnID = "RptDefID";
            // With the ID column as the filter, only the definition whose RptDefID equals F2 is
            // listed.
            Assert.Equal(new[] { "F2" }, DroppedDownList(combo));
        }

        [Fact]
        public void ReportColumnListsTheReportsDefinitions()
        {
            Save("R1", "", "R2", "", "R3", "");
            RptDataDefImpl.ReportDataDefs.Rows.Add("COMBOREPORT", "R1");
            RptDataDefImpl.ReportDataDefs.Rows.Add("COMBOREPORT", "R3");
            RptDataDefCombo combo = OnForm("ReportID", "COMBOREPORT");
            combo.ReportColumnName = "ReportID";
            Assert.Equal(new[] { "R1", "R3" }, DroppedDownList(combo));

            // One adapter serves every drop-down and goes with the combo; with no current row the
            // list is not narrowed to a report.
            FieldInfo field = typeof(RptDataDefCombo).GetField("adapter", BindingFlags.NonPublic | BindingFlags.Instance);
            RptDataDefAdapter adapter = (RptDataDefAdapter)field.GetValue(combo);
            // Clearing the bound rows leaves no current row, so every definition is listed.
            combo.EpiDV.dataView.Table.Rows.Clear();
            Assert.Superset(new HashSet<string> { "R1", "R2", "R3" }, new HashSet<string>(DroppedDownList(combo)));
            Assert.Same(adapter, field.GetValue(combo));
            combo.Dispose();
            // Disposing the combo disposes its adapter, which drops the business object.
            Assert.Null(adapter.BusinessObject);
        }
    }
}
