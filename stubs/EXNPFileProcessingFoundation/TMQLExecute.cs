// Stand-in for the TMQL executor of EXNPFileProcessingFoundation, the maker's query engine, which is
// not served. An engine is not rebuilt: this runs only the SELECT that the stand-in TMQLParser takes,
// reading the comma-delimited file. Other commands, SQL connections and generated code are not
// rebuilt. It has only the members that TM3SharedData's ExecuteHelper and QueryStats call.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace EXNPFileProcessingFoundation
{
    public class TMQLStatistics
    {
        public long LinesProcessed;
        public long LinesScanned;
        public long LinesInvalid;
        public DateTime StartTime;
        public DateTime EndTime;
        public long TotalBytes;
        public long ProcessedBytes;
    }

    public class TMQLExecute : IDisposable
    {
        // Kept for the caller between runs; without generated code the stand-in does not use them.
        public int FunctionIndex;
        public int WhereIndex;
        public bool GenerateCode;
        public string DLLFolderPath;

        /// <summary>True: after the rows read, go on reading (without storing) to count the rest.</summary>
        public bool PartialReadContinue;
        /// <summary>Rows to store; 0 or less stores every row.</summary>
        public int PartialReadCount;
        /// <summary>The first valid data row to store, counted from 1 (the first row after the header); 0 is also the first.</summary>
        public int PartialReadOffset;

        public TMQLStatistics Statistics = new TMQLStatistics();
        public DataTable ResultTable;
        public DataTable TMHSplitResults;
        public List<string> BatchReport = new List<string>();

        /// <summary>
        /// Reads the parsed SELECT's file into ResultTable: the chosen columns, as strings, of the rows
        /// from PartialReadOffset on (at most TOP of them in all). A line with the wrong number of
        /// fields is counted invalid and left out. ProcessedBytes grows as the file is read.
        /// </summary>
        public void Execute(TMQLParser statement, TMQLParser extendedStatement, bool runOption, string dllFolderPath)
        {
            TMQLCommand cmd = statement.CommandParsed;
            if (!cmd.IsOK)
                throw new InvalidOperationException("The query did not parse, so it cannot be executed.");
            if (cmd.Command != "SELECT" || statement.Connection.IsSQL)
                throw new NotSupportedException("The TMQL stand-in executes only SELECT over a comma-delimited file.");

            Statistics = new TMQLStatistics { StartTime = DateTime.Now };
            var table = new DataTable();
            foreach (int i in cmd.ColumnIndexes)
                table.Columns.Add(cmd.Header[i], typeof(string));

            long skip = Math.Max(PartialReadOffset - 1, 0);
            long end = PartialReadCount > 0 ? skip + PartialReadCount : long.MaxValue;
            try
            {
                using (var sr = new StreamReader(statement.Connection.ConnectionString))
                {
                    Statistics.TotalBytes = sr.BaseStream.Length;
                    sr.ReadLine();
                    long valid = 0;
                    string line;
                    while ((cmd.Top < 0 || valid < cmd.Top) && (PartialReadContinue || valid < end) && (line = sr.ReadLine()) != null)
                    {
                        Statistics.LinesScanned++;
                        Statistics.ProcessedBytes = sr.BaseStream.Position;
                        string[] fields = TMQLParser.SplitFields(line);
                        if (fields.Length != cmd.Header.Length)
                        {
                            Statistics.LinesInvalid++;
                            continue;
                        }
                        if (valid >= skip && valid < end)
                        {
                            DataRow row = table.NewRow();
                            for (int k = 0; k < cmd.ColumnIndexes.Count; k++)
                                row[k] = fields[cmd.ColumnIndexes[k]];
                            table.Rows.Add(row);
                        }
                        Statistics.LinesProcessed = ++valid;
                    }
                    Statistics.ProcessedBytes = sr.BaseStream.Position;
                }
            }
            finally
            {
                ResultTable = table;
                Statistics.EndTime = DateTime.Now;
            }
        }

        /// <summary>The file is closed when Execute returns, so nothing is held between runs.</summary>
        public void Dispose()
        {
        }
    }
}
