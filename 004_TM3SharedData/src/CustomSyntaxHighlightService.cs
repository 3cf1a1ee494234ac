/*
 * Colours a query document in the rich edit control by building a list of coloured spans and
 * applying them as syntax highlighting. ParseTokens finds quoted strings first, then whole-word
 * keywords, functions and grey words, then comments; it skips any match lying inside an earlier
 * span, sorts the spans and fills every gap with black plain-text spans. Execute starts a
 * background waiter thread that runs ExecuteW. ExecuteW, holding a named system mutex, starts a
 * low-priority worker on ExecuteT and waits for it. ExecuteT parses the document, and ApplyTokens
 * hands the result back to the control's UI thread. The static Enabled flag is checked at each
 * stage and turns the whole pipeline off.
 */
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Threading;

namespace TM3SharedData
{
    public class CustomSyntaxHighlightService : ISyntaxHighlightService
    {
        private readonly Document document;
        /// <summary>
        /// Static, so setting it to false stops highlighting in every instance at once.
        /// </summary>
        public static bool Enabled = true;
        /// <summary>
        /// Used to check whether a call must be marshalled to the UI thread and whether the control
        /// is disposed before comments are searched.
        /// </summary>
        private RichEditControl rec;



        private SyntaxHighlightProperties defaultSettings = new SyntaxHighlightProperties() { ForeColor = Color.Black };
        private SyntaxHighlightProperties graySettings = new SyntaxHighlightProperties() { ForeColor = Color.FromArgb(0x80, 0x80, 0x80) };
        private SyntaxHighlightProperties keywordSettings = new SyntaxHighlightProperties() { ForeColor = Color.Blue };
        private SyntaxHighlightProperties stringSettings = new SyntaxHighlightProperties() { ForeColor = Color.Red };
        private SyntaxHighlightProperties functionSettings = new SyntaxHighlightProperties() { ForeColor = Color.FromArgb(0xFF, 0x00, 0xFF) };
        private SyntaxHighlightProperties commentSettings = new SyntaxHighlightProperties() { ForeColor = Color.Green };
        /// <summary>
        /// The order of the lists decides the colour: a word already covered by a token from an
        /// earlier list is skipped, so keywords win over functions, and functions win over grey
        /// words.
        /// </summary>
        private string[] keywords = new string[] { "STRING", "INT", "LONG", "DECIMAL", "DATETIME", "INSERT", "TMDEDUP", "TMFILE", "TMKEEP", "TMVJOIN", "TMHSPLIT", "REPORT", "TOP", "SELECT", "CREATE", "DECLARE", "WHERE", "INTO", "FROM", "TABLE", "USE", "IDENTITY", "ON", "OFF", "WITH", "SET", "ALTER", "END", "BEGIN", "GO", "COMMIT", "RAISERROR", "ROLLBACK", "TRANSACTION", "DELETE", "OFFSET" };
        private string[] functions = new string[] { "round", "Clone", "update", "Compare", "CompareOrdinal", "CompareTo", "Concat", "Copy", "CopyTo", "EndsWith", "Equals", "Format", "IndexOf", "IndexOfAny", "Intern", "IsInterned", "Join", "LastIndexOf", "LastIndexOfAny", "PadLeft", "PadRight", "Remove", "Replace", "Split", "StartsWith", "Substring", "ToCharArray", "ToLower", "ToString", "ToUpper", "Trim", "TrimEnd", "TrimStart", "Contains" };
        private string[] grays = new string[] { "IS", "NOT", "NULL", "||", "&&", "ANY", "BETWEEN", "CROSS", "EXISTS", "IS", "JOIN", "LEFT", "LIKE", "RIGHT" };




        public CustomSyntaxHighlightService(Document document, RichEditControl rec)
        {
            this.document = document;
            this.rec = rec;
        }

