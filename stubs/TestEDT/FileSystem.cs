// Stand-in for the outside file-system library TestEDT (no registry serves it): reads FAT16,
// FAT32 and NTFS volumes from a disk or image file at a byte offset.
using System;
using System.Collections.Generic;
using System.IO;

namespace TestEDT
{
    public abstract partial class FileSystem
    {
        /// <summary>Ids of scanned elements are this and above; lower ids belong to the explorer.</summary>
        public const ulong IdBase = 1UL << 32;

        /// <summary>The disk or image file, and the volume's byte offset in it.</summary>
        private readonly string path;
        private readonly long offset;

        protected FileSystem(string path, long offset, long length)
        {
            this.path = path;
            this.offset = offset;
            Length = length;
        }

        /// <summary>Length of the volume in bytes.</summary>
        public long Length { get; private set; }
        public uint BytesPerSector { get; set; }
        public uint SectorsInCluster { get; set; }
        public ulong TotalSectors { get; set; }
        /// <summary>Sector (from the volume start) where cluster data starts: FAT's cluster 2, NTFS's cluster 0.</summary>
        public ulong FirstDataSector { get; set; }

        /// <summary>Bytes in a cluster.</summary>
        protected long ClusterBytes
        {
            get { return (long)BytesPerSector * SectorsInCluster; }
        }

        private long totalElements;
        /// <summary>Elements found so far by GetFiles; read by the UI while the scan runs.</summary>
        public long TotalElements
        {
            get { return System.Threading.Interlocked.Read(ref totalElements); }
        }
        protected void CountElement()
        {
            System.Threading.Interlocked.Increment(ref totalElements);
        }
        protected void ResetElements()
        {
            System.Threading.Interlocked.Exchange(ref totalElements, 0);
        }

        /// <summary>"FAT12", "FAT16", "FAT32", "NTFS" or "Unknown".</summary>
        public abstract string FileSystemName { get; }
        public virtual string VolumeLabel { get { return ""; } }

        /// <summary>Reads the boot sector at offset and returns NTFS, FAT32, FAT16 or UnknownFS.</summary>
        public static FileSystem GetFileSystem(string path, long offset, long length)
        {
            var boot = ReadAt(path, offset, 512);
            if (boot.Length == 512)
            {
                if (System.Text.Encoding.ASCII.GetString(boot, 3, 8) == "NTFS    ")
                {
                    var ntfs = NTFS.Open(path, offset, length, boot);
                    if (ntfs != null)
                    {
                        return ntfs;
                    }
                }
                else
                {
                    var fat = FatFileSystem.Open(path, offset, length, boot);
                    if (fat != null)
                    {
                        return fat;
                    }
                }
            }
            return new FileRescueLib.UnknownFS(path, offset, length);
        }

        /// <summary>True for 512 to 4096 bytes per sector and a power of two sectors per cluster,
        /// as a boot sector of a real volume gives them.</summary>
        protected static bool IsGeometry(uint bytesPerSector, uint sectorsInCluster)
        {
            return (bytesPerSector == 512 || bytesPerSector == 1024 || bytesPerSector == 2048 || bytesPerSector == 4096)
                && sectorsInCluster != 0 && (sectorsInCluster & (sectorsInCluster - 1)) == 0;
        }

        /// <summary>Every folder and file found, existing and deleted, keyed by FileReference.</summary>
        public abstract Dictionary<ulong, FileInformation> GetFiles();

        /// <summary>True when the sector (from the volume start) lies in an allocated cluster or in
        /// the file system's own area (boot sector, FAT, fixed root). UnknownFS: always false.</summary>
        public abstract bool IsSectorAllocated(ulong sector);

        /// <summary>Bytes of the volume's unallocated clusters.</summary>
        public abstract ulong GetFreeSpace();

        /// <summary>Writes the file's bytes (Size of them) to output. A full-scan file is read from
        /// FirstFileSector on; other files through the file system's own records.</summary>
        public void ReadFile(FileInformation file, Stream output)
        {
            if (file.InFullScan)
            {
                CopyRun((long)file.FirstFileSector * BytesPerSector, file.Size, output);
            }
            else if (file.IsFile)
            {
                ReadElement(file, output);
            }
        }

        /// <summary>Writes a listed file's bytes through the file system's own records.</summary>
        protected virtual void ReadElement(FileInformation file, Stream output)
        {
        }

        /// <summary>Copies count bytes from position (volume-relative) to output; stops at the volume's end.
        /// Returns the bytes written.</summary>
        protected long CopyRun(long position, long count, Stream output)
        {
            long done = 0;
            while (done < count)
            {
                var chunk = ReadBytes(position + done, (int)Math.Min(count - done, 1L << 20));
                if (chunk.Length == 0)
                {
                    break;
                }
                output.Write(chunk, 0, chunk.Length);
                done += chunk.Length;
            }
            return done;
        }

        /// <summary>Reads count bytes at position (from the volume start); fewer at the volume's or the file's end.</summary>
        public byte[] ReadBytes(long position, int count)
        {
            if (position < 0 || position >= Length)
            {
                return new byte[0];
            }
            return ReadAt(path, offset + position, (int)Math.Min(count, Length - position));
        }

        /// <summary>Reads count bytes at the file's byte position; fewer at its end. The file is opened
        /// for each read: the scan's worker thread and the UI read at the same time, and nothing stays
        /// open once the FileSystem is dropped.</summary>
        private static byte[] ReadAt(string file, long position, int count)
        {
            var buffer = new byte[count];
            int got = 0;
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Seek(position, SeekOrigin.Begin);
                int n;
                while (got < count && (n = stream.Read(buffer, got, count - got)) > 0)
                {
                    got += n;
                }
            }
            if (got < count)
            {
                Array.Resize(ref buffer, got);
            }
            return buffer;
        }

        /// <summary>A scanned folder or file; a file's extension (with the dot) comes from its name.</summary>
        protected static FileInformation NewElement(ulong id, ulong parentId, string name, bool isFolder, bool deleted, long size, ulong firstCluster)
        {
            int dot = name.LastIndexOf('.');
            return new FileInformation
            {
                FileReference = id,
                ParentDirectoryID = parentId,
                Name = name,
                Extension = !isFolder && dot >= 0 && dot < name.Length - 1 ? name.Substring(dot) : "",
                IsFile = !isFolder,
                IsDeleted = deleted,
                Size = isFolder ? 0 : size,
                FirstCluster = firstCluster
            };
        }

        /// <summary>Puts each element in its parent folder's ReservedFilesInFolder; an element whose
        /// parent is missing, not a folder, or part of a loop gets root as its parent (the explorer
        /// hangs those under the drive).</summary>
        protected static void LinkTree(Dictionary<ulong, FileInformation> found, ulong root)
        {
            foreach (var info in found.Values)
            {
                FileInformation parent;
                if (!found.TryGetValue(info.ParentDirectoryID, out parent) || parent.IsFile || parent == info)
                {
                    info.ParentDirectoryID = root;
                }
            }
            foreach (var info in found.Values)
            {
                var seen = new HashSet<ulong> { info.FileReference };
                ulong up = info.ParentDirectoryID;
                while (up != root)
                {
                    if (!seen.Add(up))
                    {
                        info.ParentDirectoryID = root;
                        break;
                    }
                    up = found[up].ParentDirectoryID;
                }
            }
            foreach (var info in found.Values)
            {
                if (info.ParentDirectoryID != root)
                {
                    found[info.ParentDirectoryID].ReservedFilesInFolder.Add(info.FileReference);
                }
            }
        }
    }
}
