// Stand-in for DevExpress.Utils (DevExpress is not served): argument guards, text alignment and the
// appearance settings that the editors, tiles and grid columns read.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public static class Guard
    {
        public static void ArgumentNotNull(object value, string name)
        {
            if (value == null)
                throw new ArgumentNullException(name);
        }
    }

    public enum HorzAlignment { Default, Near, Center, Far }

    public class TextOptions
    {
        internal Action Changed;
        private HorzAlignment hAlignment;

        public HorzAlignment HAlignment
        {
            get { return hAlignment; }
            set { hAlignment = value; Changed?.Invoke(); }
        }

        internal DataGridViewContentAlignment ToCellAlignment()
        {
            switch (hAlignment)
            {
                case HorzAlignment.Center: return DataGridViewContentAlignment.MiddleCenter;
                case HorzAlignment.Far: return DataGridViewContentAlignment.MiddleRight;
                case HorzAlignment.Near: return DataGridViewContentAlignment.MiddleLeft;
                default: return DataGridViewContentAlignment.NotSet;
            }
        }
    }

    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
        public bool UseBorderColor { get; set; }
    }

    public class AppearanceObject
    {
        /// <summary>
        /// Setting BackColor or BorderColor here leaves the matching Options flag false. DevExpress
        /// turns the flag on when the colour is set, so here the colour is ignored until the flag
        /// is set by hand.
        /// </summary>
        public Color BackColor { get; set; }
        public Color BorderColor { get; set; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();
    }
}
