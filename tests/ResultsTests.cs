/*
 * Scans a FAT16 test volume to the results page, then works the drive explorer directly. The tests
 * tick folders and files and press recover, switch filters, select a file for preview, and read
 * the type-view groups in FullElements. Node and Item find the tree node or list row whose Tag
 * holds an element's FileReference, so tests act by element id rather than by displayed text.
 * Recovered bytes are compared with the bytes the volume was built from, so a wrong offset or
 * cluster chain shows up as a mismatch.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FileRecoveryWizard.Controls;
using FileRecoveryWizard.myForms;
using TestEDT;
using Xunit;

namespace FileRecoveryWizard.Tests
{
    public class ResultsTests
    {
        static ucDriveExplorer Explorer { get { return frmMain.wizard.scanresultStep.ucDriveExplorer1; } }

        /// <summary>
        /// Single throws unless exactly one element carries the name.
        /// </summary>
        static ulong Id(string name)
        {
            return Explorer.FullElements.Values.Single(e => e.Name == name).FileReference;
        }

        /// <summary>
        /// Walks every tree node depth-first, expanded or not, and returns null when no node has
        /// the id; the filter test uses this to see hidden folders. Each Tag is unboxed as ulong,
        /// so a node holding any other Tag type would throw.
        /// </summary>
        public static TreeNode Node(ulong id)
        {
            var tree = Ui.Field<TreeView>(Explorer, "treeView");
            var stack = new System.Collections.Generic.Stack<TreeNode>(tree.Nodes.Cast<TreeNode>());
            while (stack.Count > 0)
            {
                var n = stack.Pop();
                if ((ulong)n.Tag == id) return n;
                foreach (TreeNode c in n.Nodes) stack.Push(c);
            }
            return null;
        }

        static ListView List { get { return Ui.Field<ListView>(Explorer, "listView"); } }

        /// <summary>
        /// Searches only the rows now in the list, which depend on the folder selected in the tree;
        /// null means the file is not shown, and two matches would throw.
        /// </summary>
        static ListViewItem Item(ulong id)
        {
            return List.Items.Cast<ListViewItem>().SingleOrDefault(i => (ulong)i.Tag == id);
        }

        static string ScanFat16(out Volume v)
        {
            string dir = Images.NewDir(), disks = Path.Combine(dir, "disks");
            Directory.CreateDirectory(disks);
            v = Volume.Fat(dir, 16);
            Ui.Start(v.InDisk(disks, 6));
            Ui.ScanDrive("C:", Path.Combine(dir, "out"));
            return dir;
        }

        /// <summary>Recover copies the ticked files, and the files below a ticked folder,
        /// byte for byte below their folder path; without KeepFolderStructure into one folder.</summary>
        [Fact]
        public void Recover_TickedFilesAndFolders_ByteForByte()
        {
            Volume v;
            string dir = ScanFat16(out v);
            // Ticking docs in the tree covers everything below it, including nested/deep.dat and
            // the deleted file; photo.png is ticked in the list instead.
            Node(Id("docs")).Checked = true;
            Item(Id("photo.png")).Checked = true;
            Explorer.btn.PerformClick();

            string outDir = Path.Combine(dir, "out");
            Assert.Equal(v.Files["/docs/nested/deep.dat"], File.ReadAllBytes(Path.Combine(outDir, "docs", "nested", "deep.dat")));
            Assert.Equal(v.Files["/photo.png"], File.ReadAllBytes(Path.Combine(outDir, "photo.png")));
            // The deleted file is recovered under its parent folder's path, like the existing
            // ones.
            Assert.Equal(v.Deleted, File.ReadAllBytes(Path.Combine(outDir, "docs", "_one.doc")));
            Assert.False(File.Exists(Path.Combine(outDir, "A long file name.txt")));
            // That makes three files: deep.dat, photo.png and the deleted one; the unticked
            // long-name file is not written.
            Assert.Contains(frmMain.myForm.mylog.Messages, m => m.Text.StartsWith("3 files recovered"));

            // With KeepFolderStructure off, the same three files go straight into the new
            // RecoveryPath, with no subfolders.
            Settings.settings.KeepFolderStructure = false;
            Settings.settings.RecoveryPath = Path.Combine(dir, "flat") + Path.DirectorySeparatorChar;
            Explorer.btn.PerformClick();
            Assert.Equal(v.Files["/docs/nested/deep.dat"], File.ReadAllBytes(Path.Combine(dir, "flat", "deep.dat")));
            Assert.Equal(3, Directory.GetFiles(Path.Combine(dir, "flat")).Length);
        }

        /// <summary>CheckDeleted ticks every deleted file, so Recover writes one whose folder was
        /// never opened; ShowExists and ShowEmpty hide existing files and folders with nothing shown
        /// below them; an image previews from TempFolder.</summary>
        [Fact]
        public void Filters_CheckDeleted_AndPreview()
        {
            Volume v;
            string dir = ScanFat16(out v);
            // Nothing is ticked by the test before this click, yet the deleted file under docs is
            // written, though the docs folder was never opened.
            Explorer.btn.PerformClick();
            Assert.Equal(v.Deleted, File.ReadAllBytes(Path.Combine(dir, "out", "docs", v.DeletedName)));
            Assert.NotNull(Node(Id("empty")));
            Assert.NotNull(Item(Id("photo.png")));

            // Selecting a row copies the file into TempFolder for the preview; Pump gives the
            // selection handler time to run.
            Settings.settings.TempFolder = Path.Combine(dir, "temp");
            Item(Id("photo.png")).Selected = true;
            Ui.Pump(50);
            Assert.Equal(v.Files["/photo.png"], File.ReadAllBytes(Path.Combine(dir, "temp", "photo.png")));
            Assert.NotNull(Ui.Field<PictureBox>(Explorer, "pictureBoxPreview").Image);

            // With existing items and empty folders hidden, empty and nested (which holds only an
            // existing file) leave the tree, and photo.png leaves the list.
            Explorer.ShowExists = false;
            Explorer.ShowEmpty = false;
            Assert.Null(Node(Id("empty")));
            Assert.Null(Node(Id("nested")));
            Assert.Null(Item(Id("photo.png")));
            // Under docs only the deleted file remains, and it is still ticked.
            Ui.Field<TreeView>(Explorer, "treeView").SelectedNode = Node(Id("docs"));
            Assert.Single(List.Items);
            Assert.True(Item(Id(v.DeletedName)).Checked);
        }

        /// <summary>The type view under 555: a group per type, a "(ext)  description" sub-group
        /// per extension holding the files, and the groups above deleted files marked.</summary>
        [Fact]
        public void TypeView_GroupsFilesByExtension()
        {
            Volume v;
            ScanFat16(out v);
            var all = Explorer.FullElements;
            // Reads two levels below 555: its children are the type groups, and their children are
            // the per-extension sub-groups.
            var subGroups = all[555].ReservedFilesInFolder.SelectMany(g => all[g].ReservedFilesInFolder).Select(s => all[s]).ToList();
            var doc = subGroups.Single(s => s.Name.StartsWith("(.doc)"));
            // The .doc sub-group holds exactly the deleted file. It, its type group and 555 are
            // therefore marked as including a deleted file, while the .png sub-group is not.
            Assert.Equal(new[] { Id(v.DeletedName) }, doc.ReservedFilesInFolder);
            Assert.True(doc.IsIncludeDeleted && all[doc.ParentDirectoryID].IsIncludeDeleted && all[555].IsIncludeDeleted);
            Assert.False(subGroups.Single(s => s.Name.StartsWith("(.png)")).IsIncludeDeleted);
            // Across all sub-groups, the file count equals the volume's files plus the one deleted
            // file.
            Assert.Equal(v.Files.Count + 1, subGroups.Sum(s => s.ReservedFilesInFolder.Count));
            Assert.NotNull(Node(doc.FileReference));
        }
    }
}
