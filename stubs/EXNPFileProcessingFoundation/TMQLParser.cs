// Stand-in for the TMQL parser of EXNPFileProcessingFoundation, the maker's query engine, which is
// not served. An engine is not rebuilt: this parser takes only
//   SELECT [TOP n] * | col, ... FROM <path>
// over a comma-delimited file whose first line names its columns, and gives a structured error for
// anything else. It has only the members that TM3SharedData's ExecuteHelper and QueryStats call.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace EXNPFileProcessingFoundation
{
    /// <summary>
    /// A template or association repository. The stand-in's parser has no use for one; callers only
    /// pass it around.
    /// </summary>
    public class TMPEntitiesFlex
    {
    }

    public enum ErrorType
    {
        Structured_Error,
        Structured_Warning,
        Structured_Info
    }

    public class TMStructuredError
    {
        public int Type;
        public string ErrorMessage;
        public string ErrorCode;
        public int From;
        public int FIndex;
        public string Source;
        public string Segment;
    }

    public class TMQLConnection
    {
        public bool IsSQL;
        public string Type = "";
        public string ConnectionString = "";
    }

    // The TMFILE commands are not rebuilt: these types exist for ExecuteHelper's display code, and the
    // parsed command's fields of them stay null.
    public class TMFSplitCommand
    {
        public DataTable ResultFiles;
    }

    public class TMFJoinCommand
    {
        public DataTable ResultFiles;
        public string FileName;
    }

    public class TMInsertLFCommand
    {
        public long NumberOfLines;
    }

    public class TMQLCommand
    {
        public bool IsOK;
        public bool IsAggregate;
        public bool IsExtended;
        public string Command = "";
        public string Value;
        public int ValueInd;
        public List<TMStructuredError> ErrorsStructures = new List<TMStructuredError>();
        public TMFSplitCommand TMFSplit;
        public TMFJoinCommand TMFJoin;
        public TMInsertLFCommand TMInsertLF;

        // What TMQLExecute reads: the file's header, the chosen columns' indexes in it, TOP (-1: none).
        internal string[] Header;
        internal List<int> ColumnIndexes = new List<int>();
        internal int Top = -1;

        public void AddStructuredError(int type, string source, string segment, int from, int fIndex, string code, string message)
        {
            ErrorsStructures.Add(new TMStructuredError { Type = type, Source = source, Segment = segment, From = from, FIndex = fIndex, ErrorCode = code, ErrorMessage = message });
        }
    }

    public class TMQLParser
    {
        public TMQLCommand CommandParsed = new TMQLCommand();
        public TMQLConnection Connection = new TMQLConnection();

        private string text;
        private int pos;

        public TMQLParser()
        {
        }

        public TMQLParser(TMPEntitiesFlex templateRepository, TMPEntitiesFlex directoryAssociationRepository, TMPEntitiesFlex globalAssociationRepository)
        {
        }

        /// <summary>
        /// Parses the query and, for a file, reads its header line. On failure IsOK stays false and one
        /// structured error tells what was expected, its From being the offset where the parse stopped.
        /// </summary>
        public bool ParseQuery(string query)
        {
            CommandParsed = new TMQLCommand();
            Connection = new TMQLConnection();
            text = query ?? "";
            pos = 0;

            if (!Keyword("SELECT"))
                return Fail("TP0001", "SELECT", "Expected SELECT.");

            if (Keyword("TOP"))
            {
                SkipSpaces();
                int start = pos;
                while (pos < text.Length && char.IsDigit(text[pos]))
                    pos++;
                if (!int.TryParse(text.Substring(start, pos - start), out CommandParsed.Top))
                {
                    pos = start;
                    return Fail("TP0002", "TOP", "Expected a number of rows after TOP.");
                }
            }

            var columns = new List<KeyValuePair<string, int>>();
            SkipSpaces();
            if (pos < text.Length && text[pos] == '*')
            {
                pos++;
            }
            else
            {
                do
                {
                    SkipSpaces();
                    int start = pos;
                    string name = ColumnName();
                    if (name == null)
                    {
                        pos = start;
                        return Fail("TP0003", "Columns", "Expected * or a column name.");
                    }
                    columns.Add(new KeyValuePair<string, int>(name, start));
                    SkipSpaces();
                } while (Take(','));
            }

            if (!Keyword("FROM"))
                return Fail("TP0004", "FROM", "Expected FROM after the column list.");

            SkipSpaces();
            int pathStart = pos;
            string path;
            if (Take('"'))
            {
                int close = text.IndexOf('"', pos);
                if (close < 0)
                    return Fail("TP0005", "Path", "Expected a closing double quote after the file path.");
                path = text.Substring(pos, close - pos).Trim();
                pos = close + 1;
                SkipSpaces();
                if (pos < text.Length)
                    return Fail("TP0006", "Path", "Expected the end of the query after the file path.");
            }
            else
            {
                path = text.Substring(pos).Trim();
            }

            pos = pathStart;
            if (path.Length == 0)
                return Fail("TP0005", "Path", "Expected a file path after FROM.");
            if (!File.Exists(path))
                return Fail("TP0007", "Path", "File not found: " + path);

            string headerLine;
            using (var sr = new StreamReader(path))
                headerLine = sr.ReadLine();
            if (headerLine == null)
                return Fail("TP0008", "Path", "Expected a first line naming the columns in " + path);
            CommandParsed.Header = SplitFields(headerLine);

            if (columns.Count == 0)
                CommandParsed.ColumnIndexes.AddRange(Enumerable.Range(0, CommandParsed.Header.Length));
            foreach (var column in columns)
            {
                int index = Array.FindIndex(CommandParsed.Header, h => string.Equals(h, column.Key, StringComparison.OrdinalIgnoreCase));
                if (index < 0)
                {
                    pos = column.Value;
                    return Fail("TP0009", "Columns", "Unknown column " + column.Key + "; expected one of: " + string.Join(", ", CommandParsed.Header));
                }
                CommandParsed.ColumnIndexes.Add(index);
            }

            Connection.IsSQL = false;
            Connection.Type = "DEL";
            Connection.ConnectionString = path;
            CommandParsed.Command = "SELECT";
            CommandParsed.IsOK = true;
            return true;
        }

        /// <summary>
        /// Splits a line at every comma (quoted fields holding commas are not supported), trimming
        /// each field and stripping its surrounding double quotes.
        /// </summary>
        internal static string[] SplitFields(string line)
        {
            string[] fields = line.Split(',');
            for (int i = 0; i < fields.Length; i++)
            {
                string f = fields[i].Trim();
                if (f.Length >= 2 && f[0] == '"' && f[f.Length - 1] == '"')
                    f = f.Substring(1, f.Length - 2);
                fields[i] = f;
            }
            return fields;
        }

        private bool Fail(string code, string segment, string message)
        {
            CommandParsed.AddStructuredError((int)ErrorType.Structured_Error, "Parser", segment, pos, -1, code, message);
            CommandParsed.IsOK = false;
            return false;
        }

        private void SkipSpaces()
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                pos++;
        }

        private bool Take(char c)
        {
            if (pos < text.Length && text[pos] == c)
            {
                pos++;
                return true;
            }
            return false;
        }

        /// <summary>Takes a whole word, in any letter case; otherwise stays after the spaces.</summary>
        private bool Keyword(string word)
        {
            SkipSpaces();
            int end = pos + word.Length;
            if (end > text.Length || string.Compare(text, pos, word, 0, word.Length, StringComparison.OrdinalIgnoreCase) != 0)
                return false;
            if (end < text.Length && (char.IsLetterOrDigit(text[end]) || text[end] == '_'))
                return false;
            pos = end;
            return true;
        }

        /// <summary>A column name: in double quotes, or a run of characters up to a space or comma.</summary>
        private string ColumnName()
        {
            if (Take('"'))
            {
                int close = text.IndexOf('"', pos);
                if (close <= pos)
                    return null;
                string quoted = text.Substring(pos, close - pos);
                pos = close + 1;
                return quoted;
            }
            int start = pos;
            while (pos < text.Length && !char.IsWhiteSpace(text[pos]) && text[pos] != ',' && text[pos] != '"')
                pos++;
            string name = text.Substring(start, pos - start);
            return name.Length == 0 || name.Equals("FROM", StringComparison.OrdinalIgnoreCase) ? null : name;
        }
    }
}
