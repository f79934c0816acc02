/*
 * Offers registration in a fixed dialog: a notice, a key box and Register and Continue buttons
 * placed at set coordinates. Register accepts the key only when WelteTor.getHash passes it; then
 * the key is stored and saved, the status becomes ok, the main window is told, and the dialog
 * closes with OK. Continue closes with Cancel and changes nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FileRecoveryWizard.myForms;

namespace FileRecoveryWizard.Registration
{
    /// <summary>
    /// Shown at start for an unregistered copy: the notice, a key box and Continue.
    /// </summary>
    public class Trial : Form
    {
        public TextBox tbKey;
        public Button btnRegister;
        public Button btnContinue;

        public Trial()
        {
            Text = "File Recovery Wizard - Unregistered copy";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 170);

            Label lblNotice = new Label();
            lblNotice.Location = new Point(12, 12);
            lblNotice.Size = new Size(396, 48);
            lblNotice.Text = "This copy of File Recovery Wizard is not registered.\r\n"
                + "Enter your registration key and click Register, or click Continue to go on with the trial version.";

            Label lblKey = new Label();
            lblKey.Location = new Point(12, 70);
            lblKey.Size = new Size(110, 20);
            lblKey.Text = "Registration key:";

            tbKey = new TextBox();
            tbKey.Name = "tbKey";
            tbKey.Location = new Point(125, 67);
            tbKey.Size = new Size(283, 20);

            btnRegister = NewButton("btnRegister", "&Register", 212, btnRegister_Click);
            btnContinue = NewButton("btnContinue", "&Continue", 313, btnContinue_Click);

            Controls.Add(lblNotice);
            Controls.Add(lblKey);
            Controls.Add(tbKey);
            Controls.Add(btnRegister);
            Controls.Add(btnContinue);
            // Enter triggers Register and Escape triggers Continue, so both keys go through the
            // same handlers as the buttons.
            AcceptButton = btnRegister;
            CancelButton = btnContinue;
        }

        /// <summary>
        /// A button of the dialog's bottom row at x.
        /// </summary>
        private static Button NewButton(string name, string text, int x, EventHandler click)
        {
            Button b = new Button();
            b.Name = name;
            b.Text = text;
            b.Location = new Point(x, 128);
            b.Size = new Size(95, 27);
            b.Click += click;
            return b;
        }

        private void btnRegister_Click(object sender, EventArgs e)
        {
            if (!new WelteTor().getHash(tbKey.Text))
            {
                MessageBox.Show(this, "The key is not valid.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Settings.settings is not null here because Load at start always leaves it set; Save
            // writes the key to settings.xml.
            Settings.settings.RegKey = tbKey.Text.Trim();
            Settings.Save();
            Settings.DemoN = Settings.RegStatus.ok;
            // The main window may not exist yet, so RegOk is called only when myForm is set; it
            // hides the trial label.
            if (frmMain.myForm != null)
                frmMain.myForm.RegOk();
            // Setting DialogResult lets a ShowDialog caller tell registration from Continue, which
            // returns Cancel.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnContinue_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
