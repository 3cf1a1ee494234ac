namespace TM3SharedData
{
    /// <summary>
    /// Ribbon Button Configuration class. This is used by a delegate to pass information from a child form
    /// back to the parent MDI form so that the ribbon gallery\button states can be changed.
    /// </summary>
    public class ribbonButtonConfig
    {
        #region Public Class Members

        /// <summary>
        /// Visible state for the play button.
        /// </summary>
        public bool playVisible;

        /// <summary>
        /// Enabled state for the play button.
        /// </summary>
        public bool playEnabled;

        /// <summary>
        /// Visible state for the stop button.
        /// </summary>
        public bool stopVisible;

        /// <summary>
        /// Enabled state for the stop button.
        /// </summary>
        public bool stopEnabled;

        /// <summary>
        /// Visible state for the refresh button.
        /// </summary>
        public bool refreshVisible;

        /// <summary>
        /// Enabled state for the refresh button.
        /// </summary>
        public bool refreshEnabled;

        /// <summary>
        /// Visible state for the open file button.
        /// </summary>
        public bool openFileVisible;

        /// <summary>
        /// Enabled state for the open file button.
        /// </summary>
        public bool openFileEnabled;

        /// <summary>
        /// Visible state for the save file button.
        /// </summary>
        public bool saveVisible;

        /// <summary>
        /// Enabled state for the save file button.
        /// </summary>
        public bool saveEnabled;

        /// <summary>
        /// Enabled state for the paste button.
        /// </summary>
        public bool pasteEnabled;

        /// <summary>
        /// Enabled state for the copy button.
        /// </summary>
        public bool copyEnabled;

        /// <summary>
        /// Enabled state for the cut button.
        /// </summary>
        public bool cutEnabled;

        /// <summary>
        /// Enabled state for the delete button.
        /// </summary>
        public bool deleteEnabled;

        /// <summary>
        /// Enabled state for the undo button.
        /// </summary>
        public bool undoEnabled;

        /// <summary>
        /// Enabled state for the redo button.
        /// </summary>
        public bool redoEnabled;

        /// <summary>
        /// Enabled state for the select all button.
        /// </summary>
        public bool selectAllEnabled;

        /// <summary>
        /// Enabled state for the search button.
        /// </summary>
        public bool searchEnabled;

        /// <summary>
        /// Enabled state for the replace button.
        /// </summary>
        public bool replaceEnabled;

        /// <summary>
        /// Enabled state for the append button.
        /// </summary>
        public bool appendEnabled;

        /// <summary>
        /// Enabled state for the recent queries button.
        /// </summary>
        public bool recentQueriesEnabled;

        /// <summary>
        /// Enabled state for the snippet settings button.
        /// </summary>
        public bool snippetSettingsEnabled;

        /// <summary>
        /// Enabled state for the snippet insert button.
        /// </summary>
        public bool snippetInsertEnabled;

        /// <summary>
        /// Enabled state for the snippet append button.
        /// </summary>
        public bool snippetAppendEnabled;

        /// <summary>
        /// Enabled state for the snippet create button.
        /// </summary>
        public bool snippetCreateEnabled;

        /// <summary>
        /// Enabled state for the save query button.
        /// </summary>
        public bool saveQueryEnabled;

        /// <summary>
        /// Enabled state for the new query button.
        /// </summary>
        public bool newQueryEnabled;

        /// <summary>
        /// Enabled state for the delete query button.
        /// </summary>
        public bool deleteQueryEnabled;

        /// <summary>
        /// Enabled state for the save results button.
        /// </summary>
        public bool saveResultsEnabled;

        /// <summary>
        /// Enabled state for the query wizard button.
        /// </summary>
        public bool queryWizardEnabled;

        /// <summary>
        /// Enabled state for the execute query button.
        /// </summary>
        public bool executeQueryEnabled;

        /// <summary>
        /// Enabled state for the batch button.
        /// </summary>
        public bool batchEnabled;

        #endregion Public Class Members
    }
}
