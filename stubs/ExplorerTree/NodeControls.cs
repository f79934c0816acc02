// Stand-in for _explorer.Tree.NodeControls (the cell painters of the outside multi-column tree
// library): each reads the node property named by DataPropertyName and draws it in ParentColumn.
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace _explorer.Tree.NodeControls
{
    public abstract class NodeControl
    {
        public TreeColumn ParentColumn { get; set; }

        public int LeftMargin { get; set; }

        /// <summary>
        /// Name of the model node's property whose value this control shows.
        /// </summary>
        public string DataPropertyName { get; set; }

        internal object GetValue(object node)
        {
            if (node == null || string.IsNullOrEmpty(DataPropertyName))
                return null;
            PropertyInfo p = node.GetType().GetProperty(DataPropertyName, BindingFlags.Public | BindingFlags.Instance);
            if (p == null)
                return null;
            return p.GetValue(node, null);
        }

        /// <summary>
        /// Width taken in the cell, margin included; -1 means the rest of the cell.
        /// </summary>
        internal abstract int GetWidth(object node);

        internal abstract void Draw(Graphics g, Rectangle bounds, object node, Font font, Color foreColor);
    }

    public class NodeIcon : NodeControl
    {
        public ImageScaleMode ScaleMode { get; set; }

        internal override int GetWidth(object node)
        {
            Image img = GetValue(node) as Image;
            return LeftMargin + (img != null ? img.Width : 16);
        }

        internal override void Draw(Graphics g, Rectangle bounds, object node, Font font, Color foreColor)
        {
            Image img = GetValue(node) as Image;
            if (img == null)
                return;
            int y = bounds.Top + (bounds.Height - img.Height) / 2;
            g.DrawImage(img, new Rectangle(bounds.Left + LeftMargin, y, img.Width, img.Height));
        }
    }

    public class NodeTextBox : NodeControl
    {
        public HorizontalAlignment TextAlign { get; set; }

        public StringTrimming Trimming { get; set; }

        /// <summary>
        /// Only stored: this stand-in has no incremental search.
        /// </summary>
        public bool IncrementalSearchEnabled { get; set; }

        internal override int GetWidth(object node)
        {
            return -1;
        }

        internal override void Draw(Graphics g, Rectangle bounds, object node, Font font, Color foreColor)
        {
            Rectangle r = new Rectangle(bounds.Left + LeftMargin, bounds.Top, bounds.Width - LeftMargin - 2, bounds.Height);
            if (r.Width <= 0)
                return;
            TextFormatFlags flags = TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix;
            if (Trimming != StringTrimming.None)
                flags |= TextFormatFlags.EndEllipsis;
            flags |= AlignmentFlags(TextAlign);
            object value = GetValue(node);
            TextRenderer.DrawText(g, value == null ? string.Empty : value.ToString(), font, r, foreColor, flags);
        }

        /// <summary>
        /// The TextRenderer flags for a cell's or a column header's alignment.
        /// </summary>
        internal static TextFormatFlags AlignmentFlags(HorizontalAlignment align)
        {
            if (align == HorizontalAlignment.Right)
                return TextFormatFlags.Right;
            if (align == HorizontalAlignment.Center)
                return TextFormatFlags.HorizontalCenter;
            return TextFormatFlags.Left;
        }
    }
}
