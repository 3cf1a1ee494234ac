// Stand-in for DevExpress's XtraRichEdit RichEditControl (DevExpress is not served here): a Control
// hosting a WinForms RichTextBox, with only the members that TM3SharedData calls. It loads and saves
// every DocumentFormat through DocumentFormats, keeps its services in a dictionary by type, and runs
// the syntax highlight service each time the text changes.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Commands;
using DevExpress.XtraRichEdit.Services;

namespace DevExpress.XtraRichEdit
{
    public enum DocumentFormat { Undefined, PlainText, Rtf, Html, OpenXml, Mht, WordML, OpenDocument, Doc }

    public class DocumentSaveOptions
    {
        public string CurrentFileName { get; set; }
    }

    public class RichEditControlOptions
    {
        public DocumentSaveOptions DocumentSaveOptions { get; } = new DocumentSaveOptions();
    }

    public class RichEditControl : Control
    {
        readonly RichTextBox box = new RichTextBox { Dock = DockStyle.Fill };
        readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
        // Set while colours or fonts are applied, so that their changes neither mark the document
        // modified nor start another highlighting pass.
        internal bool Formatting;

        public RichEditControl()
        {
            Document = new Document(this, box);
            services[typeof(IRichEditCommandFactoryService)] = new RichEditCommandFactoryService(this);
            box.TextChanged += (s, e) =>
            {
                if (Formatting)
                    return;
                Modified = true;
                GetService<ISyntaxHighlightService>()?.Execute();
            };
            Controls.Add(box);
        }

        public Document Document { get; }
        public RichEditControlOptions Options { get; } = new RichEditControlOptions();
        public bool Modified { get; set; }
        public event EventHandler DocumentLoaded;

        /// <summary>The document's plain text; read on the control's thread when called from another.</summary>
        public override string Text
        {
            get { return InvokeRequired ? (string)Invoke(new Func<string>(() => box.Text)) : box.Text; }
            set { box.Text = value; }
        }

        public T GetService<T>() where T : class
        {
            return services.TryGetValue(typeof(T), out object service) ? (T)service : null;
        }

        public void ReplaceService<T>(T service) where T : class
        {
            services[typeof(T)] = service;
        }

        public RichEditCommand CreateCommand(RichEditCommandId id)
        {
            return GetService<IRichEditCommandFactoryService>().CreateCommand(id);
        }

        public void LoadDocument(string fileName, DocumentFormat format)
        {
            DocumentFormats.Load(box, fileName, format);
            Options.DocumentSaveOptions.CurrentFileName = fileName;
            Modified = false;
            DocumentLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void SaveDocument(string fileName, DocumentFormat format)
        {
            DocumentFormats.Save(box, fileName, format);
            Options.DocumentSaveOptions.CurrentFileName = fileName;
            Modified = false;
        }
    }
}
