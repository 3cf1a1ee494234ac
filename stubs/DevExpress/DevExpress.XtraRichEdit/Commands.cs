// Stand-in for DevExpress's XtraRichEdit.Commands (DevExpress is not served here): the editor's file
// commands that TM3SharedData derives from. Execute runs ExecuteCore; the built-in commands ask for a
// file with the WinForms dialogs and load or save it in the format its extension names.
using System.Windows.Forms;

namespace DevExpress.XtraRichEdit.Commands
{
    public enum RichEditCommandId { FileOpen, FileSave, FileSaveAs }

    public abstract class RichEditCommand
    {
        protected RichEditCommand(RichEditControl control) { Control = control; }
        public RichEditControl Control { get; }
        public void Execute() { ExecuteCore(); }
        protected abstract void ExecuteCore();
    }

    public class LoadDocumentCommand : RichEditCommand
    {
        public LoadDocumentCommand(RichEditControl control) : base(control) { }
        protected override void ExecuteCore()
        {
            using (OpenFileDialog dlg = new OpenFileDialog { Filter = DocumentFormats.Filter })
                if (dlg.ShowDialog() == DialogResult.OK)
                    Control.LoadDocument(dlg.FileName, DocumentFormats.FromExtension(dlg.FileName));
        }
    }

    /// <summary>Saves to the current file in the format its extension names.</summary>
    public class SaveDocumentCommand : RichEditCommand
    {
        public SaveDocumentCommand(RichEditControl control) : base(control) { }
        protected override void ExecuteCore()
        {
            string fileName = Control.Options.DocumentSaveOptions.CurrentFileName;
            Control.SaveDocument(fileName, DocumentFormats.FromExtension(fileName));
        }
    }

    public class SaveDocumentAsCommand : RichEditCommand
    {
        public SaveDocumentAsCommand(RichEditControl control) : base(control) { }
        protected override void ExecuteCore()
        {
            using (SaveFileDialog dlg = new SaveFileDialog { Filter = DocumentFormats.Filter })
                if (dlg.ShowDialog() == DialogResult.OK)
                    Control.SaveDocument(dlg.FileName, DocumentFormats.FromExtension(dlg.FileName));
        }
    }
}
