/*
 * Shows a modal two-tab dialog that edits two fields of the shared Settings.settings object:
 * whether aborting a scan asks for confirmation, and the folder used for files opened for preview.
 * The constructor builds every control in code and fills it from the current settings. Only the OK
 * handler writes the values back and calls Settings.Save. Cancel just closes the dialog, so the
 * settings stay unchanged.
 */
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
        public TabPage tabTryOpen;
        public CheckBox chkConfirmScanAbort;
        public TextBox tbTempFolder;
        public Button btnOK;

        public frmSettings()
        {
            Text = "Settings";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // The tab control spans y 8 to 183, and the button row at y 193 with height 27 ends at
            // 220, which leaves a 10 px bottom margin.
            ClientSize = new Size(460, 230);

            tcSettings = new TabControl();
            tcSettings.Name = "tcSettings";
            tcSettings.Location = new Point(8, 8);
            tcSettings.Size = new Size(444, 175);
            // The fixed dialog border stops the user from resizing, so this anchoring only matters
            // if the code changes the size.
            tcSettings.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;

            TabPage tabGeneral = new TabPage("General");
            tabGeneral.Name = "tabGeneral";
            chkConfirmScanAbort = new CheckBox();
            chkConfirmScanAbort.Name = "chkConfirmScanAbort";
            chkConfirmScanAbort.Text = Constants.Settings_ConfirmScanAbort;
            chkConfirmScanAbort.Location = new Point(12, 16);
            chkConfirmScanAbort.Size = new Size(400, 22);
            // Values are read once, when the dialog is built, so a dialog instance that is reused
            // shows the settings as they were at construction.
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
            Button btnBrowseTemp = new Button();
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

            // The buttons end at 452 (OK 276+85=361, gap 6, Cancel 367+85=452), which matches the
            // right edge of the tab control (8+444).
            btnOK = NewButton("btnOK", "OK", 276);
            btnOK.Click += new EventHandler(btnOK_Click);
            Button btnCancel = NewButton("btnCancel", "Cancel", 367);
            // This DialogResult closes the dialog with no handler, so nothing is stored or saved.
            btnCancel.DialogResult = DialogResult.Cancel;

            Controls.Add(tcSettings);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            // Because of AcceptButton, Enter runs btnOK_Click and so saves; Esc acts like Cancel.
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        /// <summary>
        /// A button of the dialog's bottom row at x, kept at the bottom right.
        /// </summary>
        private static Button NewButton(string name, string text, int x)
        {
            Button b = new Button();
            b.Name = name;
            b.Text = text;
            b.Location = new Point(x, 193);
            b.Size = new Size(85, 27);
            // Bottom-right anchoring keeps the button's distance to those edges if the form's size
            // changes.
            b.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            return b;
        }

        private void btnBrowseTemp_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog d = new FolderBrowserDialog())
            {
                // The browser starts at whatever the text box holds; cancelling it leaves the text
                // as it was.
                d.SelectedPath = tbTempFolder.Text;
                if (d.ShowDialog(this) == DialogResult.OK)
                    tbTempFolder.Text = d.SelectedPath;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Settings.settings.ConfirmScanAbort = chkConfirmScanAbort.Checked;
            // A blank or whitespace-only entry keeps the previous TempFolder; otherwise the
            // trimmed text is stored, so "  tmp  " becomes "tmp".
            if (tbTempFolder.Text.Trim() != "")
                Settings.settings.TempFolder = tbTempFolder.Text.Trim();
            // Save comes after both fields are set, so one write persists both.
            Settings.Save();
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
