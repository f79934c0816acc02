/*
 * Shows one block of a full scan in a fixed dialog: its number, the range of sectors it covers,
 * whether it is free, and the files the scan found in it with their sector and size. The controls
 * are built and placed inside SuspendLayout/ResumeLayout, then filled from fs.SectorsInBlock,
 * fs.TotalSectors and the block's BlocksInfo entry.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FileRecoveryWizard.myForms
{
    /// <summary>
    /// Opened by a click on a block of the full-scan map: the block's number, its sectors, whether
    /// it is free or used, and the files the scan found starting in it.
    /// </summary>
    public class frmBlockInformation : Form
    {
        private Label lblBlock;
        private Label lblSectors;
        private Label lblState;
        private ListView lvFiles;
        private Button btnOK;

        public frmBlockInformation(TestEDT.FileSystem fs, ulong block)
        {
            lblBlock = new Label();
            lblSectors = new Label();
            lblState = new Label();
            lvFiles = new ListView();
            btnOK = new Button();
            this.SuspendLayout();

            lblBlock.AutoSize = true;
            lblBlock.Location = new Point(12, 12);
            lblBlock.Name = "lblBlock";

            lblSectors.AutoSize = true;
            lblSectors.Location = new Point(12, 34);
            lblSectors.Name = "lblSectors";

            lblState.AutoSize = true;
            lblState.Location = new Point(12, 56);
            lblState.Name = "lblState";

            lvFiles.Location = new Point(12, 80);
            lvFiles.Size = new Size(436, 180);
            lvFiles.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lvFiles.View = View.Details;
            lvFiles.FullRowSelect = true;
            lvFiles.Name = "lvFiles";
            lvFiles.Columns.Add("Name", 220);
            lvFiles.Columns.Add("Sector", 100, HorizontalAlignment.Right);
            lvFiles.Columns.Add("Size", 100, HorizontalAlignment.Right);

            btnOK.Text = "OK";
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(80, 26);
            btnOK.Location = new Point(368, 270);
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.DialogResult = DialogResult.OK;

            this.ClientSize = new Size(460, 306);
            this.Controls.Add(lblBlock);
            this.Controls.Add(lblSectors);
            this.Controls.Add(lblState);
            this.Controls.Add(lvFiles);
            this.Controls.Add(btnOK);
            this.AcceptButton = btnOK;
            // Both Enter and Escape press OK, which closes the dialog with DialogResult.OK.
            this.CancelButton = btnOK;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "frmBlockInformation";
            this.Text = "Block information";

            // Sectors run from block*perBlock to one less than the next block's start; with 8
            // sectors per block, block 3 covers 24 to 31.
            ulong perBlock = fs.SectorsInBlock;
            ulong first = block * perBlock;
            ulong last = first + perBlock - 1;
            // The last block is cut at the volume's end: with 30 sectors, block 3 ends at 29. The
            // TotalSectors > 0 test keeps the unsigned TotalSectors - 1 from wrapping to its
            // maximum.
            if (fs.TotalSectors > 0 && last > fs.TotalSectors - 1) last = fs.TotalSectors - 1;
            lblBlock.Text = string.Format("Block: {0}", block);
            lblSectors.Text = string.Format("Sectors: {0} - {1}", first, last);

            // ucFullScan opens the form only for a block BlocksInfo holds.
            TestEDT.BlockInfo info = fs.BlocksInfo[block];
            lblState.Text = string.Format("State: {0}, files found: {1}", info.IsFree ? "free" : "used", info.Files.Count);
            foreach (TestEDT.FullScan.LostFileInfo lfi in info.Files)
            {
                ListViewItem item = new ListViewItem(lfi.FileName);
                item.SubItems.Add(lfi.SectorNumber.ToString());
                // N0 formats the size with the current culture's group separators and no decimals,
                // for example 1234567 as 1,234,567.
                item.SubItems.Add(lfi.Size.ToString("N0"));
                lvFiles.Items.Add(item);
            }
            // Layout suspended since the start is resumed without an immediate pass, then
            // PerformLayout applies it once for all controls.
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
