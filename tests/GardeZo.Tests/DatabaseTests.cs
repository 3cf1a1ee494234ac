/*
 * Runs ControlEnvironment's database helpers against a non-Azure environment and checks how each
 * one reports the SqlClient failure. Some wrap it in an ApplicationException with a coded prefix,
 * some show it in a message box and return a fallback value. fillAdapterAsync also shows a loading
 * panel over a control and hides it from its worker before the error appears.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using Xunit;

namespace GardeZo.Tests
{
    /// <summary>
    /// Mono's SqlClient refuses the "Asynchronous Processing" keyword of every connection string, so
    /// each database helper ends in that error, reported the way its own code reports it.
    /// </summary>
    public class DatabaseTests
    {
        /// <summary>
        /// Non-Azure, so every helper builds the Data Source form of the connection string, which
        /// carries the Asynchronous Processing keyword.
        /// </summary>
        static ControlEnvironment Environment()
        {
            return new ControlEnvironment { IsAzure = false, ServerName = "db.local", DatabaseName = "Main", UserName = "u", Password = "p" };
        }

        static bool IsSqlClientError(string text)
        {
            return text.ToLower().Contains("asynchronous processing");
        }

        [Fact]
        public void Helpers_ThrowTheirCodedError()
        {
            ControlEnvironment environment = Environment();

            // Each helper has its own code prefix; LoadReader wraps the SqlClient text without
            // one, ExecuteSQL lets a NotSupportedException through unwrapped, and TestConnection
            // just returns false.
            Assert.StartsWith("(CE10501)", Assert.Throws<ApplicationException>(() => environment.GetCALLEDORSingleValueFromDB("select 1")).Message);
            Assert.StartsWith("(CE14401)", Assert.Throws<ApplicationException>(() => environment.GetSetupSystemValue("DMFSThumbprint", "")).Message);
            Assert.StartsWith("(CE00001)", Assert.Throws<ApplicationException>(() => environment.LoadDataInCombo(new ComboBoxEdit(), 1, 0, 1)).Message);
            Assert.True(IsSqlClientError(Assert.Throws<ApplicationException>(() => environment.LoadReader("select 1")).Message));
            Assert.Throws<NotSupportedException>(() => environment.ExecuteSQL("delete from T"));
            Assert.False(environment.TestConnection(false));
        }

        [Fact]
        public void Helpers_ShowTheErrorInAMessageBox()
        {
            ControlEnvironment environment = Environment();
            int count = 0;
            string value = null;

            // Each of the three calls shows one message box, in order: FillDataGrid's with the
            // (TMCMENV0001)- prefix, LoadLookUp's naming the function, then
            // GetBAMSystemParameter's; LoadLookUp returns -1 and the parameter comes back empty.
            List<string> shown = Dialogs.Closing(() =>
            {
                environment.FillDataGrid("select 1", new GridControl());
                count = environment.LoadLookUp(new LookUpEdit(), "select 1", "Name", "ID");
                value = new AdminConsoleCE { ServerName = "db.local" }.GetBAMSystemParameter("Version");
            });

            Assert.Equal(-1, count);
            Assert.Equal("", value);
            Assert.Equal(3, shown.Count);
            Assert.StartsWith("(TMCMENV0001)-", shown[0]);
            Assert.StartsWith("Error in fnc: LoadLookUp", shown[1]);
            Assert.True(shown.TrueForAll(IsSqlClientError));
        }

        [Fact]
        public void FillAdapterAsync_ShowsTheLoadingPanelOverTheControl_ThenHidesItAndShowsTheError()
        {
            Panel control = new Panel { Size = new Size(400, 300) };
            new Form().Controls.Add(control);
            // A handle, as a shown control has: the worker's hide is then marshalled to this thread.
            Assert.NotEqual(IntPtr.Zero, control.Handle);
            SqlDataAdapter adapter = new SqlDataAdapter(new SqlCommand("select 1"));
            LoadingPanel panel = null;

            List<string> shown = Dialogs.Closing(() =>
            {
                // The loading panel is kept in control.Tag and centred: the control's centre (200,
                // 150) minus half the size of the panel's first child.
                Environment().fillAdapterAsync(adapter, new DataSet(), true, control, data => { });
                panel = Assert.IsType<LoadingPanel>(control.Tag);
                Assert.Same(control, panel.Parent);
                Assert.Equal(new Point(200 - panel.Controls[0].Width / 2, 150 - panel.Controls[0].Height / 2), panel.Location);
                // Dialogs.Pump keeps processing messages until the worker's hide, marshalled to
                // this thread, has disposed the panel.
                Assert.True(Dialogs.Pump(() => panel.IsDisposed));
            }, 1);

            Assert.Single(shown);
            Assert.True(panel.IsDisposed);
        }
    }
}
