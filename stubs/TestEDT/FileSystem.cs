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

        protected FileSystem(string path, long offset, long length)
        {
            Path = path;
            Offset = offset;
            Length = length;
        }

        public string Path { get; private set; }
        /// <summary>Byte offset of the volume in the file at Path.</summary>
        public long Offset { get; private set; }
        /// <summary>Length of the volume in bytes.</summary>
        public long Length { get; private set; }
        public uint BytesPerSector { get; set; }
        public uint SectorsInCluster { get; set; }
        public ulong TotalSectors { get; set; }
        /// <summary>Sector (from the volume start) where cluster data starts: FAT's cluster 2, NTFS's cluster 0.</summary>
        public ulong FirstDataSector { get; set; }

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

        /// <summary>"FAT16", "FAT32", "NTFS" or "Unknown".</summary>
        public abstract string FileSystemName { get; }
        public virtual string VolumeLabel { get { return ""; } }

        /// <summary>Reads the boot sector at offset and returns NTFS, FAT32, FAT16 or UnknownFS.</summary>
        public static FileSystem GetFileSystem(string path, long offset, long length)
        {
            var boot = new byte[512];
            int got;
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                fs.Seek(offset, SeekOrigin.Begin);
                got = ReadFully(fs, boot, 0, boot.Length);
            }
            if (got == boot.Length)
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
            if (position < 0 || count <= 0 || (Length > 0 && position >= Length))
            {
                return new byte[0];
            }
            if (Length > 0 && count > Length - position)
            {
                count = (int)(Length - position);
            }
            var buffer = new byte[count];
            int got;
            // Opened for each read: the scan's worker thread and the UI read at the same time, and
            // nothing stays open once the FileSystem is dropped.
            using (var stream = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Seek(Offset + position, SeekOrigin.Begin);
                got = ReadFully(stream, buffer, 0, count);
            }
            if (got < count)
            {
                Array.Resize(ref buffer, got);
            }
            return buffer;
        }

        private static int ReadFully(Stream s, byte[] buffer, int offset, int count)
        {
            int total = 0;
            while (total < count)
            {
                int n = s.Read(buffer, offset + total, count - total);
                if (n <= 0)
                {
                    break;
                }
                total += n;
            }
            return total;
        }

        /// <summary>"name.ext" -> ".ext"; "" when the name has no extension.</summary>
        internal static string ExtensionOf(string name)
        {
            int dot = name.LastIndexOf('.');
            return dot >= 0 && dot < name.Length - 1 ? name.Substring(dot) : "";
        }
    }
}
