// Stand-in for DevExpress's XtraRichEdit.Services (DevExpress is not served here): the two services
// that TM3SharedData replaces on a RichEditControl, and the control's own command factory, which
// makes the built-in file commands.
using System;
using DevExpress.XtraRichEdit.Commands;

namespace DevExpress.XtraRichEdit.Services
{
    public interface IRichEditCommandFactoryService
    {
        RichEditCommand CreateCommand(RichEditCommandId id);
    }

    public interface ISyntaxHighlightService
    {
        void Execute();
        void ForceExecute();
    }

    class RichEditCommandFactoryService : IRichEditCommandFactoryService
    {
        readonly RichEditControl control;
        public RichEditCommandFactoryService(RichEditControl control) { this.control = control; }

        public RichEditCommand CreateCommand(RichEditCommandId id)
        {
            switch (id)
            {
                case RichEditCommandId.FileOpen: return new LoadDocumentCommand(control);
                case RichEditCommandId.FileSave: return new SaveDocumentCommand(control);
                case RichEditCommandId.FileSaveAs: return new SaveDocumentAsCommand(control);
                default: throw new ArgumentOutOfRangeException(nameof(id));
            }
        }
    }
}
