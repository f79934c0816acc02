// Stand-in for _explorer.Tree.TreeViewAdv (the outside library's multi-column tree view): an
// owner-drawn control with a column header row, one row per visible node (indent, expand glyph,
// icon and text in the first column, the other columns' values after it), full-row selection,
// grid lines and scroll bars. It follows changes of the TreeModel it shows. A click selects a row,
// a click on the +/- glyph expands or collapses it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using _explorer.Tree.NodeControls;

namespace _explorer.Tree
{
    public class TreeViewAdv : Control
    {
        private const int Indent = 16;

        private readonly Collection<TreeColumn> columns;
        private readonly Collection<NodeControl> nodeControls = new Collection<NodeControl>();
        private readonly TreeNodeAdv root;
        private readonly List<TreeNodeAdv> rows = new List<TreeNodeAdv>();
        private readonly VScrollBar vScroll = new VScrollBar();
        private readonly HScrollBar hScroll = new HScrollBar();
        private Dictionary<Node, TreeNodeAdv> byNode = new Dictionary<Node, TreeNodeAdv>();
        private TreeModel model;
        private TreeNodeAdv selectedNode;
        private BorderStyle borderStyle = BorderStyle.None;
        private int rowHeight = 16;
        private GridLineStyle gridLineStyle;
        private Color lineColor = SystemColors.ControlDark;

        public TreeViewAdv()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = SystemColors.Window;
            columns = new OwnedCollection<TreeColumn>(c => c.Owner = this, c => c.Owner = null, UpdateRows);
            root = new TreeNodeAdv(this, null);
            root.IsExpanded = true;
            vScroll.Visible = false;
            hScroll.Visible = false;
            vScroll.ValueChanged += delegate { Invalidate(); };
            hScroll.ValueChanged += delegate { Invalidate(); };
            Controls.Add(vScroll);
            Controls.Add(hScroll);
        }

        public event EventHandler SelectionChanged;

        public Collection<TreeColumn> Columns
        {
            get { return columns; }
        }

        public Collection<NodeControl> NodeControls
        {
            get { return nodeControls; }
        }

        public TreeModel Model
        {
            get { return model; }
            set
            {
                if (model == value)
                    return;
                if (model != null)
                    model.Changed -= model_Changed;
                model = value;
                if (model != null)
                    model.Changed += model_Changed;
                SyncWithModel();
            }
        }

        /// <summary>
        /// The hidden row above the top-level rows; its Tag is null.
        /// </summary>
        public TreeNodeAdv Root
        {
            get { return root; }
        }

        public TreeNodeAdv SelectedNode
        {
            get { return selectedNode; }
            set
            {
                if (value == root)
                    value = null;
                if (value == selectedNode)
                    return;
                selectedNode = value;
                if (value != null)
                    EnsureVisible(value);
                Invalidate();
                OnSelectionChanged();
            }
        }

        public BorderStyle BorderStyle
        {
            get { return borderStyle; }
            set
            {
                borderStyle = value;
                UpdateRows();
            }
        }

        public int RowHeight
        {
            get { return rowHeight; }
            set
            {
                rowHeight = Math.Max(1, value);
                UpdateRows();
            }
        }

        /// <summary>
        /// Only stored: the columns and their header row are always shown.
        /// </summary>
        public bool UseColumns { get; set; }

        /// <summary>
        /// Only stored: a selected row is always highlighted across its full width.
        /// </summary>
        public bool FullRowSelect { get; set; }

        public GridLineStyle GridLineStyle
        {
            get { return gridLineStyle; }
            set
            {
                gridLineStyle = value;
                Invalidate();
            }
        }

