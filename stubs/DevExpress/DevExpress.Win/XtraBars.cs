// Stand-in for DevExpress.XtraBars (DevExpress is not served): the bar and ribbon items that the
// SQL version's toolbars hand to the project: their state, and an editor item's value with its
// change event.
using System;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public class BarItem
    {
        public string Caption { get; set; }
        public bool Enabled { get; set; } = true;
    }

    public class BarEditItem : BarItem
    {
        private object editValue;

        public RepositoryItem Edit { get; set; }

        public event EventHandler EditValueChanged;

        public object EditValue
        {
            get { return editValue; }
            set
            {
                if (Equals(editValue, value))
                    return;
                editValue = value;
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}

namespace DevExpress.XtraBars.Ribbon
{
    public class RibbonPageGroup
    {
        public string Text { get; set; }
        public bool Visible { get; set; } = true;
    }
}
