using System;
using System.Drawing;
using System.Windows.Forms;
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
        private bool closeHooked = false;

        public ucFullScanStep()
        {
            panelTop = new Panel();
            panelHost = new Panel();
            btnStart = new Button();
            btnStop = new Button();
            timerState = new Timer();
            panelTop.SuspendLayout();
            this.SuspendLayout();

            btnStart.Text = "Start";
            btnStart.Name = "btnStart";
            btnStart.Size = new Size(90, 26);
            btnStart.Location = new Point(0, 5);
            btnStart.Click += new EventHandler(btnStart_Click);

            btnStop.Text = "Stop";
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

            panelTop.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        bool Running
        {
            get { return scan != null && scan.IsProgress; }
        }

        /// <summary>Called by the wizard each time the step is shown.</summary>
        public void Init()
        {
            HookClose();
            if (Running)
            {
                btnStart.Enabled = false;
                btnStop.Enabled = true;
                frmMain.myForm.btnBack.Enabled = false;
                frmMain.myForm.btnNext.Enabled = false;
                return;
            }
            ucDriveExplorer explorer = frmMain.wizard.scanresultStep.ucDriveExplorer1;
            // A finished full scan has added its folders; a new one needs a new lite scan first.
            btnStart.Enabled = explorer.FS_total != null && !explorer.FullElements.ContainsKey(888);
            btnStop.Enabled = false;
            frmMain.myForm.btnBack.Enabled = true;
            frmMain.myForm.btnNext.Enabled = explorer.FullElements.ContainsKey(888);
        }

        void HookClose()
        {
            if (closeHooked || frmMain.myForm == null) return;
            closeHooked = true;
            frmMain.myForm.dispose += new EventHandler(myForm_dispose);
            frmMain.myForm.FormClosed += new FormClosedEventHandler(myForm_FormClosed);
        }

        void btnStart_Click(object sender, EventArgs e)
        {
            if (Running) return;
            HookClose();
            ucDriveExplorer explorer = frmMain.wizard.scanresultStep.ucDriveExplorer1;
            if (explorer.FS_total == null) return;
            if (scan != null)
            {
                panelHost.Controls.Remove(scan);
                scan.Dispose();
                scan = null;
            }
            long size = (long)Settings.SelectedDrive.Size;
            scan = new ucFullScan(size, explorer.FS_total, explorer);
            scan.Dock = DockStyle.Fill;
            panelHost.Controls.Add(scan);
            btnStart.Enabled = false;
            btnStop.Enabled = true;
            frmMain.myForm.btnBack.Enabled = false;
            frmMain.myForm.btnNext.Enabled = false;
            scan.Init();
            timerState.Start();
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

        void myForm_dispose(object sender, EventArgs e)
        {
            EndRunningScan();
        }

        void myForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            EndRunningScan();
        }
    }
}
