// Stand-in for DevExpress's XtraRichEdit.API.Native (DevExpress is not served here): the document of
// a RichEditControl over its RichTextBox, with only the members that TM3SharedData calls. Positions
// are character offsets into the control's Text; searches run on that text (from any thread), and
// fonts and highlight colours are set on the RichTextBox's selection, which is put back afterwards.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DevExpress.XtraRichEdit.API.Native
{
    [Flags]
    public enum SearchOptions { None = 0, CaseSensitive = 1, WholeWord = 2 }

    public class DocumentPosition
    {
        readonly int offset;
        internal DocumentPosition(int offset) { this.offset = offset; }
        public int ToInt() { return offset; }
    }

    public class DocumentRange
    {
        internal DocumentRange(int start, int length)
        {
            Start = new DocumentPosition(start);
            End = new DocumentPosition(start + length);
            Length = length;
        }
        public DocumentPosition Start { get; }
        public DocumentPosition End { get; }
        public int Length { get; }
    }

    public class SyntaxHighlightProperties
    {
        public Color? ForeColor { get; set; }
    }

    public class SyntaxHighlightToken
    {
        public SyntaxHighlightToken(int start, int length, SyntaxHighlightProperties properties)
        {
            Start = start;
            Length = length;
            Properties = properties;
        }
        public int Start { get; }
        public int Length { get; }
        public int End { get { return Start + Length; } }
        public SyntaxHighlightProperties Properties { get; }
    }

    /// <summary>Font of the document's default text or of one range; each set applies at once.</summary>
    public class CharacterProperties
    {
        readonly Func<Font> current;
        readonly Action<Font> apply;
        internal CharacterProperties(Func<Font> current, Action<Font> apply)
        {
            this.current = current;
            this.apply = apply;
        }
        public string FontName
        {
            get { Font font = current(); return font.OriginalFontName ?? font.Name; }
            set { apply(new Font(value, current().Size)); }
        }
        public float? FontSize
        {
            get { return current().Size; }
            set { apply(new Font(FontName, value.Value)); }
        }
    }

    public class Document
    {
        readonly RichEditControl control;
        readonly RichTextBox box;

        internal Document(RichEditControl control, RichTextBox box)
        {
            this.control = control;
            this.box = box;
            // The control's font is the box's ambient font: it sets the font of all the text.
            DefaultCharacterProperties = new CharacterProperties(() => control.Font, font => Format(() => control.Font = font));
        }

        public DocumentRange Range { get { return new DocumentRange(0, control.Text.Length); } }
        public CharacterProperties DefaultCharacterProperties { get; }

        public CharacterProperties BeginUpdateCharacters(DocumentRange range)
        {
            Font font = null;
            return new CharacterProperties(
                () => { Format(() => { box.Select(range.Start.ToInt(), range.Length); font = box.SelectionFont; }); return font ?? box.Font; },
                value => Format(() => { box.Select(range.Start.ToInt(), range.Length); box.SelectionFont = value; }));
        }

        public DocumentRange[] FindAll(string text, SearchOptions options)
        {
            string pattern = Regex.Escape(text);
            if ((options & SearchOptions.WholeWord) != 0)
                pattern = @"(?<!\w)" + pattern + @"(?!\w)";
            return FindAll(new Regex(pattern, (options & SearchOptions.CaseSensitive) != 0 ? RegexOptions.None : RegexOptions.IgnoreCase));
        }

        public DocumentRange[] FindAll(Regex regex)
        {
            return regex.Matches(control.Text).Cast<Match>().Select(m => new DocumentRange(m.Index, m.Length)).ToArray();
        }

        /// <summary>Colours each token's text with its ForeColor; tokens without one keep their colour.</summary>
        public void ApplySyntaxHighlight(List<SyntaxHighlightToken> tokens)
        {
            Format(() =>
            {
                foreach (SyntaxHighlightToken token in tokens)
                {
                    int end = Math.Min(token.End, box.TextLength);
                    if (token.Properties.ForeColor == null || end <= token.Start)
                        continue;
                    box.Select(token.Start, end - token.Start);
                    box.SelectionColor = token.Properties.ForeColor.Value;
                }
            });
        }

        /// <summary>Runs a formatting change on the control's thread, keeping the selection and
        /// telling the control that its text did not change.</summary>
        void Format(Action change)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(new Action(() => Format(change)));
                return;
            }
            int start = box.SelectionStart, length = box.SelectionLength;
            control.Formatting = true;
            try
            {
                change();
            }
            finally
            {
                box.Select(start, length);
                control.Formatting = false;
            }
        }
    }
}
