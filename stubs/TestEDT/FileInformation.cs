// Stand-in for the outside file-system library TestEDT (no registry serves it): one folder or
// file found on a volume, as the program's explorer and type view use it.
using System.Collections.Generic;

namespace TestEDT
{
    public class FileInformation
    {
        /// <summary>Ids of scanned elements start here (see FileSystem.IdBase).</summary>
        public ulong FileReference { get; set; }
        public ulong ParentDirectoryID { get; set; }
        public string Name { get; set; } = "";
        /// <summary>With the leading dot, ".jpg"; empty when the name has none.</summary>
        public string Extension { get; set; } = "";
        public bool IsFile { get; set; }
        public bool IsDeleted { get; set; }
        public long Size { get; set; }
        public List<ulong> ReservedFilesInFolder { get; set; } = new List<ulong>();
        public ulong ParentTypeID { get; set; }
        public bool IsIncludeDeleted { get; set; }
        public bool InFullScan { get; set; }
        public ulong FirstFileSector { get; set; }
        public int SignatureID { get; set; }

        /// <summary>FAT: the first cluster of the file's data. NTFS: the MFT record number.</summary>
        public ulong FirstCluster { get; set; }
    }
}
