/*
 * Wizard page where the user picks the folder that recovered files are saved to, along with
 * list-view options and a read-only temp folder box. Values are loaded from Settings.settings in
 * the constructor and in Init, and each checkbox handler writes its change straight back.
 * DetectFolder commits the folder to settings, warns when its drive part matches the drive being
 * scanned, and creates the folder if it is missing. Editing the folder box turns the main form's
 * Next button on or off.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;

using FileRecoveryWizard;
using FileRecoveryWizard.Classes;
using FileRecoveryWizard.myForms;
using FileRecoveryWizard.Properties;
using FileRescueLib;

namespace FileRecoveryWizard.Controls.TargetFolder
{
    public class ucTargetFolder : UserControl
    {
        /// <summary>
        /// InitializeComponent has already subscribed tbFolder_TextChanged, so assigning a
        /// non-empty saved path below fires that handler; frmMain.myForm must therefore exist
        /// before this control is built.
        /// </summary>
        public ucTargetFolder()
        {
            InitializeComponent();
            Dock = DockStyle.Fill;
            lblTop.Text = Constants.TARGET_FOLDER_TOP_TEXT;
            btnBrowse.Text = Constants.BROWSE_BUTTON_TEXT;
            btnBrowse.Click += new EventHandler(btnBrowse_Click);
            lblHint.Text = Constants.TARGET_FOLDER_HINT;
            chkFolderStructure.Text = Constants.TARGET_FOLDER_CHECK;
            tbFolder.Text = ConfirmPath(Settings.settings.RecoveryPath);
            chkFolderStructure.Checked = Settings.settings.KeepFolderStructure;
            chkEmpty.Text = Constants.stepPreset_ShowEmpty;
            chkExists.Text = Constants.stepPreset_ShowExists;
            lblViewOptions.Text = Constants.stepPreset_lblViewOptions;
            lblTempFolder.Text = Constants.stepPreset_lblTempFolder;
            chkDeleted.Text = Constants.stepPreset_chkDeleted;
            btnSetting.Text = Constants.stepPreset_btnSettings;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {

            FolderBrowserDialog d = new FolderBrowserDialog();
            d.SelectedPath = tbFolder.Text;
            // On Cancel the box keeps its text; otherwise the chosen path gets a trailing
            // separator added.
            if (d.ShowDialog(frmMain.myForm) == DialogResult.Cancel) return;

            tbFolder.Text = ConfirmPath(d.SelectedPath);
        }

        /// <summary>
        /// Appends one directory separator when it is missing. D:\Out becomes D:\Out\, and D:\Out\
        /// is returned unchanged. An empty string stays empty, which keeps Next disabled.
        /// </summary>
        private String ConfirmPath(String path)
        {
            if (path.Length > 0 && path[path.Length - 1] != Path.DirectorySeparatorChar)   
            {
                path += Path.DirectorySeparatorChar;
            }
            return path;
        }

        /// <summary>
        /// Returns the text before the first backslash, lowercased, so D:\Out\ gives d:. A path
        /// starting with a backslash yields an empty string, which DetectFolder treats as having no
        /// drive.
        /// </summary>
        private String GetDriveFromPath(String path)
        {
            if (path == String.Empty) return "";
            return path.Split('\\')[0].ToLower();
        }

        /// <summary>
        /// Saves the typed folder into settings and returns true only when the wizard may proceed.
        /// Order matters: the same-disk warning is shown before any existence check or folder
        /// creation; a folder confirmed there is then checked and created like any other.
        /// </summary>
        public bool DetectFolder()
        {
            // Settings are written before any check, so they keep the typed folder even when this
            // method returns false.
            Settings.settings.RecoveryPath = ConfirmPath(tbFolder.Text);
            Settings.settings.KeepFolderStructure = chkFolderStructure.Checked;

            String drive = GetDriveFromPath(Settings.settings.RecoveryPath); 

            if (drive == String.Empty)
            {
                return false;
            }
            else if (Settings.SelectedDrive.Name.ToLower() == drive && MessageBox.Show(frmMain.myForm, Constants.TARGET_FOLDER_SAMEDISK, Constants.TARGET_FOLDER_SAMEDISK_TITLE, MessageBoxButtons.OKCancel) == DialogResult.Cancel)
            {
                // The same-disk prompt appears only when the selected drive's lowercased name
                // exactly equals the drive part. Choosing OK there falls through to the existence
                // check.
                return false;
            }
            else if (Directory.Exists(Settings.settings.RecoveryPath)) return true;
            else
            {
                try
                {
                    // A missing folder is created together with any missing parents. A null result
                    // or any exception shows the same error naming the path and keeps the wizard
                    // on this page.
                    if (Directory.CreateDirectory(Settings.settings.RecoveryPath) == null)
                    {
                        MessageBox.Show(frmMain.myForm, string.Format(Constants.RECOVERY_FOLDER_ERROR, Settings.settings.RecoveryPath), Constants.RECOVERY_FOLDER_ERROR_TITLE);
                        return false;
                    }
                }
                catch
                {
                    MessageBox.Show(frmMain.myForm, string.Format(Constants.RECOVERY_FOLDER_ERROR, Settings.settings.RecoveryPath), Constants.RECOVERY_FOLDER_ERROR_TITLE);
                    return false;
                }
                
                return true;
            }
        }

        private void tbFolder_TextChanged(object sender, EventArgs e)
        {
            // Only an empty box disables Next; any other text is validated later by DetectFolder.
            frmMain.myForm.btnNext.Enabled = tbFolder.Text != string.Empty;
        }

        public void Init()
        {
            // The checkboxes are worded as hide options, so each one holds the inverse of its Show
            // setting. A change here raises CheckedChanged, whose handler writes the same value
            // back.
            chkEmpty.Checked = !Settings.settings.ShowEmpty;
            chkExists.Checked = !Settings.settings.ShowExists;
            tbTempFolder.Text = Settings.settings.TempFolder;
            chkDeleted.Checked = Settings.settings.CheckDeleted;
        }

        private void chkEmpty_CheckedChanged(object sender, EventArgs e)
        {
             Settings.settings.ShowEmpty = !chkEmpty.Checked;
 
        }

        private void chkExists_CheckedChanged(object sender, EventArgs e)
        {
            Settings.settings.ShowExists = !chkExists.Checked;

        }

        private void chkEmpty_Click(object sender, EventArgs e)
        {
            // Click is raised by user interaction, not by Init setting Checked, so loading
            // settings does not clear the scan-completed flag.
            frmMain.wizard.litescanStep.scanCompleted = false;
        }

        private void chkDeleted_CheckedChanged(object sender, EventArgs e)
        {
            Settings.settings.CheckDeleted = chkDeleted.Checked;
        }

        private void btnSetting_Click(object sender, EventArgs e)
        {
            // After the modal dialog closes, the temp folder box is refreshed from settings. The
            // form is then disposed, because a form shown with ShowDialog is not disposed on
            // close.
            frmSettings frmset = new frmSettings();
            frmset.tcSettings.SelectedTab = frmset.tabTryOpen;

            frmset.ShowDialog(frmMain.myForm);
            tbTempFolder.Text = Settings.settings.TempFolder;
            frmset.Dispose();
        }

        private void btnBrowse_Click_1(object sender, EventArgs e)
        {

        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblTop = new System.Windows.Forms.Label();
            this.tbFolder = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.lblHint = new System.Windows.Forms.Label();
            this.chkFolderStructure = new System.Windows.Forms.CheckBox();
            this.chkDeleted = new System.Windows.Forms.CheckBox();
            this.btnSetting = new System.Windows.Forms.Button();
            this.tbTempFolder = new System.Windows.Forms.TextBox();
            this.lblTempFolder = new System.Windows.Forms.Label();
            this.lblViewOptions = new System.Windows.Forms.Label();
            this.chkEmpty = new System.Windows.Forms.CheckBox();
            this.chkExists = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lblTop
            // 
            this.lblTop.AutoSize = true;
            this.lblTop.Location = new System.Drawing.Point(14, 0);
            this.lblTop.Name = "lblTop";
            this.lblTop.Size = new System.Drawing.Size(274, 13);
            this.lblTop.TabIndex = 0;
            this.lblTop.Text = "The target folder where the recovered files will be saved:";
            // 
            // tbFolder
            // 
            this.tbFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tbFolder.Location = new System.Drawing.Point(36, 24);
            this.tbFolder.Name = "tbFolder";
            this.tbFolder.Size = new System.Drawing.Size(464, 20);
            this.tbFolder.TabIndex = 1;
            this.tbFolder.TextChanged += new System.EventHandler(this.tbFolder_TextChanged);
            // 
            // btnBrowse
            // 
            this.btnBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBrowse.Location = new System.Drawing.Point(506, 22);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(115, 23);
            this.btnBrowse.TabIndex = 2;
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click_1);
            // 
            // lblHint
            // 
            this.lblHint.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblHint.Location = new System.Drawing.Point(36, 48);
            this.lblHint.Name = "lblHint";
            this.lblHint.Size = new System.Drawing.Size(464, 41);
            this.lblHint.TabIndex = 3;
            this.lblHint.Text = "Never save recovered files to the same logical disk where they are recovered from as this may cause unpredictable results and loss of data!";
            // 
            // chkFolderStructure
            // 
            this.chkFolderStructure.AutoSize = true;
            this.chkFolderStructure.Location = new System.Drawing.Point(39, 92);
            this.chkFolderStructure.Name = "chkFolderStructure";
            this.chkFolderStructure.Size = new System.Drawing.Size(142, 17);
            this.chkFolderStructure.TabIndex = 4;
            this.chkFolderStructure.Text = "Keep the folder structure";
            this.chkFolderStructure.UseVisualStyleBackColor = true;
            // 
            // chkDeleted
            // 
            this.chkDeleted.AutoSize = true;
            this.chkDeleted.Location = new System.Drawing.Point(39, 230);
            this.chkDeleted.Name = "chkDeleted";
            this.chkDeleted.Size = new System.Drawing.Size(133, 17);
            this.chkDeleted.TabIndex = 15;
            this.chkDeleted.Text = "Отмечать удалённые";
            this.chkDeleted.UseVisualStyleBackColor = true;
            this.chkDeleted.CheckedChanged += new System.EventHandler(this.chkDeleted_CheckedChanged);
            // 
            // btnSetting
            // 
            this.btnSetting.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSetting.Location = new System.Drawing.Point(506, 293);
            this.btnSetting.Name = "btnSetting";
            this.btnSetting.Size = new System.Drawing.Size(115, 23);
            this.btnSetting.TabIndex = 13;
            this.btnSetting.Text = "&Settings...";
            this.btnSetting.UseVisualStyleBackColor = true;
            this.btnSetting.Click += new System.EventHandler(this.btnSetting_Click);
            // 
            // tbTempFolder
            // 
            this.tbTempFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tbTempFolder.Location = new System.Drawing.Point(39, 295);
            this.tbTempFolder.Name = "tbTempFolder";
            this.tbTempFolder.ReadOnly = true;
            this.tbTempFolder.Size = new System.Drawing.Size(461, 20);
            this.tbTempFolder.TabIndex = 12;
            // 
            // lblTempFolder
            // 
            this.lblTempFolder.AutoSize = true;
            this.lblTempFolder.Location = new System.Drawing.Point(14, 272);
            this.lblTempFolder.Name = "lblTempFolder";
            this.lblTempFolder.Size = new System.Drawing.Size(97, 13);
            this.lblTempFolder.TabIndex = 11;
            this.lblTempFolder.Text = "Временная папка";
            // 
            // lblViewOptions
            // 
            this.lblViewOptions.AutoSize = true;
            this.lblViewOptions.Location = new System.Drawing.Point(14, 160);
            this.lblViewOptions.Name = "lblViewOptions";
            this.lblViewOptions.Size = new System.Drawing.Size(218, 13);
            this.lblViewOptions.TabIndex = 10;
            this.lblViewOptions.Text = "Настройка отображения списков файлов";
            // 
            // chkEmpty
            // 
            this.chkEmpty.AutoSize = true;
            this.chkEmpty.Location = new System.Drawing.Point(39, 207);
            this.chkEmpty.Name = "chkEmpty";
            this.chkEmpty.Size = new System.Drawing.Size(176, 17);
            this.chkEmpty.TabIndex = 9;
            this.chkEmpty.Text = "Не показывать пустые папки";
            this.chkEmpty.UseVisualStyleBackColor = true;
            this.chkEmpty.CheckedChanged += new System.EventHandler(this.chkEmpty_CheckedChanged);
            this.chkEmpty.Click += new System.EventHandler(this.chkEmpty_Click);
            // 
            // chkExists
            // 
            this.chkExists.AutoSize = true;
            this.chkExists.Location = new System.Drawing.Point(39, 184);
            this.chkExists.Name = "chkExists";
            this.chkExists.Size = new System.Drawing.Size(221, 17);
            this.chkExists.TabIndex = 8;
            this.chkExists.Text = "Не показывать существующие файлы";
            this.chkExists.UseVisualStyleBackColor = true;
            this.chkExists.CheckedChanged += new System.EventHandler(this.chkExists_CheckedChanged);
            // 
            // ucTargetFolder
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkDeleted);
            this.Controls.Add(this.btnSetting);
            this.Controls.Add(this.tbTempFolder);
            this.Controls.Add(this.lblTempFolder);
            this.Controls.Add(this.lblViewOptions);
            this.Controls.Add(this.chkEmpty);
            this.Controls.Add(this.chkExists);
            this.Controls.Add(this.chkFolderStructure);
            this.Controls.Add(this.lblHint);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.tbFolder);
            this.Controls.Add(this.lblTop);
            this.Name = "ucTargetFolder";
            this.Padding = new System.Windows.Forms.Padding(11, 0, 11, 0);
            this.Size = new System.Drawing.Size(661, 459);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblTop;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.Label lblHint;
        private System.Windows.Forms.CheckBox chkFolderStructure;
        public System.Windows.Forms.TextBox tbFolder;
        private System.Windows.Forms.CheckBox chkDeleted;
        private System.Windows.Forms.Button btnSetting;
        public System.Windows.Forms.TextBox tbTempFolder;
        private System.Windows.Forms.Label lblTempFolder;
        private System.Windows.Forms.Label lblViewOptions;
        private System.Windows.Forms.CheckBox chkEmpty;
        private System.Windows.Forms.CheckBox chkExists;

    }
}
