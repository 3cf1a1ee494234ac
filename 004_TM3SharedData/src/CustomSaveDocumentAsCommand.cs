/*
 * Shows a save dialog for the rich edit control and writes the document in the format that matches
 * the extension of the chosen file. The batch flag, set once at construction, decides only which
 * filter is listed first and which extension is the default. After a successful write, the
 * control's Modified flag is cleared so it no longer reports unsaved changes. Cancelling the
 * dialog writes nothing and leaves that flag as it was. Any exception from the dialog or from the
 * save is caught, and its message is shown in a message box instead of being thrown on.
 */
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Commands;
using System;
using System.IO;
using System.Windows.Forms;

namespace TM3SharedData
{
    public class CustomSaveDocumentAsCommand : SaveDocumentAsCommand
    {

        /// <summary>
        /// The same control that is passed to the base constructor, kept so that ExecuteCore can
        /// save through it directly.
        /// </summary>
        RichEditControl rec;
        /// <summary>
        /// Chooses .tmb over .tmq for both the first filter and the default extension; it cannot
        /// change after construction.
        /// </summary>
        private bool isBatch;
        public CustomSaveDocumentAsCommand(RichEditControl control, bool isBatch) : base(control) {
            rec = control;
            this.isBatch = isBatch;
        }


        protected override void ExecuteCore()
        {
            try
            {
                using (SaveFileDialog sfd = new SaveFileDialog())
                {
                    if (isBatch == true)
                    {
                        // The first filter is the one selected when the dialog opens, so batch
                        // mode lists the batch type first and query mode lists the query type
                        // first.
                        sfd.Filter = "TextMaster Batch (*.tmb)|*.tmb|TextMaster Query (*.tmq)|*.tmq|Word Document (*.docx)|*.docx|Rich Text Format (*.rtf) |*.rtf|Text Files (*.txt)|*.txt|HyperText Markup Language Format (*.htm;*.html)|*.htm;*.html|Web Archive, single file (*.mht)|*.mht|Word 97-2003 Document (*.doc)|*.doc|OpenDocument Text Document (*.odt)|*.odt|Word XML Document (*.xml)|*.xml|All Files (*.*)|*.*";
                    }
                    else
                    {
                        sfd.Filter = "TextMaster Query (*.tmq)|*.tmq|TextMaster Batch (*.tmb)|*.tmb|Word Document (*.docx)|*.docx|Rich Text Format (*.rtf) |*.rtf|Text Files (*.txt)|*.txt|HyperText Markup Language Format (*.htm;*.html)|*.htm;*.html|Web Archive, single file (*.mht)|*.mht|Word 97-2003 Document (*.doc)|*.doc|OpenDocument Text Document (*.odt)|*.odt|Word XML Document (*.xml)|*.xml|All Files (*.*)|*.*";
                    }
                    // With AddExtension on, a name typed without an extension gets one appended,
                    // so "report" becomes "report.tmb" in batch mode while the first filter is
                    // still selected.
                    sfd.AddExtension = true;
                    // Lets the dialog use the newer system style where the operating system
                    // supports it.
                    sfd.AutoUpgradeEnabled = true;
                    if (isBatch == true)
                    {
                        sfd.DefaultExt = "tmb";
                    }
                    else
                    {
                        sfd.DefaultExt = "tmq";
                    }
                    if (sfd.ShowDialog() == DialogResult.OK)
                    {
                        // FileInfo is used to read the extension, which includes its leading dot,
                        // and to pass the full path on to the save calls.
                        FileInfo fi = new System.IO.FileInfo(sfd.FileName);
                        // The tool's own file types are written as plain text. The switch below is
                        // skipped for them, so they are saved once only.
                        if (fi.Extension.ToLower() == ".tmq" || fi.Extension.ToLower() == ".tmb")
                        {
                            rec.SaveDocument(sfd.FileName, DevExpress.XtraRichEdit.DocumentFormat.PlainText);
                            rec.Modified = false;
                        }
                        // Extensions are compared without case. Any other extension, as the
                        // all-files filter allows, is written as plain text.
                        else switch (fi.Extension.ToLower())
                        {
                            // Both .htm and .html are saved as HTML; every branch saves first and
                            // clears Modified only if the save returned without throwing.
                            case ".htm":
                                {
                                    rec.SaveDocument(fi.FullName, DevExpress.XtraRichEdit.DocumentFormat.Html);
                                    rec.Modified = false;
                                    break;
                                }
                            case ".html":
                                {
                                    rec.SaveDocument(fi.FullName, DevExpress.XtraRichEdit.DocumentFormat.Html);
                                    rec.Modified = false;
                                    break;
                                }
                            case ".rtf":
                                {
                                    rec.SaveDocument(fi.FullName, DevExpress.XtraRichEdit.DocumentFormat.Rtf);
                                    rec.Modified = false;
                                    break;
                                }
                            case ".docx":
                                {
                                    // Docx is written through the OpenXml format of the library.
                                    rec.SaveDocument(fi.FullName, DevExpress.XtraRichEdit.DocumentFormat.OpenXml);
                                    rec.Modified = false;
                                    break;
                                }
                            case ".doc":
                                {
                                    rec.SaveDocument(fi.FullName, DevExpress.XtraRichEdit.DocumentFormat.Doc);
                                    rec.Modified = false;
                                    break;
                                }
                            case ".mht":
                                {
                                    rec.SaveDocument(fi.FullName, DevExpress.XtraRichEdit.DocumentFormat.Mht);
                                    rec.Modified = false;
                                    break;
                                }
                            case ".xml":
                                {
                                    // An .xml name is saved as WordML, the Word XML document
                                    // format, and not as arbitrary XML.
                                    rec.SaveDocument(fi.FullName, DevExpress.XtraRichEdit.DocumentFormat.WordML);
                                    rec.Modified = false;
                                    break;
                                }
                            case ".odt":
                                {
                                    rec.SaveDocument(fi.FullName, DevExpress.XtraRichEdit.DocumentFormat.OpenDocument);
                                    rec.Modified = false; 
                                    break;
                                }
                            // An unknown extension such as "notes.sql" reaches the default branch
                            // together with .txt.
                            case ".txt":
                            default:
                                {
                                    rec.SaveDocument(fi.FullName, DevExpress.XtraRichEdit.DocumentFormat.PlainText);
                                    rec.Modified = false;
                                    break;
                                }
                        }
                        
                    }
                }
            }
            catch (Exception ex)
            {
                // When the save throws, for example because the target is locked, the line that
                // clears Modified is never reached, so the document still counts as changed.
                DevExpress.XtraEditors.XtraMessageBox.Show(ex.Message);
            }
        }
        
    }
}
