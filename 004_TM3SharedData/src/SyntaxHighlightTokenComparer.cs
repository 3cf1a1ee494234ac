/*
 * Orders syntax highlight tokens by their start offset, ascending, so plain-text gaps can be
 * filled between them.
 */
using DevExpress.XtraRichEdit.API.Native;
using System.Collections.Generic;

namespace TM3SharedData
{
    public class SyntaxHighlightTokenComparer : IComparer<SyntaxHighlightToken>
    {
        public int Compare(SyntaxHighlightToken x, SyntaxHighlightToken y)
        {
            return x.Start - y.Start;
        }
    }
}
