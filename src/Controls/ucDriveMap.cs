/*
 * Paints one physical drive as nested boxes: the disk, its partitions side by side, and the
 * logical drives inside each partition. Widths are roughly proportional to size with a minimum,
 * and each logical drive has a used-space bar. Setting SelectedElement walks up the Parent chain
 * to find the physical drive to show, then repaints; the selected element is drawn with the active
 * pen, brush and white text. OnPaint calls DrawRoot, which calls DrawPartition, which calls
 * DrawLogical, and each level stores its computed Rectangle on the drive object. With no root, a
 * placeholder prompt is painted instead.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

using FileRecoveryWizard.Properties;
using FileRescueLib;

namespace FileRecoveryWizard.Controls
{
    public class ucDriveMap : UserControl
    {
        private Drive selectedElement = null;
        private PhysicalDrive Root = null;

        /// <summary>
        /// GDI objects are created once per control and released in Dispose; backgroundDataBrush
        /// fills the used-space bar of logical drives.
        /// </summary>
        private Pen borderPen = new Pen(Color.Silver);
        private Brush backgroundBrush = new TextureBrush(Resources.deactive_bg, System.Drawing.Drawing2D.WrapMode.Tile);
        private Brush backgroundDataBrush = new TextureBrush(Resources.data_bg, System.Drawing.Drawing2D.WrapMode.Tile);

        private Pen borderActivePen = new Pen(Color.Gray);
        private Brush backgroundActiveBrush = new TextureBrush(Resources.widget_bg, System.Drawing.Drawing2D.WrapMode.Tile);
        private Brush backgroundActiveDataBrush = new TextureBrush(Resources.data_bg, System.Drawing.Drawing2D.WrapMode.Tile);

        private Font textFont = new Font(SystemFonts.DefaultFont.FontFamily, 8);
        /// <summary>
        /// Switched per element between the normal brush and white for the selected element, so
        /// each Draw method resets it before drawing.
        /// </summary>
        private Brush textFontBrush = SystemBrushes.ControlText;
        private StringFormat textFontFormat = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };

        /// <summary>
        /// Gaps in pixels: the root box is inset by root_padding, and partitions and logical drives
        /// are spaced and inset by part_padding and disk_padding.
        /// </summary>
        private int root_padding = 0;
        private int part_padding = 4;
        private int disk_padding = 4;

        public ucDriveMap()
        {
            InitializeComponent();

            // Every paint redraws the whole map, so double buffering avoids flicker. Resize
            // repaints because all widths are derived from the current size.
            this.DoubleBuffered = true;

            this.Resize += new EventHandler(ucDriveMap_Resize);
        }

        void ucDriveMap_Resize(object sender, EventArgs e)
        {
            this.Invalidate();
        }

        public Drive SelectedElement
        {
            get { return selectedElement; }
            set 
            {
                selectedElement = value;

                if (selectedElement != null)
                {
                    // A logical drive is taken to sit two Parent levels below its physical drive,
                    // and a partition one level below. A Drive of any other type leaves Root as it
                    // was, while null clears it so the placeholder is painted.
                    if (selectedElement is LogicalDrive)
                    {
                        Root = selectedElement.Parent.Parent as PhysicalDrive;
                    }
                    else if (selectedElement is PartitionDrive)
                    {
                        Root = selectedElement.Parent as PhysicalDrive;
                    }
                    else if (selectedElement is PhysicalDrive)
                    {
                        Root = selectedElement as PhysicalDrive;
                    }
                }
                else
                {
                    Root = null;
                }

                this.Invalidate();
            }
        }       

        protected override void OnPaint(PaintEventArgs e)
        {
            // Any exception while drawing is swallowed, which can leave the map partly drawn;
            // base.OnPaint still runs, so Paint subscribers are raised.
            try
            {
                if (Root != null)
                {
                    DrawRoot(Root, e.Graphics);
                }
                else
                {
                    DrawComputer(e.Graphics);
                }
            }
            catch
            {

            }

            base.OnPaint(e);
        }

        public void DrawComputer(Graphics g)
        {
            // One is subtracted because DrawRectangle outlines one pixel past the given width and
            // height; Math.Max keeps both dimensions at least 1 on a tiny control.
            Rectangle r = new Rectangle(root_padding, root_padding,
                                                     Math.Max(1, Width - 1 - root_padding * 2), Math.Max(1, Height - 1 - root_padding * 2));

            g.FillRectangle(backgroundBrush, r);
            g.DrawRectangle(borderPen, r);
            g.DrawString("Please select the drive.", textFont, textFontBrush, r, textFontFormat);
        }


        public void DrawRoot(PhysicalDrive root, Graphics g)
        {
            textFontBrush = SystemBrushes.ControlText;

            Pen p = borderPen;
            Brush b = backgroundBrush;

            if (Root == selectedElement)
            {
                p = borderActivePen;
                b = backgroundActiveBrush;
                textFontBrush = Brushes.White;
            }

            root.Rectangle = new Rectangle(root_padding, root_padding,
                                                     Math.Max(1, Width - 1 - root_padding * 2), Math.Max(1, Height - 1 - root_padding * 2));

            g.FillRectangle(b, root.Rectangle);
            g.DrawRectangle(p, root.Rectangle);

            // A disk without partitions is labelled with its caption and formatted size; otherwise
            // partition boxes are drawn on top of the disk box.
            if (root.GetPartitionDrives().Count == 0)
            {
                g.DrawString(String.Format("{0}, {1}", root.Caption, Utils.BytesToStr((long)root.Size)), textFont, textFontBrush, root.Rectangle, textFontFormat);
            }
            else
            {
                DrawPartition(root, g);
            }
        }


        public void DrawPartition(PhysicalDrive root, Graphics g)
        {
            // DrawRoot calls this only when there is at least one partition, so the division never
            // uses zero. min_size is each partition's share of the width after padding, clamped to
            // 1..50: 600 pixels and 3 partitions give (600 - 12) / 3 = 196, so 50.
            int min_size = Math.Max(1, Math.Min(50, (root.Rectangle.Width - root.GetPartitionDrives().Count * part_padding) / root.GetPartitionDrives().Count));
            int parts_size = 0;
            int rest_size;
            int size;

            // First pass: widths proportional to size minus padding, floored at min_size.
            // parts_size sums the widths that ended at the floor, and rest_size is the width left
            // for the larger partitions.
            foreach (PartitionDrive pdisk in root.GetPartitionDrives())
            {
                size = Math.Max(min_size, (int)((double)root.Rectangle.Width / (double)root.Size * pdisk.Size) - part_padding);
                if (size <= min_size)
                    parts_size += size;
            }

            rest_size = root.Rectangle.Width - parts_size;

            int x = root.Rectangle.X + part_padding;

            Pen p;
            Brush b;

            foreach (PartitionDrive pdisk in root.GetPartitionDrives())
            {

                textFontBrush = SystemBrushes.ControlText;

                size = Math.Max(min_size, (int)((double)root.Rectangle.Width / (double)root.Size * pdisk.Size) - part_padding); //chunk width

                // A partition above the floor is rescaled against rest_size instead of the full
                // width. For a 600-pixel box, Size 1000 and partitions of 10 and 990, the first
                // gets max(50, 6 - 4) = 50, so rest_size is 550. The second then gets 544 - 4 =
                // 540 instead of 590.
                if (size > min_size)
                {
                    size = Math.Max(min_size, (int)((double)rest_size / (double)root.Size * pdisk.Size) - part_padding);
                }

                p = borderPen;
                b = backgroundBrush;

                if (pdisk == selectedElement)
                {
                    p = borderActivePen;
                    b = backgroundActiveBrush;
                    textFontBrush = Brushes.White;
                }
       
                // size is the horizontal step to the next partition. The box itself is
                // part_padding narrower and is inset by part_padding top and bottom, which leaves
                // gaps between neighbours.
                pdisk.Rectangle = new Rectangle(x, root.Rectangle.Y + part_padding, Math.Max(1, size - part_padding), Math.Max(1, root.Rectangle.Height - part_padding * 2));

                g.FillRectangle(b, pdisk.Rectangle);
                g.DrawRectangle(p, pdisk.Rectangle);

                if (pdisk.GetLogicalDrives().Count == 0)
                {
                    g.DrawString(String.Format("{0}", Utils.BytesToStr((long)pdisk.Size)), textFont, textFontBrush, pdisk.Rectangle, textFontFormat);
                }
                else
                {
                    DrawLogical(pdisk, g);
                }

                x += size;
            }
        }

        public void DrawLogical(PartitionDrive part, Graphics g)
        {
            // Uses the same two-pass width layout as DrawPartition for the logical drives in one
            // partition. DrawPartition calls it only when that list is not empty, so the count is
            // never zero.
            int min_size = Math.Max(1, Math.Min(50, (part.Rectangle.Width - part.GetLogicalDrives().Count * disk_padding) / part.GetLogicalDrives().Count));
            int parts_size = 0;
            int rest_size;
            int size;

            foreach (LogicalDrive ldisk in part.GetLogicalDrives())
            {
                size = Math.Max(min_size, (int)((double)part.Rectangle.Width / (double)part.Size * ldisk.Size) - disk_padding);
                if (size <= min_size)
                    parts_size += size;
            }

            rest_size = part.Rectangle.Width - parts_size;

            int x = part.Rectangle.X + disk_padding;

            Pen p;
            Brush b;

            foreach (LogicalDrive ldisk in part.GetLogicalDrives())
            {

                textFontBrush = SystemBrushes.ControlText;

                size = Math.Max(min_size, (int)((double)part.Rectangle.Width / (double)part.Size * ldisk.Size) - disk_padding); //chunk width

                if (size > min_size)
                {
                    size = Math.Max(min_size, (int)((double)rest_size / (double)part.Size * ldisk.Size) - disk_padding);
                }


                p = borderPen;
                b = backgroundBrush;

                if (ldisk == selectedElement)
                {
                    p = borderActivePen;
                    b = backgroundActiveBrush;
                    textFontBrush = Brushes.White;
                }
       
                ldisk.Rectangle = new Rectangle(x, part.Rectangle.Y + part_padding, Math.Max(1, size - disk_padding), Math.Max(1, part.Rectangle.Height - disk_padding * 2));
                g.FillRectangle(b, ldisk.Rectangle);
                // The used-space bar is proportional to Size minus FreeSpace: a 200-pixel box that
                // is half used gets 100 - 2 = 98, and a bar 97 wide. It is drawn after the
                // background but before the border and caption, so the outline and text stay on
                // top.
                long used_size = (long)(ldisk.Size - ldisk.FreeSpace);
                int chunk_size = Math.Max(1, (int)((double)ldisk.Rectangle.Width / (double)ldisk.Size * used_size) - 2);
                Rectangle r = new Rectangle(ldisk.Rectangle.X, ldisk.Rectangle.Y, Math.Max(1, chunk_size - 1), Math.Max(1, ldisk.Rectangle.Height));

                g.FillRectangle(backgroundDataBrush, r);
                g.DrawRectangle(p, ldisk.Rectangle);

                g.DrawString(String.Format("{0} ({1})", ldisk.Caption, Utils.BytesToStr((long)ldisk.Size)), textFont, textFontBrush, ldisk.Rectangle, textFontFormat);

                x += size;
            }
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                // textFontBrush is left out because it only ever holds shared SystemBrushes or
                // Brushes instances.
                foreach (IDisposable d in new IDisposable[] { borderPen, backgroundBrush, backgroundDataBrush, borderActivePen, backgroundActiveBrush, backgroundActiveDataBrush, textFont, textFontFormat })
                    d.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion

    }
}
