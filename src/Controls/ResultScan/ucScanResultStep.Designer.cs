namespace FileRecoveryWizard.Controls.ResultScan
{
    partial class ucScanResultStep
    {
        public ucDriveExplorer ucDriveExplorer1;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ucDriveExplorer1 = new ucDriveExplorer();
            this.SuspendLayout();
            // 
            // ucDriveExplorer1
            // 
            this.ucDriveExplorer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucDriveExplorer1.IsFullScan = false;
            this.ucDriveExplorer1.Location = new System.Drawing.Point(11, 0);
            this.ucDriveExplorer1.Name = "ucDriveExplorer1";
            this.ucDriveExplorer1.ShowDriveHex = false;
            this.ucDriveExplorer1.ShowHexFile = false;
            this.ucDriveExplorer1.ShowPreview = true;
            this.ucDriveExplorer1.ShowProperty = false;
            this.ucDriveExplorer1.ShowStatisticDrive = false;
            this.ucDriveExplorer1.Size = new System.Drawing.Size(817, 504);
            this.ucDriveExplorer1.TabIndex = 0;
            // 
            // ucScanResultStep
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ucDriveExplorer1);
            this.Name = "ucScanResultStep";
            this.Padding = new System.Windows.Forms.Padding(11, 0, 11, 0);
            this.Size = new System.Drawing.Size(839, 504);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
