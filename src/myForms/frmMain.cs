using System;
using System.Drawing;
using System.Windows.Forms;
using FileRecoveryWizard.Classes.Log;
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
        public Label lblHeader;
        public Panel pnlPage;
        public Panel pnlBottom;
        public Label lblTrial;

        /// <summary>
        /// Raised once when the form is torn down, so pages stop touching their controls.
        /// </summary>
        public event EventHandler dispose;

        private bool disposeRaised = false;

        public frmMain()
        {
            // Pages use myForm, mylog and the image list while they are built.
            myForm = this;
            mylog = new Logger();
            if (Settings.settings == null)
                Settings.Load();

            InitializeComponent();

            wizard = new RescueWizard();
            wizard.CreatePages(pnlPage);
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
            {
                Bitmap b = new Bitmap(16, 16);
                using (Graphics g = Graphics.FromImage(b))
                {
                    g.Clear(Color.Transparent);
                    using (Brush br = new SolidBrush(c))
                        g.FillRectangle(br, 1, 2, 14, 12);
                    g.DrawRectangle(Pens.Black, 1, 2, 13, 11);
                }
                imageListTreeView.Images.Add(b);
            }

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

            btnBack = new Button();
            btnBack.Name = "btnBack";
            btnBack.Text = "< &Back";
            btnBack.Size = new Size(90, 28);
            btnBack.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnBack.Location = new Point(ClientSize.Width - 196, 9);
            btnBack.Click += new EventHandler(btnBack_Click);

            btnNext = new Button();
            btnNext.Name = "btnNext";
            btnNext.Text = "&Next >";
            btnNext.Size = new Size(90, 28);
            btnNext.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnNext.Location = new Point(ClientSize.Width - 100, 9);
            btnNext.Click += new EventHandler(btnNext_Click);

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
                mylog.CreateMessage(ex.Message, LogType.error);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !disposeRaised)
            {
                disposeRaised = true;
                EventHandler h = dispose;
                if (h != null)
                    h(this, EventArgs.Empty);
            }
            base.Dispose(disposing);
        }
    }
}
