/*
 * Tests four shared helpers, each in its own temporary folder. AnySplitFile plans part files in
 * ResultFiles with LoadResultsTable, writes them with Execute and removes them with
 * DeleteComponents; the split tests always plan first and read names and sizes from that table.
 * TMMostRecentItemsList keeps a newest-first history in an RTF file. GridHelper reads rows and the
 * focused row from a grid. WaitDialog lays a LoadingPanel over a control and keeps it in the
 * control's Tag.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Xunit;

namespace TM3SharedData.Tests
{
    public class SharedDataTests : IDisposable
    {
        /// <summary>
        /// A fresh folder for each test instance, so part files and history files never collide.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "tm3-" + Guid.NewGuid().ToString("N"));

        public SharedDataTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // Recursive, so part files a failing test left behind are removed too.
            Directory.Delete(folder, true);
        }

        private string File(string name, string text)
        {
            string path = Path.Combine(folder, name);
            // Fully qualified because the File method here hides the System.IO.File class.
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void SplitFile_ByNumberOfFiles_WritesTheParts_AndDeletesThem()
        {
            // Count is the number of parts here, and StartsWith is the prefix of each part's name.
            AnySplitFile split = new AnySplitFile(File("data.txt", "0123456789"), false) { Count = 3, StartsWith = "q" };

            split.LoadResultsTable();
            // Names are prefix_index(total).txt in the source's folder, and they are planned
            // before anything is written.
            Assert.Equal(new[] { folder + "\\q_1(3).txt", folder + "\\q_2(3).txt", folder + "\\q_3(3).txt" }, split.ResultFiles.Rows.Cast<DataRow>().Select(r => r["FileName"]));
            split.Execute();
            // Ten bytes in 3 parts: 10 / 3 rounded up is 4, so the parts hold 4, 4 and the last 2
            // bytes.
            Assert.Equal("0123", System.IO.File.ReadAllText(Path.Combine(folder, "q_1(3).txt")));
            Assert.Equal("4567", System.IO.File.ReadAllText(Path.Combine(folder, "q_2(3).txt")));
            Assert.Equal("89", System.IO.File.ReadAllText(Path.Combine(folder, "q_3(3).txt")));

            split.DeleteComponents();
            // Only the source file remains, and the planned table is emptied as well.
            Assert.Equal(new[] { "data.txt" }, Directory.GetFiles(folder).Select(Path.GetFileName));
            Assert.Empty(split.ResultFiles.Rows);
        }

        [Fact]
        public void SplitFile_BySize_PaddedNames_AndCountOfOneKeepsTheTable()
        {
            // With CountIsNoFiles false, Count is bytes per part: 10 bytes in 4-byte parts give 4,
            // 4 and 2, stored as strings.
            AnySplitFile split = new AnySplitFile(File("data.txt", "0123456789"), false) { Count = 4, CountIsNoFiles = false, StartsWith = "s" };
            split.LoadResultsTable();
            Assert.Equal(new[] { "4", "4", "2" }, split.ResultFiles.Rows.Cast<DataRow>().Select(r => r["NoBytes"]));

            split.Count = 1;
            // A Count of 1 leaves the planned table as it was: still the three rows from above,
            // not ten one-byte parts.
            split.LoadResultsTable();
            Assert.Equal(3, split.ResultFiles.Rows.Count);

            split = new AnySplitFile(File("twelve.txt", "abcdefghijkl"), false) { Count = 12, StartsWith = "p" };
            split.LoadResultsTable();
            // With 12 parts the index is written with two digits, 01 to 12.
            Assert.Equal(folder + "\\p_01(12).txt", split.ResultFiles.Rows[0]["FileName"]);
            Assert.Equal(folder + "\\p_12(12).txt", split.ResultFiles.Rows[11]["FileName"]);
        }

        // Mono's RichTextBox reads an RTF file's last paragraph mark as one more, empty line.
        private static string[] Items(System.Collections.Generic.IEnumerable<string> lines)
        {
            string[] items = lines.ToArray();
            // Only one trailing empty entry is dropped; empty entries anywhere else stay.
            return items.Length > 0 && items[items.Length - 1] == "" ? items.Take(items.Length - 1).ToArray() : items;
        }

        [Fact]
        public void RecentItems_NewestFirst_RepeatsMoveUp_UpToHistoryLength()
        {
            string path = Path.Combine(folder, "recent.rtf");
            TMMostRecentItemsList recent = new TMMostRecentItemsList { HistoryLength = 3 };
            foreach (string query in new[] { "select a", "select b", "select c", "select d" })
                recent.Update(path, query);
            // Four queries with a history of 3: newest first, and the oldest, "select a", is
            // dropped.
            Assert.Equal(new[] { "select d", "select c", "select b" }, Items(recent.Retrieve(path).Lines));

            recent.Update(path, " SELECT D ");
            // The repeat matches "select d" ignoring case and outer spaces, replaces it with its
            // trimmed text and moves it to the top instead of adding a line; Retrieve with no path
            // uses the path given before.
            Assert.Equal(new[] { "SELECT D", "select c", "select b" }, Items(recent.Retrieve().Lines));
            recent.Update("select b");
            // Update with no path also uses the path given before; "select b" rises from third to
            // first, and GetaAllData returns the items as rows of a Name column.
            Assert.Equal(new[] { "select b", "SELECT D", "select c" }, Items(recent.GetaAllData(path).Rows.Cast<DataRow>().Select(r => (string)r["Name"])));

            // Room for more items than there are: only the items come back.
            recent = new TMMostRecentItemsList();
            foreach (string query in new[] { "one", "two", "three" })
                recent.Update(Path.Combine(folder, "roomy.rtf"), query);
            // The default history has room for more than three, yet only the three stored items
            // come back, newest first.
            Assert.Equal(new[] { "three", "two", "one" }, Items(recent.GetaAllData().Rows.Cast<DataRow>().Select(r => (string)r["Name"])));
        }

        private static GridControl Grid()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Name");
            foreach (string name in new[] { "Ann", "Bob", "Cid" })
                table.Rows.Add(name);
            return new GridControl { DataSource = table };
        }

        [Fact]
        public void GridHelper_ReadsDataRowsAndTheFocusedRow()
        {
            GridControl grid = Grid();
            GridView view = (GridView)grid.DefaultView;

            Assert.Equal(((DataTable)grid.DataSource).Rows.Cast<DataRow>(), GridHelper.getDataRows(grid));
            view.FocusedRowHandle = 2;
            Assert.Equal("Cid", GridHelper.getFocusedRow(grid)["Name"]);
            // The grid's first child is a DataGridView whose current row follows the focused row
            // handle.
            Assert.Equal(2, ((DataGridView)grid.Controls[0]).CurrentRow.Index);
            Assert.False(GridHelper.isFocusedRowNewRow(grid));
            view.FocusedRowHandle = GridControl.NewItemRowHandle;
            // The new-item row handle counts as the new row, while row 2 did not.
            Assert.True(GridHelper.isFocusedRowNewRow(grid));

            // A null grid gives null rather than throwing.
            Assert.Null(GridHelper.getDataRows(null));
            Assert.Null(GridHelper.getFocusedRow(null));
        }

        [Fact]
        public void WaitDialog_ShowsCentredOverTheControl_FollowsIt_AndHides()
        {
            Panel control = new Panel { Size = new Size(400, 300) };
            using (Form form = new Form { ClientSize = new Size(800, 600) })
            {
                form.Controls.Add(control);
                form.Show();

                WaitDialog.ShowWaitForm(control);
                // The panel is kept in the control's Tag, where Show and Hide find it again.
                LoadingPanel panel = Assert.IsType<LoadingPanel>(control.Tag);
                Size shown = panel.Controls[0].Size;
                Assert.Same(control, panel.Parent);
                Assert.True(panel.Visible);
                // Centred on the inner control's size, not the panel's: a 400 by 300 control has
                // its middle at (200, 150), less half that size.
                Assert.Equal(new Point(200 - shown.Width / 2, 150 - shown.Height / 2), panel.Location);

                control.Size = new Size(600, 500);
                // The panel follows a resize: at 600 by 500 the middle moves to (300, 250).
                Assert.Equal(new Point(300 - shown.Width / 2, 250 - shown.Height / 2), panel.Location);
                WaitDialog.ShowWaitForm(control);
                // Showing again reuses the panel in Tag rather than making a second one.
                Assert.Same(panel, control.Tag);

                WaitDialog.HideWaitForm(control);
                Assert.Null(control.Tag);
                // Hiding disposes the panel and clears Tag.
                Assert.True(panel.IsDisposed);

                control.Tag = "in use";
                WaitDialog.ShowWaitForm(control);
                WaitDialog.HideWaitForm(control);
                // When Tag already holds something other than a panel, Show and Hide leave it
                // untouched.
                Assert.Equal("in use", control.Tag);
            }
        }
    }
}
