// Stand-in for DevExpress.XtraEditors (DevExpress is not served): the editors that the project
// calls, each built on the plain WinForms control that does the same work.
using System;
using System.Collections;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// This is a plain Form, without the skinning that DevExpress gives XtraForm.
    /// </summary>
    public class XtraForm : Form
    {
    }

    public static class XtraMessageBox
    {
        public static DialogResult Show(string text)
        {
            return MessageBox.Show(text);
        }

        public static DialogResult Show(string text, string caption)
        {
            return MessageBox.Show(text, caption);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }

    /// <summary>A drop-down list whose Properties.Items are the shown items.</summary>
    public class ComboBoxEdit : ComboBox
    {
        public ComboBoxEdit()
        {
            Properties = new RepositoryItemComboBox(new ComboBoxItemCollection(Items));
        }

        public RepositoryItemComboBox Properties { get; }
    }

    /// <summary>A list of check boxes whose Properties.Items are the shown items.</summary>
    public class CheckedComboBoxEdit : CheckedListBox
    {
        /// <summary>
        /// This always shows its list. The DevExpress CheckedComboBoxEdit keeps its check boxes in
        /// a drop-down.
        /// </summary>
        public CheckedComboBoxEdit()
        {
            Properties = new RepositoryItemCheckedComboBoxEdit(new CheckedListBoxItemCollection(Items));
        }

        public RepositoryItemCheckedComboBoxEdit Properties { get; }
    }

    /// <summary>A drop-down list bound to Properties.DataSource by DisplayMember and ValueMember.</summary>
    public class LookUpEdit : ComboBox
    {
        public LookUpEdit()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            Properties = new RepositoryItemLookUpEdit(this);
        }

        public RepositoryItemLookUpEdit Properties { get; }
    }

    public class SpinEdit : NumericUpDown
    {
        public SpinEdit()
        {
            Minimum = decimal.MinValue;
            Maximum = decimal.MaxValue;
            Properties = new RepositoryItemSpinEdit { Changed = ApplyLimits };
            ValueChanged += (s, e) => EditValueChanged?.Invoke(this, e);
        }

        public RepositoryItemSpinEdit Properties { get; }

        public event EventHandler EditValueChanged;

        public object EditValue
        {
            get { return Value; }
            set { Value = Clamp(Convert.ToDecimal(value ?? 0)); }
        }

        // Limits hold only while MaxValue is above MinValue; otherwise the editor takes any value.
        private void ApplyLimits()
        {
            bool limited = Properties.MaxValue > Properties.MinValue;
            Minimum = limited ? Properties.MinValue : decimal.MinValue;
            Maximum = limited ? Properties.MaxValue : decimal.MaxValue;
        }

        private decimal Clamp(decimal value)
        {
            return Math.Min(Math.Max(value, Minimum), Maximum);
        }
    }

    public class ProgressBarControl : ProgressBar
    {
        public ProgressBarControl()
        {
            Properties = new RepositoryItemProgressBar();
            Properties.Changed = () => { Minimum = Properties.Minimum; Maximum = Math.Max(Properties.Maximum, Properties.Minimum); };
        }

        public RepositoryItemProgressBar Properties { get; }

        public object EditValue
        {
            get { return Value; }
            set { Value = Math.Min(Math.Max(Convert.ToInt32(value ?? 0), Minimum), Maximum); }
        }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }

    public enum BestFitMode { None, BestFit, BestFitResizePopup }

    public enum SearchMode { OnlyInPopup, AutoComplete, AutoFilter }

    /// <summary>The items of a list editor, held by the editor's own item list.</summary>
    public class ListBoxItemCollection : IEnumerable
    {
        private readonly IList items;

        internal ListBoxItemCollection(IList items)
        {
            this.items = items;
        }

        public int Count { get { return items.Count; } }

        public object this[int index] { get { return items[index]; } }

        public int Add(object item) { return items.Add(item); }

        public void Clear() { items.Clear(); }

        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class ComboBoxItemCollection : ListBoxItemCollection
    {
        internal ComboBoxItemCollection(IList items) : base(items) { }
    }

    public class CheckedListBoxItemCollection : ListBoxItemCollection
    {
        internal CheckedListBoxItemCollection(IList items) : base(items) { }
    }

    public class LookUpColumnInfo
    {
        public LookUpColumnInfo(string fieldName, int width)
        {
            FieldName = fieldName;
            Width = width;
        }

        public string FieldName { get; }
        public int Width { get; set; }
        public bool Visible { get; set; } = true;
    }

    public class LookUpColumnInfoCollection : System.Collections.ObjectModel.Collection<LookUpColumnInfo>
    {
        /// <summary>The column for a field name, or null when there is none.</summary>
        public LookUpColumnInfo this[string fieldName]
        {
            get
            {
                foreach (LookUpColumnInfo column in this)
                    if (column.FieldName == fieldName)
                        return column;
                return null;
            }
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>An editor's settings; Changed lets the owning editor apply them.</summary>
    public class RepositoryItem
    {
        internal Action Changed;

        protected void OnChanged()
        {
            Changed?.Invoke();
        }
    }

    public class RepositoryItemComboBox : RepositoryItem
    {
        internal RepositoryItemComboBox(ComboBoxItemCollection items) { Items = items; }

        public ComboBoxItemCollection Items { get; }
    }

    public class RepositoryItemCheckedComboBoxEdit : RepositoryItem
    {
        internal RepositoryItemCheckedComboBoxEdit(CheckedListBoxItemCollection items) { Items = items; }

        public CheckedListBoxItemCollection Items { get; }
    }

    public class RepositoryItemLookUpEdit : RepositoryItem
    {
        private readonly ComboBox owner;
        private TextEditStyles textEditStyle = TextEditStyles.HideTextEditor;

        internal RepositoryItemLookUpEdit(ComboBox owner) { this.owner = owner; }

        public object DataSource
        {
            get { return owner.DataSource; }
            set { owner.DataSource = value; }
        }

        public string DisplayMember
        {
            get { return owner.DisplayMember; }
            set { owner.DisplayMember = value; }
        }

        public string ValueMember
        {
            get { return owner.ValueMember; }
            set { owner.ValueMember = value; }
        }

        public TextEditStyles TextEditStyle
        {
            get { return textEditStyle; }
            set
            {
                textEditStyle = value;
                // HideTextEditor and DisableTextEditor both give the same list that cannot be
                // typed in, whereas DevExpress treats these two styles differently.
                owner.DropDownStyle = value == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            }
        }

        /// <summary>
        /// Columns, ShowHeader, BestFitMode, SearchMode and AutoSearchColumnIndex are only stored
        /// in this stub. In DevExpress they shape the drop-down's columns and its search.
        /// </summary>
        public LookUpColumnInfoCollection Columns { get; } = new LookUpColumnInfoCollection();
        public bool ShowHeader { get; set; } = true;
        public BestFitMode BestFitMode { get; set; }
        public SearchMode SearchMode { get; set; }
        public int AutoSearchColumnIndex { get; set; }
    }

    public class RepositoryItemSpinEdit : RepositoryItem
    {
        private decimal maxValue, minValue;

        public decimal MaxValue { get { return maxValue; } set { maxValue = value; OnChanged(); } }
        public decimal MinValue { get { return minValue; } set { minValue = value; OnChanged(); } }
    }

    public class RepositoryItemProgressBar : RepositoryItem
    {
        private int maximum = 100, minimum;

        public int Maximum { get { return maximum; } set { maximum = value; OnChanged(); } }
        public int Minimum { get { return minimum; } set { minimum = value; OnChanged(); } }
    }
}
