/*
 * Runs the wizard through a lite scan and then a full scan on images built in temporary folders,
 * and checks what the full scan found and recovered. FullScan moves the UI from the drive through
 * the full-scan page to its results. Found and RecoverAndCompare read and recover those results
 * through the shared static frmMain wizard. One test deletes pictures on a FAT16 volume and also
 * checks that the full-scan map keeps its last line in view after resizing. Another finds a PDF
 * and a JPEG in a raw image at chosen offsets. The last stops a scan of a 4 GiB image after its
 * first find.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FileRecoveryWizard.Controls;
using FileRecoveryWizard.Controls.FullScan;
using FileRecoveryWizard.myForms;
using TestEDT;
using Xunit;

namespace FileRecoveryWizard.Tests
{
    public class FullScanTests
    {
        /// <summary>
        /// Every check reads the results page's explorer through frmMain, so a test must run a scan
        /// first.
        /// </summary>
        static ucDriveExplorer Explorer { get { return frmMain.wizard.scanresultStep.ucDriveExplorer1; } }

        /// <summary>
        /// A small complete PDF, from its header to %%EOF. Recovery is compared byte for byte, so
        /// the recovered file must match all of it.
        /// </summary>
        static readonly byte[] Pdf = System.Text.Encoding.ASCII.GetBytes(
            "%PDF-1.4\n1 0 obj<</Type/Catalog/Pages 2 0 R>>endobj\n2 0 obj<</Type/Pages/Kids[]/Count 0>>endobj\n" +
            "trailer<</Root 1 0 R>>\n%%EOF\n");

        /// <summary>Lite scan, then the full-scan page's Start; returns when the wizard has moved
        /// to the results of the full scan.</summary>
        static void FullScan(string drive, string dir, Action whileRunning = null)
        {
            // Order matters. Signatures are initialised, the lite scan runs into dir/out, Next
            // must land on step 7, then Start is clicked.
            FileRecoveryWizard.Controls.FileTypesStep.foto.Signatures.Init();
            Ui.ScanDrive(drive, Path.Combine(dir, "out"));
            frmMain.myForm.btnNext.PerformClick();
            Assert.Equal(7, frmMain.wizard.Step);
            frmMain.wizard.fullscanStep.btnStart.PerformClick();
            // The callback runs on the test thread while the scan is going. The stop test uses it
            // to wait for the first find and then click Stop.
            if (whileRunning != null) whileRunning();
            Ui.Until(() => frmMain.wizard.Step == 8);
        }

        static FileInformation[] Found()
        {
            // Only full-scan finds are kept, sorted by first sector so that tests can compare them
            // in disk order.
            return Explorer.FullElements.Values.Where(e => e.InFullScan).OrderBy(e => e.FirstFileSector).ToArray();
        }

        static void RecoverAndCompare(string dir, params byte[][] originals)
        {
            // Node 888 is the id the FAT16 test expects as the grandparent of each found file.
            // After recovery, out/Full scan must hold exactly as many files as the originals
            // passed in.
            ResultsTests.Node(888).Checked = true;
            Explorer.btn.PerformClick();
            var files = Directory.GetFiles(Path.Combine(dir, "out", "Full scan"), "*", SearchOption.AllDirectories);
            Assert.Equal(originals.Length, files.Length);
            // Files are matched by content, so names and order do not matter.
            foreach (var o in originals) Assert.Contains(files, f => File.ReadAllBytes(f).SequenceEqual(o));
        }

        /// <summary>The full scan of a FAT16 volume finds the deleted JPEG and PNG where
        /// their clusters lie, under the full-scan folders and in the type view, recoverable.</summary>
        [Fact]
        public void FullScan_Fat16DeletedPictures_FoundAndRecovered()
        {
            string dir = Images.NewDir(), disks = Path.Combine(dir, "disks");
            Directory.CreateDirectory(disks);
            string img = Path.Combine(dir, "v.img");
            Images.Fat(img, 16, 16384, "PICS");
            byte[] jpg = Volume.Picture(ImageFormat.Jpeg, Color.Blue), png = Volume.Picture(ImageFormat.Png, Color.Green);
            Images.Mcopy(img, Images.Local(dir, "photo.jpg", jpg), "/");
            Images.Mcopy(img, Images.Local(dir, "keep.txt", Images.Data(5000, 4)), "/");
            Images.Mcopy(img, Images.Local(dir, "pic.png", png), "/");
            // Both pictures are deleted and keep.txt stays. The lite scan's deleted file elements,
            // sorted by cluster, are then expected to line up with the two finds.
            Images.Mdel(img, "/photo.jpg");
            Images.Mdel(img, "/pic.png");
            Images.Disk(Path.Combine(disks, "d.img"), new[] { Tuple.Create(img, (byte)6) }, null);
            Ui.Start(disks);

            FullScan("C:", dir);
            var fs = Explorer.FS_total;
            var deleted = Explorer.FullElements.Values.Where(e => e.IsDeleted && !e.InFullScan && e.IsFile).OrderBy(e => e.FirstCluster).ToArray();
            var found = Found();
            Assert.Equal(new[] { ".jpg", ".png" }, found.Select(f => f.Extension));
            // Each deleted file's cluster is turned into a sector. FAT data clusters are numbered
            // from 2, so for example cluster 5 with data starting at sector 600 and 4 sectors per
            // cluster gives 600 + 3 * 4 = 612.
            Assert.Equal(deleted.Select(d => fs.FirstDataSector + (d.FirstCluster - 2) * fs.SectorsInCluster), found.Select(f => f.FirstFileSector));
            // Each find sits in a folder whose parent is 888, and each appears in its type
            // folder's ReservedFilesInFolder. Element 333 must hang under 1.
            Assert.All(found, f => Assert.Equal(888UL, Explorer.FullElements[f.ParentDirectoryID].ParentDirectoryID));
            Assert.All(found, f => Assert.Contains(f.FileReference, Explorer.FullElements[f.ParentTypeID].ReservedFilesInFolder));
            Assert.Equal(1UL, Explorer.FullElements[333].ParentDirectoryID);
            RecoverAndCompare(dir, jpg, png);

            // Back on the map, scrolled to its end: a taller map still ends with the last line.
            frmMain.myForm.btnBack.PerformClick();
            var scan = Ui.Field<ucFullScan>(frmMain.wizard.fullscanStep, "scan");
            var map = Ui.Field<Panel>(scan, "panelMap");
            var bar = Ui.Field<VScrollBar>(scan, "scrollBar");
            // The window is shrunk to its minimum, the bar is scrolled to its end, and the window
            // is then made 330 pixels taller.
            frmMain.myForm.Size = frmMain.myForm.MinimumSize;
            Ui.Pump(100);
            bar.Value = bar.Maximum;
            Ui.Pump(100);
            frmMain.myForm.Height += 330;
            Ui.Pump(100);
            // lines is a ceiling division. For example, a width of 331 gives 30 per line, and 1000
            // blocks then give 34 lines.
            long perLine = (map.Width - 1) / 11, rows = (map.Height - 1) / 11;
            long lines = (Ui.Field<long>(scan, "TotalBlock") + perLine - 1) / perLine;
            // The map must still need scrolling after growing. Otherwise the Value check would not
            // test the end position at all.
            Assert.True(lines > rows);
            Assert.Equal(lines - rows, bar.Value);
        }

        /// <summary>A raw image with no file system scans as unknown, with no elements, and is
        /// searched everywhere: a PDF and a JPEG at known sectors (2048 bytes each) are found there.</summary>
        [Fact]
        public void FullScan_RawImage_FindsPdfAndJpegAtTheirSectors()
        {
            string dir = Images.NewDir(), disks = Path.Combine(dir, "disks");
            Directory.CreateDirectory(disks);
            // Both offsets are multiples of 2048, so the expected FirstFileSector values are the
            // multipliers 104 and 2000.
            byte[] raw = new byte[8 * 1024 * 1024];
            byte[] jpg = Volume.Picture(ImageFormat.Jpeg, Color.Yellow);
            Pdf.CopyTo(raw, 104 * 2048);
            jpg.CopyTo(raw, 2000 * 2048);
            File.WriteAllBytes(Path.Combine(disks, "raw.img"), raw);
            Ui.Start(disks);

            // Here the drive argument is the image's path, where the FAT16 test passes a drive
            // letter.
            FullScan(Path.Combine(disks, "raw.img"), dir);
            Assert.IsType<FileRescueLib.UnknownFS>(Explorer.FS_total);
            // With no elements from a file system, every result has to come from the full scan.
            Assert.Equal(0, Explorer.FS_total.TotalElements);
            var found = Found();
            Assert.Equal(new ulong[] { 104, 2000 }, found.Select(f => f.FirstFileSector));
            Assert.Equal(new[] { ".pdf", ".jpg" }, found.Select(f => f.Extension));
            RecoverAndCompare(dir, Pdf, jpg);
        }

        /// <summary>Stop ends a full scan early; what was found so far is listed and recoverable.</summary>
        [Fact]
        public void FullScan_Stop_EndsEarlyWithFilesFoundSoFar()
        {
            string dir = Images.NewDir(), disks = Path.Combine(dir, "disks");
            Directory.CreateDirectory(disks);
            byte[] jpg = Volume.Picture(ImageFormat.Jpeg, Color.Red);
            using (var f = new FileStream(Path.Combine(disks, "big.img"), FileMode.Create))
            {
                // The 4 GiB length keeps the scan running well after the JPEG at sector 16 has
                // been found, so that Stop can cut it short.
                f.SetLength(4L * 1024 * 1024 * 1024);
                f.Position = 16 * 2048;
                f.Write(jpg, 0, jpg.Length);
            }
            Ui.Start(disks);

            FullScan(Path.Combine(disks, "big.img"), dir, () =>
            {
                Ui.Until(() => Explorer.FS_total.TotalFullScanFiles == 1);
                frmMain.wizard.fullscanStep.btnStop.PerformClick();
            });
            // Fewer sectors done than the image holds shows that the scan ended early and did not
            // run to the end.
            Assert.True(Explorer.FS_total.SectorsDone < Explorer.FS_total.TotalSectors);
            Assert.Equal(new ulong[] { 16 }, Found().Select(f => f.FirstFileSector));
            RecoverAndCompare(dir, jpg);
        }
    }
}
