/*
 * Supplies rich-edit commands, substituting custom ones for opening and saving documents and
 * passing every other command id to the factory it wraps. The isBatch flag given at construction
 * is forwarded to the open and save-as commands. The open command asks for a file with a standard
 * open dialog, picks a DevExpress document format from the file's extension and loads the file
 * into the control. Its failures are shown to the user in a message box instead of being thrown.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Commands;
using DevExpress.XtraRichEdit.Services;
using GardeZo;

namespace TM3SharedData
{
    public class CustomRichEditCommandFactoryService : IRichEditCommandFactoryService
    {
        /// <summary>
        /// The wrapped factory, which builds every command not replaced in CreateCommand.
        /// </summary>
        readonly IRichEditCommandFactoryService service;
        readonly RichEditControl control;
        bool isBatch;

        /// <summary>
        /// The control is handed to each custom command and the service answers every other id, so
        /// CreateCommand relies on both.
        /// </summary>
        public CustomRichEditCommandFactoryService(RichEditControl control, IRichEditCommandFactoryService service, bool isBatch)
        {
            Guard.ArgumentNotNull(control, "control");
            Guard.ArgumentNotNull(service, "service");
            this.control = control;
            this.service = service;
            this.isBatch = isBatch;
        }
        /// <summary>
        /// Only FileOpen, FileSaveAs and FileSave are replaced, and FileSave gets no isBatch flag.
        /// A new command object is created on each call.
        /// </summary>
        public RichEditCommand CreateCommand(RichEditCommandId id)
        {
            if (id == RichEditCommandId.FileOpen)
            {
                return new CustomLoadDocumentCommand(control, isBatch);
            }
            else if (id == RichEditCommandId.FileSaveAs)
                return new CustomSaveDocumentAsCommand(control, isBatch);
            else if (id == RichEditCommandId.FileSave)
                return new CustomSaveDocumentCommand(control);

            return service.CreateCommand(id);
        }
    }

    /// <summary>
    /// Open-file command that replaces the editor's own loading with a dialog whose file types
    /// depend on isBatch.
    /// </summary>
    class CustomLoadDocumentCommand : LoadDocumentCommand
    {
        RichEditControl rec;
        bool isBatch;

        public CustomLoadDocumentCommand(RichEditControl control, bool isBatch) : base(control)
        {
            rec = control;
            this.isBatch = isBatch;
        }
        /// <summary>
        /// Runs when the open command executes: shows the dialog, and on OK loads the file with a
        /// format chosen from its extension; on Cancel the document is left as it was.
        /// </summary>
        protected override void ExecuteCore()
        {
            try
            {
                using (OpenFileDialog dlg = new OpenFileDialog())
                {
                    // The two filter strings list the same types and differ only in which of the
                    // two program types comes first; the dialog preselects the first entry, so
                    // batch mode opens on *.tmb.
                    if (isBatch == true)
                    {
                        dlg.Filter = "TextMaster Batch (*.tmb)|*.tmb|TextMaster Query (*.tmq)|*.tmq|All Supported Files (*.tmq,*.tmb)|*.tmq;*.tmb|Word Document (*.docx)|*.docx|Rich Text Format (*.rtf) |*.rtf|Text Files (*.txt)|*.txt|HyperText Markup Language Format (*.htm;*.html)|*.htm;*.html|Web Archive, single file (*.mht)|*.mht|Word 97-2003 Document (*.doc)|*.doc|OpenDocument Text Document (*.odt)|*.odt|Word XML Document (*.xml)|*.xml|All Files (*.*)|*.*";
                    }
                    else
                    {
                        dlg.Filter = "TextMaster Query (*.tmq)|*.tmq|TextMaster Batch (*.tmb)|*.tmb|All Supported Files (*.tmq,*.tmb)|*.tmq;*.tmb|Word Document (*.docx)|*.docx|Rich Text Format (*.rtf) |*.rtf|Text Files (*.txt)|*.txt|HyperText Markup Language Format (*.htm;*.html)|*.htm;*.html|Web Archive, single file (*.mht)|*.mht|Word 97-2003 Document (*.doc)|*.doc|OpenDocument Text Document (*.odt)|*.odt|Word XML Document (*.xml)|*.xml|All Files (*.*)|*.*";
                    }
                    dlg.AutoUpgradeEnabled = true;
                    // With AddExtension on, a name typed without an extension is tried with tmb or
                    // tmq to match the mode.
                    if (isBatch == true)
                    {
                        dlg.DefaultExt = "tmb";
                    }
                    else
                    {
                        dlg.DefaultExt = "tmq";
                    }
                    dlg.AddExtension = true;
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        FileInfo fi = new System.IO.FileInfo(dlg.FileName);
                        // Both program file types load as plain text; ToLower makes the check
                        // case-insensitive, so .TMB is treated like .tmb.
                        if (fi.Extension.ToLower () == ".tmb" || fi.Extension.ToLower() == ".tmq")
                        {
                            rec.LoadDocument(fi.FullName, DevExpress.XtraRichEdit.DocumentFormat.PlainText);
                        }
                        else
                        {
                            // This switch also compares without case; any other extension, as the
                            // all-files filter gives, loads as plain text.
                            switch (fi.Extension.ToLower())
                            {
                                case ".htm":
                                    {
                                        rec.LoadDocument(fi.FullName, DevExpress.XtraRichEdit.DocumentFormat.Html);
                                        break;
                                    }
                                case ".html":
                                    {
                                        rec.LoadDocument(fi.FullName, DevExpress.XtraRichEdit.DocumentFormat.Html);
                                        break;
                                    }
                                case ".rtf":
                                    {
                                        rec.LoadDocument(fi.FullName, DevExpress.XtraRichEdit.DocumentFormat.Rtf);
                                        break;
                                    }
                                // .docx maps to OpenXml and .xml to WordML, so an .xml file is
                                // read as a Word XML document, as its filter entry states.
                                case ".docx":
                                    {
                                        rec.LoadDocument(fi.FullName, DevExpress.XtraRichEdit.DocumentFormat.OpenXml);
                                        break;
                                    }
                                case ".doc":
                                    {
                                        rec.LoadDocument(fi.FullName, DevExpress.XtraRichEdit.DocumentFormat.Doc);
                                        break;
                                    }
                                case ".mht":
                                    {
                                        rec.LoadDocument(fi.FullName, DevExpress.XtraRichEdit.DocumentFormat.Mht);
                                        break;
                                    }
                                case ".xml":
                                    {
                                        rec.LoadDocument(fi.FullName, DevExpress.XtraRichEdit.DocumentFormat.WordML);
                                        break;
                                    }
                                case ".odt":
                                    {
                                        rec.LoadDocument(fi.FullName, DevExpress.XtraRichEdit.DocumentFormat.OpenDocument);
                                        break;
                                    }
                                case ".txt":
                                default:
                                    {
                                        rec.LoadDocument(fi.FullName, DevExpress.XtraRichEdit.DocumentFormat.PlainText);
                                        break;
                                    }
                            }
                        }
                    }
                }
            }
            catch (Exception TMPexception)
            {
                // Any failure, from the dialog or from loading, is shown as its message only and
                // not rethrown, so no exception from it reaches the caller.
                XtraMessageBox.Show(TMPexception.Message);
            }
        }
    }

}
