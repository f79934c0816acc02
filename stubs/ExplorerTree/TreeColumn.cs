// Stand-in for _explorer.Tree.TreeColumn and the GridLineStyle/ImageScaleMode enums of the outside
// multi-column tree library.
using System;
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
                UpdateOwner();
            }
        }

        public int Width
        {
            get { return width; }
            set
            {
                width = value;
                UpdateOwner();
            }
        }

        public int MinColumnWidth { get; set; }

        public HorizontalAlignment TextAlign { get; set; }

        public SortOrder SortOrder { get; set; }

        public string TooltipText { get; set; }

        internal TreeViewAdv Owner { get; set; }

        private void UpdateOwner()
        {
            if (Owner != null)
                Owner.UpdateRows();
        }
    }

    [Flags]
    public enum GridLineStyle
    {
        Horizontal = 1,
        Vertical = 2,
        HorizontalAndVertical = 3
    }

    public enum ImageScaleMode
    {
        /// <summary>
        /// The image is drawn at its own size, cut off at the cell's edge.
        /// </summary>
        Clip
    }
}
