// Stand-in for DevExpress's tile control (DevExpress.XtraEditors, not served): each TileItem is shown
// as a flat button with its elements' text and image, in its appearance's colour, and raises
// ItemClick when clicked.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    public enum TileItemContentAlignment { Default, TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }

    public class TileItemEventArgs : EventArgs
    {
        public TileItemEventArgs(TileItem item) { Item = item; }

        public TileItem Item { get; }
    }

    public delegate void TileItemClickEventHandler(object sender, TileItemEventArgs e);

    public class TileItemElement
    {
        public Image Image { get; set; }
        public TileItemContentAlignment ImageAlignment { get; set; }
        public string Text { get; set; }
        public TileItemContentAlignment TextAlignment { get; set; }
    }

    public class TileItemAppearances
    {
        public AppearanceObject Normal { get; } = new AppearanceObject();
    }

    public class TileItem
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public TileItemAppearances AppearanceItem { get; } = new TileItemAppearances();
        public Collection<TileItemElement> Elements { get; } = new Collection<TileItemElement>();

        public event TileItemClickEventHandler ItemClick;

        internal void OnItemClick()
        {
            ItemClick?.Invoke(this, new TileItemEventArgs(this));
        }
    }

    public class TileItemCollection : Collection<TileItem>
    {
        internal Action Changed;

        /// <summary>
        /// Only insertion redraws the tiles in this stub, so removing or replacing an item leaves
        /// its old button on screen, whereas DevExpress updates the control.
        /// </summary>
        protected override void InsertItem(int index, TileItem item)
        {
            base.InsertItem(index, item);
            Changed?.Invoke();
        }
    }

    public class TileGroup
    {
        public TileGroup()
        {
            Items.Changed = () => Control?.ShowTiles();
        }

        internal TileControl Control;
        public string Name { get; set; }
        public string Text { get; set; }
        public TileItemCollection Items { get; } = new TileItemCollection();
    }

    public class TileGroupCollection : Collection<TileGroup>
    {
        private readonly TileControl control;

        internal TileGroupCollection(TileControl control) { this.control = control; }

        protected override void InsertItem(int index, TileGroup group)
        {
            base.InsertItem(index, group);
            group.Control = control;
            control.ShowTiles();
        }
    }

    public class TileControl : FlowLayoutPanel
    {
        public TileControl()
        {
            Groups = new TileGroupCollection(this);
            Padding = new Padding(12);
        }

        public TileGroupCollection Groups { get; }
        /// <summary>
        /// This is only stored in this stub, so tiles cannot be dragged. In DevExpress, AllowDrag
        /// lets the user drag tiles.
        /// </summary>
        public bool AllowDrag { get; set; }
        public int MaxId { get; set; }

        // The tiles are made when the control is, so that items set up after being added show as set.
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            ShowTiles();
        }

        internal void ShowTiles()
        {
            if (!Created)
                return;
            Controls.Clear();
            foreach (TileGroup group in Groups)
                foreach (TileItem item in group.Items)
                {
                    // Only the first element is shown, and every tile is a fixed 130-pixel square.
                    // DevExpress draws every element of a tile.
                    TileItemElement element = item.Elements.Count > 0 ? item.Elements[0] : new TileItemElement();
                    AppearanceObject look = item.AppearanceItem.Normal;
                    Button tile = new Button
                    {
                        Name = item.Name,
                        Text = element.Text,
                        Image = element.Image,
                        ImageAlign = ToContentAlignment(element.ImageAlignment),
                        TextAlign = ToContentAlignment(element.TextAlignment),
                        Size = new Size(130, 130),
                        FlatStyle = FlatStyle.Flat,
                        ForeColor = Color.White,
                        BackColor = look.Options.UseBackColor ? look.BackColor : SystemColors.Highlight,
                        Tag = item
                    };
                    tile.FlatAppearance.BorderColor = look.Options.UseBorderColor ? look.BorderColor : tile.BackColor;
                    tile.Click += (s, e) => item.OnItemClick();
                    Controls.Add(tile);
                }
        }

        private static ContentAlignment ToContentAlignment(TileItemContentAlignment alignment)
        {
            switch (alignment)
            {
                case TileItemContentAlignment.TopLeft: return ContentAlignment.TopLeft;
                case TileItemContentAlignment.TopCenter: return ContentAlignment.TopCenter;
                case TileItemContentAlignment.TopRight: return ContentAlignment.TopRight;
                case TileItemContentAlignment.MiddleLeft: return ContentAlignment.MiddleLeft;
                case TileItemContentAlignment.MiddleRight: return ContentAlignment.MiddleRight;
                case TileItemContentAlignment.BottomLeft: return ContentAlignment.BottomLeft;
                case TileItemContentAlignment.BottomCenter: return ContentAlignment.BottomCenter;
                case TileItemContentAlignment.BottomRight: return ContentAlignment.BottomRight;
                default: return ContentAlignment.MiddleCenter;
            }
        }
    }
}
