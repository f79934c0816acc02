/*
 * Shows the details of a drive as name/value rows in a two-column list. A caller passes a
 * physical, logical or image drive object, either to the constructor or to GenarateListView.
 * GenarateListView picks one of three builders by the object's exact runtime type. Each builder
 * collects its rows in a local list, grouping them under bold section headings separated by blank
 * rows. It then replaces the list view's contents in one batch. The list view is a subclass that
 * reduces flicker while it is repopulated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FileRescueLib;

namespace FileRecoveryWizard.Controls
{
	public class ucPhysDriveInfo : UserControl
	{
		/// <summary>
		/// List view that double-buffers its painting and ignores background-erase requests, so
		/// clearing and refilling rows does not flash the background.
		/// </summary>
		public class FlickerFreeListView : ListView
		{
			private const int WmEraseBkgnd = 0x0014;

			public FlickerFreeListView()
			{
				DoubleBuffered = true;
			}

			/// <summary>
			/// The erase-background message is marked handled with a zero result and is not passed
			/// to the base class, so the background is never erased separately from the
			/// double-buffered paint. Every other message goes through the normal handling.
			/// </summary>
			protected override void WndProc(ref Message m)
			{
				if (m.Msg == WmEraseBkgnd)
				{
					m.Result = IntPtr.Zero;
				}
				else base.WndProc(ref m);
			}
		}

		private IContainer components = null;

		public ucPhysDriveInfo()
		{
			InitializeComponent();
			// The designer gives the columns the fixed texts "Name" and "Value". Those texts are
			// overwritten here with the strings from Constants, so this must run after
			// InitializeComponent.
			listView1.Columns[0].Text = Constants.DriveInfo_clmName;
			listView1.Columns[1].Text = Constants.DriveInfo_clmValue;
		}
		
		/// <summary>
		/// Chains to the parameterless constructor, so the list view exists and its headers are set
		/// before the rows are built.
		/// </summary>
		public ucPhysDriveInfo(object drive) : this()
		{
			GenarateListView(drive);
		}

		#region Method

		/// <summary>
		/// Matching uses exact type equality, so a subclass of one of the drive classes matches
		/// none of the branches and leaves the current rows unchanged. A null drive throws on
		/// GetType.
		/// </summary>
		public void GenarateListView(object drive)
		{
			if (drive.GetType() == typeof(PhysDrive)) _GenarateListView((PhysDrive)drive);
			if (drive.GetType() == typeof(LogicalDrive)) _GenarateListViewLogical(drive);
			if (drive.GetType() == typeof(ImageDrive)) _GenarateListViewImage(drive);
		}

		/// <summary>
		/// Builds four sections for an image drive: identification, properties, geometry and state.
		/// Value rows are indented by four spaces under their heading.
		/// </summary>
		public void _GenarateListViewImage(object drive)
		{
			var image = drive as ImageDrive;
			var list = new List<ListViewItem>();
			ListViewItem listviewItem1;
			listviewItem1 = new ListViewItem(new[] { Constants.DriveInfo_ImageIdentificator });
			listviewItem1.Font = new Font(Font, FontStyle.Bold);
			list.Add(listviewItem1);
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_Name, image.Name }));
			// If reading the volume label throws, the volume row is left out and the rest of the
			// list is still built.
			try
			{
				list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_Volume, image.VolumeLabel }));
			}
			catch
			{}
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_SysPath, image.SystemPath }));
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_Category, image.Category.ToString() }));
			
			list.Add(new ListViewItem(""));
			listviewItem1 = new ListViewItem(new[] { Constants.DriveInfo_Properties });
			listviewItem1.Font = new Font(Font, FontStyle.Bold);
			list.Add(listviewItem1);
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_TotalSpace, image.TotalSpace.ToString() }));
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_DriveType, image.DriveTypE }));
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_DateCreated, image.DateCreadted.ToShortDateString() }));
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_TimeCreated, image.DateCreadted.ToShortTimeString() }));
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_FileSystem, image.FileSystem }));
			
			list.Add(new ListViewItem(""));
			listviewItem1 = new ListViewItem(new[] { Constants.DriveInfo_Geometry });
			listviewItem1.Font = new Font(Font, FontStyle.Bold);
			list.Add(listviewItem1);
			// Total sectors is a ceiling division, so a partial last sector still counts. For
			// example, a TotalSpace of 1000 with 512 bytes per sector gives 1000 / 512 = 1. The
			// remainder of 488 adds 1, for 2 sectors.
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_TotalSectors, (image.TotalSpace / image.BytesPerSector + (image.TotalSpace % image.BytesPerSector > 0 ? 1 : 0)).ToString()}));
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_BytesPerSector, image.BytesPerSector.ToString() }));
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_ClasterSize, image.ClusterSize.ToString() }));
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_TotalClasters, image.TotalClusters.ToString() }));


			list.Add(new ListViewItem(""));
			listviewItem1 = new ListViewItem(new[] { Constants.DriveInfo_State });
			listviewItem1.Font = new Font(Font, FontStyle.Bold);
			list.Add(listviewItem1);
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_State, image.IsReady ? Constants.DriveInfo_Ready : Constants.DriveInfo_NotReady }));
			// Suspending layout around the dispose, clear and add steps lets the list lay out once
			// for the whole replacement rather than for each row.
			listView1.SuspendLayout();
			// The bold heading fonts of the old rows are freed with them.
			foreach (ListViewItem item in listView1.Items) if (item.Font != listView1.Font) item.Font.Dispose();
			// The old rows are cleared before the new ones are added, so the list shows only the
			// current drive. AddRange inserts all rows in a single call.
			listView1.Items.Clear();
			listView1.Items.AddRange(list.ToArray());
			listView1.ResumeLayout();
		}

		/// <summary>
		/// Builds four sections for a logical drive: identification, properties, logical geometry
		/// and state. It follows the same row and heading layout as the image builder.
		/// </summary>
		public void _GenarateListViewLogical(object drive)
		{
			var logic = drive as LogicalDrive;
			var list = new List<ListViewItem>();
			ListViewItem listviewItem1;
			listviewItem1 = new ListViewItem(new[] { Constants.DriveInfo_LogicalDiscIdent });
			listviewItem1.Font = new Font(Font, FontStyle.Bold);
			list.Add(listviewItem1);
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_Name, logic.Name }));
			try
			{
				list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_Volume, logic.VolumeLabel }));
			}
			catch
			{}
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_OSObject, logic.VolumeGUID }));
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_Category, logic.Category.ToString() }));
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_Description, logic.Description.ToString() }));
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_SerialNumber, logic.SerialNumber}));
			
			list.Add(new ListViewItem(""));
			listviewItem1 = new ListViewItem(new[] { Constants.DriveInfo_Properties });
			listviewItem1.Font = new Font(Font, FontStyle.Bold);
			list.Add(listviewItem1);
			// The file system row is skipped if reading it throws, the same as the volume label
			// above.
			try
			{
				list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_FileSystem, logic.FileSystem }));
			}
			catch{}
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_PartitionStruct, logic.PartitionStruct.ToString() }));
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_Boot, logic.BootIndicator.ToString() }));
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_Rewrite, logic.RewritePartition.ToString() }));
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_Recognized, logic.RecognizedPartition.ToString() }));
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_PartitionNumber, logic.PartitionNumber.ToString() }));
			
			list.Add(new ListViewItem(""));
			listviewItem1 = new ListViewItem(new[] { Constants.DriveInfo_LogicalGeometry });
			listviewItem1.Font = new Font(Font, FontStyle.Bold);
			list.Add(listviewItem1);
			// The size format shows each space value twice: once as the text produced by
			// BytesToStr and once as the raw byte count.
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_TotalVolumeSpace, string.Format(Constants.DriveInfo_SizeBytes, Utils.BytesToStr(logic.TotalSpace), logic.TotalSpace) }));
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_TotalPartitionSpace, string.Format(Constants.DriveInfo_SizeBytes, Utils.BytesToStr(logic.PartSpace), logic.PartSpace) }));
			// Free space in bytes is free clusters times sectors per cluster times bytes per
			// sector. For example, 1000 free clusters with 8 sectors of 512 bytes give 1000 × 8 ×
			// 512 = 4,096,000 bytes.
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_FreeSpace, string.Format(Constants.DriveInfo_SizeBytes, Utils.BytesToStr(logic.NumberOfFreeClusters * logic.SectorPerClaster * logic.BytesPerSector), logic.NumberOfFreeClusters * logic.SectorPerClaster * logic.BytesPerSector) }));
			// The partition offset is shown in bytes and in sectors, where sectors are the offset
			// divided by bytes per sector. For example, 1,048,576 / 512 = 2048. If this throws,
			// the row is omitted.
			try
			{
				list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_PartitionOffset, string.Format(Constants.DriveInfo_SizeSectors, logic.PartitionOffset, logic.PartitionOffset / logic.BytesPerSector) }));
			}
			catch{}
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_TotalClasters, logic.TotalClusters.ToString() }));
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_VolumeSectors, logic.TotalSectors.ToString() }));
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_PartitionSectors, logic.PartSectors.ToString() }));
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_SectorsPerClaster, logic.SectorPerClaster.ToString() }));
			// Bytes per sector goes through BytesToStr here, while the other geometry counts use
			// plain ToString.
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_BytesPerSector, Utils.BytesToStr(logic.BytesPerSector) }));
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_HiddenSectors, logic.HiddenSectors.ToString() }));
			
			list.Add(new ListViewItem(""));
			listviewItem1 = new ListViewItem(new[] { Constants.DriveInfo_LogicalDiskState });
			listviewItem1.Font = new Font(Font, FontStyle.Bold);
			list.Add(listviewItem1);
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_State, logic.IsReady ? Constants.DriveInfo_Ready : Constants.DriveInfo_NotReady }));
			listView1.SuspendLayout();
			// The bold heading fonts of the old rows are freed with them.
			foreach (ListViewItem item in listView1.Items) if (item.Font != listView1.Font) item.Font.Dispose();
			listView1.Items.Clear();
			listView1.Items.AddRange(list.ToArray());
			listView1.ResumeLayout();
		}

		/// <summary>
		/// Builds four sections for a physical device: identification, properties, device geometry
		/// and state. It takes the typed drive directly, so the type dispatch has already happened.
		/// </summary>
		public void _GenarateListView(PhysDrive drive)
		{
			var list = new List<ListViewItem>();
			ListViewItem listviewItem1;
			listviewItem1 = new ListViewItem(new[] { Constants.DriveInfo_DeviceIdentificator });
			listviewItem1.Font = new Font(Font, FontStyle.Bold);
			list.Add(listviewItem1);
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_SysPath, drive.SystemPath }));
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_Type, drive.Type.ToString() }));
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_Category, drive.Category.ToString() }));
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_DeviceNumber, drive.DeviceNumber }));
			list.Add(new ListViewItem(""));
			listviewItem1 = new ListViewItem(new[] { Constants.DriveInfo_Properties });
			listviewItem1.Font = new Font(Font, FontStyle.Bold);
			list.Add(listviewItem1);
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_MediaType, drive.MediaType }));
			list.Add(new ListViewItem(""));
			listviewItem1 = new ListViewItem(new[] { Constants.DriveInfo_DeviceGeometry });
			listviewItem1.Font = new Font(Font, FontStyle.Bold);
			list.Add(listviewItem1);
			// Size is cast to long before it is passed to BytesToStr.
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_TotalSpace, Utils.BytesToStr((long)drive.Size) }));
			// Unlike the image builder, the sector count here is plain integer division, so a
			// partial last sector is dropped. For example, 1,000,204,886,016 / 512 =
			// 1,953,525,168.
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_Sectors, (drive.Size / drive.BytesPerSector).ToString() }));
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_Cylinders, drive.TotalCylinders.ToString() }));
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_TracksPerCylinder, drive.TracksPerCylinder.ToString() }));
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_SectorsPerTrack, drive.SectorsPerTrack.ToString() }));
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_BytesPerSector, Utils.BytesToStr(drive.BytesPerSector) }));
			
			list.Add(new ListViewItem(""));
			listviewItem1 = new ListViewItem(new[] { Constants.DriveInfo_DeviceState });
			listviewItem1.Font = new Font(Font, FontStyle.Bold);
			list.Add(listviewItem1);
			list.Add(new ListViewItem(new[] { "    " + Constants.DriveInfo_State, drive.State }));
			listView1.SuspendLayout();
			// The bold heading fonts of the old rows are freed with them.
			foreach (ListViewItem item in listView1.Items) if (item.Font != listView1.Font) item.Font.Dispose();
			listView1.Items.Clear();
			listView1.Items.AddRange(list.ToArray());
			listView1.ResumeLayout();
		}

		private void tabPage2_Paint(object sender, PaintEventArgs e)
		{

		}

		#endregion

		private void ucPhysDriveInfo_Load(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// When called with disposing true, the container's components are released and then the
		/// base disposal runs, which also disposes the child list view.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.listView1 = new ucPhysDriveInfo.FlickerFreeListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colValue = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colName,
            this.colValue});
			this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView1.FullRowSelect = true;
			this.listView1.GridLines = true;
			this.listView1.Location = new System.Drawing.Point(0, 0);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(609, 560);
			this.listView1.TabIndex = 0;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// colName
			// 
			this.colName.Text = "Name";
			this.colName.Width = 150;
			// 
			// colValue
			// 
			this.colValue.Text = "Value";
			this.colValue.Width = 300;
			// 
			// ucPhysDriveInfo
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.listView1);
			this.Name = "ucPhysDriveInfo";
			this.Size = new System.Drawing.Size(609, 560);
			this.Load += new System.EventHandler(this.ucPhysDriveInfo_Load);
			this.ResumeLayout(false);

		}

		#endregion

		/// <summary>
		/// The only child control, docked to fill the user control. Each builder replaces all of
		/// its rows.
		/// </summary>
		private FlickerFreeListView listView1;
		private ColumnHeader colName;
		private ColumnHeader colValue;
	}
}
