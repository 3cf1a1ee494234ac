// Stand-in for DevExpress.XtraGrid (DevExpress is not served): a GridControl that shows its
// DataSource's rows in a DataGridView through its main GridView. Row handles are the indexes of the
// source's rows; the special handles keep the values that callers compare with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraGrid
{
    public class GridControl : UserControl
    {
        public const int InvalidRowHandle = int.MinValue;
        public const int NewItemRowHandle = int.MinValue + 1;
        public const int AutoFilterRowHandle = int.MinValue + 2;

        private object dataSource;

        public GridControl()
        {
            Grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AutoGenerateColumns = false,
                AllowUserToAddRows = false,
                ReadOnly = false
            };
            Controls.Add(Grid);
            GridView view = new GridView(this) { Name = "gridView1" };
            Views.Add(view);
            DefaultView = view;
        }

        internal DataGridView Grid { get; }

        public List<BaseView> Views { get; } = new List<BaseView>();

        public BaseView DefaultView { get; }

        public object DataSource
        {
            get { return dataSource; }
            set
            {
                // Columns are rebuilt from the source's fields on every assignment, so columns set
                // up before it are lost. DevExpress keeps a view's existing columns and creates
                // them only when it has none.
                dataSource = value;
                Grid.DataSource = null;
                ((GridView)DefaultView).PopulateColumns();
                Grid.DataSource = value;
            }
        }

        /// <summary>Shows the source's current rows again.</summary>
        public void RefreshDataSource()
        {
            Grid.DataSource = null;
            Grid.DataSource = dataSource;
            ((GridView)DefaultView).ApplyColumns();
        }

        /// <summary>The rows of the source, in handle order.</summary>
        internal IList Rows
        {
            get { return dataSource == null ? new object[0] : ListBindingHelper.GetList(dataSource, null) as IList ?? new object[0]; }
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public abstract class BaseView
    {
        public string Name { get; set; }

        /// <summary>Writes the columns' order, visibility and width.</summary>
        public abstract void SaveLayoutToXml(string path);

        public abstract void RestoreLayoutFromXml(string path);

        /// <summary>Restores a layout that was kept in the registry under that key; with none there, nothing changes.</summary>
        public void RestoreLayoutFromRegistry(string path)
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(path))
            {
                if (key?.GetValue("Layout") is string xml)
                    RestoreLayout(XDocument.Parse(xml));
            }
        }

        protected abstract void RestoreLayout(XDocument layout);
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridOptionsView
    {
        internal Action Changed;
        private bool showPreview, autoCalcPreviewLineCount;

        public bool ShowPreview { get { return showPreview; } set { showPreview = value; Changed?.Invoke(); } }
        /// <summary>
        /// AutoCalcPreviewLineCount is only stored, and the preview always gets one extra text
        /// line. DevExpress sizes the preview to its text when this option is on.
        /// </summary>
        public bool AutoCalcPreviewLineCount { get { return autoCalcPreviewLineCount; } set { autoCalcPreviewLineCount = value; Changed?.Invoke(); } }
    }

    public class GridView : BaseView
    {
        private readonly GridControl grid;
        private int focusedRowHandle = GridControl.InvalidRowHandle;
        private string previewFieldName = "";

        internal GridView(GridControl grid)
        {
            this.grid = grid;
            Columns = new GridColumnCollection(this);
            OptionsView.Changed = ApplyPreview;
            grid.Grid.CurrentCellChanged += (s, e) =>
            {
                if (grid.Grid.CurrentCell != null)
                    focusedRowHandle = grid.Grid.CurrentCell.RowIndex;
            };
            grid.Grid.RowPostPaint += DrawPreview;
            // A width set on screen (a drag, a best fit) is the column's width.
            grid.Grid.ColumnWidthChanged += (s, e) =>
            {
                GridColumn column = Columns[e.Column.Name];
                if (column != null)
                    column.width = e.Column.Width;
            };
        }

        public GridColumnCollection Columns { get; }

        public GridOptionsView OptionsView { get; } = new GridOptionsView();

        public int RowCount { get { return grid.Rows.Count; } }

        /// <summary>The data rows, whose handles run from 0; this grid does not group or filter, so it equals RowCount.</summary>
        public int DataRowCount { get { return grid.Rows.Count; } }

        public string PreviewFieldName
        {
            get { return previewFieldName; }
            set { previewFieldName = value; ApplyPreview(); }
        }

        public int FocusedRowHandle
        {
            get { return focusedRowHandle; }
            set
            {
                focusedRowHandle = value;
                DataGridViewColumn first = grid.Grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).FirstOrDefault();
                if (value >= 0 && value < grid.Grid.Rows.Count && first != null)
                    grid.Grid.CurrentCell = grid.Grid.Rows[value].Cells[first.Index];
            }
        }

        public bool IsGroupRow(int rowHandle)
        {
            // Group rows have negative handles of their own; this grid does not group, so there are none.
            return rowHandle < 0 && rowHandle > GridControl.AutoFilterRowHandle;
        }

        public bool IsFilterRow(int rowHandle)
        {
            return rowHandle == GridControl.AutoFilterRowHandle;
        }

        public DataRow GetDataRow(int rowHandle)
        {
            IList rows = grid.Rows;
            if (rowHandle < 0 || rowHandle >= rows.Count)
                return null;
            return (rows[rowHandle] as DataRowView)?.Row ?? rows[rowHandle] as DataRow;
        }

        public DataRow GetFocusedDataRow()
        {
            return GetDataRow(focusedRowHandle);
        }

        public void BestFitColumns()
        {
            grid.Grid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        }

        public void ExportToCsv(string path) { GridExport.ToCsv(path, ShownHeaders(), ShownRows()); }
        public void ExportToHtml(string path) { GridExport.ToHtml(path, ShownHeaders(), ShownRows()); }
        public void ExportToMht(string path) { GridExport.ToMht(path, ShownHeaders(), ShownRows()); }
        public void ExportToPdf(string path) { GridExport.ToPdf(path, ShownHeaders(), ShownRows()); }
        public void ExportToRtf(string path) { GridExport.ToRtf(path, ShownHeaders(), ShownRows()); }
        public void ExportToText(string path) { GridExport.ToText(path, ShownHeaders(), ShownRows()); }
        public void ExportToXls(string path) { GridExport.ToXls(path, ShownHeaders(), ShownRows()); }
        public void ExportToXlsx(string path) { GridExport.ToXlsx(path, ShownHeaders(), ShownRows()); }

        public override void SaveLayoutToXml(string path)
        {
            // This writes this stub's own four attributes for each column, not DevExpress's layout
            // format, so a layout file written by either one is not read by the other.
            new XDocument(new XElement("Layout", Columns.Select(c => new XElement("Column",
                new XAttribute("FieldName", c.FieldName), new XAttribute("VisibleIndex", c.VisibleIndex),
                new XAttribute("Visible", c.Visible), new XAttribute("Width", c.Width))))).Save(path);
        }

        public override void RestoreLayoutFromXml(string path)
        {
            RestoreLayout(XDocument.Load(path));
        }

        protected override void RestoreLayout(XDocument layout)
        {
            foreach (XElement saved in layout.Root.Elements("Column"))
            {
                GridColumn column = Columns[(string)saved.Attribute("FieldName")];
                if (column == null)
                    continue;
                column.visibleIndex = (int)saved.Attribute("VisibleIndex");
                column.visible = (bool)saved.Attribute("Visible");
                column.width = (int)saved.Attribute("Width");
            }
            ApplyColumns();
        }

        private List<GridColumn> ShownColumns()
        {
            return Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList();
        }

        private string[] ShownHeaders()
        {
            return ShownColumns().Select(c => c.Caption).ToArray();
        }

        private List<string[]> ShownRows()
        {
            List<GridColumn> shown = ShownColumns();
            PropertyDescriptorCollection properties = ListBindingHelper.GetListItemProperties(grid.DataSource);
            return grid.Rows.Cast<object>().Select(row => shown.Select(c => Convert.ToString(properties[c.FieldName]?.GetValue(row))).ToArray()).ToList();
        }

        /// <summary>Makes one column for each field of the grid's source, as the grid shows it.</summary>
        internal void PopulateColumns()
        {
            Columns.Clear();
            if (grid.DataSource == null)
                return;
            foreach (PropertyDescriptor property in ListBindingHelper.GetListItemProperties(grid.DataSource))
                Columns.Add(new GridColumn { FieldName = property.Name });
            ApplyPreview();
        }

        /// <summary>Shows the columns in the grid as they are set: order, visibility, width, alignment, read-only.</summary>
        internal void ApplyColumns()
        {
            DataGridView dgv = grid.Grid;
            dgv.Columns.Clear();
            foreach (GridColumn c in Columns.OrderBy(c => c.VisibleIndex))
            {
                // Every column is a text box column that cannot be sorted from its header.
                // DevExpress shows check boxes for boolean fields and sorts on a header click by
                // default.
                DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn
                {
                    Name = c.FieldName,
                    DataPropertyName = c.FieldName,
                    HeaderText = c.Caption,
                    Visible = c.Visible,
                    ReadOnly = c.OptionsColumn.ReadOnly,
                    SortMode = DataGridViewColumnSortMode.NotSortable
                };
                if (c.Width > 0)
                    column.Width = c.Width;
                column.DefaultCellStyle.Alignment = c.AppearanceCell.TextOptions.ToCellAlignment();
                column.HeaderCell.Style.Alignment = c.AppearanceHeader.TextOptions.ToCellAlignment();
                dgv.Columns.Add(column);
            }
        }

        private bool PreviewShown
        {
            get { return OptionsView.ShowPreview && Columns[previewFieldName] != null; }
        }

        private void ApplyPreview()
        {
            DataGridView dgv = grid.Grid;
            dgv.RowTemplate.Height = dgv.Font.Height * (PreviewShown ? 2 : 1) + 9;
            foreach (DataGridViewRow row in dgv.Rows)
                row.Height = dgv.RowTemplate.Height;
        }

        // The preview field's text is drawn under each row's cells.
        private void DrawPreview(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            if (!PreviewShown)
                return;
            DataRow row = GetDataRow(e.RowIndex);
            if (row == null || !row.Table.Columns.Contains(previewFieldName))
                return;
            System.Drawing.Rectangle bounds = e.RowBounds;
            int top = bounds.Top + bounds.Height / 2;
            TextRenderer.DrawText(e.Graphics, Convert.ToString(row[previewFieldName]), grid.Grid.Font,
                new System.Drawing.Rectangle(bounds.Left + grid.Grid.RowHeadersWidth, top, bounds.Width, bounds.Bottom - top),
                System.Drawing.Color.DimGray, TextFormatFlags.Left);
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        internal Action Changed;
        private bool readOnly;

        public bool ReadOnly { get { return readOnly; } set { readOnly = value; Changed?.Invoke(); } }
    }

    public class GridColumn
    {
        internal GridView View;
        internal int visibleIndex = -1, width;
        internal bool visible = true;
        private string fieldName = "";

        public GridColumn()
        {
            Action changed = () => View?.ApplyColumns();
            OptionsColumn.Changed = changed;
            AppearanceCell.TextOptions.Changed = changed;
            AppearanceHeader.TextOptions.Changed = changed;
        }

        public string FieldName { get { return fieldName; } set { fieldName = value; View?.ApplyColumns(); } }
        /// <summary>
        /// Caption cannot be set here and is always the field name. In DevExpress it is a settable
        /// property.
        /// </summary>
        public string Caption { get { return fieldName; } }
        public bool Visible { get { return visible; } set { visible = value; View?.ApplyColumns(); } }
        /// <summary>
        /// Visible and VisibleIndex are independent here. In DevExpress a VisibleIndex of -1 hides
        /// the column, and hiding a column sets its VisibleIndex to -1.
        /// </summary>
        public int VisibleIndex { get { return visibleIndex; } set { visibleIndex = value; View?.ApplyColumns(); } }
        public int Width { get { return width; } set { width = value; View?.ApplyColumns(); } }
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
    }

    public class GridColumnCollection : IEnumerable<GridColumn>
    {
        private readonly GridView view;
        private readonly List<GridColumn> columns = new List<GridColumn>();

        internal GridColumnCollection(GridView view)
        {
            this.view = view;
        }

        public int Count { get { return columns.Count; } }

        public GridColumn this[int index] { get { return columns[index]; } }

        /// <summary>The column for a field name, or null when there is none.</summary>
        public GridColumn this[string fieldName] { get { return columns.FirstOrDefault(c => c.FieldName == fieldName); } }

        public void Add(GridColumn column)
        {
            column.View = view;
            if (column.visibleIndex < 0)
                column.visibleIndex = columns.Count;
            columns.Add(column);
            view.ApplyColumns();
        }

        public void Clear()
        {
            columns.Clear();
            view.ApplyColumns();
        }

        public IEnumerator<GridColumn> GetEnumerator() { return columns.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