        public Color LineColor
        {
            get { return lineColor; }
            set
            {
                lineColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Only stored: this stand-in has no drag and drop.
        /// </summary>
        public Color DragDropMarkColor { get; set; }

        /// <summary>
        /// Only stored: this stand-in shows no node tool tips.
        /// </summary>
        public object DefaultToolTipProvider { get; set; }

        /// <summary>
        /// Only stored: this stand-in shows no node tool tips.
        /// </summary>
        public bool ShowNodeToolTips { get; set; }

        /// <summary>
        /// Expands every row.
        /// </summary>
        public void ExpandAll()
        {
            root.ExpandAll();
        }

        /// <summary>
        /// The row showing this model node, or null.
        /// </summary>
        public TreeNodeAdv FindNodeByTag(object tag)
        {
            Node n = tag as Node;
            TreeNodeAdv result;
            if (n != null && byNode.TryGetValue(n, out result))
                return result;
            return null;
        }

        protected virtual void OnSelectionChanged()
        {
            EventHandler h = SelectionChanged;
            if (h != null)
                h(this, EventArgs.Empty);
        }

        private void model_Changed(object sender, EventArgs e)
        {
            SyncWithModel();
        }

        /// <summary>
        /// Rebuilds the rows from the model, keeping the rows (and their expanded state) of nodes
        /// that are still there.
        /// </summary>
        private void SyncWithModel()
        {
            Dictionary<Node, TreeNodeAdv> old = byNode;
            byNode = new Dictionary<Node, TreeNodeAdv>();
            root.children.Clear();
            if (model != null)
                Build(root, model.Root, old);
            bool lostSelection = selectedNode != null && !byNode.ContainsKey((Node)selectedNode.Tag);
            if (lostSelection)
                selectedNode = null;
            UpdateRows();
            if (lostSelection)
                OnSelectionChanged();
        }

        private void Build(TreeNodeAdv parent, Node node, Dictionary<Node, TreeNodeAdv> old)
        {
            foreach (Node child in node.Nodes)
            {
                TreeNodeAdv row;
                if (!old.TryGetValue(child, out row))
                    row = new TreeNodeAdv(this, child);
                row.Parent = parent;
                row.children.Clear();
                parent.children.Add(row);
                byNode[child] = row;
                Build(row, child, old);
            }
        }

        /// <summary>
        /// Recomputes the visible rows and scroll bars and repaints.
        /// </summary>
        internal void UpdateRows()
        {
            rows.Clear();
            AddVisible(root);
            UpdateScrollBars();
            Invalidate();
        }

        private void AddVisible(TreeNodeAdv parent)
        {
            foreach (TreeNodeAdv c in parent.children)
            {
                rows.Add(c);
                if (c.IsExpanded)
                    AddVisible(c);
            }
        }

        private void EnsureVisible(TreeNodeAdv node)
        {
            bool changed = false;
            for (TreeNodeAdv p = node.Parent; p != null && p != root; p = p.Parent)
            {
                if (!p.IsExpanded)
                {
                    p.IsExpanded = true;
                    changed = true;
                }
            }
            if (changed)
                UpdateRows();
            int index = rows.IndexOf(node);
            if (index < 0)
                return;
            int visible = VisibleRowCount;
            if (index < vScroll.Value)
                SetTopRow(index);
            else if (index >= vScroll.Value + visible)
                SetTopRow(index - visible + 1);
        }

        private void SetTopRow(int index)
        {
            int max = Math.Max(0, rows.Count - VisibleRowCount);
            vScroll.Value = Math.Max(0, Math.Min(index, max));
        }

        // ----- geometry -----

        private int BorderWidth
        {
            get { return borderStyle == BorderStyle.None ? 0 : 1; }
        }

        private int HeaderHeight
        {
            get { return Math.Max(rowHeight, Font.Height + 4) + 2; }
        }

        private int ContentWidth
        {
            get
            {
                int w = 0;
                foreach (TreeColumn c in columns)
                    w += c.Width;
                return w;
            }
        }

        /// <summary>
        /// The area below the header and inside border and scroll bars.
        /// </summary>
        private Rectangle RowsArea
        {
            get
            {
                int b = BorderWidth;
                int w = ClientSize.Width - 2 * b - (vScroll.Visible ? vScroll.Width : 0);
                int h = ClientSize.Height - 2 * b - HeaderHeight - (hScroll.Visible ? hScroll.Height : 0);
                return new Rectangle(b, b + HeaderHeight, Math.Max(0, w), Math.Max(0, h));
            }
        }

        private int VisibleRowCount
        {
            get { return Math.Max(1, RowsArea.Height / rowHeight); }
        }

        private void UpdateScrollBars()
        {
            int b = BorderWidth;
            int innerW = ClientSize.Width - 2 * b;
            int innerH = ClientSize.Height - 2 * b - HeaderHeight;
            int contentW = ContentWidth;
            int contentH = rows.Count * rowHeight;
            bool needV = contentH > innerH;
            bool needH = contentW > innerW - (needV ? vScroll.Width : 0);
            if (needH && !needV)
                needV = contentH > innerH - hScroll.Height;

            vScroll.Visible = needV;
            hScroll.Visible = needH;
            int viewW = innerW - (needV ? vScroll.Width : 0);
            int viewH = innerH - (needH ? hScroll.Height : 0);
            vScroll.SetBounds(ClientSize.Width - b - vScroll.Width, b, vScroll.Width, Math.Max(0, innerH + HeaderHeight - (needH ? hScroll.Height : 0)));
            hScroll.SetBounds(b, ClientSize.Height - b - hScroll.Height, Math.Max(0, viewW), hScroll.Height);

            int page = Math.Max(1, viewH / rowHeight);
            vScroll.Minimum = 0;
            vScroll.Maximum = Math.Max(0, rows.Count - 1);
            vScroll.LargeChange = page;
            vScroll.SmallChange = 1;
            if (!needV)
                vScroll.Value = 0;
            else if (vScroll.Value > Math.Max(0, rows.Count - page))
                vScroll.Value = Math.Max(0, rows.Count - page);

            hScroll.Minimum = 0;
            hScroll.Maximum = Math.Max(0, contentW - 1);
            hScroll.LargeChange = Math.Max(1, viewW);
            hScroll.SmallChange = 20;
            if (!needH)
                hScroll.Value = 0;
            else if (hScroll.Value > Math.Max(0, contentW - viewW))
                hScroll.Value = Math.Max(0, contentW - viewW);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateScrollBars();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateRows();
        }

        /// <summary>
        /// Left and width of each column, in content coordinates (x 0 = first column).
        /// </summary>
        private List<Rectangle> ColumnSpans()
        {
            List<Rectangle> spans = new List<Rectangle>();
            int x = 0;
            foreach (TreeColumn c in columns)
            {
                spans.Add(new Rectangle(x, 0, c.Width, 0));
                x += c.Width;
            }
            return spans;
        }

        // ----- painting -----

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            Rectangle area = RowsArea;
            List<Rectangle> spans = ColumnSpans();
            int x0 = area.Left - hScroll.Value;
            PaintHeader(g, area, spans, x0);

            g.SetClip(area);
            int first = vScroll.Value;
            int y = area.Top;
            using (Pen gridPen = new Pen(lineColor))
            {
                for (int i = first; i < rows.Count && y < area.Bottom; i++, y += rowHeight)
                    PaintRow(g, rows[i], new Rectangle(area.Left, y, area.Width, rowHeight), spans, x0, gridPen);

                if ((gridLineStyle & GridLineStyle.Vertical) != 0)
                {
                    int bottom = Math.Min(area.Bottom, y);
                    foreach (Rectangle s in spans)
                        g.DrawLine(gridPen, x0 + s.Right - 1, area.Top, x0 + s.Right - 1, bottom - 1);
                }
            }
            g.ResetClip();

            if (borderStyle != BorderStyle.None)
                ControlPaint.DrawBorder(g, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
            if (vScroll.Visible && hScroll.Visible)
                g.FillRectangle(SystemBrushes.Control, hScroll.Right, vScroll.Bottom, vScroll.Width, hScroll.Height);
        }

        private void PaintHeader(Graphics g, Rectangle area, List<Rectangle> spans, int x0)
        {
            int b = BorderWidth;
            Rectangle headerArea = new Rectangle(area.Left, b, area.Width, HeaderHeight);
            g.SetClip(headerArea);
            g.FillRectangle(SystemBrushes.Control, headerArea);
            for (int i = 0; i < columns.Count; i++)
            {
                TreeColumn c = columns[i];
                Rectangle r = new Rectangle(x0 + spans[i].Left, b, spans[i].Width, HeaderHeight);
                ControlPaint.DrawBorder3D(g, r, Border3DStyle.Etched, Border3DSide.Right | Border3DSide.Bottom);
                TextFormatFlags flags = TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter
                    | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | NodeTextBox.AlignmentFlags(c.TextAlign);
                Rectangle tr = new Rectangle(r.Left + 4, r.Top, r.Width - 8, r.Height - 1);
                TextRenderer.DrawText(g, c.Header, Font, tr, SystemColors.ControlText, flags);
            }
            g.ResetClip();
        }

        private void PaintRow(Graphics g, TreeNodeAdv row, Rectangle rowRect, List<Rectangle> spans, int x0, Pen gridPen)
        {
            object node = row.Tag;
            bool selected = row == selectedNode;
            Color fore = selected ? SystemColors.HighlightText : ForeColor;
            int contentRight = x0 + (spans.Count > 0 ? spans[spans.Count - 1].Right : 0);
            int right = Math.Max(contentRight, rowRect.Right);

            if (selected)
                g.FillRectangle(SystemBrushes.Highlight, new Rectangle(x0, rowRect.Top, right - x0, rowRect.Height));

            for (int ci = 0; ci < spans.Count; ci++)
            {
                Rectangle cell = new Rectangle(x0 + spans[ci].Left, rowRect.Top, spans[ci].Width, rowRect.Height);
                if (cell.Right < rowRect.Left || cell.Left > rowRect.Right)
                    continue;
                int x = cell.Left;
                if (ci == 0)
                {
                    int glyphX = x + row.Level * Indent;
                    if (row.children.Count > 0)
                        PaintGlyph(g, new Rectangle(glyphX, cell.Top, Indent, cell.Height), row.IsExpanded);
                    x = glyphX + Indent;
                }
                Region old = g.Clip;
                g.SetClip(Rectangle.Intersect(cell, rowRect), System.Drawing.Drawing2D.CombineMode.Intersect);
                foreach (NodeControl nc in nodeControls)
                {
                    if (nc.ParentColumn != columns[ci])
                        continue;
                    int w = nc.GetWidth(node);
                    if (w < 0)
                        w = Math.Max(0, cell.Right - x);
                    nc.Draw(g, new Rectangle(x, cell.Top, w, cell.Height), node, Font, fore);
                    x += w;
                }
                g.Clip = old;
            }

            if ((gridLineStyle & GridLineStyle.Horizontal) != 0)
                g.DrawLine(gridPen, x0, rowRect.Bottom - 1, right, rowRect.Bottom - 1);
        }

        private void PaintGlyph(Graphics g, Rectangle r, bool expanded)
        {
            Rectangle box = new Rectangle(r.Left + (r.Width - 9) / 2, r.Top + (r.Height - 9) / 2, 8, 8);
            g.FillRectangle(SystemBrushes.Window, box);
            g.DrawRectangle(SystemPens.ControlDark, box);
            int cy = box.Top + 4;
            int cx = box.Left + 4;
            g.DrawLine(SystemPens.ControlText, box.Left + 2, cy, box.Right - 2, cy);
            if (!expanded)
                g.DrawLine(SystemPens.ControlText, cx, box.Top + 2, cx, box.Bottom - 2);
        }

        // ----- mouse -----

        private TreeNodeAdv RowAt(int y)
        {
            Rectangle area = RowsArea;
            if (y < area.Top || y >= area.Bottom)
                return null;
            int index = vScroll.Value + (y - area.Top) / rowHeight;
            return index < rows.Count ? rows[index] : null;
        }

        private bool OnGlyph(TreeNodeAdv row, int x)
        {
            if (row.children.Count == 0)
                return false;
            int glyphX = RowsArea.Left - hScroll.Value + row.Level * Indent;
            return x >= glyphX && x < glyphX + Indent;
        }

        /// <summary>
        /// In this stub only the mouse changes the selection or expands rows, unlike the library's
        /// TreeViewAdv, which also moves the selection and expands or collapses rows with the arrow
        /// keys.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            TreeNodeAdv row = RowAt(e.Y);
            if (row == null || e.X >= RowsArea.Right)
                return;
            if (e.Button == MouseButtons.Left && OnGlyph(row, e.X))
            {
                row.IsExpanded = !row.IsExpanded;
                UpdateRows();
            }
            else if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
                SelectedNode = row;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (vScroll.Visible)
                SetTopRow(vScroll.Value - e.Delta / 120 * 3);
        }
    }
}
