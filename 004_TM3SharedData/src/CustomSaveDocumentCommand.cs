/*
 * Saves the document in place when the control already holds a file name that is not blank, and
 * otherwise runs the control's Save As command, so the user is asked for a path. An exception from
 * either path is shown in a message box.
 */
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Commands;
using System;

namespace TM3SharedData
{
    public class CustomSaveDocumentCommand : SaveDocumentCommand
    {
        RichEditControl rec;
        public CustomSaveDocumentCommand(RichEditControl control) :
        base(control)
        {
            rec = control;
        }
        protected override void ExecuteCore()
        {
            try
            {
                // A name that is null, empty or only whitespace counts as never saved.
                if (rec.Options.DocumentSaveOptions.CurrentFileName != null && String.IsNullOrEmpty(rec.Options.DocumentSaveOptions.CurrentFileName.Trim()) == false)
                {
                    base.ExecuteCore();
                }
                else
                {
                    rec.CreateCommand(RichEditCommandId.FileSaveAs).Execute();
                }
            }
            catch (Exception ex)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show(ex.Message); 
            }
        }
    }
}
