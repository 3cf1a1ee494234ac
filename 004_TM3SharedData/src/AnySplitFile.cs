/*
 * Splits one source file byte for byte into consecutive part files. LoadResultsTable plans the
 * parts from ByteCount, Count and CountIsNoFiles. It stores each part's output path and size as a
 * row of ResultFiles. Execute then reads the source from the start and copies the next that-many
 * bytes into each row's file, in row order. Execute does nothing while the table is empty, so the
 * plan must be loaded first. The two streams are fields so that a later Execute, Execute's error
 * path and DeleteComponents can close them. DeleteComponents also deletes the planned files and
 * clears the plan.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.ComponentModel;

namespace TM3SharedData
{
    public class AnySplitFile 
    {
        private string strFullFileName = "";
        private string strFileName = "";
        private string strExtension = "";
        private string strResultsDirectory = "";
        private bool boolCountIsNoFiles = true;
        private Int64 longCount = 2;
        /// <summary>
        /// Prefix placed before the underscore in every part name; left empty, the names begin with
        /// the underscore.
        /// </summary>
        private string strStartsWith = "";
        [Description("File to split"),
        Category("Global Settings"), ReadOnly(false), DefaultValue("")]
        public string FileName
        {
            get
            {
                return strFullFileName;
            }
            set
            {
                strFullFileName = value;
            }
        }
        [Description("Directory where files will be saved"),
        Category("Global Settings"), ReadOnly(false), DefaultValue("")]
        public string ResutDirectory
        {
            get
            {
                return strResultsDirectory;
            }
            set
            {
                strResultsDirectory = value;
            }
        }
        [Description("File extension"),
        Category("Global Settings"), ReadOnly(false), DefaultValue("")]
        public string FileExtension
        {
            get
            {
                return strExtension;
            }
            set
            {
                strExtension = value;
            }
        }
        [Description("Result File Names Start with specified string"),
        Category("Global Settings"), ReadOnly(false), DefaultValue("")]
        public string StartsWith
        {
            get
            {
                return strStartsWith;
            }
            set
            {
                strStartsWith = value;
            }
        }
        [Description("Count. Number of files (CountIsNoFiles = true) or number of bytes (CountIsNoFiles = false)"),
        Category("Counts"), ReadOnly(false), DefaultValue("")]
        public Int64 Count
        {
            get
            {
                return longCount;
            }
            set
            {
                longCount = value;
            }
        }
        /// <summary>
        /// The size LoadResultsTable divides. It is not read from disk there, so with the default
        /// constructor it must be set before planning; the path constructor fills it from the file
        /// length.
        /// </summary>
        private long longByteCount = 0;
        [Description("Number of bytes in file"),
        Category("Counts"), ReadOnly(false), DefaultValue("")]
        public Int64 ByteCount
        {
            get
            {
                return longByteCount;
            }
            set
            {
                longByteCount = value;
            }
        }
        [Description("Count contains Number of files (true) or number of bytes (false)"),
        Category("Counts"), ReadOnly(false), DefaultValue("")]
        public bool CountIsNoFiles
        {
            get
            {
                return boolCountIsNoFiles;
            }
            set
            {
                boolCountIsNoFiles = value;
            }
        }
        /// <summary>
        /// One row per planned part, in write order. Neither column gets a DataType, so DataTable
        /// stores both as strings, and Execute parses NoBytes back to a number.
        /// </summary>
        private DataTable dtFiles;
        [Description("Result tables"),
        Category("Results"), ReadOnly(false), DefaultValue("")]
        public DataTable ResultFiles
        {
            get
            {
                return dtFiles;
            }
            set
            {
                dtFiles = value;
            }
        }
        private DataColumn dc;
        private bool cbFirstLineIsHeader = false;
        [Description("First line contains column header"),
        Category("Results"), ReadOnly(false), DefaultValue("")]
        public bool FirstLineIsHeader
        {
            get
            {
                return cbFirstLineIsHeader;
            }
            set
            {
                cbFirstLineIsHeader = value;
            }
        }
        public AnySplitFile()
        {
            try
            {
                CreateTable();
                
            }
            catch (Exception TMPexception)
            {
                throw TMPexception;
            }
        }
        /// <summary>
        /// Fills the path, size and extension from FileInfo and places parts beside the source by
        /// default. FileInfo.Length throws FileNotFoundException for a missing file, so the object
        /// is then not created.
        /// </summary>
        public AnySplitFile(string FullFileName, bool CountNoLines)
        {
            FileInfo TMPFileInfo;
            try
            {
                CreateTable();
                TMPFileInfo = new FileInfo(FullFileName);
                lngTotalBytes = TMPFileInfo.Length;
                strExtension = TMPFileInfo.Extension;
                strResultsDirectory = TMPFileInfo.DirectoryName;
                strFileName = TMPFileInfo.Name.Replace(strExtension, "");
                strFullFileName = FullFileName;
                longByteCount = TMPFileInfo.Length;
            }
            catch (Exception TMPexception)
            {
                throw TMPexception;
            }
        }
        /// <summary>
        /// Plans the parts without touching the disk: it works out a part size, counts the parts,
        /// then adds one row per part with its path and byte count. The rows sum to ByteCount, and
        /// only the last part can be shorter.
        /// </summary>
        public void LoadResultsTable()
        {
            long longFileSplitSize = 0;
            // A count of 1 or less returns before the table is cleared, so any earlier rows stay
            // as they were.
            if (longCount <= 1)
                return;
            try
            {
                if (boolCountIsNoFiles == true)
                {
                    // Division rounds up so the parts cover every byte: 10 bytes in 3 files gives
                    // 10/3 = 3, and since 3*3 = 9 is not 10 the size becomes 4, planning parts of
                    // 4, 4 and 2.
                    longFileSplitSize = longByteCount / longCount;
                    if ((longFileSplitSize * longCount) != longByteCount)
                        longFileSplitSize = longFileSplitSize + 1;
                }
                else
                {
                    // Here Count is the part size itself: 10000 bytes with Count 4096 gives parts
                    // of 4096, 4096 and 1808.
                    longFileSplitSize = longCount;
                }
                int i = 1;
                long longBytesLeft = longByteCount;
                int intPartCount = 0;
                // This first pass only counts the parts, so the number suffix can be zero-padded
                // to the width of the total; a ByteCount of 0 gives no parts and no rows.
                while (longBytesLeft > 0)
                {
                    intPartCount = intPartCount + 1;
                    longBytesLeft = longBytesLeft - longFileSplitSize;
                }
                longBytesLeft = longByteCount;
                dtFiles.Rows.Clear();
                while(longBytesLeft > 0)
                {
                    DataRow dr = dtFiles.NewRow();
                    string suffix = i.ToString().PadLeft(intPartCount.ToString().Length, Convert.ToChar("0"));
                    // For directory out, StartsWith log, 12 parts and extension .txt, part 3 is
                    // out\log_03(12).txt: the suffix is padded to the 2 digits of 12, and the
                    // extension keeps the leading dot FileInfo gives it.
                    dr["FileName"] = strResultsDirectory + "\\" + strStartsWith + "_" + suffix + "("+ intPartCount.ToString().Trim() + ")" + strExtension;
                    i++;
                    // Every part gets the full size except the last, which takes what is left: 10
                    // bytes at size 4 gives 4, 4, then 2.
                    if (longBytesLeft <= longFileSplitSize)
                    {
                        dr["NoBytes"] = longBytesLeft.ToString();
                    }
                    else
                    {
                        dr["NoBytes"] = longFileSplitSize.ToString();

                    }
                    longBytesLeft = longBytesLeft - longFileSplitSize; 
                    dtFiles.Rows.Add(dr);
                }
            }
            catch (Exception TMPexception)
            {
                throw TMPexception;
            }

        }
        /// <summary>
        /// Output stream for the part being written and input stream on the source, kept as fields
        /// so later calls can close streams left open.
        /// </summary>
        FileStream stwr; 
        FileStream sr;
        /// <summary>
        /// Called by both constructors; starts an empty plan with the two columns read by name
        /// elsewhere.
        /// </summary>
        private void CreateTable()
        {
            dtFiles = new DataTable();
            dc = new DataColumn();
            dc.ColumnName = "FileName";
            dtFiles.Columns.Add(dc);
            dc = new DataColumn();
            dc.ColumnName = "NoBytes";
            dtFiles.Columns.Add(dc);
        }
        private long lngTotalBytes = 0;
        [Description("Total length of the file in bytes"),
        Category("Counts"), ReadOnly(false), DefaultValue("")]
        public Int64 TotalBytes
        {
            get
            {
                return lngTotalBytes;
            }
            set
            {
                lngTotalBytes = value;
            }
        }
        private long lngProcessedBytes = 0;
        [Description("Number of bytes processed"),
        Category("Counts"), ReadOnly(false), DefaultValue("")]
        public Int64 ProcessedBytes
        {
            get
            {
                return lngProcessedBytes;
            }
            set
            {
                lngProcessedBytes = value;
            }
        }

        /// <summary>
        /// Copies the source into the planned files in row order, in chunks of at most 2048 bytes.
        /// The last chunk of each part is cut to end exactly on its byte count. Existing part files
        /// are overwritten (FileMode.Create).
        /// </summary>
        public void Execute()
        {
            if (dtFiles.Rows.Count == 0)
                return;
            try
            {
                // Streams left from an earlier run are closed first so the source and a part file
                // are not held open twice.
                if (sr != null)
                {
                    sr.Close();
                    sr.Dispose();
                }
                if (stwr != null)
                {
                    stwr.Close();
                    stwr.Dispose();
                }
                bool readFile = false;
                int fileCounter = 0;
                FileInfo TMPFileInfo = new FileInfo (strFullFileName);
                lngTotalBytes = TMPFileInfo.Length;
                stwr = new FileStream(dtFiles.Rows[fileCounter]["FileName"].ToString(), FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                Int64 fileLenght = Convert.ToInt64 (dtFiles.Rows[fileCounter]["NoBytes"].ToString().Replace(",", ""));
                sr = new FileStream(strFullFileName, FileMode.Open, FileAccess.Read);
                int count = 0;
                // Chunk size is capped at 2048 bytes; a smaller part uses its own size as the
                // buffer, e.g. a 500-byte part reads in one 500-byte chunk.
                if (fileLenght > 2048)
                {
                    count = 2048;
                }
                else
                {
                    count = Convert.ToInt32(fileLenght);
                }
                int nextBytes;
                byte[] lsBytes = new byte[count];
                nextBytes = -1;
                Int64 currentPosition = 0;
                lngProcessedBytes = 0;
                // The loop ends once every row has been advanced past, or when a read returns 0
                // because the source is exhausted.
                while ((nextBytes != 0) && (fileCounter < dtFiles.Rows.Count))
                { 
                    // nextBytes starts at -1, so the loop does not stop before the first read.
                    // ProcessedBytes counts the bytes as they are written.
                    // The previous part is complete, so the next row's file is opened and its
                    // buffer is sized for that part.
                    if (readFile == true)
                    {
                        stwr.Close();
                        stwr.Dispose();
                        stwr = new FileStream(dtFiles.Rows[fileCounter]["FileName"].ToString(), FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                        currentPosition = 0;
                        fileLenght = Convert.ToInt64(dtFiles.Rows[fileCounter]["NoBytes"].ToString());
                        if (fileLenght > 2048)
                        {
                            count = 2048;
                        }
                        else
                        {
                            count = Convert.ToInt32(fileLenght); ;
                        }
                        lsBytes = new byte[count];
                        nextBytes = sr.Read(lsBytes, 0, count);
                        readFile = false;
                    }
                    else
                    {
                        nextBytes = sr.Read(lsBytes, 0, count);
                    }
                    stwr.Write(lsBytes, 0, nextBytes);
                    lngProcessedBytes = lngProcessedBytes + nextBytes;
                    currentPosition = currentPosition + nextBytes;
                    // Checks whether at most one chunk remains in this part. For a 5000-byte part,
                    // two 2048-byte reads reach 4096 and leave 904, so the next read is cut to 904
                    // and the part ends. A 2048-byte part ends after its first read.
                    if ((fileLenght - currentPosition) <= count)
                    {
                        if (currentPosition < fileLenght)
                        {
                            count = Convert.ToInt32(fileLenght - currentPosition);
                            lsBytes = new byte[count];
                            nextBytes = sr.Read(lsBytes, 0, count);
                            stwr.Write(lsBytes, 0, nextBytes);
                            lngProcessedBytes = lngProcessedBytes + nextBytes;
                        }
                        readFile = true;
                        fileCounter = fileCounter + 1; 
                    }
                    
                }
                sr.Close();
                sr.Dispose();
                stwr.Close();
                stwr.Dispose();
            }
            catch (Exception TMPexception)
            {
                // On any failure both streams are closed before the exception is passed on; part
                // files already written remain.
                if (sr != null)
                {
                    sr.Close();
                    sr.Dispose();
                }
                if (stwr != null)
                {
                    stwr.Close();
                    stwr.Dispose();
                }
                throw TMPexception;
            }
        }
        /// <summary>
        /// Undoes a split: closes any open streams, deletes each planned part file that exists, and
        /// empties the plan, so Execute does nothing until LoadResultsTable runs again.
        /// </summary>
        public void DeleteComponents()
        {
            if (sr != null)
            {
                sr.Close();
                sr.Dispose();
            }
            if (stwr != null)
            {
                stwr.Close();
                stwr.Dispose();
            }
            foreach (DataRow dr in dtFiles.Rows)
            {
                if (File.Exists(dr["FileName"].ToString()))
                {
                    File.Delete(dr["FileName"].ToString());
                }
            }
            dtFiles.Rows.Clear();
        }
        /// <summary>
        /// Returns the first line of the source read as text with Encoding.Default, or null when
        /// the file is empty, as StreamReader.ReadLine gives at end of stream.
        /// </summary>
        private string LoadHeader()
        {
            try
            {
                StreamReader sr = new StreamReader(strFullFileName, Encoding.Default);
                string strLine = sr.ReadLine();
                sr.Close();
                sr.Dispose();
                return strLine;
            }
            catch (Exception TMPexception)
            {
                throw TMPexception;
            }
        }
    }
}
