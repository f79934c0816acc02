/*
 * Runs a quick file-system scan of the selected drive as one wizard step. Scan disables
 * navigation, starts a refresh timer and launches a low-priority worker thread. The worker finds
 * the file system's path, offset and length, reads its file entries into a dictionary, and hands
 * them, with the file system and drive, to the result step's explorer. Back on the UI thread,
 * ProgressFinish asks the explorer to build its tree, and the explorer's ok or error event leads
 * into ScanComplete. A worker failure or Stop ends in ProgressStoped instead, and the fields
 * scanCompleted and drv let Init skip a rescan of the same drive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using FileRecoveryWizard.classes.FileSystem;
using FileRecoveryWizard.Controls.Log;
using System.Management;
using FileRecoveryWizard.Classes.Log;
using FileRecoveryWizard.classes;
using FileRecoveryWizard.Classes;
using FileRecoveryWizard.myForms;
using FileRescueLib;
using TestEDT;

namespace FileRecoveryWizard.Controls.LiteScan
{
    public partial class ucLiteScan : UserControl
    {
        /// <summary>
        /// Holds the running scan thread so Stop can abort it; each call to Scan replaces it.
        /// </summary>
        private Thread workerThr = null;
        /// <summary>
        /// True only after a scan whose tree was built; Init reads it to decide whether to rescan
        /// and whether to enable Next.
        /// </summary>
        public bool scanCompleted = false;
        /// <summary>
        /// Drive of the last scan that found a file system; only ScanComplete sets it, because the
        /// worker's local drv shadows this field.
        /// </summary>
        public Drive drv = null;

        private long drvSize=0;
        private int drvSectorSize = 0;

        /// <summary>
        /// The worker thread writes this as soon as the file system is opened, so the timer can
        /// show the element count while GetFiles runs; it is also handed to the explorer.
        /// </summary>
        public FileSystem FS_total = null;

        public ucLiteScan()
        {
            InitializeComponent();

            btnStart.Text = Constants.FullScan_btnStart;
            btnStop.Text = Constants.FullScan_btnStop;
            lblProgress.Text = Constants.LiteScan_lblProgress;
            lblSelectedVolume.Text = Constants.LiteScan_lblSelectedVolume;
            
            this.Dock = DockStyle.Fill;
            timerU.Tick += new EventHandler(timerU_Tick);
            // Overrides the designer's Marquee style so the bar sits empty until Scan switches it
            // back.
            progressBar.Style = ProgressBarStyle.Blocks; progressBar.Value = 0;
        }

        private void timerU_Tick(object sender, EventArgs e)
        {
            // Shows 0 until the worker has opened a file system.
            if (FS_total == null)
            {
                labelElements.Text = string.Format(Constants.LiteScan_Elements, 0);
            }
            else
                labelElements.Text = string.Format(Constants.LiteScan_Elements, FS_total.TotalElements);
        }
         

        public void Init()
        {
            // Example: drive C was scanned, the user goes back and picks D; drv is C, so
            // scanCompleted is cleared and Init rescans. When drv is null, no scan has found a
            // file system yet and the flag is kept.
            if (drv != null)
            {
                if (drv == Settings.SelectedDrive)
                {}
                else
                    scanCompleted = false;
            }

            frmMain.myForm.btnNext.Enabled = scanCompleted;

            lblVolumeName.Text = string.Format("{0}", Settings.SelectedDrive.GetDriveName());

                // A completed scan of the same drive is reused; only navigation is re-enabled.
                if (!scanCompleted)
                {          
                    Scan();
                }
                else
                {
                    frmMain.myForm.btnBack.Enabled = true;
                    frmMain.myForm.btnNext.Enabled = true;
                }
        }

        private void Scan()
        {
            // Marks the explorer's contents as coming from this lite scan rather than a full one.
            frmMain.wizard.scanresultStep.ucDriveExplorer1.IsFullScan = false;
            scanCompleted = false;
            frmMain.myForm.btnBack.Enabled = false; frmMain.myForm.btnNext.Enabled = false;
            progressBar.Style = ProgressBarStyle.Marquee;
            timerU.Start();
            btnStart.Enabled = false;btnStop.Enabled = true;
            progressBar.ShowInTaskbar = true;
            // The drive is passed as the thread argument, so the worker keeps scanning the drive
            // chosen at start even if the selection changes.
            workerThr = new Thread(workerThread);
            workerThr.Priority = ThreadPriority.Lowest;
            workerThr.Start(Settings.SelectedDrive);
        }

        /// <summary>
        /// UI thread. Subscribes to the explorer tree events before CreateTreeFull runs, so the ok
        /// or error event cannot be missed. ScanComplete unsubscribes them, so repeated scans do
        /// not stack handlers. A failure here ends the scan as a tree error.
        /// </summary>
        private  void ProgressFinish()
        {
            try
            {

                frmMain.wizard.scanresultStep.ucDriveExplorer1.createtreeError += new EventHandler(ucDriveExplorer1_createtreeError);
                frmMain.wizard.scanresultStep.ucDriveExplorer1.createtreeOk += new EventHandler(ucDriveExplorer1_createtreeOk);
                frmMain.wizard.scanresultStep.ucDriveExplorer1.InitComplete = false;
                frmMain.wizard.scanresultStep.ucDriveExplorer1.ShowExists = Settings.settings.ShowExists;
                frmMain.wizard.scanresultStep.ucDriveExplorer1.ShowEmpty = Settings.settings.ShowEmpty;
                frmMain.wizard.scanresultStep.ucDriveExplorer1.CreateTreeFull(frmMain.wizard.scanresultStep.ucDriveExplorer1.FullElements);

            }
            catch
            {
                ucDriveExplorer1_createtreeError(this, EventArgs.Empty);
            }

        }

        /// <summary>
        /// The explorer may raise this from another thread; InvokeRequired sends ScanComplete to
        /// the UI thread either way, since it touches controls.
        /// </summary>
        void ucDriveExplorer1_createtreeOk(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
                this.Invoke(new MethodInvoker(delegate
                {
                    ScanComplete("File System scan completed.", true);
                }));
            else
            {
                ScanComplete("File System scan completed.", true);
            }
        }

        /// <summary>
        /// Shared end point for both tree results. It re-enables navigation and, when a file system
        /// was found and its tree was built (ok), marks the scan complete and moves the wizard one
        /// step forward.
        /// </summary>
        private  void ScanComplete(string txt, bool ok)
        {
            try
            {
                // Removing a new delegate works because delegates compare equal by target and
                // method, so this drops the handler added in ProgressFinish.
                frmMain.wizard.scanresultStep.ucDriveExplorer1.createtreeError -= new EventHandler(ucDriveExplorer1_createtreeError);
                frmMain.wizard.scanresultStep.ucDriveExplorer1.createtreeOk -= new EventHandler(ucDriveExplorer1_createtreeOk);
                scanCompleted = ok;
                timerU.Stop();
                // A finished scan shows a full bar, while ProgressStoped empties it.
                progressBar.Style = ProgressBarStyle.Blocks; progressBar.Value = progressBar.Maximum;
                btnStart.Enabled = true; btnStop.Enabled = false;
                frmMain.myForm.btnBack.Enabled = true; frmMain.myForm.btnNext.Enabled = ok;
                frmMain.myForm.mylog.CreateMessage(txt, LogType.system);
            
                if (FS_total == null)
                {
                    labelElements.Text = string.Format(Constants.LiteScan_Elements, 0);
                }
                else
                {
                    // Recording the drive here lets Init later skip rescanning it.
                    drv = Settings.SelectedDrive;
                    labelElements.Text = string.Format(Constants.LiteScan_Elements, FS_total.TotalElements);
                    // Advances the wizard to the result step, unless building the tree failed.
                    if (ok) frmMain.wizard.Step += 1;
                }
            }
            catch { }
        }

        /// <summary>
        /// Same marshalling as the ok handler, but ok is false, so Next stays disabled and the
        /// wizard does not advance.
        /// </summary>
        void ucDriveExplorer1_createtreeError(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
                this.Invoke(new MethodInvoker(delegate
                {
                    ScanComplete("File System scan Error.", false);
                }));
            else
            {
                ScanComplete("File System scan Error.", false);
            }
        }

        /// <summary>
        /// Ends a failed or aborted scan. The bar is emptied and Next disabled, scanCompleted keeps
        /// the false value Scan set, and no tree events are subscribed yet.
        /// </summary>
        private  void ProgressStoped()
        {
            timerU.Stop();
            progressBar.Style = ProgressBarStyle.Blocks; progressBar.Value = 0;
            btnStart.Enabled = true; btnStop.Enabled = false;
            frmMain.myForm.btnBack.Enabled = true; frmMain.myForm.btnNext.Enabled = false;
            frmMain.myForm.mylog.CreateMessage("Scan stoped.", LogType.system);
        }

        private  void workerThread(object o)
        {
            frmMain.myForm.mylog.CreateMessage("File System scan start...", LogType.system);
           
            Dictionary<ulong, FileInformation> fulllist = new Dictionary<ulong, FileInformation>();
            
            Drive drv = o as Drive;
            try
            {
                // g supplies the path, offset and length from which the file system is opened,
                // plus the sector size.
                var g =new FSHelper().GetFileSystemPathOffsetLength(drv);
                
                frmMain.myForm.mylog.CreateMessage("GetFileSystemPathOffsetLength", LogType.system);
                frmMain.myForm.mylog.CreateMessage(string.Format("path {0}, offset {1}, length {2}", g.Path, g.Offset, g.Length), LogType.system);

                var FS = FileSystem.GetFileSystem(g.Path, g.Offset, g.Length);

                frmMain.myForm.mylog.CreateMessage("GetFileSystem", LogType.system);

                FS_total = FS;

                // An unrecognized file system gets fixed geometry so it can still be read.
                // TotalSectors follows from its length: a Length of 8,192,000 gives 8,192,000 /
                // 2048 = 4,000 sectors.
                if (FS is UnknownFS)
                {                    
                    var fsrun = FS as UnknownFS;
                    fsrun.BytesPerSector = 2048;
                    fsrun.SectorsInCluster = 8;
                    fsrun.TotalSectors = (ulong)fsrun.Length / fsrun.BytesPerSector;
                }

                drvSize = g.Length;
                drvSectorSize = g.BytesPerSector;
                // GetTotalMemory(true) collects first, so r2 - r1 approximates the memory taken by
                // the file list; KeepAlive keeps the list reachable until after the second
                // measurement.
                var r1 = GC.GetTotalMemory(true);
                fulllist = FS.GetFiles();//все данные об удаленных и существующих файлах в fulllist
                var r2 = GC.GetTotalMemory(true);
                GC.KeepAlive(fulllist);
                var s = 0L;
                try
                {
                    s = r2 - r1;
                    frmMain.myForm.mylog.CreateMessage(string.Format(Constants.DriveExplorer_SizeResult, s, Utils.BytesToStr(s)), LogType.system);
                }
                catch { }
           
            }
            catch
            {
                // Reached on any failure inside the try, including a thread abort from Stop raised
                // there. The failure is logged, the controls are reset on the UI thread, and the
                // explorer receives nothing.
                frmMain.myForm.mylog.CreateMessage(Constants.DriveExplorer_FailedScan, LogType.error);
                if (this.InvokeRequired)
                    this.Invoke(new MethodInvoker(delegate
                    {
                        ProgressStoped();
                    }));
                else
                {
                    ProgressStoped();
                }
                return;
            }

            

            frmMain.myForm.mylog.CreateMessage("scan().. OK", LogType.system);
            // Results reach the explorer before ProgressFinish runs, because CreateTreeFull reads
            // FullElements.
            frmMain.wizard.scanresultStep.ucDriveExplorer1.FullElements = fulllist;
            frmMain.wizard.scanresultStep.ucDriveExplorer1.drive = drv;
            frmMain.wizard.scanresultStep.ucDriveExplorer1.FS_total = FS_total;
            if (this.InvokeRequired)
                this.Invoke(new MethodInvoker(delegate
                {
                    ProgressFinish();
                }));
            else
            {
                ProgressFinish();
            }
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            // Confirmation is asked only when the setting is on; any answer other than OK leaves
            // the scan running.
            if (Settings.settings.ConfirmScanAbort)
            {
                if (MessageBox.Show(frmMain.myForm, Constants.Settings_ConfirmScanAbortQuestion, Constants.Settings_ConfirmScanAbort, MessageBoxButtons.OKCancel) != DialogResult.OK) return;
            }
            workerThr.Abort();
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            // Starts a new scan even if one already completed for this drive.
            Scan();
        }
    }
}
