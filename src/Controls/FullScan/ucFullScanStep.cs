using System;
using System.Drawing;
using System.Windows.Forms;
using FileRecoveryWizard.Classes;
using FileRecoveryWizard.myForms;

namespace FileRecoveryWizard.Controls.FullScan
{
    /// <summary>
    /// Wizard step 7: Start builds a ucFullScan on the explorer's file system and runs it, Stop
    /// ends it early. On completion ucFullScan itself moves the wizard to the results.
    /// </summary>
    public class ucFullScanStep : UserControl
    {
        public Button btnStart;
        public Button btnStop;

        private Panel panelTop;
        private Panel panelHost;
        private Timer timerState;
        private ucFullScan scan = null;

        public ucFullScanStep()
        {
            panelTop = new Panel();
            panelHost = new Panel();
            btnStart = new Button();
            btnStop = new Button();
            timerState = new Timer();
            panelTop.SuspendLayout();
            this.SuspendLayout();

            btnStart.Text = Constants.FullScan_btnStart;
            btnStart.Name = "btnStart";
            btnStart.Size = new Size(90, 26);
            btnStart.Location = new Point(0, 5);
            btnStart.Click += new EventHandler(btnStart_Click);

            btnStop.Text = Constants.FullScan_btnStop;
            btnStop.Name = "btnStop";
            btnStop.Size = new Size(90, 26);
            btnStop.Location = new Point(96, 5);
            btnStop.Enabled = false;
            btnStop.Click += new EventHandler(btnStop_Click);

            panelTop.Dock = DockStyle.Top;
            panelTop.Height = 36;
            panelTop.Name = "panelTop";
            panelTop.Controls.Add(btnStart);
            panelTop.Controls.Add(btnStop);

            panelHost.Dock = DockStyle.Fill;
            panelHost.Name = "panelHost";

            timerState.Interval = 500;
            timerState.Tick += new EventHandler(timerState_Tick);

            this.Controls.Add(panelHost);
            this.Controls.Add(panelTop);
            this.Name = "ucFullScanStep";
            this.Padding = new Padding(11, 0, 11, 0);
            this.Size = new Size(839, 504);
            this.Dock = DockStyle.Fill;
            this.VisibleChanged += new EventHandler(ucFullScanStep_VisibleChanged);
            // The page is built inside frmMain's constructor, after frmMain.myForm is set.
            frmMain.myForm.FormClosed += new FormClosedEventHandler(myForm_FormClosed);

            panelTop.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        bool Running
        {
            get { return scan != null && scan.IsProgress; }
        }

        /// <summary>
        /// Called by the wizard each time the step is shown, and after Start: sets the buttons
        /// for a running scan, or for none.
        /// </summary>
        public void Init()
        {
            ucDriveExplorer explorer = frmMain.wizard.scanresultStep.ucDriveExplorer1;
            // A finished full scan has added its folders; a new one needs a new lite scan first.
            bool done = explorer.FullElements.ContainsKey(888);
            // The map of an earlier drive's scan does not belong to these results.
            if (!Running && !done) RemoveScan();
            btnStart.Enabled = !Running && explorer.FS_total != null && !done;
            btnStop.Enabled = Running;
            frmMain.myForm.btnBack.Enabled = !Running;
            frmMain.myForm.btnNext.Enabled = !Running && done;
        }

        void btnStart_Click(object sender, EventArgs e)
        {
            if (Running) return;
            ucDriveExplorer explorer = frmMain.wizard.scanresultStep.ucDriveExplorer1;
            if (explorer.FS_total == null) return;
            RemoveScan();
            long size = (long)Settings.SelectedDrive.Size;
            scan = new ucFullScan(size, explorer.FS_total, explorer);
            scan.Dock = DockStyle.Fill;
            panelHost.Controls.Add(scan);
            Init();
            scan.Init();
            timerState.Start();
        }

        void RemoveScan()
        {
            if (scan == null) return;
            panelHost.Controls.Remove(scan);
            scan.Dispose();
            scan = null;
        }

        void btnStop_Click(object sender, EventArgs e)
        {
            if (!Running) return;
            btnStop.Enabled = false;
            scan.StopScan();
        }

        /// <summary>
        /// ucFullScan re-enables the wizard itself when it completes; after a failed scan it does
        /// not, so the page does it here.
        /// </summary>
        void timerState_Tick(object sender, EventArgs e)
        {
            if (Running) return;
            timerState.Stop();
            if (frmMain.wizard != null && frmMain.wizard.Step == 7)
            {
                Init();
            }
        }

        void EndRunningScan()
        {
            if (Running)
            {
                scan.IsProgress = false;
                scan.FullScanDispose();
            }
        }

        void ucFullScanStep_VisibleChanged(object sender, EventArgs e)
        {
            if (!this.Visible) EndRunningScan();
        }

        void myForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            EndRunningScan();
        }
    }
}
