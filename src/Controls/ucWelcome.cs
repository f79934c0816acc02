/*
 * Builds the welcome panel in code: a bold 12-point title docked at the top over a text label that
 * fills the rest, inside 10 pixels of padding.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FileRecoveryWizard.Controls
{
    /// <summary>
    /// Shown on the drive page while no drive is selected.
    /// </summary>
    public class ucWelcome : UserControl
    {
        public ucWelcome()
        {
            Label lblTitle = new Label();
            lblTitle.Text = "Welcome to the File Recovery Wizard";
            lblTitle.Font = new Font(Font.FontFamily, 12F, FontStyle.Bold);
            lblTitle.Dock = DockStyle.Top;
            lblTitle.Height = 32;

            Label lblText = new Label();
            lblText.Text = "This wizard finds existing and deleted files on a drive or a drive image and copies "
                + "the ones you choose to a folder of your choice.\r\n\r\n"
                + "Select a drive, partition or drive image on the left, then click Next.\r\n\r\n"
                + "To open a drive image (*.img), right-click the drive list and choose \"Load drive image...\".";
            lblText.Dock = DockStyle.Fill;

            Padding = new Padding(10);
            // Docking handles the last-added control first, so adding the title last lets it claim
            // the top before the text fills what remains.
            Controls.Add(lblText);
            Controls.Add(lblTitle);
        }
    }
}
