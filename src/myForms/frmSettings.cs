using System;
using System.Drawing;
using System.Windows.Forms;
using FileRecoveryWizard.Classes;

namespace FileRecoveryWizard.myForms
{
    /// <summary>
    /// The settings dialog: the scan-abort confirmation and the temp folder. OK stores and saves,
    /// Cancel discards.
    /// </summary>
    public class frmSettings : Form
    {
        public TabControl tcSettings;
        public TabPage tabGeneral;
        public TabPage tabTryOpen;
        public CheckBox chkConfirmScanAbort;
        public TextBox tbTempFolder;
        public Button btnBrowseTemp;
        public Button btnOK;
        public Button btnCancel;

        public frmSettings()
        {
            Text = "Settings";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(460, 230);

            tcSettings = new TabControl();
            tcSettings.Name = "tcSettings";
            tcSettings.Location = new Point(8, 8);
            tcSettings.Size = new Size(444, 175);
            tcSettings.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;

            tabGeneral = new TabPage("General");
            tabGeneral.Name = "tabGeneral";
            chkConfirmScanAbort = new CheckBox();
            chkConfirmScanAbort.Name = "chkConfirmScanAbort";
            chkConfirmScanAbort.Text = Constants.Settings_tb1;
            chkConfirmScanAbort.Location = new Point(12, 16);
            chkConfirmScanAbort.Size = new Size(400, 22);
            chkConfirmScanAbort.Checked = Settings.settings.ConfirmScanAbort;
            tabGeneral.Controls.Add(chkConfirmScanAbort);

            tabTryOpen = new TabPage("Temporary folder");
            tabTryOpen.Name = "tabTryOpen";
            Label lblTemp = new Label();
            lblTemp.Text = "Folder for files opened for preview:";
            lblTemp.Location = new Point(12, 16);
            lblTemp.Size = new Size(400, 18);
            tbTempFolder = new TextBox();
            tbTempFolder.Name = "tbTempFolder";
            tbTempFolder.Location = new Point(12, 38);
            tbTempFolder.Size = new Size(310, 20);
            tbTempFolder.Text = Settings.settings.TempFolder;
            btnBrowseTemp = new Button();
            btnBrowseTemp.Name = "btnBrowseTemp";
            btnBrowseTemp.Text = Constants.BROWSE_BUTTON_TEXT;
            btnBrowseTemp.Location = new Point(328, 36);
            btnBrowseTemp.Size = new Size(95, 24);
            btnBrowseTemp.Click += new EventHandler(btnBrowseTemp_Click);
            tabTryOpen.Controls.Add(lblTemp);
            tabTryOpen.Controls.Add(tbTempFolder);
            tabTryOpen.Controls.Add(btnBrowseTemp);

            tcSettings.TabPages.Add(tabGeneral);
            tcSettings.TabPages.Add(tabTryOpen);

            btnOK = new Button();
            btnOK.Name = "btnOK";
            btnOK.Text = "OK";
            btnOK.Location = new Point(276, 193);
            btnOK.Size = new Size(85, 27);
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.Click += new EventHandler(btnOK_Click);

            btnCancel = new Button();
            btnCancel.Name = "btnCancel";
            btnCancel.Text = "Cancel";
            btnCancel.Location = new Point(367, 193);
            btnCancel.Size = new Size(85, 27);
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;

            Controls.Add(tcSettings);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        private void btnBrowseTemp_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog d = new FolderBrowserDialog();
            d.SelectedPath = tbTempFolder.Text;
            if (d.ShowDialog(this) != DialogResult.OK) return;
            tbTempFolder.Text = d.SelectedPath;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Settings.settings.ConfirmScanAbort = chkConfirmScanAbort.Checked;
            if (tbTempFolder.Text.Trim() != "")
                Settings.settings.TempFolder = tbTempFolder.Text.Trim();
            Settings.Save();
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
