/*
 * Shows a LoadingPanel centred over a control while work runs and removes it afterwards. The
 * control's Tag holds the panel and marks the wait state. ShowWaitForm does nothing while Tag is
 * set, and HideWaitForm and Relocate act only when Tag holds a LoadingPanel. Handlers on the
 * control's location and size events keep the panel centred.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace TM3SharedData
{
    public static class WaitDialog
    {
        public static void ShowWaitForm(Control control)
        {
            // Any non-null Tag, even one that is not a panel, prevents showing.
            if(control.Tag != null) return;
            LoadingPanel panel =  new LoadingPanel();
            control.Tag = panel;
            panel.TopLevel = false;
            // Sized to its first child, which Relocate also centres on.
            panel.Size = panel.Controls[0].Size;
            panel.Parent = control;
            control.LocationChanged += control_LocationChanged;
            control.SizeChanged += control_SizeChanged;
            panel.Show();
            Relocate(control);
        }

        static void control_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                Relocate(sender as Control);
            }
            catch { }
        }

        static void control_LocationChanged(object sender, EventArgs e)
        {
            try
            {
                Relocate(sender as Control);
            }
            catch { }
        }

        public static void HideWaitForm(Control control)
        {
            if (control != null && control.Tag != null && control.Tag.GetType() == typeof(LoadingPanel))
            {
                LoadingPanel panel = control.Tag as LoadingPanel;
                panel.Dispose();
                control.Tag = null;
            }
        }

        public static void Relocate(Control control)
        {
            if (control != null && control.Tag != null && control.Tag.GetType() == typeof(LoadingPanel))
            {
                LoadingPanel panel = control.Tag as LoadingPanel;
                // For example, a 400 by 300 parent and a 100 by 50 child give a location of (150,
                // 125).
                if(panel.Parent != null && panel.Controls[0] != null)
                    panel.Location = new Point(panel.Parent.Width / 2 - panel.Controls[0].Width / 2, 
                                                panel.Parent.Height / 2 - panel.Controls[0].Height / 2);
            }
        }
    }
}
