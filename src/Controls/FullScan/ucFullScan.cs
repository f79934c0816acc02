/*
 * Draws the scan as a map of blocks on panelMap, one 11-pixel thumbnail per block, with the image
 * chosen from fs.BlocksInfo and the view scrolled by whole rows. CreateMap hands the rendering to
 * a BackgroundWorker: mapInit allows one render at a time, and waitdraw queues a single rerun. The
 * completion handler repaints, frees the replaced bitmap, runs any queued render and moves the
 * scroll bar along as the scan advances. The sizing properties work out thumbnails per row and
 * column, the visible count and the scroll range from the panel size and TotalBlock. Mouse
 * handlers turn the cursor position into a block index for the caption and highlight, and a click
 * opens that block's details.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using FileRecoveryWizard.Classes;
using TestEDT;
using FileRecoveryWizard.myForms;

namespace FileRecoveryWizard.Controls.FullScan
{
    public partial class ucFullScan : UserControl
    {
        /// <summary>
        /// Control.DoubleBuffered is protected, so a Panel subclass is needed to turn it on for the
        /// map, which is refreshed on every mouse move and timer tick.
        /// </summary>
        public class FlickerFreePanel : Panel
        {
            public FlickerFreePanel()
            {
                DoubleBuffered = true;
            }
        }
        void CreateMap()
        {
            #region MapPainting
            // While a render is running, a request only sets waitdraw, so any number of requests
            // during one render collapse into a single rerun.
            if (mapInit)
            {
                waitdraw = true;
            }
            else
            {
                // If the panel size is unchanged, the existing bitmap is only repainted. timer_Tick
                // and resetWorker_DoWork reset tempSize to 0x0 so that the next call rebuilds the
                // bitmap.
                if (tempSize != panelMap.Size)
                {
                    tempSize = panelMap.Size;
                }
                else
                {
                    panelMap.Refresh();
                    return;
                }

                // Stays true until mapPainter_RunWorkerCompleted clears it.
                mapInit = true;

                BackgroundWorker mapPainter = new BackgroundWorker();
                mapPainter.DoWork += new DoWorkEventHandler(mapPainter_DoWork);
                mapPainter.RunWorkerCompleted += new RunWorkerCompletedEventHandler(mapPainter_RunWorkerCompleted);
                mapPainter.RunWorkerAsync();
            }
            #endregion
        }
        void UpdateWaitDraw()
        {
            // The flag is cleared before calling CreateMap so the queued request starts a render
            // instead of queueing itself again.
            if (!waitdraw) return;
            waitdraw = false;
            CreateMap();
        }
        #region myRegion
        void mapPainter_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            panelMap.Refresh();
            // The bitmap that DoWork replaced is freed here, on the UI thread, where no paint can
            // be drawing it.
            if (e.Error == null && e.Result != null) ((Bitmap)e.Result).Dispose();
            mapInit = false;
            UpdateWaitDraw();

            // GetOffsetRow is the row count reached by the scan, and tempRow is the last one seen.
            // When the scan enters a new row that is inside the visible window but below the top
            // row, the view scrolls by one row. It stays at the top until 5 rows are scanned.
            // Example: Value 10, 35 visible lines, scan row 12, so Value becomes 11.
            if (tempRow != GetOffsetRow)
            {
                tempRow = GetOffsetRow;
                if (scrollBar.Value == 0 && GetOffsetRow < 5)
                {
                    return;
                }
                if (scrollBar.Value < GetOffsetRow && GetOffsetRow < GetVisibleLines + scrollBar.Value && scrollBar.Enabled)
                {
                    if (!(scrollBar.Value + 1 > scrollBar.Maximum)) scrollBar.Value = scrollBar.Value + 1;
                }
            }
        }
        #endregion
        #region scan image tasks
        /// <summary>
        /// One image per block state: scanEmpty for free blocks, scanFull for used blocks with
        /// files, fat for used blocks without files, empty for blocks not scanned yet, and
        /// imgFocused for the hover highlight.
        /// </summary>
        private class MapImages
        {
            public Image empty = Properties.Resources.empty_thumb;
            public Image error = Properties.Resources.error_thumb2;
            public Image scanEmpty = Properties.Resources.ok_thumb;
            public Image fat = Properties.Resources.partition_thumb;
            public Image scanFull = Properties.Resources.full_thumb;
            public Image imgFocused = Properties.Resources.focused;
        }
        /// <summary>
        /// Lays out the visible thumbnails row by row on an 11-pixel grid, starting at
        /// GetFirstVisibleBlock. Example: 86 per row, so k = 90 lands at i = 1, j = 4 and is drawn
        /// at (44, 11).
        /// </summary>
        void mapPainter_DoWork(object sender, DoWorkEventArgs e)
        {
            long VisibleThumb = GetVisibleThumb;
            int ThumbInLine = GetThumbInLine;
            Point mapSize = new Point(panelMap.Width > 0 ? panelMap.Width : 1, panelMap.Height > 0 ? panelMap.Height : 1);
            Bitmap mapBitmap = new Bitmap(mapSize.X, mapSize.Y);
            Graphics mapCreator = Graphics.FromImage(mapBitmap);

            mapCreator.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
            mapCreator.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
            mapCreator.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bilinear;

            int i = 0;
            int j = 0;

            for (long k = 0; k < VisibleThumb; k++)
            {
                if (j == ThumbInLine)
                {
                    j = 0;
                    i++;
                }

                ulong tempBlock = (ulong)(GetFirstVisibleBlock + k);

                if (fs.BlocksInfo != null)
                {
                    // A block is drawn as scanned only when the scan front, SectorsDone /
                    // SectorInBlock, is past its index. Example: 2500 sectors done with 1000 per
                    // block means only blocks 0 and 1 show their state, even if later blocks
                    // already have entries.
                    if (fs.BlocksInfo.ContainsKey(tempBlock) && fs.SectorsDone / SectorInBlock > tempBlock)
                    {
                        if (fs.BlocksInfo[tempBlock].IsFree)
                        {
                            mapCreator.DrawImage(images.scanEmpty, j * 11, i * 11);
                        }
                        else
                        {
                            if (fs.BlocksInfo[tempBlock].Files.Count > 0)
                            {
                                mapCreator.DrawImage(images.scanFull, j * 11, i * 11);
                            }
                            else
                            {
                                mapCreator.DrawImage(images.fat, j * 11, i * 11);
                            }
                        }
                    }
                    else
                    {
                        mapCreator.DrawImage(images.empty, j * 11, i * 11);
                    }
                }
                else
                {
                    mapCreator.DrawImage(images.empty, j * 11, i * 11);
                }
                j++;
            }
            mapCreator.Dispose();
            // The finished bitmap replaces tmap as a whole, and Paint draws whichever bitmap was
            // completed last. The old one is handed to the completion handler to be freed.
            e.Result = tmap;
            tmap = mapBitmap;
        }
        #endregion
        private Dictionary<int, BlockEntryes> Blocks = new Dictionary<int, BlockEntryes>();
        #region ON screen draw
        MapImages images = new MapImages();
        Bitmap tmap;

        /// <summary>
        /// The bitmap sits at (1, 1), so the highlight is snapped to the 11-pixel grid under p and
        /// shifted by the same pixel. Example: p = (30, 15) puts it at (23, 12).
        /// </summary>
        void panelMap_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
            e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bilinear;

            if (tmap != null) e.Graphics.DrawImage(tmap, 1, 1);
            if (entry)
            {
                e.Graphics.DrawImage(images.imgFocused, (p.X / 11) * 11 + 1, (p.Y / 11) * 11 + 1);
            }
        }
        #endregion

        #region sizing

        int sectorSize;
        int SectorSize
        {
            get { return sectorSize; }
            set { sectorSize = value; }
        }
        /// <summary>
        /// Rounds scanned blocks up to whole rows. Example: 200 blocks at 86 per row gives 2 + 1 =
        /// 3. It returns 1 when fs.SectorsInBlock is 0 or the calculation throws.
        /// </summary>
        int GetOffsetRow
        {
            get
            {
                int offsetrow = 1;
                try
                {
                    if (fs.SectorsInBlock != 0)
                        offsetrow = ((int)(fs.SectorsDone / SectorInBlock)) / GetThumbInLine + (((int)(fs.SectorsDone / SectorInBlock)) % GetThumbInLine > 0 ? 1 : 0);
                }
                catch { }
                return offsetrow;
            }
        }

        ulong SectorInBlock = 1;
        /// <summary>
        /// Needs fs and SectorSize set first, as the constructor does before InitializeComponent.
        /// It sizes blocks so the map holds at most MaxThumbs thumbnails: SectorInBlock is
        /// TotalSectors / MaxThumbs rounded up, and TotalBlock is TotalSectors / SectorInBlock
        /// rounded up. Example: 10,001 sectors gives 3 per block and 3334 blocks.
        /// </summary>
        long DiskSize
        {
            set
            {
                try
                {
                    long sectors = value / SectorSize;
                    TotalBlock = MaxThumbs;
                    SectorInBlock = ((fs.TotalSectors % (ulong)MaxThumbs) > 0 ? ((ulong)fs.TotalSectors / (ulong)MaxThumbs) + 1 : (ulong)fs.TotalSectors / (ulong)MaxThumbs);
                    TotalBlock = (int)((fs.TotalSectors % SectorInBlock) > 0 ? ((ulong)fs.TotalSectors / SectorInBlock) + 1 : (ulong)fs.TotalSectors / SectorInBlock);
                }
                catch { }
            }
        }

        /// <summary>
        /// A full page (per row × per column), capped by the blocks left from the first visible
        /// row. Example: 86 × 35 = 3010 per page, TotalBlock 4000 at Value 20 leaves 4000 − 1720 =
        /// 2280.
        /// </summary>
        long GetVisibleThumb
        {
            get
            {
                long tbl = GetThumbInLine;
                long tbc = GetThumbInColumn;
                long visibleThumb = (tbl * tbc);
                visibleThumb = ((TotalBlock - scrollBar.Value * tbl) > visibleThumb ? visibleThumb : TotalBlock - scrollBar.Value * tbl);
                return visibleThumb;
            }
        }
        long GetFirstVisibleBlock
        {
            get
            {
                return scrollBar.Value * GetThumbInLine;
            }
        }
        long GetLastVisibleBlock
        {
            get
            {
                return GetFirstVisibleBlock + GetVisibleThumb;
            }
        }

        /// <summary>
        /// Rounds up, so a partly filled last row counts. Example: 2280 at 86 per row gives 26 + 1
        /// = 27.
        /// </summary>
        long GetVisibleLines
        {
            get
            {
                return GetVisibleThumb / GetThumbInLine + (GetVisibleThumb % GetThumbInLine == 0 ? 0 : 1);
            }
        }

        /// <summary>
        /// Pixel corner just past the last visible thumbnail: x covers that row's thumbnails, or a
        /// full row when it divides evenly, and y covers the full rows above it. Example: 2280 at
        /// 86 per row gives (484, 286).
        /// </summary>
        Point GetPointLastVisibleBlock
        {
            get
            {
                long tln = GetVisibleThumb / GetThumbInLine;
                return new Point((int)((GetVisibleThumb % GetThumbInLine > 0 ? GetVisibleThumb % GetThumbInLine : GetThumbInLine) * 11), (int)(tln * 11));
            }
        }
        int GetThumbInLine
        {
            get
            {
                // The one pixel taken off matches the bitmap's (1, 1) offset, and the result is at
                // least 1 so the divisions elsewhere never hit zero. Example: width 957 gives 86.
                return ((panelMap.Width - 1) / 11) > 0 ? (panelMap.Width - 1) / 11 : 1;
            }
        }

        int GetThumbInColumn
        {
            get
            {
                return ((panelMap.Height - 1) / 11) > 0 ? (panelMap.Height - 1) / 11 : 1;
            }
        }
        long GetTotalLines
        {
            get
            {
                return TotalBlock / GetThumbInLine + ((TotalBlock % GetThumbInLine == 0) ? 0 : 1);
            }
        }
        long TotalBlock;
        long PointerBlock;
        /// <summary>
        /// Maximum is total rows minus visible rows, so Value counts the rows scrolled off the top.
        /// LargeChange is 1, so the user can reach Maximum. Example: 4000 blocks at 86 per row is
        /// 47 rows, and with 35 visible the Maximum is 12.
        /// </summary>
        void SetScrollState()
        {
            int lns = (int)GetTotalLines;
            if (lns > GetVisibleLines)
            {
                scrollBar.Maximum = lns - (int)GetVisibleLines;
                scrollBar.Enabled = true;
                // A partial last page scrolls up by its empty rows, so the last line stays at the
                // bottom.
                int vl = Math.Max(0, scrollBar.Value - (int)(GetThumbInColumn - GetVisibleLines > 0 ? GetThumbInColumn - GetVisibleLines : 0));
                if (vl > scrollBar.Maximum) vl = scrollBar.Maximum;
                scrollBar.Value = vl;
            }
            else
            {
                scrollBar.Value = 0;
                scrollBar.Enabled = false;
            }
        }
        void panelMap_SizeChanged(object sender, EventArgs e)
        {
            // The scroll range is recomputed before redrawing because a new width changes
            // thumbnails per row and so the row count.
            SetScrollState();
            CreateMap();
        }
        #endregion

        #region sector entry mouse
        bool entry = false;
        Point p = new Point(0, 0);
        void panelMap_MouseMove(object sender, MouseEventArgs e)
        {
            p = e.Location;
            #region select Block
            // The cursor counts as over the map only inside the filled area: within the row width,
            // above the end of the visible rows, and not past the last thumbnail of the final row.
            if ((p.X + 1 > GetPointLastVisibleBlock.X && p.Y + 1 > GetPointLastVisibleBlock.Y) || (p.X + 1 > GetThumbInLine * 11 || p.Y + 1 > GetVisibleLines * 11))
            {
                tempblock = -1;
                entry = false;
            }
            else entry = true;
            // Example: Value 2, 86 per row, p = (30, 15) gives 172 + 86 + 2 = 260.
            PointerBlock = GetFirstVisibleBlock + ((p.Y / 11) * GetThumbInLine + p.X / 11);
            #endregion

            rectInControl = new System.Drawing.Rectangle(p.X, p.Y, 11, 11);
            int c = 0;
            if (fs.BlocksInfo != null && fs.BlocksInfo.ContainsKey((ulong)PointerBlock))
            {
                c = fs.BlocksInfo[(ulong)PointerBlock].Files.Count;
            }

            if(entry)
            {
                // While the cursor stays on the same block, the handler returns before Refresh.
                // tempblock is reset to -1 on leaving the filled area so that coming back updates
                // the caption again.
                if (tempblock != PointerBlock)
                {
                    tempblock = PointerBlock;
                }
                else return;
                if (fs.BlocksInfo == null || !fs.BlocksInfo.ContainsKey((ulong)PointerBlock)) return;
                if (fs.BlocksInfo[(ulong)PointerBlock].IsFree)
                    lblCursorInf.Text = String.Format(Constants.FullScan_MouseSelectedBlock, PointerBlock);
                else
                    if (c == 0)
                        lblCursorInf.Text = String.Format(Constants.FullScan_MouseSelectedBlockFat, PointerBlock);
                    else
                        lblCursorInf.Text = String.Format(Constants.FullScan_MouseSelectedBlockNotFree, PointerBlock, c);
                lblCursorInf.Visible = true;
            }
            else lblCursorInf.Visible = false;
            panelMap.Refresh();
        }
        void panelMap_MouseEnter(object sender, EventArgs e)
        {
        }
        void panelMap_MouseLeave(object sender, EventArgs e)
        {
            // Clears the highlight. CreateMap then only refreshes, unless a resize or scroll has
            // reset tempSize.
            entry = false;
            PointerBlock = -1;
            CreateMap();
            lblCursorInf.Visible = false;
        }
        #endregion
        #region blockinfo
        private ToolTip toolTip = new ToolTip();
        long tempblock = -1;
        void panelMap_MouseClick(object sender, MouseEventArgs e)
        {
            #region координаты ПКМ
            // The dialog opens only for an index below MaxThumbs that BlocksInfo has an entry for,
            // and it is modal over the main form.
            if (!(PointerBlock < MaxThumbs)) return;
            if (fs.BlocksInfo != null && fs.BlocksInfo.ContainsKey((ulong)PointerBlock))
            {
                frmBlockInformation frmB = new frmBlockInformation(fs, (ulong)PointerBlock);
                frmB.ShowDialog(frmMain.myForm);
            }
            #endregion

        }
        #endregion
        #region scroll

        void scrollBar_ValueChanged(object sender, EventArgs e)
        {
            // The worker only clears tempSize. Its completion then calls CreateMap, which rebuilds
            // the bitmap for the new first visible row because tempSize no longer matches the
            // panel.
            BackgroundWorker resetWorker = new BackgroundWorker();
            resetWorker.DoWork += new DoWorkEventHandler(resetWorker_DoWork);
            resetWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(resetWorker_RunWorkerCompleted);
            resetWorker.RunWorkerAsync();
        }

        void resetWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            CreateMap();
        }

        void resetWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            tempSize = new Size(0, 0);
        }

        void panelMap_TabStopChanged(object sender, EventArgs e)
        {
            // Focus goes to the scroll bar, so keyboard scrolling works after the map is clicked.
            scrollBar.Select();
        }

        void panelMap_Click(object sender, EventArgs e)
        {
            scrollBar.Select();
        }
        #endregion
    }
}
