/*
 * Runs a TMQL query for a DevExpress Windows Forms front end and shows its results, errors and
 * statistics. A constructor takes the query text, either as a string or from a rich edit control
 * with comments removed, and the controls to drive. Execute parses the text with ParseQuery and
 * picks a read chunk size. It then reads the From and To spin editors and starts TMQLThread on
 * ExecuteButtonThread, plus a one-second timer that feeds the progress bar. The thread runs
 * TMQLExecute, then calls DisplayResults and SetButtons(true). Controls are held as object and
 * cast to ribbon items when IsSQLVersion is true, or to plain controls and layout items otherwise,
 * so that flag must match the controls passed in. Every method that touches a control marshals
 * onto that control's thread with Invoke when needed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using DevExpress.XtraPrinting;
using DevExpress.XtraRichEdit;
using DevExpress.XtraVerticalGrid;
using EXNPFileProcessingFoundation;

namespace TM3SharedData
{
  public partial class ExecuteHelper : IDisposable 
  {
    #region Public Variables
    /// <summary>
    /// Window whose title gets " - Executing" during a run. DisplayResults returns at once when
    /// this is null, so it must be set for results to appear.
    /// </summary>
    public Control FormToChangeTextOn { get; set; }
    public LayoutControlItem ProgressGroup { get; set; }
    #endregion
    #region Public Events
    /// <summary>
    /// Buttons_Updated is raised at the end of every SetButtons call, after the buttons and rbc
    /// flags have been updated.
    /// </summary>
    public delegate void ButtonUpdate(ExecuteHelper m, EventArgs e);
    public event ButtonUpdate Buttons_Updated;
    #endregion

    /// <summary>
    /// Chooses how the object-typed control fields are cast: BarItem, BarEditItem and
    /// RibbonPageGroup when true, Control, SpinEdit, ProgressBarControl and LayoutItemContainer
    /// when false. A mismatch throws InvalidCastException.
    /// </summary>
    public bool IsSQLVersion;

    /// <summary>
    /// LoadAndDisplayErrors uses these ranges to turn an error's character position into an editor
    /// row and column. ParseQuery replaces the list with an empty one on every parse.
    /// </summary>
    private List<QueryLineRowColumn> QueryLineRowsColumns = new List<QueryLineRowColumn>();
    /// <summary>
    /// The three repositories are handed to every TMQLParser that ParseQuery builds, so they must
    /// be set before Execute is called.
    /// </summary>
    public TMPEntitiesFlex TemplateRepository;
    public TMPEntitiesFlex DirectoryAssociationRepository;
    public TMPEntitiesFlex GlobalAssociationRepository;
		#region Private Variables
    /// <summary>
    /// Priority for the execution thread. Execute overwrites it with the caller's value, and
    /// SetExecutionThreadPriority resets unknown values to Normal.
    /// </summary>
    private ThreadPriority tpPriority = ThreadPriority.Normal;

    /// <summary>
    /// Parser for the main query, replaced on every ParseQuery. Its CommandParsed carries the
    /// command name, the IsOK flag and the structured errors that the rest of the class reads.
    /// </summary>
    private TMQLParser TMQLStatement = new TMQLParser();

    /// <summary>
    /// Second parser, used only when the main statement is extended. It parses CommandParsed.Value
    /// and is passed to the executor together with the main parser.
    /// </summary>
    private TMQLParser TMQLStatementExt = new TMQLParser();
    /// <summary>
    /// Executor, disposed and rebuilt on every successful parse. The progress bar, results and
    /// statistics code all read its Statistics and result members.
    /// </summary>
    private TMQLExecute TMQLExec = new TMQLExecute();

    /// <summary>
    /// Started by Execute with a 1000 ms interval. Each tick calls SetProgressBar.
    /// </summary>
    public System.Timers.Timer Watcher;

    /// <summary>
    /// FunctionNameIndex and WhereNameIndex are given to each new executor and read back in
    /// DisplayResults, so their counters carry over between runs of the same helper.
    /// </summary>
    private int FunctionNameIndex = 1;
    private int WhereNameIndex = 1;
    /// <summary>
    /// Default code folder, replaced by the dllfolderpath argument in every constructor.
    /// </summary>
    private string DLLFolderPath = System.Windows.Forms.Application.UserAppDataPath + "\\TMQLCode";
    /// <summary>
    /// Error table whose nine columns are built once by CreateErrorTable. LoadAndDisplayErrors
    /// clears its rows and refills them.
    /// </summary>
    private DataTable dtErrors = new DataTable();
    /// <summary>
    /// Query text with comments removed. ParseQuery parses this.
    /// </summary>
    private string QueryLine = "";
    public string beginFilename;
    public bool Canceled;
    /// <summary>
    /// Background STA thread running ExecuteButtonThread. SetProgressBar checks whether it is alive
    /// before disabling the timer.
    /// </summary>
    public Thread TMQLThread;
    /// <summary>
    /// When set, SetButtons copies the play, refresh and stop states into it.
    /// </summary>
    public ribbonButtonConfig rbc;
    private PropertyGridControl propStatistics;
    private RichEditControl rec;
    
    /// <summary>
    /// Progress bar: a BarEditItem with a RepositoryItemProgressBar editor in the SQL version, a
    /// ProgressBarControl otherwise. When null, SetProgressBar does nothing.
    /// </summary>
    private object progress;
    private LayoutItemContainer resultsGroup;
    private GridControl gc;
    private object btnStop;
    private object btnStart;
    private object btnRefresh;
    /// <summary>
    /// Holds the parser's return value. Execute decides whether to run by CommandParsed.IsOK, not
    /// by this flag.
    /// </summary>
    private bool ParsedOK;

    
    private bool _ViewRefresh;
    /// <summary>
    /// When true, ExecuteButtonThread reads only rows From to To, and DisplayResults leaves the
    /// spin editor limits alone.
    /// </summary>
    public bool ViewRefresh
    {
      get { return _ViewRefresh; }
      set { _ViewRefresh = value; }
    }

    /// <summary>
    /// From and To follow the spin editors through their EditValueChanged handlers and are read
    /// again in Execute. The basic constructors wire no spin editors, so From stays 0 and To stays
    /// 10000 there.
    /// </summary>
    private int From; //lower readchunksize limit.
    private int To = 10000; //upper readchunksize limit.
    /// <summary>
    /// Execute replaces this with AdjustReadChunkSize's result for SELECT commands; other commands
    /// keep the last value.
    /// </summary>
    public int ReadChunkSize = 10000; //set this so the seek bar will show up.
    private object btnBeginning;
    private object btnBackward;
    private object btnForward;
    private object btnEnd;
    private object spinFrom;
    private object spinTo;
    /// <summary>
    /// Set by DisplayResults after a SELECT that was not a view refresh. It holds the lines
    /// processed when they exceed ReadChunkSize, and -1 otherwise.
    /// </summary>
    public long TotalRecords = 0;
    /// <summary>
    /// Seek panel: a RibbonPageGroup in the SQL version, a LayoutItemContainer otherwise.
    /// SetSeekButtons returns at once when it is null.
    /// </summary>
    private object lcgSeek; 
		#endregion

    #region Public Methods
    /// <summary>
    /// Ten slots, each null until assigned.
    /// </summary>
    public string[] recentTenQ = new string[10];
    #endregion

    public struct rtbLine
    {
      public int LineNo;
      public int Start;
      public int LineLength;
    }
    #region Execute Query - Basic Constructor
    /// <summary>
    /// Basic constructor with no seek buttons or spin editors. The query keeps its line breaks,
    /// only comments are stripped.
    /// </summary>
    public ExecuteHelper(string query, object progress, LayoutItemContainer resultsGroup, GridControl gc, string dllfolderpath, object btnStop, object btnStart, PropertyGridControl propStatistics = null, object btnRefresh = null, bool IsSQLVersion = false)
    {
      // Each constructor calls CreateErrorTable exactly once. A second call would add columns with
      // names already in dtErrors and throw DuplicateNameException.
      CreateErrorTable();
      QueryLine = RemoveComments(query);
      this.progress = progress;
      this.resultsGroup = resultsGroup;
      this.gc = gc;
      this.DLLFolderPath = dllfolderpath;
      this.btnStop = btnStop;
      this.btnStart = btnStart;
      this.propStatistics = propStatistics;
      this.btnRefresh = btnRefresh;
      this.IsSQLVersion = IsSQLVersion;
    }
    #endregion
    #region Execute Query - Extended Constructor
    /// <summary>
    /// Extended constructor that also stores the seek buttons and spin editors. It subscribes to
    /// the spin editors so From and To follow what the user types.
    /// </summary>
    public ExecuteHelper(string query, object progress, LayoutItemContainer resultsGroup, GridControl gc, string dllfolderpath, object btnStop, object btnStart, object btnBeginning, object btnBackward, object btnForward, object btnEnd, object spinFrom, object spinTo, object lcgSeek, PropertyGridControl propStatistics = null, object btnRefresh = null, bool IsSQLVersion = false)
    {
      CreateErrorTable();
      QueryLine = RemoveComments(query);
      this.progress = progress;
      this.resultsGroup = resultsGroup;
      this.gc = gc;
      this.DLLFolderPath = dllfolderpath;
      this.btnStop = btnStop;
      this.btnStart = btnStart;
      this.btnBeginning = btnBeginning;
      this.btnBackward = btnBackward;
      this.btnForward = btnForward;
      this.btnEnd = btnEnd;
      this.spinFrom = spinFrom;
      this.spinTo = spinTo;
      this.lcgSeek = lcgSeek;
      this.propStatistics = propStatistics;
      this.btnRefresh = btnRefresh; 
      this.IsSQLVersion = IsSQLVersion;

      // The casts here must match the ones in Dispose, or the handlers would not be found for
      // removal.
      if(IsSQLVersion)
      {
        if (spinTo != null)
        {
          ((BarEditItem)spinTo).EditValueChanged += new EventHandler(spinTo_EditValueChanged);
        }

        if (spinFrom != null)
        {
          ((BarEditItem)spinFrom).EditValueChanged += new EventHandler(spinFrom_EditValueChanged);
        }
      }
      else
      { 
        if (spinTo != null)
        {
          ((SpinEdit)spinTo).EditValueChanged += new EventHandler(spinTo_EditValueChanged);
        }

        if (spinFrom != null)
        {
          ((SpinEdit)spinFrom).EditValueChanged += new EventHandler(spinFrom_EditValueChanged);
        }
      }
      
    }
    #endregion
    /// <summary>
    /// Drops the held control references and unhooks the spin editor handlers. It then disposes the
    /// timer and the executor.
    /// </summary>
    public void Dispose()
    {
      QueryLine = null;
      progress = null;
      resultsGroup = null;
      gc = null;
      DLLFolderPath = null;
      btnStop = null;
      btnStart = null;
      btnBeginning = null;
      btnBackward = null;
      btnForward = null;
      btnEnd= null;
      lcgSeek = null;
      propStatistics = null;
      btnRefresh = null; 
      
      // Unhooking must happen before spinFrom and spinTo are set to null below. Removing a handler
      // built with a new EventHandler works because delegates compare equal by target and method.
      if(IsSQLVersion)
      {
        if (spinTo != null)
        {
          ((BarEditItem)spinTo).EditValueChanged -= new EventHandler(spinTo_EditValueChanged);
        }

        if (spinFrom != null)
        {
          ((BarEditItem)spinFrom).EditValueChanged -= new EventHandler(spinFrom_EditValueChanged);
        }
      }
      else
      {
        if (spinTo != null)
        {
          ((SpinEdit)spinTo).EditValueChanged -= new EventHandler(spinTo_EditValueChanged);
        }

        if (spinFrom != null)
        {
          ((SpinEdit)spinFrom).EditValueChanged -= new EventHandler(spinFrom_EditValueChanged);
        }
      }

      spinFrom = null;
      spinTo = null;
      
      // Disposing the System.Timers.Timer stops its ticks, and the field is cleared so later code
      // sees no timer.
      if (Watcher != null)
      {
        Watcher.Elapsed += new ElapsedEventHandler(watcher_Elapsed);
        Watcher.Dispose();
        Watcher = null;
      }
      
			if(TMQLExec != null)
        TMQLExec.Dispose();
    }
    /// <summary>
    /// Copies the editor value into From when it parses as an int, so "250" gives From 250. A null
    /// or non-numeric value leaves From unchanged.
    /// </summary>
    private void spinFrom_EditValueChanged(object sender, EventArgs e)
    {
      if(IsSQLVersion)
      {
        int temp;
        if (((BarEditItem)spinFrom).EditValue != null && int.TryParse(((BarEditItem)spinFrom).EditValue.ToString(), out temp))
          this.From = temp;
      }
      else
      {
        int temp;
        if (((SpinEdit)spinFrom).EditValue != null && int.TryParse(((SpinEdit)spinFrom).EditValue.ToString(), out temp))
          this.From = temp;
      }
    }
    /// <summary>
    /// Same rule for To: a value of "20000" sets To to 20000, and anything unparseable keeps the
    /// previous To.
    /// </summary>
    private void spinTo_EditValueChanged(object sender, EventArgs e)
    {
      if(IsSQLVersion)
      {
        int temp;
        if (((BarEditItem)spinTo).EditValue != null && int.TryParse(((BarEditItem)spinTo).EditValue.ToString(), out temp))
          this.To = temp;
      }
      else
      {
        int temp;
        if (((SpinEdit)spinTo).EditValue != null && int.TryParse(((SpinEdit)spinTo).EditValue.ToString(), out temp))
          this.To = temp;
      }
    }

    #region Rich Text Section - Common Functions
    /// <summary>
    /// Rich-edit constructor: the query comes from GetRecText, so line breaks become spaces and the
    /// text is trimmed.
    /// </summary>
    public ExecuteHelper(RichEditControl rec, object progress, LayoutItemContainer resultsGroup, GridControl gc, string dllfolderpath, object btnStop, object btnStart, PropertyGridControl propStatistics = null, object btnRefresh = null, bool IsSQLVersion = false)
    {
      CreateErrorTable();
      this.rec = rec;
      QueryLine = GetRecText(rec);
      this.progress = progress;
      this.resultsGroup = resultsGroup;
      this.gc = gc;
      this.DLLFolderPath = dllfolderpath;
      this.btnStop = btnStop;
      this.btnStart = btnStart;
      this.propStatistics = propStatistics;
      this.btnRefresh = btnRefresh;
      this.IsSQLVersion = IsSQLVersion;
    }
    /// <summary>
    /// Extended rich-edit constructor. It stores the seek controls and wires the spin editors in
    /// the same way as the extended string constructor.
    /// </summary>
    public ExecuteHelper(RichEditControl rec, object progress, LayoutItemContainer resultsGroup, GridControl gc, string dllfolderpath, object btnStop, object btnStart, object btnBeginning, object btnBackward, object btnForward, object btnEnd, object spinFrom, object spinTo, object lcgSeek, PropertyGridControl propStatistics = null, object btnRefresh = null, bool IsSQLVersion = false)
    {
      CreateErrorTable();
      this.rec = rec;
      QueryLine = GetRecText(rec);
      this.progress = progress;
      this.resultsGroup = resultsGroup;
      this.gc = gc;
      this.DLLFolderPath = dllfolderpath;
      this.btnStop = btnStop;
      this.btnStart = btnStart;
      this.btnBeginning = btnBeginning;
      this.btnBackward = btnBackward;
      this.btnForward = btnForward;
      this.btnEnd = btnEnd;
      this.spinFrom = spinFrom;
      this.spinTo = spinTo;
      this.lcgSeek = lcgSeek;
      this.propStatistics = propStatistics;
      this.btnRefresh = btnRefresh; 
      this.IsSQLVersion = IsSQLVersion;

      if (IsSQLVersion)
      {
        if (spinTo != null)
        {
          ((BarEditItem)spinTo).EditValueChanged += new EventHandler(spinTo_EditValueChanged);
        }

        if (spinFrom != null)
        {
          ((BarEditItem)spinFrom).EditValueChanged += new EventHandler(spinFrom_EditValueChanged);
        }
      }
      else
      {
        if (spinTo != null)
        {
          ((SpinEdit)spinTo).EditValueChanged += new EventHandler(spinTo_EditValueChanged);
        }

        if (spinFrom != null)
        {
          ((SpinEdit)spinFrom).EditValueChanged += new EventHandler(spinFrom_EditValueChanged);
        }
      }
    }
    private static string RemoveComments(string query)
    {
      Regex v = new Regex(@"(/\*([^*]|[\r\n]|(\*+([^*/]|[\r\n])))*\*+/)|(--.*)");
      MatchCollection matches = v.Matches(query);
      if (matches.Count > 0)
      {
        foreach (Match m in matches)
        {
          // Replace removes every occurrence of the matched text, not only the matched position,
          // so repeated identical comments vanish in one pass.
          query = query.Replace(m.Value, "");
        }
      }
      return query;
    }
    public static string GetRecText(RichEditControl rec)
    {
      // Comments are removed before line breaks are turned into spaces. In the other order, a --
      // comment would swallow the rest of the query after it.
      return RemoveComments(rec.Text).Replace(Environment.NewLine, " ").Trim();
    }
    public static string[] GetRecTextAsLines(RichEditControl rec)
    {
      // Every GO that stands as a word, in any letter case, becomes a line break, so each batch
      // piece is returned as its own line; "category" stays whole. Splitting on both CR and LF as
      // separate characters leaves empty entries between the halves of each break.
      string[] tempResult = Regex.Replace(RemoveComments(rec.Text).Replace(Environment.NewLine, " "), @"\bgo\b", Environment.NewLine, RegexOptions.IgnoreCase).Split(Environment.NewLine.ToCharArray(), StringSplitOptions.None);
      // Each piece is trimmed, so a batch written as " SELECT a " comes back as "SELECT a".
      string[] result = new string[tempResult.Length];

      for (int i = 0; i < tempResult.Length; i++)
      {
        result[i] = tempResult[i].Trim();
      }
      
      return result;
    }
    #endregion

    #region Buffer
    public struct BufferComp
    {
      public string Word;
      public int Position;
      public int Length;
    }
    #endregion


    /// <summary>
    /// The chunk size is chosen in order of these checks. An SQL connection gives 1,000,000 and an
    /// aggregate gives 200000. A type not starting with FIX or DEL gives 100000, and a file under
    /// 100,000,000 bytes gives 200000. Otherwise the file is sampled and the average line length
    /// picks the size.
    /// </summary>
    private int AdjustReadChunkSize(TMQLParser TMQLStatement)
    {
      if(TMQLStatement.Connection.IsSQL)
      {
        return 1000000;
      }

      int result = 200000;

			if ((TMQLStatement.CommandParsed.IsAggregate))
      {
        return result;
      }
      
      try
      {
        // Only the first three upper-cased letters are compared. A Type shorter than three
        // characters makes Substring throw, and the exception is thrown on from the catch below.
        if ((TMQLStatement.Connection.Type.ToUpper().Substring(0, 3) != "FIX") && (TMQLStatement.Connection.Type.ToUpper().Substring(0, 3) != "DEL"))
        {
          result = 100000;
          return result;
        }

        // For file connections the ConnectionString is used as the file path.
        FileInfo fi = new FileInfo(TMQLStatement.Connection.ConnectionString);
        if (fi.Length < 100000000)
        {
          return result;
        }

        int totalBytes = 0;
        int lineCount = 0;

        string line = "";
        bool keepSampling = true;
        StreamReader sr = new StreamReader(TMQLStatement.Connection.ConnectionString, System.Text.Encoding.Default);
        line = sr.ReadLine();
        
        while ((line != null) & (keepSampling))
        {
          // Counts characters per line without line terminators, so the average is in characters
          // rather than bytes on disk.
          totalBytes = totalBytes + line.Length;
          lineCount++;

          // Sampling stops after the 10000th line or once 2,000,000 characters are read, and the
          // line that crosses the limit is still counted.
          if ((lineCount >= 10000) || (totalBytes >= 2000000))
          {
            keepSampling = false;
          }

          line = sr.ReadLine();
        }

        sr.Close();
        sr.Dispose();

        if (lineCount == 0)
        {
          return result;
        }

        // Integer division: 2,000,050 characters over 6,500 lines gives 307, which falls in the
        // 201 to 400 band and returns 100000.
        int averageBytes = totalBytes / lineCount;

        // Each band includes its upper bound. An average of exactly 700 returns 60000, and 701
        // returns 40000.
        if (averageBytes <= 200)
        {
          return result;
        }
        else if ((averageBytes > 200) && (averageBytes <= 400))
        {
          return 100000;
        }
        else if ((averageBytes > 400) && (averageBytes <= 700))
        {
          return 60000;
        }
        else if ((averageBytes > 700) && (averageBytes <= 1000))
        {
          return 40000;
        }
        else if ((averageBytes > 1000) && (averageBytes <= 2000))
        {
          return 20000;
        }
        else if ((averageBytes > 2000) && (averageBytes <= 4000))
        {
          return 10000;
        }
        else if ((averageBytes > 4000) && (averageBytes <= 5000))
        {
          return 5000;
        }
        else if ((averageBytes > 5000) && (averageBytes <= 10000))
        {
          return 3000;
        }
        else if ((averageBytes > 10000) && (averageBytes <= 20000))
        {
          return 500;
        }
        else if ((averageBytes > 20000) && (averageBytes <= 30000))
        {
          return 250;
        }
        else
        {
          // Averages above 30000 characters per line get 50 rows per chunk.
          result = 50;
          return result;
        }
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }
    #region Execute
    /// <summary>
    /// Returns true when the run was started, or when parse or setup errors were shown. It returns
    /// false only when an exception reaches the outer catch and throwException is false. True does
    /// not mean the query has finished, since it runs on TMQLThread.
    /// </summary>
    public bool Execute(bool throwException, ThreadPriority tpPriority)
    {
      try
      {
        // Start and refresh are disabled and stop enabled before parsing. The inner failure paths
        // set them back with SetButtons(true).
        SetButtons(false);
        if (this.tpPriority != tpPriority) this.tpPriority = tpPriority;

        // ParseQuery builds a fresh parser, so IsOK below refers to this run only.
        ParseQuery();

        try
        {
          if (TMQLStatement.CommandParsed.IsOK)
          {
            // The previous executor is disposed and a new one gets the function and where indexes
            // left by the last run.
            if(TMQLExec != null)
              TMQLExec.Dispose();

            TMQLExec = new TMQLExecute();

            TMQLExec.FunctionIndex = FunctionNameIndex;
            TMQLExec.WhereIndex = WhereNameIndex;
            TMQLExec.GenerateCode = true;
            TMQLExec.DLLFolderPath = DLLFolderPath;

            if (TMQLStatement.CommandParsed.Command == "SELECT")
            {
              //Adjust Readchunk size according to File
              ReadChunkSize = AdjustReadChunkSize(TMQLStatement);
            }

            // The basic constructors set no spin editors, so From and To keep their values.
            if (IsSQLVersion && spinFrom != null && spinTo != null)
            {
              // A null or zero From defaults to 1, and a null or zero To defaults to
              // ReadChunkSize.
              if (((BarEditItem)spinFrom).EditValue == null || Convert.ToInt32(((BarEditItem)spinFrom).EditValue) == 0)
                ((BarEditItem)spinFrom).EditValue = 1;

              // With To empty and a chunk size of 200000, the editors become 1 and 200000 and From
              // and To take those values.
              if (((BarEditItem)spinTo).EditValue == null || Convert.ToInt32(((BarEditItem)spinTo).EditValue) == 0)
                ((BarEditItem)spinTo).EditValue = ReadChunkSize;


              // Convert.ToInt32 throws on non-numeric text. The inner catch turns that into a
              // listed error.
              To = Convert.ToInt32(((BarEditItem)spinTo).EditValue);
              From = Convert.ToInt32(((BarEditItem)spinFrom).EditValue);
            }
            else if (!IsSQLVersion && spinFrom != null && spinTo != null)
            {
              if (((SpinEdit)spinFrom).EditValue == null || Convert.ToInt32(((SpinEdit)spinFrom).EditValue) == 0)
                ((SpinEdit)spinFrom).EditValue = 1;

              if (((SpinEdit)spinTo).EditValue == null || Convert.ToInt32(((SpinEdit)spinTo).EditValue) == 0)
                ((SpinEdit)spinTo).EditValue = ReadChunkSize;


              To = Convert.ToInt32(((SpinEdit)spinTo).EditValue);
              From = Convert.ToInt32(((SpinEdit)spinFrom).EditValue);
            }

            // Priority is set before Start. As a background thread it does not keep the process
            // alive when the application closes.
            TMQLThread = new Thread(ExecuteButtonThread);
            SetExecutionThreadPriority();
            TMQLThread.TrySetApartmentState(ApartmentState.STA);
            TMQLThread.IsBackground = true;
            TMQLThread.Start();

            // AutoReset keeps the timer ticking each second. Its Elapsed event runs on a
            // thread-pool thread, which is why SetProgressBar marshals onto the grid's thread.
            Watcher = new System.Timers.Timer();
            Watcher.Elapsed += new ElapsedEventHandler(watcher_Elapsed);
            Watcher.AutoReset = true;
            Watcher.Interval = 1000;
            Watcher.Start();

            if (resultsGroup != null)
            {
              resultsGroup.Visibility = LayoutVisibility.Always;
            }

          }
          else
          {
            // Parse failed: the buttons are restored, the errors are listed in the grid and the
            // statistics are shown, without starting a thread.
            SetButtons(true);
            LoadAndDisplayErrors();
            DisplayStatistics();
          }
        }
        catch (Exception ex)
        {
          SetButtons(true);
          // Setup failures are added to the main statement's errors with position -1, so
          // LoadAndDisplayErrors places them at row 1, column -1.
          TMQLStatement.CommandParsed.AddStructuredError((int)ErrorType.Structured_Error, "Execute", "Extended Query", -1, -1, "TC00001", "Query Execution Failed." + ex.Message);
          TMQLStatement.CommandParsed.IsOK = false;
          LoadAndDisplayErrors();
          DisplayStatistics();
        }
      }
      catch (Exception ex)
      {
        if (throwException)
        {
          throw ex;
        }
        return false;
      }
      return true;
    }
    #endregion

    #region ProgressBar functions
    /// <summary>
    /// Runs on a thread-pool thread on every tick while the timer is enabled.
    /// </summary>
    private void watcher_Elapsed(object sender, ElapsedEventArgs e)
    {
      SetProgressBar();
    }
    private delegate void DelegateSetSeekButtons(bool start);
    private delegate void DelegateSetExecutingText(bool isExecuting);
    private delegate void SetButtonsDelegate(bool start);
    /// <summary>
    /// Shows or hides the seek panel. DisplayResults calls it with false before binding new
    /// results.
    /// </summary>
    private void SetSeekButtons(bool start)
    {
      if(lcgSeek == null)
      {
        return;
      }

      // Marshals through the grid, so gc must be set whenever lcgSeek is.
      if (gc.InvokeRequired)
      {
        DelegateSetSeekButtons del = new DelegateSetSeekButtons(SetSeekButtons);
        gc.Invoke(del, new object[] { start });
      }
      else
      {
        if (IsSQLVersion)
        {
          ((DevExpress.XtraBars.Ribbon.RibbonPageGroup)lcgSeek).Visible = start;
        }
        else
        {
          if (!start)
          {
            ((LayoutItemContainer)lcgSeek).Visibility = LayoutVisibility.Never;
            return;
          }
          else
          {
            ((LayoutItemContainer)lcgSeek).Visibility = LayoutVisibility.Always;
          }
        }
      }
    }
    /// <summary>
    /// With start true a run may begin: start and refresh are enabled and stop is disabled; with
    /// start false a run is going and it is the reverse. The ribbon configuration, the listeners of
    /// Buttons_Updated and the window title follow, marshalled onto the grid's thread.
    /// </summary>
    private void SetButtons(bool start)
    {
      if (gc != null && gc.InvokeRequired)
      {
        SetButtonsDelegate del = new SetButtonsDelegate(SetButtons);
        gc.Invoke(del, new object[] { start });
        return;
      }

      if (IsSQLVersion)
      {
        if (btnStart != null) ((BarItem)btnStart).Enabled = start;
        if (btnRefresh != null) ((BarItem)btnRefresh).Enabled = start;
        if (btnStop != null) ((BarItem)btnStop).Enabled = !start;
      }
      else
      {
        if (btnStart != null) ((Control)btnStart).Enabled = start;
        if (btnRefresh != null) ((Control)btnRefresh).Enabled = start;
        if (btnStop != null) ((Control)btnStop).Enabled = !start;
      }

      if (rbc != null)
      {
        rbc.playEnabled = start;
        rbc.refreshEnabled = start;
        rbc.stopEnabled = !start;
      }

      SetExecutingText(!start);
      Buttons_Updated?.Invoke(this, EventArgs.Empty);
    }
    /// <summary>
    /// Appends " - Executing" to the title at most once and strips it when not executing. "Query1"
    /// becomes "Query1 - Executing" and then "Query1" again. Any exception is swallowed so a title
    /// change cannot stop SetButtons from finishing.
    /// </summary>
    private void SetExecutingText(bool isExecuting)
    {
      try
      {
        if (FormToChangeTextOn == null)
        {
          return;
        }

        if (FormToChangeTextOn.InvokeRequired)
        {
          DelegateSetExecutingText del = new DelegateSetExecutingText(SetExecutingText);
          FormToChangeTextOn.Invoke(del, new object[] { isExecuting });
        }
        else
        {
          string textToCheck = " - Executing";
          if (FormToChangeTextOn.Text != null && FormToChangeTextOn.Text.EndsWith(textToCheck))
          {
            if (isExecuting)
            {
              return;
            }

            FormToChangeTextOn.Text = FormToChangeTextOn.Text.Substring(0, FormToChangeTextOn.Text.Length - textToCheck.Length);
          }
          else if (isExecuting)
          {
            FormToChangeTextOn.Text = FormToChangeTextOn.Text + textToCheck;
          }
        }
      }
      catch
      {
      }
    }
    private delegate void DelegateSetProgressBar();
    /// <summary>
    /// Shows progress in thousands of bytes. Executor totals of 5,000,000 and 1,000,000 set the
    /// bar's maximum to 5000 and its value to 1000.
    /// </summary>
    private void SetProgressBar()
    {
      // Invoke is attempted only while the grid exists and is not disposed, and a disposal racing
      // with the call is caught below.
      if (gc != null && !gc.IsDisposed && gc.InvokeRequired)
      {
        DelegateSetProgressBar del = new DelegateSetProgressBar(SetProgressBar);
        try
        {
          gc.Invoke(del);
        }
        catch (ObjectDisposedException)
        {
          //this can happen in the shutdown of the form when a red X is clicked and is safe to ignore
        }
      }
      else
      {
        try
        {

          if (progress == null)
          {
            return;
          }

          // Ribbon progress bars keep their range on the repository editor and their value on the
          // BarEditItem.
          if (IsSQLVersion)
          {
            if (!ViewRefresh)
            {
              int TotalBytes = Convert.ToInt32(TMQLExec.Statistics.TotalBytes / 1000);
              int ProcessedBytes = Convert.ToInt32(TMQLExec.Statistics.ProcessedBytes / 1000);

              ((RepositoryItemProgressBar)((BarEditItem)progress).Edit).Maximum = TotalBytes;
              ((RepositoryItemProgressBar)((BarEditItem)progress).Edit).Minimum = 0;
              ((BarEditItem)progress).EditValue = ProcessedBytes;
            }
            else
            {
              int TotalBytes = Convert.ToInt32(TMQLExec.Statistics.TotalBytes / 1000);
              int ProcessedBytes = Convert.ToInt32(TMQLExec.Statistics.ProcessedBytes / 1000);

              ((RepositoryItemProgressBar)((BarEditItem)progress).Edit).Maximum = TotalBytes;
              ((RepositoryItemProgressBar)((BarEditItem)progress).Edit).Minimum = 0;
              ((BarEditItem)progress).EditValue = ProcessedBytes;
            }
            return;
          }

          if (!ViewRefresh)
          {
            int TotalBytes = Convert.ToInt32(TMQLExec.Statistics.TotalBytes / 1000);
            int ProcessedBytes = Convert.ToInt32(TMQLExec.Statistics.ProcessedBytes / 1000);

            ((ProgressBarControl)progress).Properties.Maximum = TotalBytes;
            ((ProgressBarControl)progress).Properties.Minimum = 0;
            ((ProgressBarControl)progress).EditValue = ProcessedBytes;
          }
          else
          {
            int TotalBytes = Convert.ToInt32(TMQLExec.Statistics.TotalBytes / 1000);
            int ProcessedBytes = Convert.ToInt32(TMQLExec.Statistics.ProcessedBytes / 1000);

            ((ProgressBarControl)progress).Properties.Maximum = TotalBytes;
            ((ProgressBarControl)progress).Properties.Minimum = 0;
            ((ProgressBarControl)progress).EditValue = ProcessedBytes;
          }
        }
        catch
        {
          // Any failure is swallowed. If the run thread is absent or has ended, the timer is
          // disabled so the ticks stop.
          if (TMQLThread == null || TMQLThread.IsAlive == false)
          {
            if (Watcher != null)
            {
              Watcher.Enabled = false;
            }
          }
        }
      }
    }
    #endregion
    #region Load and Display errors
    private delegate void DelegateLoadAndDisplayErrors();
    /// <summary>
    /// Fills dtErrors from the main statement's errors and, for extended statements, from the
    /// second parser's errors marked Extended. It then binds the table to the grid.
    /// </summary>
    private void LoadAndDisplayErrors()
    {
      if (gc.InvokeRequired)
      {
        DelegateLoadAndDisplayErrors del = new DelegateLoadAndDisplayErrors(LoadAndDisplayErrors);
        gc.Invoke(del);
      }
      else
      {
        if (resultsGroup != null)
        {
          resultsGroup.Visibility = LayoutVisibility.Always;
        }

        // Clear removes the rows but keeps the columns from CreateErrorTable.
        dtErrors.Clear();

        foreach (TMStructuredError sErr in TMQLStatement.CommandParsed.ErrorsStructures)
        {
          DataRow dr = dtErrors.NewRow();

          // An error type outside these three leaves the Type cell empty.
          switch (sErr.Type)
          {
            case (int)ErrorType.Structured_Error:
              dr["Type"] = "Error";
              break;
            case (int)ErrorType.Structured_Warning:
              dr["Type"] = "Warning";
              break;
            case (int)ErrorType.Structured_Info:
              dr["Type"] = "Info";
              break;
          }
          dr["Description"] = sErr.ErrorMessage;
          dr["Code"] = sErr.ErrorCode;

          bool found = false;
          // The first range containing the error's start position wins. Row becomes 1-based and
          // Column is the distance into that range plus its Offset. With a range 40 to 79, Row 2
          // and Offset 0, an error at 52 shows as row 3, column 12.
          foreach (QueryLineRowColumn qlrc in QueryLineRowsColumns)
          {
            if (sErr.From >= qlrc.From && sErr.From <= qlrc.To)
            {
              found = true;
              dr["Row"] = qlrc.Row + 1;
              dr["Column"] = sErr.From - qlrc.From + qlrc.Offset;
              break;
            }
          }

          // Without a matching range the raw position is shown on row 1, so an error at -1 appears
          // as column -1.
          if (!found)
          {
            dr["Row"] = 1;
            dr["Column"] = sErr.From;
          }

          dr["FnIndex"] = sErr.FIndex;
          dr["Source"] = sErr.Source;
          dr["Segment"] = sErr.Segment;
          dr["Extended"] = false;

          dtErrors.Rows.Add(dr);
          // AcceptChanges after each row leaves every row in the Unchanged state.
          dtErrors.AcceptChanges();
        }

        // Positions of the inner statement's errors are not mapped through QueryLineRowsColumns.
        // They always show row 1 and the raw position.
        if (TMQLStatement.CommandParsed.IsExtended)
        {
          foreach (TMStructuredError sErr in TMQLStatementExt.CommandParsed.ErrorsStructures)
          {
            DataRow dr = dtErrors.NewRow();

            switch (sErr.Type)
            {
              case (int)ErrorType.Structured_Error:
                dr["Type"] = "Error";
                break;
              case (int)ErrorType.Structured_Warning:
                dr["Type"] = "Warning";
                break;
              case (int)ErrorType.Structured_Info:
                dr["Type"] = "Info";
                break;
            }
            dr["Description"] = sErr.ErrorMessage;
            dr["Code"] = sErr.ErrorCode;
            dr["Row"] = 1;
            dr["Column"] = sErr.From;
            dr["FnIndex"] = sErr.FIndex;
            dr["Source"] = sErr.Source;
            dr["Segment"] = sErr.Segment;
            dr["Extended"] = true;

            dtErrors.Rows.Add(dr);
            dtErrors.AcceptChanges();
          }
        }

        ((GridView)gc.DefaultView).Columns.Clear();
        // The columns are cleared first so the grid rebuilds them from dtErrors instead of keeping
        // the previous result's columns.
        gc.DataSource = dtErrors;

        ((GridView)gc.DefaultView).OptionsView.ShowPreview = true;
        ((GridView)gc.DefaultView).OptionsView.AutoCalcPreviewLineCount = true;

        ((GridView)gc.DefaultView).Columns["Description"].Visible = false;
        ((GridView)gc.DefaultView).PreviewFieldName = ((GridView)gc.DefaultView).Columns["Description"].FieldName;

        gc.Refresh();
      }
    }
    #endregion
    #region Parser
    /// <summary>
    /// Builds a fresh parser with the three repositories for every run and parses QueryLine.
    /// Exceptions become structured errors with IsOK false, so Execute shows them instead of
    /// running. For an extended statement the inner text is parsed separately, and its failure also
    /// marks the main statement as not OK.
    /// </summary>
    private void ParseQuery()
    {
      TMQLStatement = new TMQLParser(TemplateRepository, DirectoryAssociationRepository, GlobalAssociationRepository);

      QueryLineRowsColumns = new List<QueryLineRowColumn>();

      try
      {
        ParsedOK = TMQLStatement.ParseQuery(QueryLine);
      }
      catch (Exception ex)
      {
        TMQLStatement.CommandParsed.AddStructuredError((int)ErrorType.Structured_Error, "Parser", "Query", -1, -1, "TC00001", "Parsing Error." + ex.Message);
        TMQLStatement.CommandParsed.IsOK = false;
      }
      try
      {
        if (TMQLStatement.CommandParsed.IsExtended)
        {
          TMQLStatementExt = new TMQLParser(TemplateRepository, DirectoryAssociationRepository, GlobalAssociationRepository);
          TMQLStatementExt.ParseQuery(TMQLStatement.CommandParsed.Value);

          if (!TMQLStatementExt.CommandParsed.IsOK)
          {
            TMQLStatement.CommandParsed.IsOK = false;
          }
        }
      }
      catch (Exception ex)
      {
        // An error in the inner parse is placed at the ValueInd position of the main statement.
        TMQLStatement.CommandParsed.AddStructuredError((int)ErrorType.Structured_Error, "Parser", "Extended Query", TMQLStatement.CommandParsed.ValueInd, -1, "TC00001", "Parsing Insert Select Error." + ex.Message);
        TMQLStatement.CommandParsed.IsOK = false;
      }
    }
    #endregion

    /// <summary>
    /// From and To are an inclusive character range of the query, Row is 0-based, and Offset is
    /// added to the column within that row.
    /// </summary>
    public class QueryLineRowColumn
    {
      public int From;
      public int To;
      public int Row;
      public int Offset;
    }

    #region Priority
    /// <summary>
    /// Must run after TMQLThread is created and before it starts. Any value outside the five known
    /// priorities gives Normal and is also stored back into tpPriority.
    /// </summary>
    private void SetExecutionThreadPriority()
    {
      switch (tpPriority)
      {
        case ThreadPriority.Highest:
          TMQLThread.Priority = ThreadPriority.Highest;
          break;
        case ThreadPriority.AboveNormal:
          TMQLThread.Priority = ThreadPriority.AboveNormal;
          break;
        case ThreadPriority.Normal:
          TMQLThread.Priority = ThreadPriority.Normal;
          break;
        case ThreadPriority.BelowNormal:
          TMQLThread.Priority = ThreadPriority.BelowNormal;
          break;
        case ThreadPriority.Lowest:
          TMQLThread.Priority = ThreadPriority.Lowest;
          break;
        default:
          TMQLThread.Priority = ThreadPriority.Normal;
          tpPriority = ThreadPriority.Normal;
          break;
      }
    }
    #endregion
    /// <summary>
    /// Runs on TMQLThread. A normal SELECT reads the first ReadChunkSize rows and keeps going to
    /// count the rest. A view refresh reads rows From to To, counted from 1. For example, From 1
    /// and To 10000 reads the first 10000 rows.
    /// </summary>
    private void ExecuteButtonThread()
    {
      try
      {
        // Only non-aggregate SELECT commands get partial-read settings. Other commands and
        // aggregates run with the executor's own defaults.
        if ((TMQLStatement.CommandParsed.Command == "SELECT") && (!TMQLStatement.CommandParsed.IsAggregate))
        {
          if (ViewRefresh == false)
            TMQLExec.PartialReadContinue = true;
          else
            TMQLExec.PartialReadContinue = false;

          if (ViewRefresh)
          {
            // From 10001 and To 20000 give a count of 10000 starting at offset 10001.
            TMQLExec.PartialReadCount = To - From + 1;
            TMQLExec.PartialReadOffset = From;
          }
          else
          {
              TMQLExec.PartialReadCount = ReadChunkSize;
          }
        }

        // Blocks this thread until the query finishes. DisplayResults then marshals the binding
        // onto the form's thread.
        TMQLExec.Execute(TMQLStatement, TMQLStatementExt, true, DLLFolderPath);

        DisplayResults();
      }
      catch (ThreadAbortException)
      {
        // A stop shows no error; the abort is raised again at the end of this block, so the buttons
        // are set back here.
        SetButtons(true);
      }
      catch (Exception ex)
      {
        // An exception whose message contains "was being aborted" is treated like a stop: the
        // buttons are reset and no error is listed.
        if(ex.Message.ToLower().Contains("was being aborted"))
        {
          SetButtons(true);
          return;
        }

        // The execution error is added to the main statement's errors and shown in the grid in
        // place of results.
        TMQLStatement.CommandParsed.AddStructuredError((int)ErrorType.Structured_Error, "Execute", "Query", -1, -1, "TC00001", "Query Execution Failed." + ex.Message);
        LoadAndDisplayErrors();
      }

      // Reached after success or after a listed error, so the buttons always return to the idle
      // state.
      SetButtons(true);
    }
    #region Display results
    private delegate void DelegateDisplayResults();
    /// <summary>
    /// Binds the outcome of the finished command to the grid, choosing by command name, and
    /// refreshes the statistics. It returns when FormToChangeTextOn is null and otherwise runs on
    /// that form's thread.
    /// </summary>
    private void DisplayResults()
    {
      if (FormToChangeTextOn == null)
      {
        return;
      }

      if (FormToChangeTextOn.InvokeRequired)
      {
        DelegateDisplayResults del = new DelegateDisplayResults(DisplayResults);
        FormToChangeTextOn.Invoke(del);
        return;
      }
      else
      {
        SetSeekButtons(false);
        // The executor's updated counters are kept for the next run.
        FunctionNameIndex = TMQLExec.FunctionIndex;
        WhereNameIndex = TMQLExec.WhereIndex;
        GridView dataView;

        switch (TMQLStatement.CommandParsed.Command)
        {
          case "SELECT":

            if (!ViewRefresh && spinFrom != null && spinTo != null)
            {
              if (!IsSQLVersion)
              {
                // More lines processed than the chunk holds means not every row was loaded. With a
                // chunk of 200000 and 350000 lines, TotalRecords is 350000 and both spin editors
                // accept 1 to 350000.
                if (TMQLExec.Statistics.LinesProcessed > ReadChunkSize)
                {
                  TotalRecords = TMQLExec.Statistics.LinesProcessed;
                  ((SpinEdit)spinTo).Properties.MaxValue = Convert.ToInt32(TotalRecords);
                  ((SpinEdit)spinTo).Properties.MinValue = 1;
                  ((SpinEdit)spinFrom).Properties.MaxValue = Convert.ToInt32(TotalRecords);
                  ((SpinEdit)spinFrom).Properties.MinValue = 1;
                }
                else
                {
                  // Otherwise every row fitted in one chunk and TotalRecords is -1.
                  TotalRecords = -1;
                  ((SpinEdit)spinTo).Properties.MaxValue = Convert.ToInt32(TotalRecords);
                  ((SpinEdit)spinTo).Properties.MinValue = 1;
                  ((SpinEdit)spinFrom).Properties.MaxValue = Convert.ToInt32(TotalRecords);
                  ((SpinEdit)spinFrom).Properties.MinValue = 1;
                } 
              }
              else
              {
                if (TMQLExec.Statistics.LinesProcessed > ReadChunkSize)
                {
                  TotalRecords = TMQLExec.Statistics.LinesProcessed;
                  ((RepositoryItemSpinEdit)((BarEditItem)spinTo).Edit).MaxValue = TotalRecords;
                  ((RepositoryItemSpinEdit)((BarEditItem)spinTo).Edit).MinValue = 1;
                  ((RepositoryItemSpinEdit)((BarEditItem)spinFrom).Edit).MaxValue = TotalRecords;
                  ((RepositoryItemSpinEdit)((BarEditItem)spinFrom).Edit).MinValue = 1;
                }
                else
                {
                  TotalRecords = -1;
                  ((RepositoryItemSpinEdit)((BarEditItem)spinTo).Edit).MaxValue = TotalRecords; 
                  ((RepositoryItemSpinEdit)((BarEditItem)spinTo).Edit).MinValue = 1; 
                  ((RepositoryItemSpinEdit)((BarEditItem)spinFrom).Edit).MaxValue = TotalRecords; 
                  ((RepositoryItemSpinEdit)((BarEditItem)spinFrom).Edit).MinValue = 1; 
                } 
              }
            }

            gc.DataSource = TMQLExec.ResultTable;
            DisplayStatistics();
            break;

          case "TMHSPLIT":
            gc.DataSource = TMQLExec.TMHSplitResults;
            DisplayStatistics();
            break;

          case "TMFILE":
            // TMFILE can carry a split, a join and an insert-LF part. Each part that is present
            // rebinds the grid, so the last one checked is what shows.
            if (TMQLStatement.CommandParsed.TMFSplit != null)
            {
              gc.DataSource = TMQLStatement.CommandParsed.TMFSplit.ResultFiles;
            }

            if (TMQLStatement.CommandParsed.TMFJoin != null)
            {
              // The first row whose name matches the join's output file is deleted, and a fresh
              // row with the file's current size is added. The output file therefore appears once,
              // with its length after the join.
              bool rowDeleted = false;

              foreach (DataRow dr in TMQLStatement.CommandParsed.TMFJoin.ResultFiles.Rows)
              {
                if (dr[0].ToString().Trim() == TMQLStatement.CommandParsed.TMFJoin.FileName.Trim())
                {
                  rowDeleted = true;
                  dr.Delete();
                  break;
                }
              }

              if (rowDeleted == true)
              {
                // The loop stops right after Delete, and AcceptChanges commits the deletion so the
                // row leaves the table before the new one is added.
                TMQLStatement.CommandParsed.TMFJoin.ResultFiles.AcceptChanges();
              }

              DataRow dtr = TMQLStatement.CommandParsed.TMFJoin.ResultFiles.NewRow();
              dtr[0] = TMQLStatement.CommandParsed.TMFJoin.FileName;
              FileInfo fi = new FileInfo(TMQLStatement.CommandParsed.TMFJoin.FileName);
              dtr[1] = fi.Length;
              TMQLStatement.CommandParsed.TMFJoin.ResultFiles.Rows.Add(dtr);
              gc.DataSource = TMQLStatement.CommandParsed.TMFJoin.ResultFiles;
            }

            if (TMQLStatement.CommandParsed.TMInsertLF != null)
            {
              // Insert-LF results show as a single row holding a message and the line count as
              // text.
              DataTable dtResult = new DataTable();
              DataColumn dc = new DataColumn();
              dc.DataType = System.Type.GetType("System.String");
              dc.ReadOnly = true;
              dc.ColumnName = "Result";
              dtResult.Columns.Add(dc);
              dc = new DataColumn();
              dc.DataType = System.Type.GetType("System.String");
              dc.ReadOnly = true;
              dc.ColumnName = "No. Lines";
              dtResult.Columns.Add(dc);

              DataRow dr = dtResult.NewRow();
              dr[0] = "Insert LF terminated successfully";
              dr[1] = TMQLStatement.CommandParsed.TMInsertLF.NumberOfLines.ToString();
              dtResult.Rows.Add(dr);

              gc.DataSource = dtResult;
            }

            // Whatever table is bound, the second column is centred and the third hidden when
            // present, and the columns are fitted to their content.
            dataView = gc.DefaultView as GridView;

            if (dataView.Columns.Count > 1)
            {
              dataView.Columns[1].AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
              dataView.Columns[1].AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            }

            if (dataView.Columns.Count > 2)
            {
              dataView.Columns[2].Visible = false;
            }

            dataView.BestFitColumns();

            DisplayStatistics();
            break;

          case "REPORT":
            // One grid row per line of the executor's batch report.
            DataTable dtb = new DataTable();
            // add custome columns.
            DataColumn dca = new DataColumn();
            dca.DataType = System.Type.GetType("System.String");
            dca.ReadOnly = true;
            dca.ColumnName = "Report Line";
            dtb.Columns.Add(dca);

            foreach(string line in TMQLExec.BatchReport)
            {
              DataRow dtRow = dtb.NewRow();
              dtRow[0] = line;
              dtb.Rows.Add(dtRow);
            }

            gc.DataSource = dtb;
            DisplayStatistics();
            break;

          default:
            // Other commands show a single message, such as "(125 row(s) affected)" when 125 lines
            // were processed.
            DataTable dt = new DataTable();
            // Create new DataColumn, set DataType 
            // and ColumnName and add to DataTable.    
            DataColumn dc1 = new DataColumn();
            dc1.DataType = System.Type.GetType("System.String");
            dc1.ReadOnly = true;
            dc1.ColumnName = "Message";
            dt.Columns.Add(dc1);
            DataRow newRow = dt.NewRow();
            newRow["Message"] = string.Format("({0} row(s) affected)", TMQLExec.Statistics.LinesProcessed);
            dt.Rows.Add(newRow);
            gc.DataSource = dt;
            gc.RefreshDataSource();
            DisplayStatistics();
            break;
        }
      }

      try //Setting the columns read only can cause a crash when the user tries to edit.
      {
        // The invoke branch above returns, so this loop runs only on the form's thread.
        foreach (GridColumn column in ((GridView)gc.DefaultView).Columns)
        {
          column.OptionsColumn.ReadOnly = true;
        }
      }
      catch
      {

      }
    }
    #endregion
    #region Display Statistics
    private delegate void DisplayStatisticsDelegate();
    /// <summary>
    /// Wraps the executor in a QueryStats object and shows it in the property grid. It returns when
    /// the grid is missing or disposed, and marshals onto the grid's thread when needed.
    /// </summary>
    private void DisplayStatistics()
    {
      if (propStatistics == null || propStatistics.IsDisposed)
      {
        return;
      }

      if (propStatistics.InvokeRequired)
      {
        DisplayStatisticsDelegate del = new DisplayStatisticsDelegate(DisplayStatistics);
        propStatistics.Invoke(del, new object[] { });
      }
      else
      {
        if (TMQLStatement.CommandParsed.Command == "SELECT")
        {
          propStatistics.Enabled = true;
          QueryStats qStats = new QueryStats(TMQLExec);
          propStatistics.SelectedObject = qStats;
        }
        else
        {
          propStatistics.Enabled = true;
          QueryStats qStats = new QueryStats(TMQLExec);
          propStatistics.SelectedObject = qStats;
        }
      }
    }
    #endregion
    /// <summary>
    /// Builds the nine read-only columns that LoadAndDisplayErrors fills by name. Row, Column and
    /// FnIndex are Int32 and Extended is Boolean. ReadOnly still lets a new row be filled before it
    /// is added, and only later edits are refused.
    /// </summary>
    private void CreateErrorTable()
    {
      DataColumn[] dc = new DataColumn[9];
      int iCol = 0;

      dc[iCol] = new DataColumn();
      dc[iCol].DataType = System.Type.GetType("System.String");
      dc[iCol].ReadOnly = true;
      dc[iCol].ColumnName = "Type";
      dtErrors.Columns.Add(dc[iCol]);
      iCol++;
      dc[iCol] = new DataColumn();
      dc[iCol].DataType = System.Type.GetType("System.String");
      dc[iCol].ReadOnly = true;
      dc[iCol].ColumnName = "Description";
      dtErrors.Columns.Add(dc[iCol]);
      iCol++;
      dc[iCol] = new DataColumn();
      dc[iCol].DataType = System.Type.GetType("System.String");
      dc[iCol].ReadOnly = true;
      dc[iCol].ColumnName = "Code";
      dtErrors.Columns.Add(dc[iCol]);
      iCol++;
      dc[iCol] = new DataColumn();
      dc[iCol].DataType = System.Type.GetType("System.Int32");
      dc[iCol].ReadOnly = true;
      dc[iCol].ColumnName = "Row";
      dtErrors.Columns.Add(dc[iCol]);
      iCol++;
      dc[iCol] = new DataColumn();
      dc[iCol].DataType = System.Type.GetType("System.Int32");
      dc[iCol].ReadOnly = true;
      dc[iCol].ColumnName = "Column";
      dtErrors.Columns.Add(dc[iCol]);
      iCol++;
      dc[iCol] = new DataColumn();
      dc[iCol].DataType = System.Type.GetType("System.Int32");
      dc[iCol].ReadOnly = true;
      dc[iCol].ColumnName = "FnIndex";
      dtErrors.Columns.Add(dc[iCol]);
      iCol++;
      dc[iCol] = new DataColumn();
      dc[iCol].DataType = System.Type.GetType("System.String");
      dc[iCol].ReadOnly = true;
      dc[iCol].ColumnName = "Source";
      dtErrors.Columns.Add(dc[iCol]);
      iCol++;
      dc[iCol] = new DataColumn();
      dc[iCol].DataType = System.Type.GetType("System.String");
      dc[iCol].ReadOnly = true;
      dc[iCol].ColumnName = "Segment";
      dtErrors.Columns.Add(dc[iCol]);
      iCol++;
      dc[iCol] = new DataColumn();
      dc[iCol].DataType = System.Type.GetType("System.Boolean");
      dc[iCol].ReadOnly = true;
      dc[iCol].ColumnName = "Extended";
      dtErrors.Columns.Add(dc[iCol]);
    }
  }
}
