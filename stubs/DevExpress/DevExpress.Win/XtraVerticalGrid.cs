// Stand-in for DevExpress.XtraVerticalGrid (DevExpress is not served): a property grid control on
// WinForms' PropertyGrid, showing the selected object's properties by category.
using System.Windows.Forms;

namespace DevExpress.XtraVerticalGrid
{
    public class PropertyGridControl : UserControl
    {
        private readonly PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };

        public PropertyGridControl()
        {
            Controls.Add(grid);
        }

        public object SelectedObject
        {
            get { return grid.SelectedObject; }
            set { grid.SelectedObject = value; }
        }
    }
}
