using FileRecoveryWizard.myForms;
namespace FileRecoveryWizard.Controls.FullScan {
	public partial class ucFullScan : System.Windows.Forms.UserControl {
		private class BlockEntryes {
			public BlockEntryes() {
			}
		}
		private TestEDT.FileSystem fs;
		private System.Windows.Forms.Timer timer;
		private System.Threading.Thread worker;
		private delegate void fullscan_DisableStop();
		private delegate void fullscan_RunWorkerCompleted();
		private ucDriveExplorer drvExplorer = null;
		private bool error = false;
		private System.Drawing.Size tempSize = new System.Drawing.Size(0, 0);
		private bool mapInit = false;
		private bool waitdraw = false;
		private int tempRow = 0;
		private long MaxThumbs = 4000;
		private System.Drawing.Rectangle rectInControl = new System.Drawing.Rectangle();
		private System.Windows.Forms.Panel panel1;
		private FlickerFreePanel panelMap;
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.Label sep;
		private System.Windows.Forms.VScrollBar scrollBar;
		private System.Windows.Forms.Label lblBad;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Label lblEntry;
		private System.Windows.Forms.PictureBox pictureBox4;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Panel panelsep;
		private System.Windows.Forms.ProgressBar progress;
		private System.Windows.Forms.Label lblCursorInf;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pictureBox5;
		private System.Windows.Forms.Label lblProgress;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label driveLabel;
		public bool IsProgress = true;
		private bool stop = false;
		private System.ComponentModel.IContainer components = null;
		public ucFullScan(long _Size, TestEDT.FileSystem _fs, ucDriveExplorer _drvExpl) {
			this.fs = _fs;
			SectorSize = (int)fs.BytesPerSector;
			if (!(SectorSize > 0)) SectorSize = 512;
			DiskSize = _Size;
			drvExplorer = _drvExpl;
			InitializeComponent();
			lblProgress.Text = FileRecoveryWizard.Classes.Constants.FullScan_lblScanProgress;
			lblInfo.Text = FileRecoveryWizard.Classes.Constants.FullScan_lblBlockSize;
			lblCursorInf.Text = FileRecoveryWizard.Classes.Constants.FullScan_lblSelectedBlock;
			lblEntry.Text = FileRecoveryWizard.Classes.Constants.FullScan_lblKnownTypes;
			lblBad.Text = FileRecoveryWizard.Classes.Constants.FullScan_lblBadSectors;
			label1.Text = FileRecoveryWizard.Classes.Constants.FullScan_lblPartitionTable;
			scrollBar.Value = 0;
			toolTip.InitialDelay = 500;
			progress.Maximum = (int)TotalBlock;
			progress.Value = 0;
			progress.Visible = true;
			panelsep.Visible = progress.Visible;
			lblProgress.Visible = progress.Visible;
		}
		public void Init() {
			drvExplorer.drvExplorerClose += new System.EventHandler(drvExplorer_drvExplorerClose);
			try {
				driveLabel.Text = string.Format("{0}{1}, ", FileRecoveryWizard.Settings.SelectedDrive.Name.Length > 30 ? FileRecoveryWizard.Settings.SelectedDrive.Name.Remove(30) : FileRecoveryWizard.Settings.SelectedDrive.Name, FileRecoveryWizard.Settings.SelectedDrive.Name.Length > 30 ? "..." : "");
				if (driveLabel.Text.Length > 60) driveLabel.Text = driveLabel.Text.Remove(60) + "... ";
			}
			catch (System.Exception ex) {
				frmMain.myForm.mylog.CreateMessage(ex.Message, FileRecoveryWizard.Classes.Log.LogType.error);
			}
			frmMain.myForm.FormClosed += new System.Windows.Forms.FormClosedEventHandler(myForm_FormClosed);
			fs.FullScanCompleted += new System.EventHandler(fs_FullScanCompleted);
			progress.Visible = true;
			panelsep.Visible = progress.Visible;
			frmMain.myForm.mylog.CreateMessage(FileRecoveryWizard.Classes.Constants.FullScan_ScanStarted, FileRecoveryWizard.Classes.Log.LogType.system);
			worker = new System.Threading.Thread(new System.Threading.ThreadStart(this.fullscan_DoWork));
			worker.Priority = System.Threading.ThreadPriority.Lowest;
			worker.Start();
			timer = new System.Windows.Forms.Timer();
			timer.Tick += new System.EventHandler(timer_Tick);
			timer.Interval = 500;
			timer.Start();
		}
		void myForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e) {
			IsProgress = false;
		}
		void btn_FocusChange(object sender, System.EventArgs e) {
			if (!drvExplorer.btn.fFocus) drvExplorer.btn.fFocus = true;
		}
		void fs_FullScanCompleted(object sender, System.EventArgs e) {
			this.fullscan_RunWorkerCompleted_proc();
		}
		void timer_Tick(object sender, System.EventArgs e) {
			lblInfo.Text = string.Format(FileRecoveryWizard.Classes.Constants.FullScan_ScanProgress, fs.SectorsDone / (fs.SectorsInBlock > 0 ? fs.SectorsInBlock : 1), TotalBlock, fs.SectorsDone, fs.TotalSectors);
			lblEntry.Text = string.Format(FileRecoveryWizard.Classes.Constants.FullScan_KnownTypes, fs.TotalFullScanFiles);
			lblBad.Text = string.Format(FileRecoveryWizard.Classes.Constants.FullScan_BadSectors, 0);
			long currBlock = (long)(fs.SectorsDone / (fs.SectorsInBlock > 0 ? fs.SectorsInBlock : 1));
			if (currBlock > progress.Maximum) progress.Maximum = (int)currBlock;
			try {
				progress.Value = (int)currBlock;
			}
			catch {
			}
			int percent = progress.Value * 100 / progress.Maximum;
			lblProgress.Text = string.Format(FileRecoveryWizard.Classes.Constants.FullScan_ScanPercet, percent);
			tempSize = new System.Drawing.Size(0, 0);
			CreateMap();
		}
		void fullscan_DisableStop_proc() {
			if (frmMain.myForm.InvokeRequired) {
				fullscan_DisableStop m = new fullscan_DisableStop(fullscan_DisableStop_proc);
			}
			else {
			}
		}
		void fullscan_RunWorkerCompleted_proc() {
			if (frmMain.myForm.InvokeRequired) {
				fullscan_RunWorkerCompleted m = new fullscan_RunWorkerCompleted(fullscan_RunWorkerCompleted_proc);
				try {
					frmMain.myForm.Invoke(m);
				}
				catch (System.Exception ex) {
					frmMain.myForm.mylog.CreateMessage(ex.ToString(), FileRecoveryWizard.Classes.Log.LogType.error);
				}
			}
			else {
				this.fullscan_DisableStop_proc();
				timer.Stop();
				timer.Dispose();
				drvExplorer.InitComplete = true;
				progress.Visible = false;
				panelsep.Visible = progress.Visible;
				this.IsProgress = false;
				if (error) {
					drvExplorer.IsFullScan = false;
				}
				else {
					this.timer_Tick(new object(), new System.EventArgs());
					lblProgress.Text = FileRecoveryWizard.Classes.Constants.FullScan_ScanCompleted;
					if (!drvExplorer.FullElements.ContainsKey(ucDriveExplorer.FullScanID)) {
						TestEDT.FileInformation fil = new TestEDT.FileInformation();
						fil.ParentDirectoryID = ucDriveExplorer.RootID;
						fil.FileReference = ucDriveExplorer.FullScanID;
						drvExplorer.FullElements.Add(ucDriveExplorer.FullScanID, fil);
					}
					{
						TestEDT.FileInformation fil = new TestEDT.FileInformation();
						fil.FileReference = 888;
						fil.ParentDirectoryID = ucDriveExplorer.FullScanID;
						fil.Name = FileRecoveryWizard.Classes.Constants.FullScan_FolderForFullScanFiles;
						fil.IsFile = false;
						drvExplorer.FullElements.Add(888, fil);
					}
					drvExplorer.FullElements[ucDriveExplorer.FullScanID].ReservedFilesInFolder.Add(888);
					drvExplorer.MaxID += (ulong)(fs.LostFiles.Count + 100);
					foreach (TestEDT.FullScan.LostFileInfo lfi in fs.LostFiles.Values) {
						if (!drvExplorer.FullElements.ContainsKey(drvExplorer.MaxID + lfi.SectorNumber)) {
							TestEDT.FileInformation fil = new TestEDT.FileInformation();
							fil.Name = string.Format(FileRecoveryWizard.Classes.Constants.FullScan_Sector, lfi.SectorNumber.ToString().PadLeft(drvExplorer.FS_total.TotalSectors.ToString().Length, '0'));
							fil.ParentDirectoryID = 888;
							fil.IsFile = false;
							fil.FileReference = drvExplorer.MaxID + lfi.SectorNumber;
							drvExplorer.FullElements.Add(fil.FileReference, fil);
						}
						if (drvExplorer.FullElements.ContainsKey(lfi.FileReference)) {
							continue;
						}
						{
							TestEDT.FileInformation fil = new TestEDT.FileInformation();
							fil.Name = lfi.FileName;
							fil.FileReference = lfi.FileReference;
							fil.Extension = BraviRex.Signatures.Signatures.SignaturesList[lfi.Signature].extension;
							fil.ParentDirectoryID = drvExplorer.FullElements[drvExplorer.MaxID + lfi.SectorNumber].FileReference;
							fil.IsFile = true;
							fil.IsDeleted = true;
							fil.InFullScan = true;
							fil.FirstFileSector = lfi.SectorNumber;
							fil.Size = (long)lfi.Size;
							fil.SignatureID = lfi.Signature;
							drvExplorer.FullElements.Add(fil.FileReference, fil);
						}
					}
					frmMain.myForm.btnNext.Enabled = true;
					frmMain.myForm.btnBack.Enabled = true;
					frmMain.wizard.fullscanStep.btnStart.Enabled = false;
					frmMain.wizard.fullscanStep.btnStop.Enabled = false;
					drvExplorer.visibleVariant = FileRecoveryWizard.Controls.ucDriveExplorer.VisibleVariant.Type;
					drvExplorer.CreateTreeFullinThread();
					drvExplorer.CreateTreeFormAlways();
					drvExplorer.IsFullScan = true;
					System.GC.Collect();
					frmMain.wizard.Step++;
				}
			}
		}
		public void StopScan() {
			frmMain.myForm.mylog.CreateMessage(FileRecoveryWizard.Classes.Constants.FullScan_Interrupt, FileRecoveryWizard.Classes.Log.LogType.warning);
			drvExplorer.FS_total.StopFullScan();
		}
		public void FullScanDispose() {
			if (worker != null) {
				frmMain.myForm.mylog.CreateMessage(FileRecoveryWizard.Classes.Constants.FullScan_Interrupt, FileRecoveryWizard.Classes.Log.LogType.warning);
				stop = true;
				worker.Abort();
			}
			System.GC.Collect();
		}
		private void fullscan_DoWork() {
			try {
				if (fs is FileRescueLib.UnknownFS) {
					fs.BeginFullScan(new TestEDT.FullScan.FSSettings() {
						FirstDataSector = 0,
						SectorsInCluster = 8,
						Size = (ulong)fs.Length,
						SectorSize = 2048
					});
				}
				else {
					fs.BeginFullScan();
				}
			}
			catch (System.Exception ex) {
				if (!stop) frmMain.myForm.mylog.CreateMessage(ex.ToString(), FileRecoveryWizard.Classes.Log.LogType.error);
				error = true;
				IsProgress = false;
				fullscan_RunWorkerCompleted_proc();
			}
		}
		private void ucFullScan_Load(object sender, System.EventArgs e) {
			CreateMap();
		}
		void btn_Disposed(object sender, System.EventArgs e) {
			this.FullScanDispose();
		}
		void drvExplorer_drvExplorerClose(object sender, System.EventArgs e) {
			IsProgress = false;
		}
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent() {
			this.panel1 = new System.Windows.Forms.Panel();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.lblEntry = new System.Windows.Forms.Label();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.lblBad = new System.Windows.Forms.Label();
			this.pictureBox5 = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.lblCursorInf = new System.Windows.Forms.Label();
			this.lblInfo = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.panelsep = new System.Windows.Forms.Panel();
			this.progress = new System.Windows.Forms.ProgressBar();
			this.lblProgress = new System.Windows.Forms.Label();
			this.panelMap = new FlickerFreePanel();
			this.sep = new System.Windows.Forms.Label();
			this.scrollBar = new System.Windows.Forms.VScrollBar();
			this.panel2 = new System.Windows.Forms.Panel();
			this.driveLabel = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			this.panel1.Controls.Add(this.pictureBox4);
			this.panel1.Controls.Add(this.lblEntry);
			this.panel1.Controls.Add(this.pictureBox2);
			this.panel1.Controls.Add(this.lblBad);
			this.panel1.Controls.Add(this.pictureBox5);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 422);
			this.panel1.Name = "panel1";
			this.panel1.Padding = new System.Windows.Forms.Padding(5);
			this.panel1.Size = new System.Drawing.Size(974, 24);
			this.panel1.TabIndex = 0;
			this.pictureBox4.Dock = System.Windows.Forms.DockStyle.Right;
			this.pictureBox4.Image = global::FileRecoveryWizard.Properties.Resources.full_thumb;
			this.pictureBox4.Location = new System.Drawing.Point(645, 5);
			this.pictureBox4.Name = "pictureBox4";
			this.pictureBox4.Size = new System.Drawing.Size(10, 14);
			this.pictureBox4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox4.TabIndex = 7;
			this.pictureBox4.TabStop = false;
			this.lblEntry.AutoSize = true;
			this.lblEntry.Dock = System.Windows.Forms.DockStyle.Right;
			this.lblEntry.Location = new System.Drawing.Point(655, 5);
			this.lblEntry.Name = "lblEntry";
			this.lblEntry.Padding = new System.Windows.Forms.Padding(0, 0, 5, 0);
			this.lblEntry.Size = new System.Drawing.Size(127, 13);
			this.lblEntry.TabIndex = 8;
			this.lblEntry.Text = "Files of Known Types 0 |";
			this.pictureBox2.Dock = System.Windows.Forms.DockStyle.Right;
			this.pictureBox2.Image = global::FileRecoveryWizard.Properties.Resources.error_thumb2;
			this.pictureBox2.Location = new System.Drawing.Point(782, 5);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(10, 14);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox2.TabIndex = 5;
			this.pictureBox2.TabStop = false;
			this.lblBad.AutoSize = true;
			this.lblBad.Dock = System.Windows.Forms.DockStyle.Right;
			this.lblBad.Location = new System.Drawing.Point(792, 5);
			this.lblBad.Name = "lblBad";
			this.lblBad.Padding = new System.Windows.Forms.Padding(0, 0, 5, 0);
			this.lblBad.Size = new System.Drawing.Size(87, 13);
			this.lblBad.TabIndex = 4;
			this.lblBad.Text = "Bad Sectors  0 |";
			this.pictureBox5.Dock = System.Windows.Forms.DockStyle.Right;
			this.pictureBox5.Image = global::FileRecoveryWizard.Properties.Resources.partition_thumb;
			this.pictureBox5.Location = new System.Drawing.Point(879, 5);
			this.pictureBox5.Name = "pictureBox5";
			this.pictureBox5.Size = new System.Drawing.Size(10, 14);
			this.pictureBox5.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox5.TabIndex = 13;
			this.pictureBox5.TabStop = false;
			this.label1.AutoSize = true;
			this.label1.Dock = System.Windows.Forms.DockStyle.Right;
			this.label1.Location = new System.Drawing.Point(889, 5);
			this.label1.Name = "label1";
			this.label1.Padding = new System.Windows.Forms.Padding(0, 0, 5, 0);
			this.label1.Size = new System.Drawing.Size(80, 13);
			this.label1.TabIndex = 12;
			this.label1.Text = "Partition Table";
			this.lblCursorInf.AutoSize = true;
			this.lblCursorInf.BackColor = System.Drawing.Color.Yellow;
			this.lblCursorInf.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblCursorInf.Dock = System.Windows.Forms.DockStyle.Left;
			this.lblCursorInf.ForeColor = System.Drawing.Color.Black;
			this.lblCursorInf.Location = new System.Drawing.Point(335, 5);
			this.lblCursorInf.Name = "lblCursorInf";
			this.lblCursorInf.Size = new System.Drawing.Size(148, 15);
			this.lblCursorInf.TabIndex = 11;
			this.lblCursorInf.Text = "Selected Block: {0}, Files: {1}";
			this.lblCursorInf.Visible = false;
			this.lblInfo.AutoSize = true;
			this.lblInfo.Dock = System.Windows.Forms.DockStyle.Left;
			this.lblInfo.Location = new System.Drawing.Point(217, 5);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Padding = new System.Windows.Forms.Padding(0, 0, 5, 0);
			this.lblInfo.Size = new System.Drawing.Size(118, 13);
			this.lblInfo.TabIndex = 0;
			this.lblInfo.Text = "Block 0 of 0 (0 Sector)";
			this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Left;
			this.pictureBox1.Image = global::FileRecoveryWizard.Properties.Resources.ok_thumb;
			this.pictureBox1.Location = new System.Drawing.Point(207, 5);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(10, 14);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox1.TabIndex = 2;
			this.pictureBox1.TabStop = false;
			this.panelsep.Dock = System.Windows.Forms.DockStyle.Left;
			this.panelsep.Location = new System.Drawing.Point(202, 5);
			this.panelsep.Name = "panelsep";
			this.panelsep.Size = new System.Drawing.Size(5, 14);
			this.panelsep.TabIndex = 10;
			this.progress.Dock = System.Windows.Forms.DockStyle.Left;
			this.progress.Location = new System.Drawing.Point(102, 5);
			this.progress.Name = "progress";
			this.progress.Size = new System.Drawing.Size(100, 14);
			this.progress.TabIndex = 9;
			this.lblProgress.AutoSize = true;
			this.lblProgress.Dock = System.Windows.Forms.DockStyle.Left;
			this.lblProgress.Location = new System.Drawing.Point(5, 5);
			this.lblProgress.Name = "lblProgress";
			this.lblProgress.Padding = new System.Windows.Forms.Padding(0, 0, 5, 0);
			this.lblProgress.Size = new System.Drawing.Size(97, 13);
			this.lblProgress.TabIndex = 14;
			this.lblProgress.Text = "Scan progress 0%";
			this.panelMap.BackColor = System.Drawing.Color.WhiteSmoke;
			this.panelMap.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelMap.Location = new System.Drawing.Point(0, 26);
			this.panelMap.Name = "panelMap";
			this.panelMap.Size = new System.Drawing.Size(957, 394);
			this.panelMap.TabIndex = 1;
			this.panelMap.TabStop = true;
			this.panelMap.SizeChanged += new System.EventHandler(this.panelMap_SizeChanged);
			this.panelMap.TabStopChanged += new System.EventHandler(this.panelMap_TabStopChanged);
			this.panelMap.Click += new System.EventHandler(this.panelMap_Click);
			this.panelMap.Paint += new System.Windows.Forms.PaintEventHandler(this.panelMap_Paint);
			this.panelMap.MouseClick += new System.Windows.Forms.MouseEventHandler(this.panelMap_MouseClick);
			this.panelMap.MouseEnter += new System.EventHandler(this.panelMap_MouseEnter);
			this.panelMap.MouseLeave += new System.EventHandler(this.panelMap_MouseLeave);
			this.panelMap.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelMap_MouseMove);
			this.sep.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.sep.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.sep.Location = new System.Drawing.Point(0, 420);
			this.sep.Name = "sep";
			this.sep.Size = new System.Drawing.Size(974, 2);
			this.sep.TabIndex = 2;
			this.scrollBar.Dock = System.Windows.Forms.DockStyle.Right;
			this.scrollBar.LargeChange = 1;
			this.scrollBar.Location = new System.Drawing.Point(957, 26);
			this.scrollBar.Name = "scrollBar";
			this.scrollBar.Size = new System.Drawing.Size(17, 394);
			this.scrollBar.TabIndex = 3;
			this.scrollBar.ValueChanged += new System.EventHandler(this.scrollBar_ValueChanged);
			this.panel2.Controls.Add(this.lblCursorInf);
			this.panel2.Controls.Add(this.lblInfo);
			this.panel2.Controls.Add(this.pictureBox1);
			this.panel2.Controls.Add(this.panelsep);
			this.panel2.Controls.Add(this.progress);
			this.panel2.Controls.Add(this.lblProgress);
			this.panel2.Controls.Add(this.driveLabel);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Padding = new System.Windows.Forms.Padding(5);
			this.panel2.Size = new System.Drawing.Size(974, 24);
			this.panel2.TabIndex = 4;
			this.driveLabel.AutoSize = true;
			this.driveLabel.Dock = System.Windows.Forms.DockStyle.Left;
			this.driveLabel.Location = new System.Drawing.Point(5, 5);
			this.driveLabel.Name = "driveLabel";
			this.driveLabel.Size = new System.Drawing.Size(0, 13);
			this.driveLabel.TabIndex = 15;
			this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label2.Dock = System.Windows.Forms.DockStyle.Top;
			this.label2.Location = new System.Drawing.Point(0, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(974, 2);
			this.label2.TabIndex = 5;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Controls.Add(this.panelMap);
			this.Controls.Add(this.scrollBar);
			this.Controls.Add(this.sep);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.panel2);
			this.Name = "ucFullScan";
			this.Size = new System.Drawing.Size(974, 446);
			this.Load += new System.EventHandler(this.ucFullScan_Load);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
