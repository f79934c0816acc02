// Stand-in for the outside library FileRescueLib's drive model (physical disks, partitions,
// logical drives and drive images) as the drive page's tree, map and PropertyGrid show it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace FileRescueLib
{
    public enum DriveType
    {
        FIXED,
        CD_ROM,
        IMAGE
    }

    public abstract class Drive
    {
        [ReadOnly(true)]
        [Description("Device or image path; for a logical drive its letter.")]
        public string Name { get; set; }

        [ReadOnly(true)]
        public string Caption { get; set; }

        [ReadOnly(true)]
        [Description("Size in bytes.")]
        public ulong Size { get; set; }

        [Browsable(false)]
        public Drive Parent { get; internal set; }

        /// <summary>Where ucDriveMap drew the drive on its last paint.</summary>
        [Browsable(false)]
        public Rectangle Rectangle { get; set; }

        [DisplayName("Drive Type")]
        public DriveType LocalDriveType { get; internal set; }

        [DisplayName("File System")]
        public virtual string FileSystemType { get; internal set; }

        public virtual string GetDriveName()
        {
            return Name;
        }

        /// <summary>The name of the file system of the volume at offset in the file ("FAT16",
        /// "FAT32", "NTFS"), or "" when none is found there.</summary>
        internal static string ReadFileSystemType(string path, long offset, long length)
        {
            try
            {
                TestEDT.FileSystem fs = TestEDT.FileSystem.GetFileSystem(path, offset, length);
                return fs is UnknownFS ? "" : fs.FileSystemName;
            }
            catch (Exception)
            {
                return "";
            }
        }
    }

    public class PhysicalDrive : Drive
    {
        private readonly List<PartitionDrive> partitions = new List<PartitionDrive>();

        public PhysicalDrive()
        {
            LocalDriveType = DriveType.FIXED;
            FileSystemType = "";
        }

        [Description("Disk number.")]
        public int Index { get; internal set; }

        public List<PartitionDrive> GetPartitionDrives()
        {
            return partitions;
        }

        public override string GetDriveName()
        {
            return string.Format("Disk {0} ({1})", Index, Caption);
        }
    }

    public class PartitionDrive : Drive
    {
        private readonly List<LogicalDrive> logicalDrives = new List<LogicalDrive>();

        public PartitionDrive()
        {
            LocalDriveType = DriveType.FIXED;
            FileSystemType = "";
        }

        [DisplayName("Starting Offset")]
        [Description("Byte offset of the partition on the disk.")]
        public ulong StartingOffset { get; internal set; }

        public List<LogicalDrive> GetLogicalDrives()
        {
            return logicalDrives;
        }

        public override string GetDriveName()
        {
            return Caption;
        }
    }

    public class LogicalDrive : Drive
    {
        public LogicalDrive()
        {
            LocalDriveType = DriveType.FIXED;
            FileSystemType = "";
            VolumeName = "";
        }

        [DisplayName("Volume Name")]
        public string VolumeName { get; internal set; }

        [DisplayName("Starting Offset")]
        [Description("Byte offset of the volume on the disk.")]
        public ulong StartingOffset { get; internal set; }

        [DisplayName("Free Space")]
        [Description("Bytes in unallocated clusters.")]
        public ulong FreeSpace { get; internal set; }
    }

    public class ImageDrive : Drive
    {
        private string fileSystemType;

        public ImageDrive()
        {
            LocalDriveType = DriveType.IMAGE;
        }

        /// <summary>Read from the image's volume (at its start) when first asked.</summary>
        [DisplayName("File System")]
        public override string FileSystemType
        {
            get
            {
                if (fileSystemType == null)
                    fileSystemType = ReadFileSystemType(Name, 0, (long)Size);
                return fileSystemType;
            }
        }

        public override string GetDriveName()
        {
            return Caption;
        }
    }
}
