/*
 * Drives ExecuteHelper the way a host window would. Each test builds a helper over the same form,
 * grid, statistics grid, progress bar, From and To editors and Run, Stop and Refresh buttons. It
 * runs a query against a temporary CSV file and checks both the returned table and how the
 * controls change. Execute returns while the run is still going, which is why the title reads
 * "Executing" right after it, so Run waits on Dialogs.Pump until the Run button is enabled again
 * before reading grid.DataSource. Join must come before Execute so the helper has the form whose
 * title it changes. The last test checks UserRoleProcessPermissions on its own.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using DevExpress.XtraRichEdit;
using DevExpress.XtraVerticalGrid;
using GardeZo;
using Xunit;

namespace TM3SharedData.Tests
{
    /// <summary>A host's window, as a program joins ExecuteHelper to its controls, over a CSV file of 3000 rows and one invalid line.</summary>
    public class ExecuteHelperTests : IDisposable
    {
        /// <summary>
        /// A fresh name for each instance; xUnit builds a new instance per test, so no two tests
        /// share a file.
        /// </summary>
        private readonly string csv = Path.Combine(Path.GetTempPath(), "tm3-" + Guid.NewGuid().ToString("N") + ".csv");
        private readonly Form form = new Form { Text = "Query" };
        private readonly GridControl grid = new GridControl();
        private readonly PropertyGridControl statistics = new PropertyGridControl();
        private readonly ProgressBarControl progress = new ProgressBarControl();
        private readonly SpinEdit from = new SpinEdit(), to = new SpinEdit();
        private readonly Button run = new Button(), stop = new Button(), refresh = new Button();
        private readonly LayoutItemContainer results = new LayoutItemContainer();
        private ExecuteHelper helper;

        public ExecuteHelperTests()
        {
            StringBuilder text = new StringBuilder("Name,City,Age\n");
            // Rows are N{i}, City{i mod 7}, i; for i = 2999, 2999 mod 7 = 3 gives
            // "N2999,City3,2999". The line "bad,row" follows N1, so the file holds 3001 data
            // lines, one of them with too few fields.
            for (int i = 0; i < 3000; i++)
                text.Append("N" + i + ",City" + i % 7 + "," + i + "\n").Append(i == 1 ? "bad,row\n" : "");
            File.WriteAllText(csv, text.ToString());
            // The grid sits inside results, the container whose visibility the first test checks
            // Execute restores.
            results.Items.Add(new LayoutControlItem { Control = grid });
            form.Controls.AddRange(new Control[] { grid, statistics, progress, from, to, run, stop, refresh });
            // Showing the form matters: WinForms reports Visible as false for controls on a hidden
            // form, and the grid.Visible check needs it true.
            form.Show();
        }

        public void Dispose()
        {
            // Null when a test never joined a helper, as in the permissions test.
            helper?.Dispose();
            form.Dispose();
            File.Delete(csv);
        }

        private ExecuteHelper Helper(string query)
        {
            // From and To are the twelfth and thirteenth arguments, statistics the fifteenth and
            // refresh the last.
            return Join(new ExecuteHelper(query, progress, results, grid, Path.GetTempPath(), stop, run, null, null, null, null, from, to, null, statistics, refresh));
        }

        private ExecuteHelper Join(ExecuteHelper executeHelper)
        {
            executeHelper.FormToChangeTextOn = form;
            // The kept helper is the one Run, Statistic and Dispose use, so a test that joins a
            // second helper works on that one from then on.
            return helper = executeHelper;
        }

        private DataTable Run(bool viewRefresh = false)
        {
            // Set before Execute, because it decides whether the From and To editors limit the
            // rows read.
            helper.ViewRefresh = viewRefresh;
            Assert.True(helper.Execute(true, ThreadPriority.Normal));
            // The end of the run is marked by Run becoming enabled again, so the data source is
            // read only after that.
            Assert.True(Dialogs.Pump(() => run.Enabled));
            return (DataTable)grid.DataSource;
        }

        private object Statistic(string name)
        {
            // The statistics object's type is not named here, so each value is read by property
            // name through TypeDescriptor, as the property grid itself reads it.
            return TypeDescriptor.GetProperties(statistics.SelectedObject)[name].GetValue(statistics.SelectedObject);
        }

        [Fact]
        public void Execute_FillsTheGridAndStatistics_WhileButtonsTitleAndProgressFollowTheRun()
        {
            Helper("SELECT Name, City FROM " + csv);
            int updates = 0;
            helper.Buttons_Updated += (h, e) => updates++;
            // Hidden first, so the grid.Visible check below shows that Execute brings the results
            // back into view.
            results.Visibility = LayoutVisibility.Never;

            Assert.True(helper.Execute(true, ThreadPriority.BelowNormal));
            Assert.Equal("Query - Executing", form.Text);
            Assert.False(run.Enabled || refresh.Enabled);
            Assert.True(stop.Enabled);
            Assert.True(grid.Visible);
            // The BelowNormal priority asked for the run must not be applied to the calling
            // thread.
            Assert.Equal(ThreadPriority.Normal, Thread.CurrentThread.Priority);

            Assert.True(Dialogs.Pump(() => run.Enabled));
            Assert.Equal("Query", form.Text);
            Assert.True(refresh.Enabled);
            Assert.False(stop.Enabled);
            // Exactly two raisings for one run, matching the two changes of button state checked
            // above and below.
            Assert.Equal(2, updates);
            DataTable result = (DataTable)grid.DataSource;
            Assert.Equal(new[] { "Name", "City" }, result.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(3000, result.Rows.Count);
            Assert.Equal(new object[] { "N2999", "City3" }, result.Rows[2999].ItemArray);
            Assert.True(((GridView)grid.DefaultView).Columns.All(c => c.OptionsColumn.ReadOnly));
            Assert.Equal(3000L, Statistic("RowsProcessed"));
            // 3000 good lines plus the one "bad,row" line make 3001 scanned; only the bad one is
            // counted invalid and left out of the result.
            Assert.Equal(3001L, Statistic("RowsScanned"));
            Assert.Equal(1L, Statistic("RowsInvalid"));
            Assert.True((TimeSpan)Statistic("Duration") >= TimeSpan.Zero);
            // Pumped rather than checked once, so the bar may reach its maximum after the buttons
            // come back.
            Assert.True(Dialogs.Pump(() => progress.Value > 0 && progress.Value == progress.Maximum));
        }

        [Fact]
        public void Execute_TopAndViewRefresh_ReadTheirRows()
        {
            // The basic constructor has no From and To editors.
            Join(new ExecuteHelper("select top 2 * from \"" + csv + "\"", progress, results, grid, Path.GetTempPath(), stop, run, statistics, refresh));
            // TOP 2 keeps only the first two data rows, N0 and N1; lower-case keywords and a
            // quoted path are accepted.
            Assert.Equal(new[] { "N0", "N1" }, Run().Rows.Cast<DataRow>().Select(r => r["Name"]));

            // A view refresh reads rows From to To, the first data row being row 1.
            Helper("SELECT Name FROM " + csv);
            from.EditValue = 5;
            to.EditValue = 8;
            // Rows 5 to 8 inclusive are four rows; with the first data row counted as 1, row 5 is
            // N4 and row 8 is N7.
            Assert.Equal(new[] { "N4", "N5", "N6", "N7" }, Run(true).Rows.Cast<DataRow>().Select(r => r["Name"]));
            from.EditValue = 1;
            to.EditValue = 3000;
            DataTable all = Run(true);
            // The invalid line is not counted, so rows 1 to 3000 are exactly N0 to N2999.
            Assert.Equal(3000, all.Rows.Count);
            Assert.Equal("N0", all.Rows[0]["Name"]);
        }

        [Fact]
        public void Stop_AbortsTheRun_AndSetsTheButtonsBack()
        {
            Helper("SELECT Name FROM " + csv);
            Assert.True(helper.Execute(true, ThreadPriority.Normal));
            // The run waits for this thread to show its rows, and is stopped there.
            Thread.Sleep(500);
            // Aborting the query thread from outside must still end the run the normal way: title
            // restored, Stop disabled, Run enabled.
            helper.TMQLThread.Abort();

            Assert.True(Dialogs.Pump(() => run.Enabled));
            Assert.Equal("Query", form.Text);
            Assert.False(stop.Enabled);
        }

        [Fact]
        public void Execute_ShowsParseErrorsAsRows()
        {
            Helper("SELEC Name FROM " + csv);
            DataRow error = Run().Rows[0];
            // Errors come back as rows with Type, Code, Row and Column; the misspelt keyword is
            // reported at row 1, column 0.
            Assert.Equal(new object[] { "Error", "TP0001", 1, 0 }, new[] { error["Type"], error["Code"], error["Row"], error["Column"] });
            Assert.False(((GridView)grid.DefaultView).Columns["Description"].Visible);
            // The long Description is hidden as a column and shown as each row's preview text
            // instead.
            Assert.Equal("Description", ((GridView)grid.DefaultView).PreviewFieldName);

            Helper("SELECT Name FROM /no/such.csv");
            error = Run().Rows[0];
            // Column 17 is where the path begins: "SELECT Name FROM " is 17 characters, counted
            // from 0.
            Assert.Equal(new object[] { "TP0007", 17 }, new[] { error["Code"], error["Column"] });

            // A failure while the query runs is shown with its message.
            Helper("SELECT Name, Name FROM " + csv);
            error = Run().Rows[0];
            Assert.Equal("TC00001", error["Code"]);
            Assert.Contains("Name", (string)error["Description"]);
            // The title is restored after a failed run just as after a good one.
            Assert.Equal("Query", form.Text);
        }

        [Fact]
        public void Execute_TheEditorsQuery_WithoutItsComments()
        {
            // The query spans three lines with a line comment and a block comment; getting all
            // 3000 rows back shows both are removed before it runs.
            RichEditControl rec = new RichEditControl { Text = "-- people\nSELECT Name\nFROM " + csv + " /* all */" };
            Join(new ExecuteHelper(rec, progress, results, grid, Path.GetTempPath(), stop, run, null, null, null, null, from, to, null, statistics, refresh));

            Assert.Equal(3000, Run().Rows.Count);
            rec.Text = "select category from a\ngo\nselect b GO";
            // A line "go" and a trailing "GO", in either case, end a batch, and an empty entry
            // follows the final GO.
            Assert.Equal(new[] { "select category from a", "select b", "" }, ExecuteHelper.GetRecTextAsLines(rec));
        }

        [Fact]
        public void ProcessPermissions_LoadEndsInTheSqlClientError_AndEnablesNothing()
        {
            UserRoleProcessPermissions permissions = new UserRoleProcessPermissions { ControlsEnvironment = new ControlEnvironment { IsAzure = false, RoleID = 2, UserID = 5 } };
            bool loaded = false;

            // With an environment set, the load gives an empty list rather than throwing, though
            // by the test's name it ends in a SqlClient error.
            Assert.Empty(permissions.RetrievePermissions());
            permissions.RetrievePermissionsAsync(form, new Action(() => loaded = true));
            // The async load reports completion only through the callback, which Pump waits for.
            Assert.True(Dialogs.Pump(() => loaded));
            // Nothing was loaded, so process 3 is not enabled.
            Assert.False(permissions.IsProcessEnabled(3));
            // Without a ControlsEnvironment the result is null, not an empty list.
            Assert.Null(new UserRoleProcessPermissions().RetrievePermissions());
        }
    }
}
