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

        private int recordSize;
        /// <summary>The MFT's data runs: (first VCN, LCN, clusters).</summary>
        private List<long[]> mftRuns;
        private long mftSize;

        /// <summary>$Bitmap's data, read once: a bit for each cluster, set when it is in use.</summary>
        private readonly Lazy<byte[]> bitmap;

        private NTFS(string path, long offset, long length)
            : base(path, offset, length)
        {
            bitmap = new Lazy<byte[]>(() => AttributeValue(6, 0x80));
        }

        /// <summary>Reads the NTFS boot sector; null when its geometry makes no sense.</summary>
        internal static FileSystem Open(string path, long offset, long length, byte[] boot)
        {
            uint bps = BitConverter.ToUInt16(boot, 0x0B);
            byte spcRaw = boot[0x0D];
            uint spc = spcRaw > 0x80 ? 1u << (256 - spcRaw) : spcRaw;
            if (!IsGeometry(bps, spc))
            {
                return null;
            }
            var fs = new NTFS(path, offset, length);
            fs.BytesPerSector = bps;
            fs.SectorsInCluster = spc;
            fs.TotalSectors = BitConverter.ToUInt64(boot, 0x28);
            sbyte perRecord = (sbyte)boot[0x40];
            fs.recordSize = perRecord < 0 ? 1 << -perRecord : (int)(perRecord * fs.ClusterBytes);
            long mftLcn = BitConverter.ToInt64(boot, 0x30);
            if (fs.recordSize < 256 || fs.recordSize > 65536 || mftLcn <= 0)
            {
                return null;
            }
            // Record 0 ($MFT) gives the MFT's own runs.
            var first = fs.ReadBytes(mftLcn * fs.ClusterBytes, fs.recordSize);
            if (first.Length < fs.recordSize || !ApplyFixups(first))
            {
                return null;
            }
            var data = FindAttribute(first, 0x80);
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

        /// <summary>$Volume's $VOLUME_NAME.</summary>
        public override string VolumeLabel
        {
            get { return Encoding.Unicode.GetString(AttributeValue(3, 0x60)); }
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

        /// <summary>Offsets of the record's attributes, up to the end marker or the first damaged one.</summary>
        private static IEnumerable<int> Attributes(byte[] record)
        {
            int a = BitConverter.ToUInt16(record, 0x14);
            while (a + 16 <= record.Length)
            {
                int len = BitConverter.ToInt32(record, a + 4);
                if (BitConverter.ToUInt32(record, a) == 0xFFFFFFFF || len <= 0 || a + len > record.Length)
                {
                    yield break;
                }
                yield return a;
                a += len;
            }
        }

        /// <summary>Offset of the first unnamed attribute of the type; -1 when none.</summary>
        private static int FindAttribute(byte[] record, uint type)
        {
            foreach (int a in Attributes(record))
            {
                if (BitConverter.ToUInt32(record, a) == type && record[a + 9] == 0)
                {
                    return a;
                }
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
                long vcn = pos / ClusterBytes;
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
                long runEnd = (run[0] + run[2]) * ClusterBytes;
                int n = (int)Math.Min(count - done, runEnd - pos);
                if (run[1] >= 0)
                {
                    var bytes = ReadBytes(run[1] * ClusterBytes + (pos - run[0] * ClusterBytes), n);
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
            LinkTree(found, IdBase + RootRecord);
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
            long size = 0;
            bool longName = false;
            foreach (int a in Attributes(record))
            {
                uint type = BitConverter.ToUInt32(record, a);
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
            }
            if (name == null || (parent < FirstUserRecord && parent != RootRecord) || (parent == RootRecord && name.StartsWith("$")))
            {
                return null;
            }
            return NewElement(IdBase + number, IdBase + parent, name, (flags & 0x02) != 0, (flags & 0x01) == 0, size, number);
        }

        private bool IsClusterAllocated(ulong cluster)
        {
            var map = bitmap.Value;
            return cluster / 8 < (ulong)map.Length && (map[cluster / 8] & (1 << (int)(cluster % 8))) != 0;
        }

        public override bool IsSectorAllocated(ulong sector)
        {
            return IsClusterAllocated(sector / SectorsInCluster);
        }

        public override ulong GetFreeSpace()
        {
            ulong clusters = TotalSectors / SectorsInCluster;
            ulong free = 0;
            for (ulong c = 0; c < clusters; c++)
            {
                if (!IsClusterAllocated(c))
                {
                    free++;
                }
            }
            return free * (ulong)ClusterBytes;
        }

        /// <summary>The value of the record's first unnamed attribute of the type; empty when there is none.</summary>
        private byte[] AttributeValue(ulong number, uint type)
        {
            var record = ReadRecord(number);
            int a = record == null ? -1 : FindAttribute(record, type);
            if (a < 0)
            {
                return new byte[0];
            }
            var data = new MemoryStream();
            WriteData(record, a, data);
            return data.ToArray();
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
            int a = FindAttribute(record, 0x80);
            if (a >= 0)
            {
                WriteData(record, a, output);
            }
        }
    }
}
