// Stand-in for DevExpress.XtraLayout (DevExpress is not served): layout items that show or hide the
// controls they hold. A container's Visibility applies to every item inside it.
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraLayout.Utils;

namespace DevExpress.XtraLayout.Utils
{
    public enum LayoutVisibility { Always, Never, OnlyInCustomization, OnlyInRuntime }
}

namespace DevExpress.XtraLayout
{
    public abstract class BaseLayoutItem
    {
        private LayoutVisibility visibility = LayoutVisibility.Always;

        public string Text { get; set; }

        public LayoutVisibility Visibility
        {
            get { return visibility; }
            set { visibility = value; Show(true); }
        }

        internal bool Shown
        {
            get { return visibility == LayoutVisibility.Always || visibility == LayoutVisibility.OnlyInRuntime; }
        }

        internal abstract void Show(bool parentShown);
    }

    public class LayoutControlItem : BaseLayoutItem
    {
        public Control Control { get; set; }

        internal override void Show(bool parentShown)
        {
            if (Control != null)
                Control.Visible = parentShown && Shown;
        }
    }

    public class LayoutItemContainer : BaseLayoutItem
    {
        public List<BaseLayoutItem> Items { get; } = new List<BaseLayoutItem>();

        internal override void Show(bool parentShown)
        {
            foreach (BaseLayoutItem item in Items)
                item.Show(parentShown && Shown);
        }
    }
}
