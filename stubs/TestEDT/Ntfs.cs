// Stand-in for the outside file-system library TestEDT (no registry serves it): NTFS volumes, read
// from their MFT records (in use or not), data runs and $Bitmap.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TestEDT
{
    public class NTFS : FileSystem
    {
        private const ulong RootRecord = 5;
        private const ulong FirstUserRecord = 16;

        private long clusterBytes;
        private int recordSize;
        private long mftLcn;
        /// <summary>The MFT's data runs: (first VCN, LCN, clusters).</summary>
        private List<long[]> mftRuns;
        private long mftSize;

        private readonly object bitmapLock = new object();
        private byte[] bitmap;
        private string volumeLabel;

        private NTFS(string path, long offset, long length)
            : base(path, offset, length)
        {
        }

        /// <summary>Reads the NTFS boot sector; null when its geometry makes no sense.</summary>
        internal static FileSystem Open(string path, long offset, long length, byte[] boot)
        {
            uint bps = BitConverter.ToUInt16(boot, 0x0B);
            byte spcRaw = boot[0x0D];
            uint spc = spcRaw > 0x80 ? 1u << (256 - spcRaw) : spcRaw;
            if ((bps != 512 && bps != 1024 && bps != 2048 && bps != 4096) || spc == 0 || (spc & (spc - 1)) != 0)
            {
                return null;
            }
            var fs = new NTFS(path, offset, length);
            fs.BytesPerSector = bps;
            fs.SectorsInCluster = spc;
            fs.TotalSectors = BitConverter.ToUInt64(boot, 0x28);
            fs.FirstDataSector = 0;
            fs.clusterBytes = (long)bps * spc;
            sbyte perRecord = (sbyte)boot[0x40];
            fs.recordSize = perRecord < 0 ? 1 << -perRecord : (int)(perRecord * fs.clusterBytes);
            fs.mftLcn = BitConverter.ToInt64(boot, 0x30);
            if (fs.recordSize < 256 || fs.recordSize > 65536 || fs.mftLcn <= 0)
            {
                return null;
            }
            // Record 0 ($MFT) gives the MFT's own runs.
            var first = fs.ReadBytes(fs.mftLcn * fs.clusterBytes, fs.recordSize);
            if (first.Length < fs.recordSize || !ApplyFixups(first))
            {
                return null;
            }
            var data = FindAttribute(first, 0x80, true);
            if (data < 0 || first[data + 8] == 0)
            {
                return null;
            }
            fs.mftRuns = DataRuns(first, data);
            fs.mftSize = BitConverter.ToInt64(first, data + 0x30);
            return fs;
        }

        public override string FileSystemName
        {
            get { return "NTFS"; }
        }

        public override string VolumeLabel
        {
            get
            {
                if (volumeLabel == null)
                {
                    string label = "";
                    var record = ReadRecord(3);
                    if (record != null)
                    {
                        int a = FindAttribute(record, 0x60, false);
                        if (a >= 0 && record[a + 8] == 0)
                        {
                            int len = BitConverter.ToInt32(record, a + 0x10);
                            int at = a + BitConverter.ToUInt16(record, a + 0x14);
                            label = Encoding.Unicode.GetString(record, at, len);
                        }
                    }
                    volumeLabel = label;
                }
                return volumeLabel;
            }
        }

        /// <summary>Applies the update sequence array; false when the record is not an intact one.</summary>
        private static bool ApplyFixups(byte[] record)
        {
            if (record[0] != 'F' || record[1] != 'I' || record[2] != 'L' || record[3] != 'E')
            {
                return false;
            }
            int usaOffset = BitConverter.ToUInt16(record, 4);
            int usaCount = BitConverter.ToUInt16(record, 6);
            if (usaCount < 2 || usaOffset + usaCount * 2 > record.Length)
            {
                return false;
            }
            int stride = record.Length / (usaCount - 1);
            for (int i = 1; i < usaCount; i++)
            {
                int end = i * stride - 2;
                if (record[end] != record[usaOffset] || record[end + 1] != record[usaOffset + 1])
                {
                    return false;
                }
                record[end] = record[usaOffset + i * 2];
                record[end + 1] = record[usaOffset + i * 2 + 1];
            }
            return true;
        }

        /// <summary>Offset of the first attribute of the type (unnamed only when asked); -1 when none.</summary>
        private static int FindAttribute(byte[] record, uint type, bool unnamed)
        {
            int a = BitConverter.ToUInt16(record, 0x14);
            while (a + 16 <= record.Length)
            {
                uint t = BitConverter.ToUInt32(record, a);
                int len = BitConverter.ToInt32(record, a + 4);
                if (t == 0xFFFFFFFF || len <= 0 || a + len > record.Length)
                {
                    break;
                }
                if (t == type && (!unnamed || record[a + 9] == 0))
                {
                    return a;
                }
                a += len;
            }
            return -1;
        }

        /// <summary>The runs of a non-resident attribute: (first VCN, LCN or -1 when sparse, clusters).</summary>
        private static List<long[]> DataRuns(byte[] record, int attr)
        {
            var runs = new List<long[]>();
            int len = BitConverter.ToInt32(record, attr + 4);
            int p = attr + BitConverter.ToUInt16(record, attr + 0x20);
            int end = attr + len;
            long vcn = BitConverter.ToInt64(record, attr + 0x10);
            long lcn = 0;
            while (p < end && record[p] != 0)
            {
                int lenSize = record[p] & 0x0F;
                int offSize = record[p] >> 4;
                p++;
                if (lenSize == 0 || lenSize > 8 || offSize > 8 || p + lenSize + offSize > end)
                {
                    break;
                }
                long count = 0;
                for (int k = lenSize - 1; k >= 0; k--)
                {
                    count = (count << 8) | record[p + k];
                }
                p += lenSize;
                long delta = 0;
                if (offSize > 0)
                {
                    delta = (sbyte)record[p + offSize - 1];
                    for (int k = offSize - 2; k >= 0; k--)
                    {
                        delta = (delta << 8) | record[p + k];
                    }
                    lcn += delta;
                }
                p += offSize;
                runs.Add(new[] { vcn, offSize == 0 ? -1 : lcn, count });
                vcn += count;
            }
            return runs;
        }

        /// <summary>Reads count bytes at position of the data described by runs.</summary>
        private byte[] ReadRuns(List<long[]> runs, long position, int count)
        {
            var buffer = new byte[count];
            int done = 0;
            while (done < count)
            {
                long pos = position + done;
                long vcn = pos / clusterBytes;
                long[] run = null;
                foreach (var r in runs)
                {
                    if (vcn >= r[0] && vcn < r[0] + r[2])
                    {
                        run = r;
                        break;
                    }
                }
                if (run == null)
                {
                    break;
                }
                long runEnd = (run[0] + run[2]) * clusterBytes;
                int n = (int)Math.Min(count - done, runEnd - pos);
                if (run[1] >= 0)
                {
                    var bytes = ReadBytes(run[1] * clusterBytes + (pos - run[0] * clusterBytes), n);
                    Buffer.BlockCopy(bytes, 0, buffer, done, bytes.Length);
                    if (bytes.Length < n)
                    {
                        done += bytes.Length;
                        break;
                    }
                }
                done += n;
            }
            if (done < count)
            {
                Array.Resize(ref buffer, done);
            }
            return buffer;
        }

        /// <summary>MFT record number's bytes with fixups applied; null when it is not an intact record.</summary>
        private byte[] ReadRecord(ulong number)
        {
            var record = ReadRuns(mftRuns, (long)number * recordSize, recordSize);
            return record.Length == recordSize && ApplyFixups(record) ? record : null;
        }

        public override Dictionary<ulong, FileInformation> GetFiles()
        {
            ResetElements();
            var found = new Dictionary<ulong, FileInformation>();
            long records = mftSize / recordSize;
            const int batch = 256;
            for (long start = (long)FirstUserRecord; start < records; start += batch)
            {
                int n = (int)Math.Min(batch, records - start);
                var chunk = ReadRuns(mftRuns, start * recordSize, n * recordSize);
                for (int k = 0; (k + 1) * recordSize <= chunk.Length; k++)
                {
                    var record = new byte[recordSize];
                    Buffer.BlockCopy(chunk, k * recordSize, record, 0, recordSize);
                    FileInformation info;
                    try
                    {
                        info = ParseRecord(record, (ulong)(start + k));
                    }
                    catch (ArgumentException)
                    {
                        info = null; // a damaged record whose offsets point outside it
                    }
                    catch (IndexOutOfRangeException)
                    {
                        info = null;
                    }
                    if (info != null)
                    {
                        found.Add(info.FileReference, info);
                        CountElement();
                    }
                }
            }
            LinkParents(found);
            return found;
        }

        /// <summary>The element a base record describes; null for extension records, records without
        /// a file name and the system's own files.</summary>
        private FileInformation ParseRecord(byte[] record, ulong number)
        {
            if (!ApplyFixups(record) || BitConverter.ToUInt64(record, 0x20) != 0)
            {
                return null;
            }
            ushort flags = BitConverter.ToUInt16(record, 0x16);
            string name = null;
            ulong parent = 0;
            int a = BitConverter.ToUInt16(record, 0x14);
            long size = 0;
            bool longName = false;
            while (a + 16 <= record.Length)
            {
                uint type = BitConverter.ToUInt32(record, a);
                int len = BitConverter.ToInt32(record, a + 4);
                if (type == 0xFFFFFFFF || len <= 0 || a + len > record.Length)
                {
                    break;
                }
                if (type == 0x30 && record[a + 8] == 0)
                {
                    int v = a + BitConverter.ToUInt16(record, a + 0x14);
                    int chars = record[v + 0x40];
                    byte space = record[v + 0x41];
                    // A Win32 or POSIX name wins over a DOS-only one.
                    if (v + 0x42 + chars * 2 <= record.Length && (name == null || (!longName && space != 2)))
                    {
                        name = Encoding.Unicode.GetString(record, v + 0x42, chars * 2);
                        parent = BitConverter.ToUInt64(record, v) & 0xFFFFFFFFFFFFUL;
                        longName = space != 2;
                    }
                }
                else if (type == 0x80 && record[a + 9] == 0)
                {
                    size = record[a + 8] == 0 ? BitConverter.ToUInt32(record, a + 0x10) : BitConverter.ToInt64(record, a + 0x30);
                }
                a += len;
            }
            if (name == null || (parent < FirstUserRecord && parent != RootRecord) || (parent == RootRecord && name.StartsWith("$")))
            {
                return null;
            }
            bool isFolder = (flags & 0x02) != 0;
            return new FileInformation
            {
                FileReference = IdBase + number,
                ParentDirectoryID = IdBase + parent,
                Name = name,
                Extension = isFolder ? "" : ExtensionOf(name),
                IsFile = !isFolder,
                IsDeleted = (flags & 0x01) == 0,
                Size = isFolder ? 0 : size,
                FirstCluster = number
            };
        }

        /// <summary>Puts each element in its parent folder's list; a parent that is missing, not a
        /// folder, or part of a loop becomes the root.</summary>
        private static void LinkParents(Dictionary<ulong, FileInformation> found)
        {
            ulong root = IdBase + RootRecord;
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

        private byte[] Bitmap
        {
            get
            {
                lock (bitmapLock)
                {
                    if (bitmap == null)
                    {
                        bitmap = new byte[0];
                        var record = ReadRecord(6);
                        if (record != null)
                        {
                            int a = FindAttribute(record, 0x80, true);
                            if (a >= 0)
                            {
                                var data = new MemoryStream();
                                WriteData(record, a, data);
                                bitmap = data.ToArray();
                            }
                        }
                    }
                    return bitmap;
                }
            }
        }

        public override bool IsSectorAllocated(ulong sector)
        {
            ulong cluster = sector / SectorsInCluster;
            var map = Bitmap;
            ulong index = cluster / 8;
            return index < (ulong)map.Length && (map[index] & (1 << (int)(cluster % 8))) != 0;
        }

        public override ulong GetFreeSpace()
        {
            var map = Bitmap;
            ulong clusters = TotalSectors / SectorsInCluster;
            ulong free = 0;
            for (ulong c = 0; c < clusters; c++)
            {
                if (c / 8 >= (ulong)map.Length || (map[c / 8] & (1 << (int)(c % 8))) == 0)
                {
                    free++;
                }
            }
            return free * (ulong)clusterBytes;
        }

        /// <summary>Writes the attribute's value: resident bytes, or its runs up to its real size.</summary>
        private void WriteData(byte[] record, int attr, Stream output)
        {
            if (record[attr + 8] == 0)
            {
                int len = BitConverter.ToInt32(record, attr + 0x10);
                int at = attr + BitConverter.ToUInt16(record, attr + 0x14);
                output.Write(record, at, Math.Min(len, record.Length - at));
                return;
            }
            var runs = DataRuns(record, attr);
            long size = BitConverter.ToInt64(record, attr + 0x30);
            long done = 0;
            while (done < size)
            {
                var chunk = ReadRuns(runs, done, (int)Math.Min(size - done, 1L << 20));
                if (chunk.Length == 0)
                {
                    break;
                }
                output.Write(chunk, 0, chunk.Length);
                done += chunk.Length;
            }
        }

        protected override void ReadElement(FileInformation file, Stream output)
        {
            var record = ReadRecord(file.FirstCluster);
            if (record == null)
            {
                return;
            }
            int a = FindAttribute(record, 0x80, true);
            if (a >= 0)
            {
                WriteData(record, a, output);
            }
        }
    }
}