        private List<SyntaxHighlightToken> ParseTokens(Document document)
        {
            List<SyntaxHighlightToken> tokens = new List<SyntaxHighlightToken>();

            DocumentRange[] ranges = null;

            // Quote marks are paired in the order they are found, first with second and third with
            // fourth; the integer division drops a last unmatched quote. For example, quotes at
            // offsets 5 and 9 give a token that starts at 5 with length 9 - 5 + 1 = 5, covering
            // both marks.
            ranges = document.FindAll("\"", DevExpress.XtraRichEdit.API.Native.SearchOptions.None);
            for (int i = 0; i < ranges.Length / 2; i++)
            {
                tokens.Add(new SyntaxHighlightToken(ranges[i * 2].Start.ToInt(), ranges[i * 2 + 1].Start.ToInt() - ranges[i * 2].Start.ToInt() + 1, stringSettings));
            }

            for (int i = 0; i < keywords.Length; i++)
            {
                ranges = document.FindAll(keywords[i], DevExpress.XtraRichEdit.API.Native.SearchOptions.WholeWord);
                for (int j = 0; j < ranges.Length; j++)
                {
                    // A match that lies wholly inside an earlier token, such as a keyword in a
                    // quoted string, is not added.
                    if (!IsRangeInTokens(ranges[j], tokens))
                    {
                        tokens.Add(new SyntaxHighlightToken(ranges[j].Start.ToInt(), ranges[j].Length, keywordSettings));
                    }
                }
            }

            for (int i = 0; i < functions.Length; i++)
            {
                ranges = document.FindAll(functions[i], DevExpress.XtraRichEdit.API.Native.SearchOptions.WholeWord);
                for (int j = 0; j < ranges.Length; j++)
                {
                    if (!IsRangeInTokens(ranges[j], tokens))
                    {
                        tokens.Add(new SyntaxHighlightToken(ranges[j].Start.ToInt(), ranges[j].Length, functionSettings));
                    }
                }
            }

            for (int i = 0; i < grays.Length; i++)
            {
                ranges = document.FindAll(grays[i], DevExpress.XtraRichEdit.API.Native.SearchOptions.WholeWord);
                for (int j = 0; j < ranges.Length; j++)
                {
                    if (!IsRangeInTokens(ranges[j], tokens))
                    {
                        tokens.Add(new SyntaxHighlightToken(ranges[j].Start.ToInt(), ranges[j].Length, graySettings));
                    }
                }
            }



            // Comments are searched only while the control exists and is not disposed. An
            // out-of-range error from the regex search is swallowed, so the tokens already found
            // are still applied.
            if (rec != null && rec.IsDisposed == false)
            {
                try
                {
                    // Matches either a block comment from slash-star to star-slash, which may span
                    // lines, or a double dash through to the end of the line.
                    System.Text.RegularExpressions.Regex rxComments = new System.Text.RegularExpressions.Regex(@"(/\*([^*]|[\r\n]|(\*+([^*/]|[\r\n])))*\*+/)|(--.*)");

                    ranges = document.FindAll(rxComments);
                    for (int i = 0; i < ranges.Length; i++)
                    {
                        if (!IsRangeInTokens(ranges[i], tokens))
                        {
                            // Comments override earlier colours: every token with any offset
                            // inside the comment is removed first, so a keyword after "--" ends up
                            // green.
                            CleanoutInternalTokens(ranges[i], tokens);
                            tokens.Add(new SyntaxHighlightToken(ranges[i].Start.ToInt(), ranges[i].Length, commentSettings));
                        }
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                }
            }            
            
            // Tokens were added list by list rather than by position, and AddPlainTextTokens needs
            // them in start order.
            tokens.Sort(new SyntaxHighlightTokenComparer());

            AddPlainTextTokens(tokens);

            return tokens;
        }

        /// <summary>
        /// Removes each token that shares at least one offset with the range, testing the token's
        /// offsets from Start up to but not including End against the range's bounds, both of which
        /// are inclusive.
        /// </summary>
        private void CleanoutInternalTokens(DocumentRange range, List<SyntaxHighlightToken> tokens)
        {
            List<SyntaxHighlightToken> tokensToRemove = new List<SyntaxHighlightToken>();
            foreach (var item in tokens)
            {
                for (int i = item.Start; i < item.End; i++)
                {
                    if (range.Start.ToInt() <= i && i <= range.End.ToInt())
                    {
                        tokensToRemove.Add(item);
                        break;
                    }
                }
            }

            if (tokensToRemove.Count < 1)
            {
                return;
            }
            // Removal happens after the scan because changing the list inside the foreach above
            // would throw.
            foreach (var item in tokensToRemove)
            {
                tokens.Remove(item);
            }
        }

        /// <summary>
        /// Interleaves a default-coloured token before each coloured one and adds one after the
        /// last, so the list covers the document from offset 0 to its end. Tracing coloured tokens
        /// [3,5) and [8,10) in a 12-character document: (0,3) is inserted at index 0; at i=1, (5,3)
        /// is inserted at index 2; finally (10,2) is added.
        /// </summary>
        private void AddPlainTextTokens(List<SyntaxHighlightToken> tokens)
        {
            int count = tokens.Count;

            // With no coloured tokens, one black token spans the whole document.
            if (count == 0)
            {
                tokens.Add(new SyntaxHighlightToken(0, document.Range.End.ToInt(), defaultSettings));
                return;
            }

            tokens.Insert(0, new SyntaxHighlightToken(0, tokens[0].Start, defaultSettings));

            // Each insertion shifts later items by one, so the coloured token that started at
            // index i is at index i*2 when its gap is filled.
            for (int i = 1; i < count; i++)
            {
                tokens.Insert(i * 2, new SyntaxHighlightToken(tokens[i * 2 - 1].End, tokens[i * 2].Start - tokens[i * 2 - 1].End, defaultSettings));
            }

            tokens.Add(new SyntaxHighlightToken(tokens[count * 2 - 1].End, document.Range.End.ToInt() - tokens[count * 2 - 1].End, defaultSettings));
        }

        /// <summary>
        /// True only when the range lies entirely within a single existing token; both ends are
        /// compared inclusively.
        /// </summary>
        private bool IsRangeInTokens(DocumentRange range, List<SyntaxHighlightToken> tokens)
        {
            for (int i = 0; i < tokens.Count; i++)
            {
                if (range.Start.ToInt() >= tokens[i].Start && range.End.ToInt() <= tokens[i].End)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Lets ApplyTokens pass itself to Invoke and run again on the UI thread.
        /// </summary>
        private delegate void DelegateApplyTokens(List<SyntaxHighlightToken> tokens);
        /// <summary>
        /// Goes through the same waiter as any other call, so it is coalesced with passes that are
        /// already pending.
        /// </summary>
        public void ForceExecute()
        {
            Execute();
        }


        /// <summary>
        /// Runs one highlighting pass and blocks until it ends, polling the worker every 250 ms.
        /// The named mutex is requested with initial ownership; if it already exists, WaitOne
        /// blocks until it is released. This serialises passes across instances and any process
        /// that uses the same name.
        /// </summary>
        public void ExecuteW()
        {
            try
            {
                if (!Enabled)
                {
                    return;
                }
                bool createdNew;
                Mutex mutex = null;
                try
                {
                    mutex = new Mutex(true, "UniqueTM3SYNTAXMutex", out createdNew);
                    if (!createdNew)
                    {
                        mutex.WaitOne();
                    }
                    if (passThread != null && passThread.IsAlive)
                    {
                        passThread.Abort();
                    }
                    if (passThread != null && passThread.IsAlive)
                    {
                        passThread.Interrupt();
                    }
                    if (passThread != null && passThread.IsAlive)
                    {
                        return;
                    }

                    while (passThread != null && passThread.IsAlive)
                    {
                        Thread.Sleep(250);
                    }

                    // A background thread does not keep the process alive on exit, and the lowest
                    // priority lets the UI thread run ahead of parsing.
                    passThread = new Thread(ExecuteT);
                    passThread.TrySetApartmentState(ApartmentState.STA);
                    passThread.IsBackground = true;
                    passThread.Priority = ThreadPriority.Lowest;
                    passThread.Start();

                    while (passThread != null && passThread.IsAlive)
                    {
                        Thread.Sleep(250);
                    }
                }
                catch (Exception)
                {
                }
                // Releasing the mutex lets the next pass that is blocked on it proceed.
                if (mutex != null)
                {
                    mutex.ReleaseMutex();
                    mutex.Dispose();
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// passThread is the worker currently running ExecuteT; waiterThread and passPending are
        /// read and written only under waiterLock.
        /// </summary>
        Thread passThread;
        Thread waiterThread;
        bool passPending;
        readonly object waiterLock = new object();
        /// <summary>
        /// At most one waiter thread exists at a time. Calls made while it is alive are remembered
        /// as one, and it runs one more pass for them when its pass ends, so rapid typing does not
        /// queue extra passes and the last change is still coloured.
        /// </summary>
        public void Execute()
        {
            try
            {
                if (!Enabled)
                {
                    return;
                }
                lock (waiterLock)
                {
                    if (waiterThread != null && waiterThread.IsAlive)
                    {
                        passPending = true;
                        return;
                    }
                    waiterThread = new Thread(ExecutePasses);
                    waiterThread.IsBackground = true;
                    waiterThread.TrySetApartmentState(ApartmentState.MTA);
                    waiterThread.Start();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loops while calls arrived during the last pass. Clearing waiterThread under the same
        /// lock that reads passPending means a later Execute either sets the flag before this check
        /// or starts a fresh waiter after it, so no call is lost. For example, three calls during
        /// one pass set passPending once and cause exactly one more pass.
        /// </summary>
        private void ExecutePasses()
        {
            bool again = true;
            while (again)
            {
                ExecuteW();
                lock (waiterLock)
                {
                    again = passPending;
                    passPending = false;
                    if (!again)
                    {
                        waiterThread = null;
                    }
                }
            }
        }

        private void ExecuteT()
        {
            try
            {
                if (!Enabled)
                {
                    return;
                }
                // Waits 100 ms before reading the document. Any exception from parsing or applying
                // is swallowed, so a failed pass leaves the previous colouring in place.
                Thread.Sleep(100);
                List<SyntaxHighlightToken> tokens = ParseTokens(document);
                ApplyTokens(tokens);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Called on the worker thread. Invoke reruns this method on the control's UI thread with
        /// the same list and blocks the worker until it returns, because Windows Forms controls may
        /// only be changed from their own thread.
        /// </summary>
        private void ApplyTokens(List<SyntaxHighlightToken> tokens)
        {
            if (!Enabled)
            {
                return;
            }
            try
            {
                if (rec.InvokeRequired)
                {
                    DelegateApplyTokens del = new DelegateApplyTokens(ApplyTokens);
                    rec.Invoke(del, new object[] { tokens });
                }
                else
                {
                    document.ApplySyntaxHighlight(tokens);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
