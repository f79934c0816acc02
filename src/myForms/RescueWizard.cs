using System.Windows.Forms;
using FileRecoveryWizard.Controls.FullScan;
using FileRecoveryWizard.Controls.LiteScan;
using FileRecoveryWizard.Controls.ResultScan;
using FileRecoveryWizard.Controls.TargetFolder;
using ucDrivesPage = FileRecoveryWizard.Controls.ucDrives.ucDrives;

namespace FileRecoveryWizard.myForms
{
    /// <summary>
    /// The wizard's pages and the current step: 3 drives, 4 presets, 5 lite scan, 6 results,
    /// 7 full scan, 8 results of the full scan.
    /// </summary>
    public class RescueWizard
    {
        public const int FirstStep = 3;
        private const int LastStep = 8;

        public ucDrivesPage drivesStep;
        public ucTargetFolder targetFolderStep;
        public ucLiteScan litescanStep;
        public ucScanResultStep scanresultStep;
        public ucFullScanStep fullscanStep;

        private int step = 0;
        private Control current = null;

        private static readonly string[] titles = new string[]
        {
            "Select the drive to recover files from",
            "Recovery options",
            "Scanning the file system",
            "Found files",
            "Full scan",
            "Full scan results"
        };

        /// <summary>
        /// Builds every page into host, hidden. frmMain.wizard must already point at this wizard,
        /// since the pages use it.
        /// </summary>
        public void CreatePages(Control host)
        {
            drivesStep = new ucDrivesPage();
            targetFolderStep = new ucTargetFolder();
            litescanStep = new ucLiteScan();
            scanresultStep = new ucScanResultStep();
            fullscanStep = new ucFullScanStep();
            foreach (Control c in new Control[] { drivesStep, targetFolderStep, litescanStep, scanresultStep, fullscanStep })
            {
                c.Visible = false;
                c.Dock = DockStyle.Fill;
                host.Controls.Add(c);
            }
        }

        private Control GetPage(int s)
        {
            switch (s)
            {
                case 3: return drivesStep;
                case 4: return targetFolderStep;
                case 5: return litescanStep;
                case 6: return scanresultStep;
                case 7: return fullscanStep;
                case 8: return scanresultStep;
            }
            return null;
        }

        /// <summary>
        /// The current step; setting it shows that page, sets the header and Back/Next, and calls
        /// Init() of the pages that have one (4, 5, 7). Numbers outside 3..8 are ignored.
        /// </summary>
        public int Step
        {
            get { return step; }
            set
            {
                if (value < FirstStep || value > LastStep) return;
                step = value;
                Control page = GetPage(value);
                if (current != null && current != page)
                    current.Visible = false;
                current = page;
                page.Visible = true;
                page.BringToFront();
                frmMain.myForm.lblHeader.Text = titles[value - FirstStep];

                Button back = frmMain.myForm.btnBack;
                Button next = frmMain.myForm.btnNext;
                back.Enabled = value > FirstStep;
                switch (value)
                {
                    case 3:
                        // ucDrives sets Next as its selection changes; coming back keeps the choice.
                        next.Enabled = Settings.SelectedDrive != null && Settings.SelectedDrive.Size != 0;
                        break;
                    case 4:
                        next.Enabled = targetFolderStep.tbFolder.Text != string.Empty;
                        targetFolderStep.Init();
                        break;
                    case 5:
                        litescanStep.Init();
                        break;
                    case 6:
                        next.Enabled = true;
                        break;
                    case 7:
                        next.Enabled = false;
                        fullscanStep.Init();
                        break;
                    case 8:
                        next.Enabled = false;
                        break;
                }
            }
        }
    }
}
