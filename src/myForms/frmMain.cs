/*
 * Runs the wizard window: the constructor publishes itself in myForm, makes the logger, loads
 * settings if Program did not, builds the header, page panel and bottom bar, then creates the
 * wizard, adds its pages and opens step 3. Back and Next shift the step by one, and on step 4 Next
 * waits for the target folder check. Once shown, the licence status is set and the trial dialog
 * opened unless registered; on close the settings are saved.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FileRecoveryWizard.Classes.Log;
using FileRecoveryWizard.Properties;
using FileRecoveryWizard.Registration;

namespace FileRecoveryWizard.myForms
{
    /// <summary>
    /// The main window: a header, the page of the current wizard step and the Back/Next buttons.
    /// </summary>
    public class frmMain : Form
    {
        public static frmMain myForm;
        public static RescueWizard wizard;

        public Button btnBack;
        public Button btnNext;
        public ImageList imageListTreeView;
        public Logger mylog;
        /// <summary>
        /// The title of the current step; the wizard sets it.
        /// </summary>
        internal Label lblHeader;
        private Panel pnlPage;
        private Panel pnlBottom;
        private Label lblTrial;

        /// <summary>
        /// Raised once when the form is torn down, so pages stop touching their controls.
        /// </summary>
        public event EventHandler dispose;

        public frmMain()
        {
            // Pages use myForm, mylog and the image list while they are built.
            myForm = this;
            mylog = new Logger();
            if (Settings.settings == null)
                Settings.Load();

            InitializeComponent();

            // wizard is assigned before CreatePages because the pages reach it through
            // frmMain.wizard while they are built.
            wizard = new RescueWizard();
            wizard.CreatePages(pnlPage);
            // Step's setter writes lblHeader and the Back/Next buttons, so it must follow
            // InitializeComponent.
            wizard.Step = 3;

            Shown += new EventHandler(frmMain_Shown);
            FormClosed += new FormClosedEventHandler(frmMain_FormClosed);
            mylog.CreateMessage("File Recovery Wizard started.", LogType.system);
        }

        private void InitializeComponent()
        {
            Text = "File Recovery Wizard";
            ClientSize = new Size(880, 600);
            MinimumSize = new Size(700, 480);
            StartPosition = FormStartPosition.CenterScreen;

            imageListTreeView = new ImageList();
            imageListTreeView.ColorDepth = ColorDepth.Depth32Bit;
            imageListTreeView.ImageSize = new Size(16, 16);
            Color[] colors = new Color[]
            {
                Color.SteelBlue,        // 0 disk
                Color.LightSteelBlue,   // 1
                Color.MediumPurple,     // 2 image file
                Color.SeaGreen,         // 3 logical drive
                Color.Goldenrod,        // 4
                Color.IndianRed,        // 5
                Color.Teal,             // 6
                Color.Olive,            // 7
                Color.Sienna,           // 8
                Color.DimGray,          // 9 computer
                Color.Orange,           // 10 CD-ROM
                Color.HotPink,          // 11
                Color.SlateBlue         // 12 image group
            };
            foreach (Color c in colors)
                imageListTreeView.Images.Add(Resources.Flat(16, 16, c));

            lblHeader = new Label();
            lblHeader.Name = "lblHeader";
            lblHeader.Dock = DockStyle.Top;
            lblHeader.Height = 40;
            lblHeader.Padding = new Padding(12, 0, 0, 0);
            lblHeader.TextAlign = ContentAlignment.MiddleLeft;
            lblHeader.Font = new Font(Font.FontFamily, 12F, FontStyle.Bold);
            lblHeader.BackColor = Color.White;
            lblHeader.Text = "File Recovery Wizard";

            pnlPage = new Panel();
            pnlPage.Name = "pnlPage";
            pnlPage.Dock = DockStyle.Fill;
            pnlPage.Padding = new Padding(6);

            pnlBottom = new Panel();
            pnlBottom.Name = "pnlBottom";
            pnlBottom.Dock = DockStyle.Bottom;
            pnlBottom.Height = 46;

            btnBack = NewButton("btnBack", "< &Back", ClientSize.Width - 196, btnBack_Click);
            btnNext = NewButton("btnNext", "&Next >", ClientSize.Width - 100, btnNext_Click);

            lblTrial = new Label();
            lblTrial.Name = "lblTrial";
            lblTrial.Text = "Unregistered trial version";
            lblTrial.AutoSize = true;
            lblTrial.Location = new Point(12, 16);

            pnlBottom.Width = ClientSize.Width;
            pnlBottom.Controls.Add(lblTrial);
            pnlBottom.Controls.Add(btnBack);
            pnlBottom.Controls.Add(btnNext);

            Controls.Add(pnlPage);
            Controls.Add(pnlBottom);
            Controls.Add(lblHeader);
        }

        /// <summary>
        /// A button of the bottom bar at x, kept at the right edge.
        /// </summary>
        private static Button NewButton(string name, string text, int x, EventHandler click)
        {
            Button b = new Button();
            b.Name = name;
            b.Text = text;
            b.Size = new Size(90, 28);
            // With a right anchor and pnlBottom as wide as the client area, the buttons keep their
            // gap to the right edge when the window is resized.
            b.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            b.Location = new Point(x, 9);
            b.Click += click;
            return b;
        }

        private void frmMain_Shown(object sender, EventArgs e)
        {
            new RegVerify().SetRegStatus();
            if (Settings.DemoN != Settings.RegStatus.ok)
                ShowRegInfo.CreateTrialForm();
        }

        /// <summary>
        /// Called once the copy is registered.
        /// </summary>
        public void RegOk()
        {
            lblTrial.Visible = false;
            mylog.CreateMessage("Registered copy.", LogType.system);
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            wizard.Step -= 1;
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            if (wizard.Step == 4 && !wizard.targetFolderStep.DetectFolder())
                return;
            wizard.Step += 1;
        }

        private void frmMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                Settings.Save();
            }
            catch (Exception ex)
            {
                // A failed save is logged instead of raised, so closing the window does not throw
                // from here.
                mylog.CreateMessage(ex.Message, LogType.error);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The handlers are taken and the event cleared before raising it, so a second Dispose
            // call does not raise it again.
            EventHandler h = dispose;
            if (disposing && h != null)
            {
                dispose = null;
                h(this, EventArgs.Empty);
            }
            base.Dispose(disposing);
        }
    }
}
