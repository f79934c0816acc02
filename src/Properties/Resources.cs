// Stands in for the resource images of the program (Properties.Resources): flat-colour placeholders
// drawn in code.
using System.Drawing;

namespace FileRecoveryWizard.Properties
{
    internal static class Resources
    {
        /// <summary>
        /// A bitmap of one colour.
        /// </summary>
        internal static Bitmap Flat(int width, int height, Color fill)
        {
            Bitmap b = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(fill);
            }
            return b;
        }

        // Backgrounds of the drive map (tiled): used space, an unselected box, the selected box
        // (drawn with white text).
        public static Bitmap data_bg { get { return Flat(8, 8, Color.FromArgb(100, 150, 210)); } }
        public static Bitmap deactive_bg { get { return Flat(8, 8, Color.FromArgb(232, 232, 232)); } }
        public static Bitmap widget_bg { get { return Flat(8, 8, Color.FromArgb(50, 80, 140)); } }

        // File list icons (ExtHelper).
        public static Bitmap document_plain { get { return Flat(16, 16, Color.LightGray); } }
        public static Bitmap folder_closed { get { return Flat(16, 16, Color.FromArgb(240, 200, 80)); } }
        public static Bitmap folder_closedD { get { return Flat(16, 16, Color.FromArgb(230, 120, 100)); } }
        public static Bitmap folder_closedFD { get { return Flat(16, 16, Color.FromArgb(190, 150, 210)); } }
        public static Bitmap up { get { return Flat(16, 16, Color.DimGray); } }
        public static Bitmap down { get { return Flat(16, 16, Color.DarkGray); } }
        public static Bitmap empty { get { return Flat(16, 16, Color.Transparent); } }

        // Full scan map thumbs (10x10 on an 11-pixel grid).
        public static Bitmap empty_thumb { get { return Flat(10, 10, Color.FromArgb(200, 200, 200)); } }
        public static Bitmap ok_thumb { get { return Flat(10, 10, Color.FromArgb(60, 180, 60)); } }
        public static Bitmap partition_thumb { get { return Flat(10, 10, Color.FromArgb(60, 110, 220)); } }
        public static Bitmap full_thumb { get { return Flat(10, 10, Color.FromArgb(250, 150, 30)); } }
        public static Bitmap error_thumb2 { get { return Flat(10, 10, Color.FromArgb(220, 40, 40)); } }

        /// <summary>
        /// The frame drawn over the block under the mouse (11x11, transparent inside).
        /// </summary>
        public static Bitmap focused
        {
            get
            {
                Bitmap b = Flat(11, 11, Color.Transparent);
                using (Graphics g = Graphics.FromImage(b))
                {
                    g.DrawRectangle(Pens.Black, 0, 0, 10, 10);
                }
                return b;
            }
        }
    }
}
