// Stand-in for _explorer.Tree.TreeColumn, its collection and the GridLineStyle/ImageScaleMode
// enums of the outside multi-column tree library.
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace _explorer.Tree
{
    public class TreeColumn
    {
        private string header = string.Empty;
        private int width = 50;

        public string Header
        {
            get { return header; }
            set
            {
                header = value;
                Repaint();
            }
        }

        public int Width
        {
            get { return width; }
            set
            {
                width = value;
                if (Owner != null)
                    Owner.UpdateRows();
            }
        }

        public int MinColumnWidth { get; set; }

        public HorizontalAlignment TextAlign { get; set; }

        public SortOrder SortOrder { get; set; }

        public string TooltipText { get; set; }

        internal TreeViewAdv Owner { get; set; }

        private void Repaint()
        {
            if (Owner != null)
                Owner.Invalidate();
        }
    }

    public class TreeColumnCollection : Collection<TreeColumn>
    {
        private readonly TreeViewAdv owner;

        internal TreeColumnCollection(TreeViewAdv owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, TreeColumn item)
        {
            item.Owner = owner;
            base.InsertItem(index, item);
            owner.UpdateRows();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Owner = null;
            base.RemoveItem(index);
            owner.UpdateRows();
        }
    }

    [Flags]
    public enum GridLineStyle
    {
        None = 0,
        Horizontal = 1,
        Vertical = 2,
        HorizontalAndVertical = 3
    }

    public enum ImageScaleMode
    {
        /// <summary>The image is drawn at its own size, cut off at the cell's edge.</summary>
        Clip
    }
}
