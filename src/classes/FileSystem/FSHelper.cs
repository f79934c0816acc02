using FileRescueLib;

namespace FileRecoveryWizard.classes.FileSystem
{
    /// <summary>
    /// Where a drive's volume is read from: the disk (image) path, and the byte offset and length
    /// of the volume in it.
    /// </summary>
    public class FSHelper
    {
        public class PathOffsetLength
        {
            public string Path;
            public long Offset;
            public long Length;
            public int BytesPerSector;
        }

        public PathOffsetLength GetFileSystemPathOffsetLength(Drive drive)
        {
            PathOffsetLength r = new PathOffsetLength();
            r.BytesPerSector = 512;
            r.Length = (long)drive.Size;
            if (drive is LogicalDrive || drive is PartitionDrive)
            {
                // A volume lives inside the physical drive found up its parents; the physical
                // drive's Name is the disk image path.
                Drive p = drive.Parent;
                while (p != null && !(p is PhysicalDrive))
                    p = p.Parent;
                r.Path = p != null ? p.Name : drive.Name;
                r.Offset = drive is LogicalDrive ? (long)((LogicalDrive)drive).StartingOffset : (long)((PartitionDrive)drive).StartingOffset;
            }
            else
            {
                r.Path = drive.Name;
                r.Offset = 0;
            }
            return r;
        }
    }
}
