namespace FileRecoveryWizard.Controls.ucDrives
{
    partial class ucDrives
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pnlRight = new FlickerFreePanel();
            this.treeDrives = new _explorer.Tree.TreeViewAdv();
            this.treeColumnName = new _explorer.Tree.TreeColumn();
            this.treeColumnLabel = new _explorer.Tree.TreeColumn();
            this.clmFileSystem = new _explorer.Tree.TreeColumn();
            this.treeColumnStart = new _explorer.Tree.TreeColumn();
            this.treeColumnSize = new _explorer.Tree.TreeColumn();
            this.driveMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.loadDriveImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.miRemoveDriveImage = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.rescanDrivesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.nodeIcon1 = new _explorer.Tree.NodeControls.NodeIcon();
            this.nodeTextBox1 = new _explorer.Tree.NodeControls.NodeTextBox();
            this.nodeTextBox2 = new _explorer.Tree.NodeControls.NodeTextBox();
            this.nodeTextBox3 = new _explorer.Tree.NodeControls.NodeTextBox();
            this.nodeTextBox4 = new _explorer.Tree.NodeControls.NodeTextBox();
            this.nodeTextBox5 = new _explorer.Tree.NodeControls.NodeTextBox();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.panelCenter = new System.Windows.Forms.Panel();
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.labWait = new System.Windows.Forms.Label();
            this.lblTop = new System.Windows.Forms.Label();
            this.driveMenuStrip.SuspendLayout();
            this.panelCenter.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlRight
            // 
            this.pnlRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlRight.Location = new System.Drawing.Point(309, 0);
            this.pnlRight.Name = "pnlRight";
            this.pnlRight.Size = new System.Drawing.Size(507, 397);
            this.pnlRight.TabIndex = 5;
            // 
            // treeDrives
            // 
            this.treeDrives.BackColor = System.Drawing.SystemColors.Window;
            this.treeDrives.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.treeDrives.Columns.Add(this.treeColumnName);
            this.treeDrives.Columns.Add(this.treeColumnLabel);
            this.treeDrives.Columns.Add(this.clmFileSystem);
            this.treeDrives.Columns.Add(this.treeColumnStart);
            this.treeDrives.Columns.Add(this.treeColumnSize);
            this.treeDrives.ContextMenuStrip = this.driveMenuStrip;
            this.treeDrives.DefaultToolTipProvider = null;
            this.treeDrives.Dock = System.Windows.Forms.DockStyle.Left;
            this.treeDrives.DragDropMarkColor = System.Drawing.Color.Black;
            this.treeDrives.FullRowSelect = true;
            this.treeDrives.GridLineStyle = _explorer.Tree.GridLineStyle.HorizontalAndVertical;
            this.treeDrives.LineColor = System.Drawing.SystemColors.ControlDark;
            this.treeDrives.Location = new System.Drawing.Point(0, 0);
            this.treeDrives.Model = null;
            this.treeDrives.Name = "treeDrives";
            this.treeDrives.NodeControls.Add(this.nodeIcon1);
            this.treeDrives.NodeControls.Add(this.nodeTextBox1);
            this.treeDrives.NodeControls.Add(this.nodeTextBox2);
            this.treeDrives.NodeControls.Add(this.nodeTextBox3);
            this.treeDrives.NodeControls.Add(this.nodeTextBox4);
            this.treeDrives.NodeControls.Add(this.nodeTextBox5);
            this.treeDrives.RowHeight = 17;
            this.treeDrives.SelectedNode = null;
            this.treeDrives.ShowNodeToolTips = true;
            this.treeDrives.Size = new System.Drawing.Size(305, 397);
            this.treeDrives.TabIndex = 8;
            this.treeDrives.Text = "treeViewAdv1";
            this.treeDrives.UseColumns = true;
            this.treeDrives.SelectionChanged += new System.EventHandler(this.treeDrives_SelectionChanged);
            this.treeDrives.Leave += new System.EventHandler(this.treeDrives_Leave);
            // 
            // treeColumnName
            // 
            this.treeColumnName.Header = "Name";
            this.treeColumnName.MinColumnWidth = 150;
            this.treeColumnName.SortOrder = System.Windows.Forms.SortOrder.None;
            this.treeColumnName.TooltipText = null;
            this.treeColumnName.Width = 200;
            // 
            // treeColumnLabel
            // 
            this.treeColumnLabel.Header = "Label";
            this.treeColumnLabel.SortOrder = System.Windows.Forms.SortOrder.None;
            this.treeColumnLabel.TooltipText = null;
            // 
            // clmFileSystem
            // 
            this.clmFileSystem.Header = "FS";
            this.clmFileSystem.SortOrder = System.Windows.Forms.SortOrder.None;
            this.clmFileSystem.TooltipText = null;
            // 
            // treeColumnStart
            // 
            this.treeColumnStart.Header = "Start";
            this.treeColumnStart.SortOrder = System.Windows.Forms.SortOrder.None;
            this.treeColumnStart.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.treeColumnStart.TooltipText = null;
            this.treeColumnStart.Width = 70;
            // 
            // treeColumnSize
            // 
            this.treeColumnSize.Header = "Size";
            this.treeColumnSize.SortOrder = System.Windows.Forms.SortOrder.None;
            this.treeColumnSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.treeColumnSize.TooltipText = null;
            this.treeColumnSize.Width = 70;
            // 
            // driveMenuStrip
            // 
            this.driveMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.loadDriveImageToolStripMenuItem,
            this.miRemoveDriveImage,
            this.toolStripMenuItem2,
            this.rescanDrivesToolStripMenuItem});
            this.driveMenuStrip.Name = "driveMenuStrip";
            this.driveMenuStrip.Size = new System.Drawing.Size(184, 76);
            this.driveMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.driveMenuStrip_Opening);
            // 
            // loadDriveImageToolStripMenuItem
            // 
            this.loadDriveImageToolStripMenuItem.Name = "loadDriveImageToolStripMenuItem";
            this.loadDriveImageToolStripMenuItem.Size = new System.Drawing.Size(183, 22);
            this.loadDriveImageToolStripMenuItem.Text = "Load Drive Image...";
            this.loadDriveImageToolStripMenuItem.Click += new System.EventHandler(this.loadDriveImageToolStripMenuItem_Click);
            // 
            // miRemoveDriveImage
            // 
            this.miRemoveDriveImage.Name = "miRemoveDriveImage";
            this.miRemoveDriveImage.Size = new System.Drawing.Size(183, 22);
            this.miRemoveDriveImage.Text = "Remove Drive Image";
            this.miRemoveDriveImage.Click += new System.EventHandler(this.miRemoveDriveImage_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(180, 6);
            // 
            // rescanDrivesToolStripMenuItem
            // 
            this.rescanDrivesToolStripMenuItem.Name = "rescanDrivesToolStripMenuItem";
            this.rescanDrivesToolStripMenuItem.Size = new System.Drawing.Size(183, 22);
            this.rescanDrivesToolStripMenuItem.Text = "Rescan Drives";
            this.rescanDrivesToolStripMenuItem.Click += new System.EventHandler(this.rescanDrivesToolStripMenuItem_Click);
            // 
            // nodeIcon1
            // 
            this.nodeIcon1.DataPropertyName = "Image";
            this.nodeIcon1.LeftMargin = 1;
            this.nodeIcon1.ParentColumn = this.treeColumnName;
            this.nodeIcon1.ScaleMode = _explorer.Tree.ImageScaleMode.Clip;
            // 
            // nodeTextBox1
            // 
            this.nodeTextBox1.DataPropertyName = "Text";
            this.nodeTextBox1.IncrementalSearchEnabled = true;
            this.nodeTextBox1.LeftMargin = 3;
            this.nodeTextBox1.ParentColumn = this.treeColumnName;
            this.nodeTextBox1.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
            // 
            // nodeTextBox2
            // 
            this.nodeTextBox2.DataPropertyName = "Size";
            this.nodeTextBox2.IncrementalSearchEnabled = true;
            this.nodeTextBox2.LeftMargin = 3;
            this.nodeTextBox2.ParentColumn = this.treeColumnSize;
            this.nodeTextBox2.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.nodeTextBox2.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
            // 
            // nodeTextBox3
            // 
            this.nodeTextBox3.DataPropertyName = "Label";
            this.nodeTextBox3.IncrementalSearchEnabled = true;
            this.nodeTextBox3.LeftMargin = 3;
            this.nodeTextBox3.ParentColumn = this.treeColumnLabel;
            this.nodeTextBox3.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
            // 
            // nodeTextBox4
            // 
            this.nodeTextBox4.DataPropertyName = "Start";
            this.nodeTextBox4.IncrementalSearchEnabled = true;
            this.nodeTextBox4.LeftMargin = 3;
            this.nodeTextBox4.ParentColumn = this.treeColumnStart;
            this.nodeTextBox4.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.nodeTextBox4.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
            // 
            // nodeTextBox5
            // 
            this.nodeTextBox5.DataPropertyName = "FS";
            this.nodeTextBox5.IncrementalSearchEnabled = true;
            this.nodeTextBox5.LeftMargin = 3;
            this.nodeTextBox5.ParentColumn = this.clmFileSystem;
            this.nodeTextBox5.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
            // 
            // progressBar
            // 
            this.progressBar.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.progressBar.Location = new System.Drawing.Point(224, 175);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(397, 23);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 0;
            // 
            // panelCenter
            // 
            this.panelCenter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelCenter.Controls.Add(this.pnlRight);
            this.panelCenter.Controls.Add(this.splitter2);
            this.panelCenter.Controls.Add(this.treeDrives);
            this.panelCenter.Location = new System.Drawing.Point(11, 16);
            this.panelCenter.Name = "panelCenter";
            this.panelCenter.Size = new System.Drawing.Size(816, 397);
            this.panelCenter.TabIndex = 9;
            // 
            // splitter2
            // 
            this.splitter2.BackColor = System.Drawing.SystemColors.Control;
            this.splitter2.Location = new System.Drawing.Point(305, 0);
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new System.Drawing.Size(4, 397);
            this.splitter2.TabIndex = 9;
            this.splitter2.TabStop = false;
            // 
            // labWait
            // 
            this.labWait.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.labWait.Location = new System.Drawing.Point(221, 159);
            this.labWait.Name = "labWait";
            this.labWait.Size = new System.Drawing.Size(400, 13);
            this.labWait.TabIndex = 10;
            this.labWait.Text = "Please wait... Scanning drives...";
            this.labWait.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblTop
            // 
            this.lblTop.AutoSize = true;
            this.lblTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblTop.Location = new System.Drawing.Point(11, 0);
            this.lblTop.Name = "lblTop";
            this.lblTop.Size = new System.Drawing.Size(332, 13);
            this.lblTop.TabIndex = 11;
            this.lblTop.Text = "Select the drive letter of your card reader, digital device or hard drive:";
            // 
            // ucDrives
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblTop);
            this.Controls.Add(this.panelCenter);
            this.Controls.Add(this.labWait);
            this.Controls.Add(this.progressBar);
            this.Name = "ucDrives";
            this.Padding = new System.Windows.Forms.Padding(11, 0, 11, 0);
            this.Size = new System.Drawing.Size(838, 413);
            this.driveMenuStrip.ResumeLayout(false);
            this.panelCenter.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public FlickerFreePanel pnlRight;
        private _explorer.Tree.TreeColumn treeColumnName;
        private _explorer.Tree.TreeColumn treeColumnSize;
        public _explorer.Tree.NodeControls.NodeIcon nodeIcon1;
        private _explorer.Tree.NodeControls.NodeTextBox nodeTextBox1;
        private _explorer.Tree.NodeControls.NodeTextBox nodeTextBox2;
        public _explorer.Tree.TreeViewAdv treeDrives;
        private System.Windows.Forms.ContextMenuStrip driveMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem loadDriveImageToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem rescanDrivesToolStripMenuItem;
        private _explorer.Tree.TreeColumn treeColumnLabel;
        private _explorer.Tree.TreeColumn treeColumnStart;
        private _explorer.Tree.NodeControls.NodeTextBox nodeTextBox3;
        private _explorer.Tree.NodeControls.NodeTextBox nodeTextBox4;
        private System.Windows.Forms.ToolStripMenuItem miRemoveDriveImage;
        private _explorer.Tree.TreeColumn clmFileSystem;
        private _explorer.Tree.NodeControls.NodeTextBox nodeTextBox5;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Panel panelCenter;
        private System.Windows.Forms.Splitter splitter2;
        private System.Windows.Forms.Label labWait;
        private System.Windows.Forms.Label lblTop;
    }
}
