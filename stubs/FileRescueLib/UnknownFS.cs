// Stand-in for the outside library FileRescueLib's unknown volume: a volume that is neither FAT nor
// NTFS. It lists no elements; the caller sets its geometry so the full scan can search it.
using System.Collections.Generic;
using TestEDT;

namespace FileRescueLib
{
    public class UnknownFS : FileSystem
    {
        public UnknownFS(string path, long offset, long length)
            : base(path, offset, length)
        {
        }

        public override string FileSystemName
        {
            get { return "Unknown"; }
        }

        public override Dictionary<ulong, FileInformation> GetFiles()
        {
            return new Dictionary<ulong, FileInformation>();
        }

        public override bool IsSectorAllocated(ulong sector)
        {
            return false;
        }

        public override ulong GetFreeSpace()
        {
            return (ulong)Length;
        }
    }
}
