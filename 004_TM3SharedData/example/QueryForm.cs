/*
 * Builds a query window from DevExpress controls: an editor with custom highlighting and command
 * services, a button bar, a statistics panel and a results grid. Open, Save and Save As run the
 * editor's own file commands. Run and Refresh each dispose the previous ExecuteHelper and build a
 * new one over these controls. Stop aborts that helper's thread.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Commands;
using DevExpress.XtraRichEdit.Services;
using DevExpress.XtraVerticalGrid;
using TM3SharedData;

/// <summary>
/// A TMQL query editor: the editor's text runs through ExecuteHelper into the grid, with its
/// statistics beside it. Paths in a query are relative to the current directory.
/// </summary>
class QueryForm : Form
{
    readonly RichEditControl rec = new RichEditControl { Dock = DockStyle.Top, Height = 200 };
    readonly GridControl grid = new GridControl { Dock = DockStyle.Fill };
    readonly PropertyGridControl stats = new PropertyGridControl { Dock = DockStyle.Right, Width = 300 };
    readonly ProgressBarControl progress = new ProgressBarControl { Width = 200 };
    readonly SpinEdit spinFrom = new SpinEdit { Width = 80 };
    readonly SpinEdit spinTo = new SpinEdit { Width = 80 };
    readonly LayoutItemContainer resultsGroup = new LayoutItemContainer { Text = "Results" };
    readonly Button btnRun = new Button { Text = "Run" };
    readonly Button btnRefresh = new Button { Text = "Refresh" };
    readonly Button btnStop = new Button { Text = "Stop", Enabled = false };
    readonly string dllFolderPath = Path.Combine(Path.GetTempPath(), "TMQLCode");
    /// <summary>
    /// This field is null until the first Run. Stop and each later Run read it.
    /// </summary>
    ExecuteHelper helper;

    public QueryForm(string fileName)
    {
        Text = "TMQL Query";
        Width = 1100;
        Height = 700;

        rec.ReplaceService<ISyntaxHighlightService>(new CustomSyntaxHighlightService(rec.Document, rec));
        // The inner GetService runs before ReplaceService, so the custom factory is handed the
        // editor's original factory, which it replaces.
        rec.ReplaceService<IRichEditCommandFactoryService>(new CustomRichEditCommandFactoryService(rec, rec.GetService<IRichEditCommandFactoryService>(), false));
        SetFontConstraint.Set(rec);

        resultsGroup.Items.Add(new LayoutControlItem { Control = grid });
        // The Results group starts hidden and is passed, with the grid, to every helper.
        resultsGroup.Visibility = LayoutVisibility.Never;

        FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
        bar.Controls.Add(CommandButton("Open", RichEditCommandId.FileOpen));
        bar.Controls.Add(CommandButton("Save", RichEditCommandId.FileSave));
        bar.Controls.Add(CommandButton("Save As", RichEditCommandId.FileSaveAs));
        bar.Controls.AddRange(new Control[] { btnRun, btnRefresh, btnStop });
        Button btnExport = new Button { Text = "Export" };
        bar.Controls.Add(btnExport);
        bar.Controls.Add(new Label { Text = "From", AutoSize = true, Anchor = AnchorStyles.Left });
        bar.Controls.Add(spinFrom);
        bar.Controls.Add(new Label { Text = "To", AutoSize = true, Anchor = AnchorStyles.Left });
        bar.Controls.Add(spinTo);
        bar.Controls.Add(progress);

        // WinForms docks controls from the last in the collection to the first. The bar takes the
        // top edge, the editor goes under it and the statistics take the right side. The grid,
        // which is first in the collection, fills what is left, so changing the order of these
        // calls changes the layout.
        Controls.AddRange(new Control[] { grid, stats, rec });
        Controls.Add(bar);

        btnRun.Click += (s, e) => Run(false);
        btnRefresh.Click += (s, e) => Run(true);
        btnStop.Click += (s, e) =>
        {
            // The helper is null before the first run, and its thread may be missing or finished,
            // so each is checked before Abort.
            if (helper?.TMQLThread != null && helper.TMQLThread.IsAlive)
                helper.TMQLThread.Abort();
        };
        btnExport.Click += (s, e) => new ChooseExportDialog((GridView)grid.DefaultView).ShowDialog(this);

        // With a null file name the editor starts empty. A named file is read as plain text.
        if (fileName != null)
            rec.LoadDocument(fileName, DocumentFormat.PlainText);
    }

    Button CommandButton(string text, RichEditCommandId id)
    {
        Button button = new Button { Text = text };
        // The command is created anew on each click, so it acts on the editor as it is at that
        // moment.
        button.Click += (s, e) => rec.CreateCommand(id).Execute();
        return button;
    }

    /// <summary>
    /// Runs the editor's query; a refresh reads rows From..To of the spin editors instead of
    /// the first chunk. Each run takes the editor's text anew, so each has its own helper.
    /// </summary>
    void Run(bool viewRefresh)
    {
        // The previous helper is disposed before the field is overwritten, because nothing else
        // holds a reference to it.
        helper?.Dispose();
        // The null arguments leave those parameters of ExecuteHelper empty.
        helper = new ExecuteHelper(rec, progress, resultsGroup, grid, dllFolderPath, btnStop, btnRun, null, null, null, null, spinFrom, spinTo, null, stats, btnRefresh)
        {
            FormToChangeTextOn = this,
            ViewRefresh = viewRefresh
        };
        // ViewRefresh is set in the initializer before Execute starts, so the run sees whether it
        // is a refresh.
        helper.Execute(false, ThreadPriority.Normal);
    }
}
