/*
 * Builds a tree of physical drives, their partitions and logical drives, plus drive image files
 * the user loads, and shows the selected drive's details in the right-hand panel. The constructor
 * sets localized texts and calls Scan, which runs ScanDrives on a BackgroundWorker while a wait
 * label and marquee bar are shown; worker_RunWorkerCompleted then installs the model and selects
 * the first row. Selecting a row stores its Drive in Settings.SelectedDrive, fills pnlRight with a
 * drive map and a PropertyGrid or a welcome page, and sets the main form's Next button. Once the
 * main form raises its dispose event, the cancel flag stops the completion handler from touching
 * the controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management;
using System.Drawing;
using System.Windows.Forms;
using FileRecoveryWizard.Classes;
using FileRescueLib;
using _explorer.Tree;
using System.IO;
using FileRecoveryWizard.myForms;
using _explorer.Tree.NodeControls;

namespace FileRecoveryWizard.Controls.ucDrives
{
    public partial class ucDrives : UserControl
    {
        /// <summary>
        /// A new worker is created on every Scan call, including each rescan from the context menu.
        /// </summary>
        BackgroundWorker worker;
        ManagementEventWatcher watcher = null;
        /// <summary>
        /// Created on the first non-image selection and kept afterwards; both clearing loops skip
        /// it when disposing, so the same map is moved back onto the panel each time.
        /// </summary>
        ucDriveMap driveMap;
        /// <summary>
        /// Set by the main form's dispose event; once true, worker_RunWorkerCompleted returns
        /// before touching any control.
        /// </summary>
        bool cancel = false;
        public ucDrives()
        {
            // frmMain.myForm is used at once, so the main form must exist before this control is
            // built; the scan starts from the constructor itself.
            InitializeComponent();

            frmMain.myForm.FormClosed += new FormClosedEventHandler(myForm_FormClosed);

            this.Dock = DockStyle.Fill;
            // Indexes follow the order in which InitializeComponent adds the columns: Name, Label,
            // FS, Start, Size.
            treeDrives.Columns[0].Header = Constants.Drives_clmName;
            treeDrives.Columns[1].Header = Constants.Drives_clmLabel;
            treeDrives.Columns[2].Header = Constants.Drives_clmFS;
            treeDrives.Columns[3].Header = Constants.Drives_clmStart;
            treeDrives.Columns[4].Header = Constants.Drives_clmSize;
            loadDriveImageToolStripMenuItem.Text = Constants.Main_miDriveLoadImage;
            miRemoveDriveImage.Text = Constants.Main_miDriveImageRemove;
            rescanDrivesToolStripMenuItem.Text = Constants.Main_miDriveRescan;
            lblTop.Text = Constants.Drives_lblTop;
            frmMain.myForm.dispose += new EventHandler(myForm_dispose);
            Scan();
        }



        private void myForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (watcher != null)
                watcher.Stop();
        }
        void myForm_dispose(object sender, EventArgs e)
        {
            cancel = true;
        }

        void Scan()
        {
            // The tree panel stays hidden until worker_RunWorkerCompleted shows it again.
            panelCenter.Visible = false;
            labWait.Visible = true;
            progressBar.Visible = true;
            worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.RunWorkerAsync();
        }

        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (cancel) return;
            labWait.Visible = false;
            try
            {
                // Result is the exception when ScanDrives threw: it is shown, and the tree gets an
                // empty model, so drive images can still be loaded. Selecting the missing root row
                // then throws, and the catch skips the rest.
                Exception error = e.Result as Exception;
                if (error != null) MessageBox.Show(frmMain.myForm, error.Message, Constants.RECOVERY_FOLDER_ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                treeDrives.Model = e.Result as TreeModel ?? new TreeModel();
                // The first root child is the view row for the model's root node, whose model Node
                // has no Drive in its Tag, so the SelectionChanged this triggers shows the welcome
                // page.
                treeDrives.Root.ExpandAll();
                treeDrives.Root.Children[0].IsSelected = true;
            }
            catch { }
            // Reached on success and after the swallowed exception alike, so the tree panel always
            // comes back.
            panelCenter.Visible = true;
            progressBar.Visible = false;
        }

        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // This runs off the UI thread. Any exception is handed to RunWorkerCompleted as
                // e.Result, which shows it there.
                e.Result = ScanDrives();
            }
            catch (Exception ex)
            {
                e.Result = ex;
            }
        }
        /// <summary>
        /// The FS, Label, Start and Size properties are read by the node text boxes through their
        /// DataPropertyName to fill the extra columns; values are stored already formatted as text,
        /// and any left unset shows an empty cell.
        /// </summary>
        class MyNode : Node
        {
            public MyNode(string text) : base(text) { }
            string fs;
            string start;
            string label;
            string size;
            public string FS
            {
                get
                {
                    return fs;
                }
                set
                {
                    fs = value;
                }
            }
            public string Label
            {
                get
                {
                    return label;
                }
                set
                {
                    label = value;
                }
            }
            public string Start
            {
                get
                {
                    return start;
                }
                set
                {
                    start = value;
                }
            }
            public string Size
            {
                get
                {
                    return size;
                }
                set
                {
                    size = value;
                }
            }
        }
        /// <summary>
        /// Builds three levels under one root node: physical drives, their partitions, then each
        /// partition's logical drives. Every node's Tag holds its drive object, which the selection
        /// handler and context menu read back. Only logical drives get a Label, and physical drives
        /// get no Start.
        /// </summary>
        private TreeModel ScanDrives()
        {
            TreeModel model = new TreeModel();
            MyNode n = new MyNode(Constants.Main_RootNode);
            n.Image = frmMain.myForm.imageListTreeView.Images[9];
            model.Nodes.Add(n);

            PhysicalDriveSearcher drivesearcher = new PhysicalDriveSearcher();
            // Sorts the searcher's list in place by Index, so drives found with indexes 2, 0, 1
            // are listed as 0, 1, 2.
            drivesearcher.PhisicalDrives.Sort((PhysicalDrive p1, PhysicalDrive p2) =>
            {
                return p1.Index.CompareTo(p2.Index);
            });
            foreach (PhysicalDrive i in drivesearcher.PhisicalDrives)
            {
                MyNode ph = new MyNode(String.Format("{0}", i.GetDriveName()));
                ph.Tag = i;
                ph.Image = frmMain.myForm.imageListTreeView.Images[0];
                ph.Size = Utils.BytesToStr((long)i.Size);
                ph.FS = i.FileSystemType;
                n.Nodes.Add(ph);
                foreach (PartitionDrive pd in i.GetPartitionDrives())
                {
                    MyNode phl = new MyNode(String.Format("{0}", pd.GetDriveName()));
                    phl.Tag = pd;
                    phl.Image = frmMain.myForm.imageListTreeView.Images[0];
                    phl.Size = Utils.BytesToStr((long)pd.Size);
                    // The raw starting offset is written as plain decimal text, with no size
                    // formatting.
                    phl.Start = pd.StartingOffset.ToString();
                    phl.FS = pd.FileSystemType;
                    ph.Nodes.Add(phl);
                    foreach (LogicalDrive l in pd.GetLogicalDrives())
                    {
                        MyNode pl = new MyNode(String.Format("Logical Drive {0}", l.GetDriveName()));
                        pl.Tag = l;
                        // CD-ROM logical drives get their own icon; every other logical drive type
                        // shares one.
                        if (l.LocalDriveType == FileRescueLib.DriveType.CD_ROM)
                            pl.Image = frmMain.myForm.imageListTreeView.Images[10];
                        else
                            pl.Image = frmMain.myForm.imageListTreeView.Images[3];
                        pl.Size = Utils.BytesToStr((long)l.Size);
                        pl.Label = l.VolumeName;
                        pl.Start = l.StartingOffset.ToString();
                        pl.FS = l.FileSystemType;
                        phl.Nodes.Add(pl);
                    }
                }
            }
            return model;
        }

        private void treeDrives_SelectionChanged(object sender, EventArgs e)
        {
            // Past the first wizard step, selection changes no longer alter Settings.SelectedDrive
            // or the right panel.
            if (frmMain.wizard.Step > RescueWizard.FirstStep) return;
            if (treeDrives.SelectedNode == null) return;
            // The view's selected row carries the model Node in its Tag, and that Node's Tag holds
            // the Drive; the root node and the Images group have none, so d is null for them.
            Node n = (treeDrives.SelectedNode.Tag as Node);
            // The type name of what the panel shows is taken before clearing, so moving between
            // non-drive rows does not rebuild the welcome page.
            string shownPage = "";
            if (pnlRight.Controls.Count > 0)
            {
                shownPage = pnlRight.Controls[0].GetType().Name;
            }
            Drive d = n.Tag as Drive;
            // Set even when d is null, so choosing the root or the Images group clears the
            // selected drive.
            Settings.SelectedDrive = d;
            if (d != null)
            {
                // The controls taken off the panel are freed; the drive map is kept for reuse.
                foreach (Control c in new System.Collections.ArrayList(pnlRight.Controls)) if (c != driveMap) c.Dispose();
                pnlRight.Controls.Clear();
                // Image drives get only the PropertyGrid, without a drive map.
                if (!(d is ImageDrive))
                {
                    if (driveMap == null)
                    {
                        driveMap = new ucDriveMap();
                        driveMap.Dock = DockStyle.Top;
                        driveMap.Height = 50;
                    }
                    driveMap.SelectedElement = d;
                    pnlRight.Controls.Add(driveMap);
                    pnlRight.Controls.Add(new Panel() { Text = "", Dock = DockStyle.Top, Height = 5 });
                    // Top-docked controls at the back of the z-order dock first, so sending the
                    // map back puts it at the very top with the 5-pixel spacer below it.
                    driveMap.SendToBack();

                }
                PropertyGrid grid = new PropertyGrid();
                grid.SelectedObject = d;
                grid.Dock = DockStyle.Fill;
                grid.HelpVisible = false;
                grid.ToolbarVisible = false;
                pnlRight.Controls.Add(grid);
                // Brought to the front so the Fill-docked grid is laid out last and takes only the
                // space left under the map and spacer.
                grid.BringToFront();
                // A drive reporting zero size, such as an empty image file, leaves Next disabled.
                if (d.Size != 0)
                    frmMain.myForm.btnNext.Enabled = true;
                else
                    frmMain.myForm.btnNext.Enabled = false;
            }
            else
                if (!shownPage.Contains("ucWelcome"))
                {
                    foreach (Control c in new System.Collections.ArrayList(pnlRight.Controls)) if (c != driveMap) c.Dispose();
                    pnlRight.Controls.Clear();
                    ucWelcome welcome = new ucWelcome();
                    welcome.Dock = DockStyle.Fill;
                    pnlRight.Controls.Add(welcome);
                    if (frmMain.wizard.Step == RescueWizard.FirstStep)
                        frmMain.myForm.btnNext.Enabled = false;
                }
        }

        private void driveMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // With no selection the menu opens with whatever Enabled state the remove item had
            // before.
            if (treeDrives.SelectedNode == null) return;
            Node n = (treeDrives.SelectedNode.Tag as Node);
            Drive d = n.Tag as Drive;
            if (d != null)
            {
                // Only image drives can be removed; the item is disabled for physical, partition
                // and logical drives.
                miRemoveDriveImage.Enabled = (d.LocalDriveType == FileRescueLib.DriveType.IMAGE);
            }
            else
            {
                miRemoveDriveImage.Enabled = false;
            }
        }

        private void miAnalize_Click(object sender, EventArgs e)
        {

        }

        private void miCreateDriveImage_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Wraps the chosen file in an ImageDrive holding the full path as Name, the file name as
        /// Caption and the file length as Size, then adds it under a top-level "Images" group.
        /// Selecting the new node fires SelectionChanged, which shows its PropertyGrid and enables
        /// Next when the file is not empty.
        /// </summary>
        private void loadDriveImageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog d = new OpenFileDialog();
            d.DefaultExt = "img";
            d.FileName = "DriveImage.img";
            d.Filter = "(*.img)|*.img";
            d.FilterIndex = 0;
            if (d.ShowDialog(this) != DialogResult.OK) return;
            TreeModel model = (treeDrives.Model as TreeModel);
            ImageDrive im = new ImageDrive();
            im.Name = d.FileName;
            FileInfo fi = new FileInfo(d.FileName);
            im.Caption = fi.Name;
            im.Size = (ulong)fi.Length;
            MyNode imageNode = new MyNode(im.Caption);
            imageNode.FS = "";
            imageNode.Image = frmMain.myForm.imageListTreeView.Images[2];
            imageNode.Size = Utils.BytesToStr((long)im.Size);
            imageNode.Tag = im;
            Node imagesNode=new Node();
            bool flag = false;
            // Only this method creates the group, so at most one top-level node named "Images"
            // exists for the loop to find.
            foreach (Node i in model.Nodes)
            {
                if (i.Text == "Images")
                {
                    imagesNode = i;
                    flag = true;
                }
            }
            // The group is created on the first image load and removed again by
            // miRemoveDriveImage_Click once it is empty.
            if (!flag)
            {
                imagesNode = new Node("Images");
                imagesNode.Image = frmMain.myForm.imageListTreeView.Images[12];
                model.Nodes.Add(imagesNode);
            }
            imagesNode.Nodes.Add(imageNode);
            treeDrives.ExpandAll();
            treeDrives.SelectedNode = treeDrives.FindNodeByTag(imageNode);
        }

        private void rescanDrivesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Scan();
        }

        private void treeDrives_Leave(object sender, EventArgs e)
        {
            treeDrives.Refresh();
        }

        private void miRemoveDriveImage_Click(object sender, EventArgs e)
        {
            if (treeDrives.SelectedNode != null)
            {
                // The parent is read from the view row's parent, whose Tag is the model Node; for
                // a top-level row that parent is the hidden root, whose Tag is null, so nothing is
                // removed.
                Node parrent = (Node)treeDrives.SelectedNode.Parent.Tag;


                if (parrent == null) return;


                TreeModel rModel = (TreeModel)treeDrives.Model;

                parrent.Nodes.Remove((Node)(treeDrives.SelectedNode.Tag));

                // Removing the last image also removes the empty Images group from the model.
                if (parrent.Nodes.Count == 0)
                {
                    rModel.Nodes.Remove(parrent);
                }
                // Selects the drives root again, which shows the welcome page; the check covers an
                // empty model, where no row can be selected.
                if (treeDrives.Root.Children.Count > 0)
                    treeDrives.SelectedNode = treeDrives.Root.Children[0];
            }
        }
        /// <summary>
        /// Double buffered, and WM_ERASEBKGND is answered without erasing, so the background is not
        /// cleared before each paint and the panel flickers less as its contents are swapped.
        /// </summary>
        public class FlickerFreePanel : Panel
        {
            const int WM_ERASEBKGND = 20;
            public FlickerFreePanel()
            {
                this.DoubleBuffered = true;
            }

            protected override void WndProc(ref Message m)
            {
                if (m.Msg == WM_ERASEBKGND)
                {
                    m.Result = IntPtr.Zero;
                    return;
                }
                base.WndProc(ref m);
            }
        }
    }
}
