using System;
using System.Windows.Forms;
using System.Data;
using System.IO;

namespace TM3SharedData
{
    /// <summary>
    /// Class to maintain a string list of most recently used items.
    /// This class was designed for queries by the TagManagerTools MDI form
    /// but it has a generic structure.
    /// </summary>
    public class TMMostRecentItemsList
    {
        /// <summary>
        /// Scratch fields reused by LoadResultTable and CreateTable.
        /// </summary>
        private DataRow myRow;
        private DataColumn myColumn;

        private string strFileName = "";
        private int intHistoryLength = 10;

        /// <summary>
        /// Holds the file contents between calls; Update empties it after the first-entry save and
        /// replaces it with an empty box after each multi-line save.
        /// </summary>
        private RichTextBox rtbHistory = new RichTextBox();

        private DataTable dtResult = new DataTable();

        /// <summary>
        /// Full path and filename for the list.  If the file does not exist,
        /// it will be created when the list is first updated.
        /// </summary>
        public string FileName
        {
            get { return strFileName; }
            set { strFileName = value; }
        }

        /// <summary>
        /// Defines the number of recently used items that the list will maintain.
        /// Oldest entries will be discarded first.
        /// Default value is 10.
        /// </summary>
        public int HistoryLength
        {
            get { return intHistoryLength; }
            set { intHistoryLength = value; }
        }

        /// <summary>
        /// Method to update the list with a new string.
        /// </summary>
        /// <param name="FileName">Full path and filename for the list.</param>
        /// <param name="Value">New string to be inserted at the top of the list.</param>
        public void Update(string FileName, string Value)
        {
            strFileName = FileName;
            Update(Value);
        }

        /// <summary>
        /// Method to update the list with a new string.
        /// </summary>
        /// <param name="Value">New string to be inserted at the top of the list.</param>
        public void Update(string Value)
        {
            // A missing file is not an error here: the box stays as it is and the new value
            // becomes the first line.
            if (File.Exists(strFileName))
            {
                rtbHistory.LoadFile(strFileName);
            }

            // First entry: write the single value and stop, as there is nothing to merge.
            if (rtbHistory.Lines.Length == 0)
            {
                rtbHistory.AppendText(Value.Trim());
                rtbHistory.SaveFile(strFileName);
                rtbHistory.Clear();
                return;
            }

            RichTextBox rtbNew = new RichTextBox();
            int newCount = 1;

            // The new value always goes first; older lines follow in file order.
            rtbNew.AppendText(Value.Trim());
            foreach (string s in rtbHistory.Lines)
            {
                // Case-insensitive, whitespace-trimmed match drops the earlier copy of the same
                // value, so it moves to the top instead of appearing twice; empty lines are dropped.
                if (s.Trim().ToUpper() == Value.Trim().ToUpper() || s.Trim().Length == 0)
                {
                    continue;
                }

                // Counts the lines written, so with the default of 10 at most 10 lines are kept.
                if (newCount >= intHistoryLength)
                {
                    break;
                }
                rtbNew.AppendText("\r\n" + s.Trim());
                newCount++;
            }
            // Replaced with a fresh box so the next Update reloads from the file instead of seeing
            // stale lines.
            rtbHistory.Dispose();
            rtbHistory = new RichTextBox();
            rtbNew.SaveFile(strFileName);
            rtbNew.Dispose();
        }

        /// <summary>
        /// Method to retrieve a RichTextBox that contains the list of strings.
        /// </summary>
        /// <param name="FileName">Full path and filename for the list.</param>
        /// <returns>RichTextBox containing the list of strings.</returns>
        public RichTextBox Retrieve(string FileName)
        {
            strFileName = FileName;
            return Retrieve();
        }

        /// <summary>
        /// Method to retrieve a RichTextBox that contains the list of strings.
        /// </summary>
        /// <returns>RichTextBox containing the list of strings.</returns>
        public RichTextBox Retrieve()
        {
            // Throws if the file does not exist; Update creates it.
            RichTextBox rtbNew = new RichTextBox();
            rtbNew.LoadFile(strFileName);
            return rtbNew;
        }

        /// <summary>
        /// Method to retrieve a DataTable containing the list of strings.
        /// </summary>
        /// <param name="FileName">Full path and filename for the list.</param>
        /// <returns>DataTable containing the list of strings.</returns>
        public DataTable GetaAllData(string FileName)
        {
            strFileName = FileName;
            LoadResultTable();
            return dtResult;
        }

        /// <summary>
        /// Method to retrieve a DataTable containing the list of strings.
        /// </summary>
        /// <returns>DataTable containing the list of strings.</returns>
        public DataTable GetaAllData()
        {
            LoadResultTable();
            return dtResult;
        }

        private void LoadResultTable()
        {
            RichTextBox rtbNew = new RichTextBox();
            rtbNew.LoadFile(strFileName);

            // The column is added only once; later calls reuse the same table and just clear its
            // rows.
            if (dtResult.Columns.Count == 0)
            {
                CreateTable();
            }

            dtResult.Clear();

            // One row per stored line, in file order, so the most recent item is row 0.
            foreach (string s in rtbNew.Lines)
            {
                myRow = dtResult.NewRow();
                myRow[0] = s;

                dtResult.Rows.Add(myRow);
            }
            rtbNew.Dispose();
        }

        private void CreateTable() // adds the Name column to the DataTable
        {
            myColumn = new DataColumn();

            myColumn.DataType = Type.GetType("System.String");
            myColumn.ReadOnly = false;
            myColumn.ColumnName = "Name";
            dtResult.Columns.Add(myColumn);
        }

    } // Class TMMostRecentItemsList
}
