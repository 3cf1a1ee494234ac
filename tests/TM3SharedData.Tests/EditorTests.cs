/*
 * Hosts a RichEditControl on a shown form with the custom command factory installed, then checks
 * the editor features built on it. These are the export dialog's eight format tiles, Save and Save
 * As choosing the format by extension, Open reading files back, the SQL syntax colouring service
 * and the Consolas 10 font constraint. File dialogs are answered with a path through
 * Dialogs.Answering, and each test writes into its own temporary folder, which Dispose removes.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Commands;
using DevExpress.XtraRichEdit.Services;
using NPOI.SS.UserModel;
using Xunit;

namespace TM3SharedData.Tests
{
    public class EditorTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets a fresh folder and form.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "tm3-" + Guid.NewGuid().ToString("N"));
        private readonly Form form = new Form { ClientSize = new Size(600, 400) };
        private readonly RichEditControl rec = new RichEditControl { Dock = DockStyle.Fill };

        public EditorTests()
        {
            Directory.CreateDirectory(folder);
            form.Controls.Add(rec);
            form.Show();
            // The custom factory wraps the control's existing factory, so it must be fetched
            // before ReplaceService swaps it out.
            rec.ReplaceService<IRichEditCommandFactoryService>(new CustomRichEditCommandFactoryService(rec, rec.GetService<IRichEditCommandFactoryService>(), false));
        }

        public void Dispose()
        {
            form.Dispose();
            Directory.Delete(folder, true);
        }

        private string Path_(string name)
        {
            return Path.Combine(folder, name);
        }

        private static string Head(string path, int length)
        {
            // Decodes the file's first bytes as UTF-8 so formats can be recognised by their
            // opening signature, such as "PK" for zip-based documents.
            return Encoding.UTF8.GetString(File.ReadAllBytes(path).Take(length).ToArray());
        }

        [Fact]
        public void ExportDialog_EachTileWritesItsFormat()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("City");
            table.Rows.Add("Ann", "Oslo");
            GridView view = (GridView)new GridControl { DataSource = table }.DefaultView;

            foreach (string extension in new[] { "csv", "html", "mht", "pdf", "rtf", "txt", "xls", "xlsx" })
            {
                string path = Path_("grid." + extension);
                using (ChooseExportDialog dialog = new ChooseExportDialog(view))
                {
                    // ShowDialog blocks, so the tile is clicked from the Shown handler once the
                    // dialog is up; its caption is the extension in upper case.
                    dialog.Shown += (s, e) => dialog.Controls[0].Controls.Cast<Button>().Single(tile => tile.Text == (extension == "txt" ? "TXT" : extension.ToUpper())).PerformClick();
                    Dialogs.Answering(path, () => dialog.ShowDialog());
                    Assert.Equal(8, dialog.Controls[0].Controls.Count);
                }
                string text = File.ReadAllText(path);
                switch (extension)
                {
                    case "csv": Assert.StartsWith("Name,City\r\nAnn,Oslo", text); break;
                    case "txt": Assert.StartsWith("Name\tCity\r\nAnn\tOslo", text); break;
                    case "html": Assert.Contains("<td>Oslo</td>", text); break;
                    case "mht": Assert.Contains("multipart/related", text); break;
                    case "pdf": Assert.StartsWith("%PDF", text); break;
                    case "rtf": Assert.StartsWith(@"{\rtf", text); Assert.Contains("Oslo", text); break;
                    default:
                        // xls and xlsx are read back with NPOI; row 1 is the first data row below
                        // the header.
                        using (IWorkbook book = WorkbookFactory.Create(path))
                            Assert.Equal("Oslo", book.GetSheetAt(0).GetRow(1).GetCell(1).StringCellValue);
                        break;
                }
            }
        }

        [Fact]
        public void Save_WithoutAFileAsksForOne_ThenSavesToIt_AsPlainText()
        {
            string path = Path_("query.tmq");
            rec.Text = "select Name from people.csv";

            // With no current file name, FileSave asks for a path and writes plain text for .tmq;
            // it then clears Modified, and the second save writes to the same path without asking.
            Dialogs.Answering(path, () => rec.CreateCommand(RichEditCommandId.FileSave).Execute());
            Assert.Equal("select Name from people.csv", File.ReadAllText(path));
            Assert.False(rec.Modified);

            rec.Text = "select City from people.csv";
            rec.CreateCommand(RichEditCommandId.FileSave).Execute();
            Assert.Equal("select City from people.csv", File.ReadAllText(path));
            Assert.Equal(path, rec.Options.DocumentSaveOptions.CurrentFileName);
        }

        [Fact]
        public void SaveAsAndOpen_UseTheFormatOfTheExtension()
        {
            rec.Text = "select Name from people.csv";
            string[] heads = { "TMQ:select", "RTF:{\\rtf", "tmb:select", "txt:select", "rtf:{\\rtf", "doc:{\\rtf", "htm:<", "html:<", "mht:MIME", "xml:<?xml", "docx:PK", "odt:PK", "sql:select" };
            foreach (string head in heads)
            {
                // Upper-case extensions go to "upper." files to show the extension is matched
                // regardless of case. tmq, tmb, txt and sql save plain text; rtf and doc save RTF;
                // htm and html save HTML; mht saves MIME; docx and odt save zip packages. Each
                // file is cleared and opened again, with TrimEnd absorbing a trailing paragraph.
                string extension = head.Split(':')[0], path = Path_((extension == extension.ToUpper() ? "upper." : "saved.") + extension);
                Dialogs.Answering(path, () => rec.CreateCommand(RichEditCommandId.FileSaveAs).Execute());
                Assert.StartsWith(head.Substring(extension.Length + 1), Head(path, 10));

                rec.Text = "";
                Dialogs.Answering(path, () => rec.CreateCommand(RichEditCommandId.FileOpen).Execute());
                Assert.Equal("select Name from people.csv", rec.Text.TrimEnd());
            }
        }

        private Color ColorAt(string text, string word)
        {
            // Selects one character just inside the word in the inner RichTextBox and returns its
            // colour.
            RichTextBox box = (RichTextBox)rec.Controls[0];
            box.Select(text.IndexOf(word, StringComparison.Ordinal) + 1, 1);
            return box.SelectionColor;
        }

        [Fact]
        public void SyntaxHighlight_ColoursKeywordsFunctionsStringsAndComments()
        {
            const string text = "SELECT Trim(\"from x\") FROM people WHERE a IS NOT NULL -- select all";
            CustomSyntaxHighlightService service = new CustomSyntaxHighlightService(rec.Document, rec);
            rec.ReplaceService<ISyntaxHighlightService>(service);
            rec.Text = text;

            // Highlighting arrives later, so the first check pumps messages until SELECT turns
            // blue. Then the function is magenta and the quoted string red despite its "from".
            // Next, FROM is blue and the plain name black. Finally, NOT is grey and everything
            // after "--" green.
            Assert.True(Dialogs.Pump(() => ColorAt(text, "SELECT").ToArgb() == Color.Blue.ToArgb()));
            Assert.Equal(Color.FromArgb(0xFF, 0x00, 0xFF).ToArgb(), ColorAt(text, "Trim").ToArgb());
            Assert.Equal(Color.Red.ToArgb(), ColorAt(text, "from x").ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), ColorAt(text, "FROM").ToArgb());
            Assert.Equal(Color.Black.ToArgb(), ColorAt(text, "people").ToArgb());
            Assert.Equal(Color.FromArgb(0x80, 0x80, 0x80).ToArgb(), ColorAt(text, "NOT").ToArgb());
            Assert.Equal(Color.Green.ToArgb(), ColorAt(text, "select all").ToArgb());
        }

        [Fact]
        public void FontConstraint_SetsConsolas10_AndAgainOnEachLoad()
        {
            string path = Path_("styled.rtf");
            File.WriteAllText(path, @"{\rtf1{\fonttbl{\f0 Arial;}}\f0\fs40 big text\par}");

            // Set changes the document defaults; loading an RTF in Arial at \fs40 (20 points,
            // since RTF counts half-points) still ends in Consolas 10, so the constraint is
            // applied again on each load.
            SetFontConstraint.Set(rec);
            Assert.Equal("Consolas", rec.Document.DefaultCharacterProperties.FontName);
            Assert.Equal(10f, rec.Document.DefaultCharacterProperties.FontSize);

            rec.LoadDocument(path, DocumentFormat.Rtf);
            RichTextBox box = (RichTextBox)rec.Controls[0];
            box.SelectAll();
            Assert.Equal(10f, box.SelectionFont.Size);
            Assert.Equal("Consolas", box.SelectionFont.OriginalFontName);
        }
    }
}
