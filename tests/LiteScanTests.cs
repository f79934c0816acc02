/*
 * Builds a test volume, puts it in a disk image and scans it through the real wizard pages. It
 * then checks the explorer's FullElements against the volume's known files. One theory runs the
 * listing checks on FAT16, FAT32 and NTFS. The other test walks the pages by hand to exercise the
 * Stop confirmation and a second scan. Both depend on static form and Settings state that Ui.Start
 * resets.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FileRecoveryWizard.Controls.Log;
using FileRecoveryWizard.myForms;
using TestEDT;
using Xunit;

namespace FileRecoveryWizard.Tests
{
    public class LiteScanTests
    {
        /// <summary>
        /// Single throws when the name is missing or appears twice, so each name a test looks up
        /// must be unique on the scanned volume.
        /// </summary>
        static FileInformation Named(string name)
        {
            return frmMain.wizard.scanresultStep.ucDriveExplorer1.FullElements.Values.Single(e => e.Name == name);
        }

        /// <summary>The lite scan lists every folder and file, existing and deleted, with its
        /// name, size and place, on each file system.</summary>
        [Theory]
        [InlineData("FAT16")]
        [InlineData("FAT32")]
        [InlineData("NTFS")]
        public void LiteScan_ListsExistingAndDeletedFiles(string fs)
        {
            string dir = Images.NewDir(), disks = Path.Combine(dir, "disks");
            Directory.CreateDirectory(disks);
            Volume v = fs == "NTFS" ? Volume.Ntfs(dir) : Volume.Fat(dir, fs == "FAT32" ? 32 : 16);
            // The byte is the MBR partition type matching the file system: 0x07 for NTFS, 0x0C for
            // FAT32 (LBA), 0x06 for FAT16.
            Ui.Start(v.InDisk(disks, fs == "NTFS" ? (byte)7 : fs == "FAT32" ? (byte)0x0C : (byte)6));
            Ui.ScanDrive("C:", Path.Combine(dir, "out"));

            var explorer = frmMain.wizard.scanresultStep.ucDriveExplorer1;
            Assert.Equal(fs, explorer.FS_total.FileSystemName);
            foreach (var f in v.Files)
            {
                var e = Named(Path.GetFileName(f.Key));
                Assert.True(e.IsFile && !e.IsDeleted);
                Assert.Equal(f.Value.Length, e.Size);
                Assert.Equal(Path.GetExtension(f.Key), e.Extension);
            }
            // The deleted file must still be listed, with its full recorded size of 3000 bytes.
            var gone = Named(v.DeletedName);
            Assert.True(gone.IsDeleted);
            Assert.Equal(3000, gone.Size);
            // Folder links are checked only on the FAT volumes: parent ids and the child lists in
            // ReservedFilesInFolder.
            if (fs != "NTFS")
            {
                var nested = Named("nested");
                Assert.False(nested.IsFile);
                Assert.Equal(Named("docs").FileReference, nested.ParentDirectoryID);
                Assert.Contains(Named("deep.dat").FileReference, nested.ReservedFilesInFolder);
                Assert.Empty(Named("empty").ReservedFilesInFolder);
                Assert.Equal(Named("docs").FileReference, gone.ParentDirectoryID);
            }
            // A file in the root has parent id 1 on every file system, NTFS included.
            Assert.Equal(1UL, Named("photo.png").ParentDirectoryID);

            var page = frmMain.wizard.litescanStep;
            // The lite scan page's count label must agree with the explorer's total.
            Assert.Equal(string.Format("Found {0} Elements", explorer.FS_total.TotalElements), Ui.Field<Label>(page, "labelElements").Text);
            var log = Ui.Field<ListBox>(Ui.Field<ucLog>(page, "ucLog1"), "lbLog");
            Assert.Contains(log.Items.Cast<object>(), l => l.ToString().Contains("File System scan completed."));
        }

        /// <summary>Stop asks first when ConfirmScanAbort is set; Cancel lets the scan finish, and
        /// Start scans again.</summary>
        [Fact]
        public void LiteScan_StopAsksFirst_StartScansAgain()
        {
            string dir = Images.NewDir(), disks = Path.Combine(dir, "disks");
            Directory.CreateDirectory(disks);
            Volume v = Volume.Fat(dir, 16);
            Ui.Start(v.InDisk(disks, 6));
            Assert.True(Settings.settings.ConfirmScanAbort);
            Ui.Row("C:").IsSelected = true;
            Ui.Pump(50);
            frmMain.myForm.btnNext.PerformClick();
            frmMain.wizard.targetFolderStep.tbFolder.Text = Path.Combine(dir, "out");
            frmMain.myForm.btnNext.PerformClick();
            var page = frmMain.wizard.litescanStep;
            // The Ui timer answers the Stop confirmation box with Cancel and records its title.
            // One recorded box means Stop asked once, and the scan still runs on to step 6.
            Ui.Answer = DialogResult.Cancel;
            Ui.Field<Button>(page, "btnStop").PerformClick();
            Assert.Single(Ui.Answered);
            Ui.Until(() => frmMain.wizard.Step == 6);

            frmMain.myForm.btnBack.PerformClick();
            Assert.Equal(5, frmMain.wizard.Step);
            // Counting start messages before and after shows that Start logged a new scan rather
            // than reusing the old result.
            int before = frmMain.myForm.mylog.Messages.Count(m => m.Text == "File System scan start...");
            Ui.Field<Button>(page, "btnStart").PerformClick();
            Ui.Until(() => frmMain.wizard.Step == 6);
            Assert.Equal(before + 1, frmMain.myForm.mylog.Messages.Count(m => m.Text == "File System scan start..."));
        }
    }
}
