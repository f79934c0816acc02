// Stands in for the resource images of the program (Properties.Resources): flat-colour placeholders
// drawn in code.
using System.Drawing;

namespace FileRecoveryWizard.Properties
{
    internal static class Resources
    {
        private static Bitmap Flat(int width, int height, Color fill, Color border)
        {
            Bitmap b = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(fill);
                if (border != Color.Empty)
                    using (Pen p = new Pen(border))
                        g.DrawRectangle(p, 0, 0, width - 1, height - 1);
            }
            return b;
        }

        /// <summary>A 16x16 icon: a filled shape on a transparent ground.</summary>
        private static Bitmap Icon(Color fill, bool folder)
        {
            Bitmap b = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(Color.Transparent);
                Rectangle r = folder ? new Rectangle(1, 4, 14, 10) : new Rectangle(3, 1, 10, 14);
                using (Brush br = new SolidBrush(fill))
                    g.FillRectangle(br, r);
                if (folder)
                    using (Brush br = new SolidBrush(fill))
                        g.FillRectangle(br, 1, 2, 6, 2);
                g.DrawRectangle(Pens.DimGray, r);
            }
            return b;
        }

        private static Bitmap Arrow(bool up)
        {
            Bitmap b = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(Color.Transparent);
                Point[] pts = up
                    ? new Point[] { new Point(8, 4), new Point(13, 11), new Point(3, 11) }
                    : new Point[] { new Point(3, 5), new Point(13, 5), new Point(8, 12) };
                g.FillPolygon(Brushes.DimGray, pts);
            }
            return b;
        }

        // Backgrounds of the drive map (tiled): used space, an unselected box, the selected box
        // (drawn with white text).
        public static Bitmap data_bg { get { return Flat(8, 8, Color.FromArgb(100, 150, 210), Color.Empty); } }
        public static Bitmap deactive_bg { get { return Flat(8, 8, Color.FromArgb(232, 232, 232), Color.Empty); } }
        public static Bitmap widget_bg { get { return Flat(8, 8, Color.FromArgb(50, 80, 140), Color.Empty); } }

        // File list icons (ExtHelper).
        public static Bitmap document_plain { get { return Icon(Color.White, false); } }
        public static Bitmap folder_closed { get { return Icon(Color.FromArgb(240, 200, 80), true); } }
        public static Bitmap folder_closedD { get { return Icon(Color.FromArgb(230, 120, 100), true); } }
        public static Bitmap folder_closedFD { get { return Icon(Color.FromArgb(190, 150, 210), true); } }
        public static Bitmap up { get { return Arrow(true); } }
        public static Bitmap down { get { return Arrow(false); } }
        public static Bitmap empty { get { return new Bitmap(16, 16); } }

        // Full scan map thumbs (10x10) and the focus frame (11x11).
        public static Bitmap empty_thumb { get { return Flat(10, 10, Color.FromArgb(200, 200, 200), Color.Gray); } }
        public static Bitmap ok_thumb { get { return Flat(10, 10, Color.FromArgb(60, 180, 60), Color.DarkGreen); } }
        public static Bitmap partition_thumb { get { return Flat(10, 10, Color.FromArgb(60, 110, 220), Color.DarkBlue); } }
        public static Bitmap full_thumb { get { return Flat(10, 10, Color.FromArgb(250, 150, 30), Color.Chocolate); } }
        public static Bitmap error_thumb2 { get { return Flat(10, 10, Color.FromArgb(220, 40, 40), Color.DarkRed); } }
        public static Bitmap focused
        {
            get
            {
                Bitmap b = new Bitmap(11, 11);
                using (Graphics g = Graphics.FromImage(b))
                {
                    g.Clear(Color.Transparent);
                    g.DrawRectangle(Pens.Black, 0, 0, 10, 10);
                }
                return b;
            }
        }
    }
}
