/*
 * Lets the user export a grid view, handed in by the caller, to a file. Each of eight tiles opens
 * a save dialog filtered to one extension and calls the matching GridView export method with the
 * chosen path.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Base;

namespace TM3SharedData
{
    public partial class ChooseExportDialog : XtraForm
    {
        GridView gv = null;
        /// <summary>
        /// The grid view is stored unchecked; a null one fails only when a tile is clicked and the
        /// save dialog returns OK.
        /// </summary>
        public ChooseExportDialog(GridView gv)
        {
            this.gv = gv;
            InitializeComponent();
        }

        /// <summary>
        /// Every handler follows this shape: the using block disposes the dialog, a cancelled
        /// dialog writes nothing, and the form closes whether or not a file was written, so one
        /// click ends the dialog.
        /// </summary>
        private void tileCSV_ItemClick(object sender, TileItemEventArgs e)
        {
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                // The filter offers a single entry, so SaveFileDialog appends .csv when the typed
                // name has no extension (AddExtension defaults to true).
                sfd.Filter = "*.csv|*.csv";
                if (sfd.ShowDialog() == DialogResult.OK)
                    gv.ExportToCsv(sfd.FileName);
            }
            Close();
        }

        private void tileHTML_ItemClick(object sender, TileItemEventArgs e)
        {
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Filter = "*.html|*.html";
                if (sfd.ShowDialog() == DialogResult.OK)
                    gv.ExportToHtml(sfd.FileName);
            }
            Close();
        }

        private void tileMHT_ItemClick(object sender, TileItemEventArgs e)
        {
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Filter = "*.mht|*.mht";
                if (sfd.ShowDialog() == DialogResult.OK)
                    gv.ExportToMht(sfd.FileName);
            }
            Close();
        }

        private void tilePDF_ItemClick(object sender, TileItemEventArgs e)
        {
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Filter = "*.pdf|*.pdf";
                if (sfd.ShowDialog() == DialogResult.OK)
                    gv.ExportToPdf(sfd.FileName);
            }
            Close();
        }

        private void tileRTF_ItemClick(object sender, TileItemEventArgs e)
        {
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Filter = "*.rtf|*.rtf";
                if (sfd.ShowDialog() == DialogResult.OK)
                    gv.ExportToRtf(sfd.FileName);
            }
            Close();
        }

        private void tileTEXT_ItemClick(object sender, TileItemEventArgs e)
        {
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Filter = "*.txt|*.txt";
                if (sfd.ShowDialog() == DialogResult.OK)
                    gv.ExportToText(sfd.FileName);
            }
            Close();
        }

        private void tileXLS_ItemClick(object sender, TileItemEventArgs e)
        {
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Filter = "*.xls|*.xls";
                if (sfd.ShowDialog() == DialogResult.OK)
                    gv.ExportToXls(sfd.FileName);
            }
            Close();
        }

        /// <summary>
        /// XLSX uses the same pattern; the export method called, not the extension typed, decides
        /// the file's format.
        /// </summary>
        private void tileXLSX_ItemClick(object sender, TileItemEventArgs e)
        {
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Filter = "*.xlsx|*.xlsx";
                if (sfd.ShowDialog() == DialogResult.OK)
                    gv.ExportToXlsx(sfd.FileName);
            }
            Close();
        }

    }
}
