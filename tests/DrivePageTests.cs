/*
 * Builds disk images in a fresh folder and starts the wizard on its disks subfolder. The first
 * disk has two primary partitions and an extended partition holding two logical drives; the second
 * is a bare volume image with no partition table. The test checks the drive tree and the values
 * read from each logical drive, then selects E: and checks that the selection reaches Settings,
 * the right panel and the Next button. Finally it selects the tree's top node and checks that all
 * three are cleared.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FileRecoveryWizard.Controls;
using FileRecoveryWizard.myForms;
using FileRescueLib;
using Xunit;

namespace FileRecoveryWizard.Tests
{
    public class DrivePageTests
    {
        /// <summary>Disks, partitions (primary FAT16 and NTFS, an extended one with FAT16 and
        /// FAT32 logical drives) and a disk without a partition table, as the drive page lists them.</summary>
        [Fact]
        public void DrivePage_ListsDisksPartitionsLogicalDrives_AndSelectionShowsMap()
        {
            // Only the files inside disks become disks (the assert expects two children), so the
            // loose volume images written to dir stay out of the list.
            string dir = Images.NewDir(), disks = Path.Combine(dir, "disks");
            Directory.CreateDirectory(disks);
            string p1 = Path.Combine(dir, "p1.img"), p2 = Path.Combine(dir, "p2.img");
            string l1 = Path.Combine(dir, "l1.img"), l2 = Path.Combine(dir, "l2.img");
            Images.Fat(p1, 16, 16384, "PRIMFAT");
            Images.Ntfs(p2, 8, "NTFSVOL");
            Images.Fat(l1, 16, 16384, "LOGFAT");
            Images.Fat(l2, 32, 66000, "LOGFAT32");
            // p1 gets a 4,000,000-byte file so that the free-space assert can require FreeSpace to
            // be below Size minus 4,000,000.
            Images.Mcopy(p1, Images.Local(dir, "big.bin", Images.Data(4000000, 5)), "/");
            // The type bytes pair in order with the file systems expected for C:, D:, E: and F:
            // (0x06 FAT16, 0x07 NTFS, 0x06 FAT16, 0x0C FAT32).
            Images.Disk(Path.Combine(disks, "a.img"),
                new[] { Tuple.Create(p1, (byte)0x06), Tuple.Create(p2, (byte)0x07) },
                new[] { Tuple.Create(l1, (byte)0x06), Tuple.Create(l2, (byte)0x0C) });
            // b.img is the logical FAT16 volume copied unchanged, so this disk has no partition
            // table and is expected to give no partition drives.
            File.Copy(l1, Path.Combine(disks, "b.img"));

            Ui.Start(disks);
            // The tree's first root child is the computer node. Each disk row's Tag is an
            // _explorer.Tree.Node whose own Tag holds the PhysicalDrive.
            var computer = frmMain.wizard.drivesStep.treeDrives.Root.Children[0];
            Assert.Equal(2, computer.Children.Count);
            var disk = (PhysicalDrive)((_explorer.Tree.Node)computer.Children[0].Tag).Tag;
            // Three partition drives are expected: the two primaries and the extended one.
            Assert.Equal(3, disk.GetPartitionDrives().Count);
            Assert.Empty(((PhysicalDrive)((_explorer.Tree.Node)computer.Children[1].Tag).Tag).GetPartitionDrives());

            var logical = disk.GetPartitionDrives().SelectMany(p => p.GetLogicalDrives()).ToList();
            // Letters run from C: in disk order, primaries first and then the logical drives
            // inside the extended partition.
            Assert.Equal(new[] { "C:", "D:", "E:", "F:" }, logical.Select(l => l.Name));
            Assert.Equal(new[] { "FAT16", "NTFS", "FAT16", "FAT32" }, logical.Select(l => l.FileSystemType));
            Assert.Equal(new[] { "PRIMFAT", "NTFSVOL", "LOGFAT", "LOGFAT32" }, logical.Select(l => l.VolumeName));
            // The first primary partition is expected 1 MiB (1048576 bytes) into the disk, and its
            // size is expected to equal that of the image it was built from.
            Assert.Equal(1048576UL, logical[0].StartingOffset);
            Assert.Equal((ulong)new FileInfo(p1).Length, logical[0].Size);
            Assert.True(logical[0].FreeSpace < logical[0].Size - 4000000 && logical[0].FreeSpace > 0);
            // The extended partition is the third partition drive, and its first logical drive
            // must start past the extended partition's own start.
            Assert.True(logical[2].StartingOffset > disk.GetPartitionDrives()[2].StartingOffset);

            var page = frmMain.wizard.drivesStep;
            var pnlRight = Ui.Field<Panel>(page, "pnlRight");
            // The row is found by its label. The asserts run only after the UI has been pumped, so
            // they see what the selection handler did.
            Ui.Row("E:").IsSelected = true;
            Ui.Pump(50);
            Assert.Same(logical[2], Settings.SelectedDrive);
            // The drive map must be showing the same object as the selected drive, not a copy of
            // it.
            Assert.Contains(pnlRight.Controls.Cast<Control>(), c => c is ucDriveMap && ((ucDriveMap)c).SelectedElement == logical[2]);
            Assert.Contains(pnlRight.Controls.Cast<Control>(), c => c is PropertyGrid);
            Assert.True(frmMain.myForm.btnNext.Enabled);

            // The top node is not a drive. Selecting it empties Settings.SelectedDrive, puts
            // ucWelcome first in the right panel and disables Next.
            frmMain.wizard.drivesStep.treeDrives.Root.Children[0].IsSelected = true;
            Ui.Pump(50);
            Assert.Null(Settings.SelectedDrive);
            Assert.IsType<ucWelcome>(pnlRight.Controls[0]);
            Assert.False(frmMain.myForm.btnNext.Enabled);
        }
    }
}
