using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FileRecoveryWizard.Classes.Log;
using FileRecoveryWizard.myForms;

namespace FileRecoveryWizard.Controls.Log
{
    /// <summary>
    /// Shows the lines of frmMain.myForm.mylog as they come; lines logged from other threads are
    /// brought to the UI thread with BeginInvoke.
    /// </summary>
    public class ucLog : UserControl
    {
        private ListBox lbLog;
        private Logger log;
        private int shown = 0;

        public ucLog()
        {
            lbLog = new ListBox();
            lbLog.Dock = DockStyle.Fill;
            lbLog.IntegralHeight = false;
            lbLog.HorizontalScrollbar = true;
            lbLog.Name = "lbLog";
            Controls.Add(lbLog);
            Size = new Size(300, 150);

            if (frmMain.myForm != null && frmMain.myForm.mylog != null)
            {
                log = frmMain.myForm.mylog;
                log.MessageAdded += log_MessageAdded;
                HandleCreated += delegate { ShowNewLines(); };
            }
        }

        /// <summary>
        /// The host's designer sets AutoSize; the log is sized by its anchors instead, so the
        /// setting is ignored.
        /// </summary>
        public override bool AutoSize
        {
            get { return false; }
            set { base.AutoSize = false; }
        }

        private void log_MessageAdded(object sender, EventArgs e)
        {
            // Without a window handle there is no UI thread to post to; the lines are picked up
            // when the handle is created.
            if (!IsHandleCreated || IsDisposed) return;
            if (InvokeRequired)
            {
                try
                {
                    BeginInvoke(new MethodInvoker(ShowNewLines));
                }
                catch (InvalidOperationException) { }
            }
            else
                ShowNewLines();
        }

        /// <summary>
        /// UI thread: appends every log line not shown yet and scrolls to the last one.
        /// </summary>
        private void ShowNewLines()
        {
            if (log == null || IsDisposed) return;
            List<LogMessage> all = log.Messages;
            if (shown >= all.Count) return;
            lbLog.BeginUpdate();
            for (int i = shown; i < all.Count; i++)
                lbLog.Items.Add(all[i].ToString());
            shown = all.Count;
            lbLog.EndUpdate();
            lbLog.TopIndex = lbLog.Items.Count - 1;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && log != null)
            {
                log.MessageAdded -= log_MessageAdded;
                log = null;
            }
            base.Dispose(disposing);
        }
    }
}
