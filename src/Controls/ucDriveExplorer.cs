/*
 * Shows the results of a scan as two trees in one TreeView, with the drive's folders under element
 * 1 and the file-type view under element 555, plus a file list, an image preview and a Recover
 * button. CreateTreeFull takes a scan's element dictionary and makes sure both roots exist.
 * BuildTrees then runs TypeFilter, hangs each element in its parent's ReservedFilesInFolder, marks
 * the folders that hold deleted files and fills the controls. Ticks are kept in checkedIds by
 * element id, so they survive the refills caused by ShowExists, ShowEmpty or visibility changes.
 * The filling flag keeps events raised during a refill from being taken as user actions. Recover
 * collects the ticked files and writes each one through FS_total.ReadFile.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using FileRecoveryWizard.Classes;
using FileRecoveryWizard.Classes.Log;
using FileRecoveryWizard.Controls.ResultScan;
using FileRecoveryWizard.myForms;
using TestEDT;

namespace FileRecoveryWizard.Controls
{
    /// <summary>
    /// The results explorer: a tree with the drive's folders (under element 1) and the type view
    /// (under element 555), a file list with check boxes, an image preview and the Recover button.
    /// </summary>
    public class ucDriveExplorer : UserControl
    {
        /// <summary>
        /// Folder opens the list on element 1 and Type opens it on element 555 when
        /// CreateTreeFormAlways runs.
        /// </summary>
        public enum VisibleVariant { Folder, Type }

        /// <summary>The Recover button; fFocus is a plain flag the full-scan page sets.</summary>
        public class RecoverButton : Button
        {
            public bool fFocus = false;
        }

        public const ulong RootID = 1;
        public const ulong TypeRootID = 555;
        /// <summary>
        /// FullScanID only affects the display: an element 333 with no name shows
        /// FullScan_FolderForFullScanFiles instead of its number.
        /// </summary>
        public const ulong FullScanID = 333;

        public bool IsFullScan { get; set; }
        public bool ShowDriveHex { get; set; }
        public bool ShowHexFile { get; set; }
        public bool ShowProperty { get; set; }
        public bool ShowStatisticDrive { get; set; }
        /// <summary>
        /// Set to true after a successful CreateTreeFull; no code here sets it back to false.
        /// </summary>
        public bool InitComplete { get; set; }

        private bool showPreview = true;
        public bool ShowPreview
        {
            get { return showPreview; }
            set
            {
                showPreview = value;
                // The preview box hides together with the flag, and listView_SelectedIndexChanged
                // also checks showPreview, so no file is read for a hidden preview.
                pictureBoxPreview.Visible = value;
            }
        }

        private bool showExists = true;
        /// <summary>False hides the existing (not deleted) files.</summary>
        public bool ShowExists
        {
            get { return showExists; }
            set
            {
                // An unchanged value returns early, so a redundant assignment does not rebuild the
                // whole tree; before the first FillTrees the value is only stored and takes effect
                // on that fill.
                if (showExists == value) return;
                showExists = value;
                if (treeBuilt) FillTrees();
            }
        }

        private bool showEmpty = true;
        /// <summary>False hides the folders with no shown file below them.</summary>
        public bool ShowEmpty
        {
            get { return showEmpty; }
            set
            {
                if (showEmpty == value) return;
                showEmpty = value;
                if (treeBuilt) FillTrees();
            }
        }

        /// <summary>
        /// Holds every element by id: scanned files and folders, roots 1 and 555, TypeFilter's
        /// groups and the full scan's additions. CreateTreeFull stores the caller's dictionary
        /// itself and then adds to it.
        /// </summary>
        public Dictionary<ulong, FileInformation> FullElements = new Dictionary<ulong, FileInformation>();
        public FileRescueLib.Drive drive = null;
        /// <summary>
        /// Used to read file contents, both for the preview and for recovery.
        /// </summary>
        public FileSystem FS_total = null;
        /// <summary>
        /// One above the highest id below FileSystem.FullScanIdBase, and never less than
        /// FileSystem.IdBase; CreateTreeFull computes it.
        /// </summary>
        public ulong MaxID = 0;
        public VisibleVariant visibleVariant = VisibleVariant.Folder;

        public RecoverButton btn;

        /// <summary>
        /// createtreeOk and createtreeError are raised at the end of CreateTreeFull, and
        /// drvExplorerClose is raised from Dispose.
        /// </summary>
        public event EventHandler createtreeOk;
        public event EventHandler createtreeError;
        public event EventHandler drvExplorerClose;

        private TreeView treeView;
        private ListView listView;
        private PictureBox pictureBoxPreview;
        private SplitContainer split;
        private Panel panelBottom;

        /// <summary>Ids of the ticked elements (files and folders); kept over list refills.</summary>
        private HashSet<ulong> checkedIds = new HashSet<ulong>();
        /// <summary>Deleted files already listed by a scan, so CheckDeleted ticks a file only the first time.</summary>
        private HashSet<ulong> listedIds = new HashSet<ulong>();
        /// <summary>
        /// Maps each id to its TreeNode from the last FillTrees, so SetChecked can sync a tick to
        /// the tree without searching it.
        /// </summary>
        private Dictionary<ulong, TreeNode> nodesById = new Dictionary<ulong, TreeNode>();
        /// <summary>
        /// Caches AnyFileBelow answers for IsShownFile. FillTrees clears it each time, because a
        /// change of ShowExists changes the answers.
        /// </summary>
        private Dictionary<ulong, bool> hasFilesMemo = new Dictionary<ulong, bool>();
        private bool treeBuilt = false;
        /// <summary>
        /// True while the code itself fills or ticks the controls; the event handlers return early
        /// then.
        /// </summary>
        private bool filling = false;
        /// <summary>
        /// The element the list shows. FillTrees selects it again after a refill and falls back to
        /// the drive root if it is gone.
        /// </summary>
        private ulong currentListId = RootID;

        public ucDriveExplorer()
        {
            treeView = new TreeView();
            listView = new ListView();
            pictureBoxPreview = new PictureBox();
            split = new SplitContainer();
            panelBottom = new Panel();
            btn = new RecoverButton();

            split.BeginInit();
            split.Panel1.SuspendLayout();
            split.Panel2.SuspendLayout();
            split.SuspendLayout();
            panelBottom.SuspendLayout();
            this.SuspendLayout();

            treeView.Dock = DockStyle.Fill;
            treeView.CheckBoxes = true;
            treeView.HideSelection = false;
            treeView.Name = "treeView";
            treeView.AfterSelect += new TreeViewEventHandler(treeView_AfterSelect);
            treeView.AfterCheck += new TreeViewEventHandler(treeView_AfterCheck);

            listView.Dock = DockStyle.Fill;
            listView.View = View.Details;
            listView.CheckBoxes = true;
            listView.FullRowSelect = true;
            listView.HideSelection = false;
            listView.MultiSelect = false;
            listView.Name = "listView";
            listView.Columns.Add("Name", 260);
            listView.Columns.Add("Size", 100, HorizontalAlignment.Right);
            listView.Columns.Add("State", 80);
            listView.ItemChecked += new ItemCheckedEventHandler(listView_ItemChecked);
            listView.SelectedIndexChanged += new EventHandler(listView_SelectedIndexChanged);

            pictureBoxPreview.Dock = DockStyle.Bottom;
            pictureBoxPreview.Height = 180;
            pictureBoxPreview.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBoxPreview.BorderStyle = BorderStyle.FixedSingle;
            pictureBoxPreview.Name = "pictureBoxPreview";

            split.Dock = DockStyle.Fill;
            split.Name = "split";
            split.Size = new Size(817, 468);
            split.FixedPanel = FixedPanel.Panel1;
            split.Panel1.Controls.Add(treeView);
            split.Panel2.Controls.Add(listView);
            split.Panel2.Controls.Add(pictureBoxPreview);
            split.SplitterDistance = 260;

            btn.Text = "Recover";
            btn.Name = "btn";
            btn.Size = new Size(100, 26);
            btn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btn.Click += new EventHandler(btn_Click);

            panelBottom.Dock = DockStyle.Bottom;
            panelBottom.Height = 36;
            panelBottom.Name = "panelBottom";
            panelBottom.Controls.Add(btn);
            // The button is placed from panelBottom's current width; the Top|Right anchor then
            // keeps it at the right edge as the panel resizes.
            btn.Location = new Point(panelBottom.Width - btn.Width - 4, 5);

            this.Controls.Add(split);
            this.Controls.Add(panelBottom);
            this.Name = "ucDriveExplorer";
            this.Size = new Size(817, 504);

            split.Panel1.ResumeLayout(false);
            split.Panel2.ResumeLayout(false);
            split.EndInit();
            split.ResumeLayout(false);
            panelBottom.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            // The event is raised only when disposing is true, and before base.Dispose, so
            // handlers still see a live control.
            if (disposing && drvExplorerClose != null)
                drvExplorerClose(this, EventArgs.Empty);
            base.Dispose(disposing);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Refilled when shown: Mono's list loses its header when filled while hidden.
            if (this.Visible && treeBuilt && !filling) FillList(currentListId);
        }

        #region building

        /// <summary>
        /// Takes the list of a new scan: adds the drive root (1) and the type root (555), builds the
        /// type view with TypeFilter, links the elements without a parent under 1, sets MaxID and
        /// fills the trees. Raises createtreeOk, or createtreeError when building fails.
        /// </summary>
        public void CreateTreeFull(Dictionary<ulong, FileInformation> list)
        {
            // Any exception while building is logged and turned into createtreeError. createtreeOk
            // is raised outside the try, so an exception in its handler is not reported as a build
            // failure.
            try
            {
                // The ticks and the listed set belong to the previous list; clearing listedIds
                // lets CheckDeleted tick the new list's deleted files again.
                checkedIds.Clear();
                listedIds.Clear();
                FullElements = list;

                // An existing element 1 is reused, but it is forced to be a folder that is its own
                // parent and is named after the drive.
                FileInformation root;
                if (!list.TryGetValue(RootID, out root))
                {
                    root = new FileInformation();
                    root.FileReference = RootID;
                    list.Add(RootID, root);
                }
                root.ParentDirectoryID = RootID;
                root.IsFile = false;
                root.Name = GetDriveName();

                // Element 555 is created only when absent, so an existing one keeps its old
                // children until BuildTypeView clears them.
                if (!list.ContainsKey(TypeRootID))
                {
                    FileInformation types = new FileInformation();
                    types.FileReference = TypeRootID;
                    types.ParentDirectoryID = TypeRootID;
                    types.Name = "File types";
                    list.Add(TypeRootID, types);
                }

                // Example: if the highest id below FullScanIdBase is 900, then max + 1 is 901,
                // which is raised to IdBase when IdBase is larger. Ids from the full scan's range
                // do not push MaxID up.
                ulong max = 0;
                foreach (ulong id in list.Keys)
                {
                    if (id < FileSystem.FullScanIdBase && id > max) max = id;
                }
                MaxID = Math.Max(max + 1, FileSystem.IdBase);

                BuildTrees();
                InitComplete = true;
            }
            catch (Exception ex)
            {
                try
                {
                    // Logging is wrapped so that a failure to log cannot stop createtreeError from
                    // being raised.
                    frmMain.myForm.mylog.CreateMessage(ex.Message, LogType.error);
                }
                catch { }
                if (createtreeError != null) createtreeError(this, EventArgs.Empty);
                return;
            }
            if (createtreeOk != null) createtreeOk(this, EventArgs.Empty);
        }

        /// <summary>
        /// After the full scan added its folders (333, 888, sector folders) and files to
        /// FullElements: rebuilds the type view and the links, then the trees.
        /// </summary>
        public void CreateTreeFullinThread()
        {
            // Without both roots there is nothing to rebuild on, so the full build runs instead,
            // and that also clears the ticks.
            if (!FullElements.ContainsKey(RootID) || !FullElements.ContainsKey(TypeRootID))
            {
                CreateTreeFull(FullElements);
                return;
            }
            BuildTrees();
        }

        /// <summary>Refills the trees from FullElements; the type view is opened when visibleVariant is Type.</summary>
        public void CreateTreeFormAlways()
        {
            currentListId = visibleVariant == VisibleVariant.Type ? TypeRootID : RootID;
            FillTrees();
        }

        /// <summary>Builds the type view and the folder links from FullElements, ticks the deleted files new
        /// to it when CheckDeleted is set, then fills the trees.</summary>
        void BuildTrees()
        {
            // The order matters: LinkElements needs BuildTypeView's groups in order to skip them,
            // and MarkDeletedFolders walks the links that LinkElements has just made.
            BuildTypeView();
            LinkElements();
            MarkDeletedFolders();
            bool check = Settings.settings != null && Settings.settings.CheckDeleted;
            foreach (KeyValuePair<ulong, FileInformation> kv in FullElements)
            {
                // listedIds.Add runs before check is tested, so every deleted file is recorded
                // even when CheckDeleted is off. A later rebuild, such as the one after a full
                // scan, then ticks only deleted files that were not listed before.
                if (kv.Value.IsFile && kv.Value.IsDeleted && listedIds.Add(kv.Key) && check) checkedIds.Add(kv.Key);
            }
            FillTrees();
        }

        string GetDriveName()
        {
            string name = drive != null ? drive.GetDriveName() : null;
            if (string.IsNullOrEmpty(name)) name = "Drive";
            return name;
        }

        /// <summary>The groups and sub-groups TypeFilter hung under 555.</summary>
        HashSet<ulong> TypeGroupIds()
        {
            HashSet<ulong> res = new HashSet<ulong>();
            // Collects two levels: the ids listed under 555 and the ids listed under each of
            // those.
            foreach (ulong g in FullElements[TypeRootID].ReservedFilesInFolder)
            {
                res.Add(g);
                res.UnionWith(FullElements[g].ReservedFilesInFolder);
            }
            return res;
        }

        /// <summary>Removes the groups of an earlier TypeFilter run, then runs it again.</summary>
        void BuildTypeView()
        {
            // Removing the old groups first keeps a second run from adding a second set of groups;
            // the files they grouped stay in FullElements.
            FileInformation types = FullElements[TypeRootID];
            foreach (ulong id in TypeGroupIds())
            {
                FullElements.Remove(id);
            }
            types.ReservedFilesInFolder.Clear();
            types.IsIncludeDeleted = false;

            ExtHelper.CreateIcoList();
            new TypeFilter(FullElements).CreateTree();
        }

        /// <summary>
        /// Hangs every element in the folder view: its id goes into its parent's
        /// ReservedFilesInFolder (once); an element without a usable parent goes under 1.
        /// </summary>
        void LinkElements()
        {
            // Group ids are skipped as children and refused as parents, so groups stay in the type
            // view only, and an element whose recorded parent is a group is moved under 1.
            HashSet<ulong> typeGroupIds = TypeGroupIds();
            // For each parent, a set seeded from its existing ReservedFilesInFolder lets a rebuild
            // add an id at most once without searching the list. Example: a file already listed
            // under folder 7 is found in the seeded set and is not appended again.
            Dictionary<ulong, HashSet<ulong>> children = new Dictionary<ulong, HashSet<ulong>>();
            foreach (KeyValuePair<ulong, FileInformation> kv in FullElements)
            {
                ulong id = kv.Key;
                FileInformation e = kv.Value;
                if (id == RootID || id == TypeRootID || typeGroupIds.Contains(id)) continue;

                ulong p = e.ParentDirectoryID;
                FileInformation parent;
                // The parent falls back to 1 when it is the element itself, missing, a file, 555
                // or a group. ParentDirectoryID is rewritten to match, and FolderPathOf later
                // follows it.
                if (p == id || p == TypeRootID || typeGroupIds.Contains(p) || !FullElements.TryGetValue(p, out parent) || parent.IsFile)
                {
                    p = RootID;
                    e.ParentDirectoryID = RootID;
                    parent = FullElements[RootID];
                }

                HashSet<ulong> set;
                if (!children.TryGetValue(p, out set))
                {
                    set = new HashSet<ulong>(parent.ReservedFilesInFolder);
                    children.Add(p, set);
                }
                if (set.Add(id)) parent.ReservedFilesInFolder.Add(id);
            }
        }

        /// <summary>
        /// Sets IsIncludeDeleted on every folder below 1 holding a deleted file somewhere below it
        /// (TypeFilter marks the type view itself).
        /// </summary>
        void MarkDeletedFolders()
        {
            // After the walk, memo holds one entry for every folder reachable from 1; folders that
            // cannot be reached keep their flag unchanged.
            Dictionary<ulong, bool> memo = new Dictionary<ulong, bool>();
            AnyFileBelow(RootID, f => f.IsDeleted, memo);
            foreach (KeyValuePair<ulong, bool> kv in memo)
            {
                FullElements[kv.Key].IsIncludeDeleted = kv.Value;
            }
        }

        /// <summary>
        /// True when a file passing test lies somewhere below the folder; memo gets the answer for
        /// every folder visited.
        /// </summary>
        bool AnyFileBelow(ulong id, Predicate<FileInformation> test, Dictionary<ulong, bool> memo)
        {
            bool res;
            if (memo.TryGetValue(id, out res)) return res;
            // Stored as false before recursing, so a folder reached again through a cycle returns
            // at once instead of recursing forever; the final answer replaces it afterwards.
            memo[id] = false;
            foreach (ulong c in FullElements[id].ReservedFilesInFolder)
            {
                FileInformation ce;
                if (!FullElements.TryGetValue(c, out ce)) continue;
                // The loop does not stop at the first hit, so the answer for every subfolder ends
                // up in memo, which MarkDeletedFolders relies on.
                if (ce.IsFile ? test(ce) : AnyFileBelow(c, test, memo))
                {
                    res = true;
                }
            }
            memo[id] = res;
            return res;
        }

        #endregion

        #region view

        string DisplayName(FileInformation e)
        {
            if (e.FileReference == FullScanID && string.IsNullOrEmpty(e.Name)) return Constants.FullScan_FolderForFullScanFiles;
            // Example: an unnamed element 42 shows as "(42)".
            if (string.IsNullOrEmpty(e.Name)) return string.Format("({0})", e.FileReference);
            return e.Name;
        }

        bool IsShownFile(FileInformation e)
        {
            // With ShowExists off, only deleted files remain visible.
            return showExists || e.IsDeleted;
        }

        /// <summary>False for an empty folder (no shown file below it) when ShowEmpty is off.</summary>
        bool IsShownFolder(ulong id)
        {
            // Through hasFilesMemo, each folder's answer is computed once between FillTrees calls.
            return showEmpty || AnyFileBelow(id, IsShownFile, hasFilesMemo);
        }

        int ImageIndexOf(FileInformation e)
        {
            // Folders get icon 2 when they hold deleted files and 1 otherwise. Files get the icon
            // listed for their lower-cased extension, or 0 when the extension is unknown.
            if (!e.IsFile) return e.IsIncludeDeleted ? 2 : 1;
            ExtHelper.FileDescription fd;
            if (ExtHelper.File_Descriptions.TryGetValue((e.Extension ?? "").ToLower(), out fd)) return fd.ImageIndex;
            return 0;
        }

        static ulong NodeId(TreeNode node)
        {
            // AddNode sets every Tag to a boxed ulong, and unboxing needs exactly that type.
            return (ulong)node.Tag;
        }

        /// <summary>Fills the two trees (folders under 1, types under 555) and the list.</summary>
        void FillTrees()
        {
            // There is nothing to show until CreateTreeFull has added both roots.
            if (!FullElements.ContainsKey(RootID) || !FullElements.ContainsKey(TypeRootID)) return;
            hasFilesMemo.Clear();
            filling = true;
            try
            {
                // Kept aside because the FillList call at the end changes currentListId.
                ulong selected = currentListId;
                treeView.BeginUpdate();
                treeView.Nodes.Clear();
                treeView.ImageList = ExtHelper.images;
                listView.SmallImageList = ExtHelper.images;
                nodesById.Clear();
                // A single visited set serves both trees, so an element appears at most once in
                // the whole TreeView, and a cycle in the links ends there.
                HashSet<ulong> visited = new HashSet<ulong>();
                TreeNode root = AddNode(treeView.Nodes, RootID, visited);
                TreeNode types = AddNode(treeView.Nodes, TypeRootID, visited);
                root.Expand();
                types.Expand();
                treeView.EndUpdate();
                // From here on, ShowExists, ShowEmpty and OnVisibleChanged refill the controls.
                treeBuilt = true;

                TreeNode sel;
                if (!nodesById.TryGetValue(selected, out sel)) sel = root;
                // Setting SelectedNode raises AfterSelect, which filling suppresses, so the list
                // is filled explicitly on the next line.
                treeView.SelectedNode = sel;
                FillList(NodeId(sel));
            }
            finally
            {
                filling = false;
            }
        }

        TreeNode AddNode(TreeNodeCollection nodes, ulong id, HashSet<ulong> visited)
        {
            FileInformation e = FullElements[id];
            visited.Add(id);
            TreeNode node = new TreeNode(DisplayName(e));
            node.Tag = id;
            node.ImageIndex = node.SelectedImageIndex = ImageIndexOf(e);
            // Set while filling is true, so treeView_AfterCheck does not treat it as a user tick.
            node.Checked = checkedIds.Contains(id);
            nodes.Add(node);
            nodesById[id] = node;
            foreach (ulong c in e.ReservedFilesInFolder)
            {
                FileInformation ce;
                // Only folders become tree nodes; files appear only in the list.
                if (visited.Contains(c) || !FullElements.TryGetValue(c, out ce) || ce.IsFile) continue;
                if (!IsShownFolder(c)) continue;
                AddNode(node.Nodes, c, visited);
            }
            return node;
        }

        /// <summary>Shows the shown sub-folders and files of the element in the list.</summary>
        void FillList(ulong id)
        {
            // Saving and restoring the flag means a call from FillTrees leaves filling set for the
            // rest of FillTrees.
            bool wasFilling = filling;
            filling = true;
            try
            {
                currentListId = id;
                // SetPreview also disposes the previous image.
                SetPreview(null);
                listView.BeginUpdate();
                listView.Items.Clear();
                FileInformation e;
                if (!FullElements.TryGetValue(id, out e))
                {
                    listView.EndUpdate();
                    return;
                }
                List<ListViewItem> folders = new List<ListViewItem>();
                List<ListViewItem> files = new List<ListViewItem>();
                foreach (ulong c in e.ReservedFilesInFolder)
                {
                    FileInformation ce;
                    if (!FullElements.TryGetValue(c, out ce)) continue;
                    if (ce.IsFile)
                    {
                        if (!IsShownFile(ce)) continue;
                    }
                    else if (!IsShownFolder(c)) continue;

                    ListViewItem item = new ListViewItem(DisplayName(ce), ImageIndexOf(ce));
                    item.Tag = c;
                    // "N0" groups digits by the current culture; for example, 1234567 shows as
                    // 1,234,567 in English.
                    item.SubItems.Add(ce.IsFile ? ce.Size.ToString("N0") : "");
                    item.SubItems.Add(ce.IsDeleted ? "Deleted" : (ce.IsFile ? "Exists" : ""));
                    item.Checked = checkedIds.Contains(c);
                    // Folders are listed before files, and each kind keeps its order from
                    // ReservedFilesInFolder.
                    if (ce.IsFile) files.Add(item); else folders.Add(item);
                }
                listView.Items.AddRange(folders.ToArray());
                listView.Items.AddRange(files.ToArray());
                listView.EndUpdate();
            }
            finally
            {
                filling = wasFilling;
            }
        }

        void SetChecked(ulong id, bool value)
        {
            // The set is updated first, so later refills show the tick even for a node or item not
            // shown now. Ticking a folder does not tick its children in the controls, because
            // CollectFiles expands ticked folders at recovery time.
            if (value) checkedIds.Add(id); else checkedIds.Remove(id);
            bool wasFilling = filling;
            filling = true;
            try
            {
                TreeNode node;
                // The value is compared before assigning, and filling blocks the handlers that the
                // assignment raises, so the sync does not loop.
                if (nodesById.TryGetValue(id, out node) && node.Checked != value) node.Checked = value;
                foreach (ListViewItem item in listView.Items)
                {
                    if ((ulong)item.Tag == id && item.Checked != value) item.Checked = value;
                }
            }
            finally
            {
                filling = wasFilling;
            }
        }

        void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (filling || e.Node == null) return;
            FillList(NodeId(e.Node));
        }

        void treeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (filling || e.Node == null) return;
            SetChecked(NodeId(e.Node), e.Node.Checked);
        }

        void listView_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // A null Tag is skipped, because the cast below would fail on it.
            if (filling || e.Item == null || e.Item.Tag == null) return;
            SetChecked((ulong)e.Item.Tag, e.Item.Checked);
        }

        #endregion

        #region preview

        /// <summary>
        /// Matched against the lower-cased Extension as it is stored, so an extension kept without
        /// its leading dot never matches.
        /// </summary>
        static readonly string[] PreviewExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp" };

        void listView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // MultiSelect is off, so one selected item is the normal case; the count is zero while
            // the selection moves.
            if (filling || !showPreview || listView.SelectedItems.Count != 1) return;
            FileInformation fi;
            if (!FullElements.TryGetValue((ulong)listView.SelectedItems[0].Tag, out fi) || !fi.IsFile) return;
            if (Array.IndexOf(PreviewExtensions, (fi.Extension ?? "").ToLower()) < 0)
            {
                SetPreview(null);
                return;
            }
            try
            {
                // The file is written to the temporary folder under its sanitized name and then
                // read back in full; File.Create overwrites an earlier file of that name.
                string folder = Settings.settings.TempFolder;
                Directory.CreateDirectory(folder);
                string path = Path.Combine(folder, SafeName(FileNameOf(fi)));
                using (FileStream output = File.Create(path))
                {
                    FS_total.ReadFile(fi, output);
                }
                // Loading from a MemoryStream leaves the temporary file unlocked. GDI+ needs the
                // stream open for the image's whole lifetime, so it is not disposed here.
                MemoryStream ms = new MemoryStream(File.ReadAllBytes(path));
                SetPreview(Image.FromStream(ms));
            }
            catch (Exception ex)
            {
                // A failed preview clears the box and is logged only as a warning.
                SetPreview(null);
                try
                {
                    frmMain.myForm.mylog.CreateMessage(string.Format("Preview of {0} failed: {1}", fi.Name, ex.Message), LogType.warning);
                }
                catch { }
            }
        }

        void SetPreview(Image img)
        {
            // The old image is disposed only after the box stops referring to it, so it is not
            // painted once disposed.
            Image old = pictureBoxPreview.Image;
            pictureBoxPreview.Image = img;
            if (old != null) old.Dispose();
        }

        #endregion

        #region recover

        static string SafeName(string name)
        {
            // Example on Windows: "a:b?.txt" becomes "a_b_.txt". The names "." and ".." are
            // replaced because they name the current and the parent folder.
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            if (name == "." || name == "..") name = "_";
            return name;
        }

        string FileNameOf(FileInformation e)
        {
            // Example: unnamed element 42 with Extension ".jpg" gives "42.jpg", while "photo.JPG"
            // stays as it is because the check ignores case.
            string name = string.IsNullOrEmpty(e.Name) ? e.FileReference.ToString() : e.Name;
            if (!string.IsNullOrEmpty(e.Extension) && !name.EndsWith(e.Extension, StringComparison.OrdinalIgnoreCase))
                name += e.Extension;
            return name;
        }

        /// <summary>The folder names from below element 1 down to the file's folder.</summary>
        string FolderPathOf(FileInformation file)
        {
            List<string> names = new List<string>();
            HashSet<ulong> seen = new HashSet<ulong>();
            ulong p = file.ParentDirectoryID;
            FileInformation e;
            // Walks the parent links up to 1. seen stops at a cycle, and a missing parent ends the
            // walk with the names found so far. Example: parents 12 "Docs", then 7 "Home", then 1
            // give Home and Docs joined by Path.Combine.
            while (p != RootID && seen.Add(p) && FullElements.TryGetValue(p, out e))
            {
                names.Insert(0, SafeName(DisplayName(e)));
                p = e.ParentDirectoryID;
            }
            string res = "";
            foreach (string n in names) res = Path.Combine(res, n);
            return res;
        }

        /// <summary>The ticked files and the shown files below the ticked folders.</summary>
        List<FileInformation> CollectFiles()
        {
            List<FileInformation> res = new List<FileInformation>();
            HashSet<ulong> done = new HashSet<ulong>();
            // A directly ticked file is taken even when ShowExists would hide it, while files
            // reached through a ticked folder must be shown. done keeps a file that is both ticked
            // and inside a ticked folder from being written twice.
            foreach (ulong id in checkedIds)
            {
                FileInformation e;
                if (!FullElements.TryGetValue(id, out e)) continue;
                if (e.IsFile)
                {
                    if (done.Add(id)) res.Add(e);
                }
                else CollectBelow(id, res, done, new HashSet<ulong>());
            }
            return res;
        }

        void CollectBelow(ulong id, List<FileInformation> res, HashSet<ulong> done, HashSet<ulong> visited)
        {
            // visited is new for each ticked folder, so it only guards against cycles within one
            // walk; done still removes duplicates across walks.
            if (!visited.Add(id)) return;
            foreach (ulong c in FullElements[id].ReservedFilesInFolder)
            {
                FileInformation ce;
                if (!FullElements.TryGetValue(c, out ce)) continue;
                if (ce.IsFile)
                {
                    if (IsShownFile(ce) && done.Add(c)) res.Add(ce);
                }
                else CollectBelow(c, res, done, visited);
            }
        }

        void btn_Click(object sender, EventArgs e)
        {
            string target = Settings.settings.RecoveryPath;
            List<FileInformation> files = CollectFiles();
            // A case-insensitive set of the paths written in this run. A taken name gets " (2)", "
            // (3)" and so on, so two "a.jpg" in one folder become "a.jpg" and "a (2).jpg". Files
            // left on disk by earlier runs are not in the set, and File.Create overwrites them.
            HashSet<string> written = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            int count = 0;
            Cursor old = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                foreach (FileInformation fi in files)
                {
                    // Each file has its own try, so one failure is logged and the rest still run;
                    // count includes only the files written.
                    try
                    {
                        string folder = target;
                        if (Settings.settings.KeepFolderStructure)
                            folder = Path.Combine(target, FolderPathOf(fi));
                        Directory.CreateDirectory(folder);
                        string name = SafeName(FileNameOf(fi));
                        string path = Path.Combine(folder, name);
                        for (int i = 2; written.Contains(path); i++)
                        {
                            path = Path.Combine(folder, string.Format("{0} ({1}){2}", Path.GetFileNameWithoutExtension(name), i, Path.GetExtension(name)));
                        }
                        written.Add(path);
                        using (FileStream output = File.Create(path))
                        {
                            FS_total.ReadFile(fi, output);
                        }
                        count++;
                    }
                    catch (Exception ex)
                    {
                        frmMain.myForm.mylog.CreateMessage(string.Format("{0}: {1}", fi.Name, ex.Message), LogType.error);
                    }
                }
            }
            finally
            {
                Cursor.Current = old;
            }
            // The summary is logged after the loop, with only the successful files counted.
            frmMain.myForm.mylog.CreateMessage(string.Format("{0} files recovered to {1}", count, target), LogType.system);
        }

        #endregion
    }
}
