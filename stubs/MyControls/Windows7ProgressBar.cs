// Stand-in for My.Controls.Windows7ProgressBar (a ProgressBar that mirrors its state on the
// Windows 7 taskbar button). The taskbar part is not rebuilt: this is a plain ProgressBar.
using System.Windows.Forms;

namespace My.Controls
{
    public class Windows7ProgressBar : ProgressBar
    {
        /// <summary>Whether the progress would be shown on the taskbar button; only stored.</summary>
        public bool ShowInTaskbar { get; set; }

        /// <summary>The form or control that owns the taskbar button; only stored.</summary>
        public ContainerControl ContainerControl { get; set; }
    }
}
