// Stand-in for the outside file-system library TestEDT (no registry serves it): FAT16 and FAT32
// volumes (FAT12 read by the FAT16 class), with short and long names, deleted entries and what
// lies under deleted folders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TestEDT
{
    /// <summary>What FAT16 and FAT32 share: the boot sector, the FAT and the directory entries.</summary>
    public abstract class FatFileSystem : FileSystem
    {
        private const int MaxDepth = 64;
        /// <summary>The root folder's id; no directory entry lies at volume offset 0.</summary>
        private const ulong RootId = IdBase;

        /// <summary>12, 16 or 32.</summary>
        protected int fatBits;
        private uint reservedSectors;
        private uint numberOfFats;
        private uint fatSectors;
        private uint rootEntries;
        private uint rootCluster;
        private uint clusterCount;
        private string bootLabel = "";

        /// <summary>The first FAT, read once.</summary>
        private readonly Lazy<uint[]> fat;
        private HashSet<uint> dirClustersSeen;
        private Dictionary<ulong, FileInformation> result;

        internal FatFileSystem(string path, long offset, long length)
            : base(path, offset, length)
        {
            fat = new Lazy<uint[]>(ReadFat);
        }

        /// <summary>Reads the BPB; null when it is not a FAT one.</summary>
        internal static FileSystem Open(string path, long offset, long length, byte[] boot)
        {
            if (boot[0] != 0xEB && boot[0] != 0xE9)
            {
                return null;
            }
            uint bps = BitConverter.ToUInt16(boot, 0x0B);
            uint spc = boot[0x0D];
            uint reserved = BitConverter.ToUInt16(boot, 0x0E);
            uint fats = boot[0x10];
            uint rootEnt = BitConverter.ToUInt16(boot, 0x11);
            uint totSec = BitConverter.ToUInt16(boot, 0x13);
            if (totSec == 0)
            {
                totSec = BitConverter.ToUInt32(boot, 0x20);
            }
            uint fatSz16 = BitConverter.ToUInt16(boot, 0x16);
            uint fatSz = fatSz16 != 0 ? fatSz16 : BitConverter.ToUInt32(boot, 0x24);
            if (!IsGeometry(bps, spc) || reserved == 0 || fats == 0 || totSec == 0 || fatSz == 0)
            {
                return null;
            }
            uint rootDirSectors = (rootEnt * 32 + bps - 1) / bps;
            ulong firstData = reserved + (ulong)fats * fatSz + rootDirSectors;
            if (firstData >= totSec)
            {
                return null;
            }
            uint clusters = (uint)((totSec - firstData) / spc);
            FatFileSystem fs;
            int bits;
            if (fatSz16 == 0 && rootEnt == 0)
            {
                fs = new FAT32(path, offset, length);
                bits = 32;
                fs.rootCluster = BitConverter.ToUInt32(boot, 0x2C);
                fs.bootLabel = Encoding.ASCII.GetString(boot, 0x47, 11);
            }
            else if (clusters < 65525)
            {
                fs = new FAT16(path, offset, length);
                bits = clusters < 4085 ? 12 : 16;
                fs.bootLabel = boot[0x26] == 0x29 ? Encoding.ASCII.GetString(boot, 0x2B, 11) : "";
            }
            else
            {
                return null;
            }
            fs.fatBits = bits;
            fs.BytesPerSector = bps;
            fs.SectorsInCluster = spc;
            fs.TotalSectors = totSec;
            fs.FirstDataSector = firstData;
            fs.reservedSectors = reserved;
            fs.numberOfFats = fats;
            fs.fatSectors = fatSz;
            fs.rootEntries = rootEnt;
            fs.clusterCount = clusters;
            return fs;
        }

        private long ClusterPosition(uint cluster)
        {
            return ((long)FirstDataSector + (long)(cluster - 2) * SectorsInCluster) * BytesPerSector;
        }

        private bool ValidCluster(uint cluster)
        {
            return cluster >= 2 && cluster < clusterCount + 2;
        }

        private bool IsEndOfChain(uint value)
        {
            return fatBits == 12 ? value >= 0xFF8 : fatBits == 16 ? value >= 0xFFF8 : value >= 0x0FFFFFF8;
        }

        private uint[] Fat
        {
            get { return fat.Value; }
        }

        private uint[] ReadFat()
        {
            var raw = ReadBytes((long)reservedSectors * BytesPerSector, (int)(fatSectors * BytesPerSector));
            var entries = new uint[clusterCount + 2];
            for (uint i = 0; i < entries.Length; i++)
            {
                if (fatBits == 12)
                {
                    int at = (int)(i * 3 / 2);
                    if (at + 1 >= raw.Length) break;
                    uint v = (uint)(raw[at] | (raw[at + 1] << 8));
                    entries[i] = (i & 1) == 0 ? v & 0xFFF : v >> 4;
                }
                else if (fatBits == 16)
                {
                    if (i * 2 + 1 >= raw.Length) break;
                    entries[i] = BitConverter.ToUInt16(raw, (int)(i * 2));
                }
                else
                {
                    if (i * 4 + 3 >= raw.Length) break;
                    entries[i] = BitConverter.ToUInt32(raw, (int)(i * 4)) & 0x0FFFFFFF;
                }
            }
            return entries;
        }

        /// <summary>The cluster chain from start (loops and bad values end it).</summary>
        private List<uint> Chain(uint start)
        {
            var chain = new List<uint>();
            var table = Fat;
            var seen = new HashSet<uint>();
            uint c = start;
            while (ValidCluster(c) && seen.Add(c))
            {
                chain.Add(c);
                uint next = table[c];
                if (IsEndOfChain(next))
                {
                    break;
                }
                c = next;
            }
            return chain;
        }

        public override bool IsSectorAllocated(ulong sector)
        {
            if (sector < FirstDataSector)
            {
                return true;
            }
            ulong cluster = (sector - FirstDataSector) / SectorsInCluster + 2;
            if (cluster >= clusterCount + 2)
            {
                return false;
            }
            return Fat[cluster] != 0;
        }

        public override ulong GetFreeSpace()
        {
            var table = Fat;
            ulong free = 0;
            for (uint c = 2; c < clusterCount + 2; c++)
            {
                if (table[c] == 0)
                {
                    free++;
                }
            }
            return free * (ulong)ClusterBytes;
        }

        /// <summary>The label entry of the root folder, else the boot sector's label.</summary>
        public override string VolumeLabel
        {
            get
            {
                var root = ReadDirectory(RootRegions()).Data;
                for (int i = 0; i + 32 <= root.Length && root[i] != 0; i += 32)
                {
                    byte attr = root[i + 11];
                    if (root[i] != 0xE5 && attr != 0x0F && (attr & 0x08) != 0)
                    {
                        return Encoding.ASCII.GetString(root, i, 11).TrimEnd(' ', '\0');
                    }
                }
                string label = bootLabel.TrimEnd(' ', '\0');
                return label == "NO NAME" ? "" : label;
            }
        }

        /// <summary>A directory's bytes and, for each 32-byte entry, its volume byte offset.</summary>
        private class DirData
        {
            public byte[] Data = new byte[0];
            public long[] Positions = new long[0];
        }

        /// <summary>(position, length) pieces of the root folder.</summary>
        private List<KeyValuePair<long, long>> RootRegions()
        {
            var regions = new List<KeyValuePair<long, long>>();
            if (fatBits == 32)
            {
                foreach (var c in Chain(rootCluster))
                {
                    regions.Add(new KeyValuePair<long, long>(ClusterPosition(c), ClusterBytes));
                }
            }
            else
            {
                long start = ((long)reservedSectors + (long)numberOfFats * fatSectors) * BytesPerSector;
                regions.Add(new KeyValuePair<long, long>(start, rootEntries * 32L));
            }
            return regions;
        }

        /// <summary>Reads the regions in turn, up to the one holding the end-of-directory entry.</summary>
        private DirData ReadDirectory(List<KeyValuePair<long, long>> regions)
        {
            var data = new MemoryStream();
            var positions = new List<long>();
            foreach (var r in regions)
            {
                var bytes = ReadBytes(r.Key, (int)r.Value);
                data.Write(bytes, 0, bytes.Length);
                for (int i = 0; i + 32 <= bytes.Length; i += 32)
                {
                    positions.Add(r.Key + i);
                }
                if (EndsDirectory(bytes))
                {
                    break;
                }
            }
            return new DirData { Data = data.ToArray(), Positions = positions.ToArray() };
        }

        private static bool EndsDirectory(byte[] bytes)
        {
            for (int i = 0; i + 32 <= bytes.Length; i += 32)
            {
                if (bytes[i] == 0)
                {
                    return true;
                }
            }
            return false;
        }

        public override Dictionary<ulong, FileInformation> GetFiles()
        {
            ResetElements();
            result = new Dictionary<ulong, FileInformation>();
            dirClustersSeen = new HashSet<uint>();
            if (fatBits == 32)
            {
                dirClustersSeen.Add(rootCluster);
            }
            ScanDirectory(ReadDirectory(RootRegions()), RootId, false, 0);
            var found = result;
            result = null;
            dirClustersSeen = null;
            LinkTree(found, RootId);
            return found;
        }

        /// <summary>Lists a directory's entries under the folder parentId, then its subfolders'.</summary>
        private void ScanDirectory(DirData dir, ulong parentId, bool deletedParent, int depth)
        {
            var lfn = new List<int>();
            var subfolders = new List<FileInformation>();
            var data = dir.Data;
            for (int i = 0; i + 32 <= data.Length; i += 32)
            {
                byte first = data[i];
                if (first == 0)
                {
                    break;
                }
                byte attr = data[i + 11];
                if (attr == 0x0F)
                {
                    // A live long name starts at its part flagged 0x40; deleted parts lost that flag.
                    if ((first != 0xE5 && (first & 0x40) != 0) || (lfn.Count > 0 && (data[lfn[0]] == 0xE5) != (first == 0xE5)))
                    {
                        lfn.Clear();
                    }
                    lfn.Add(i);
                    continue;
                }
                var longParts = lfn;
                lfn = new List<int>();
                if ((attr & 0x08) != 0 || first == 0x2E)
                {
                    continue;
                }
                bool deleted = first == 0xE5;
                string name = LongName(data, longParts, i, deleted) ?? ShortName(data, i, deleted);
                if (name.Length == 0)
                {
                    continue;
                }
                bool isFolder = (attr & 0x10) != 0;
                var info = NewElement(IdBase + (ulong)(dir.Positions[i / 32] / 32), parentId, name, isFolder,
                    deleted || deletedParent, BitConverter.ToUInt32(data, i + 28), StartCluster(data, i));
                if (result.ContainsKey(info.FileReference))
                {
                    continue;
                }
                result.Add(info.FileReference, info);
                CountElement();
                if (isFolder)
                {
                    subfolders.Add(info);
                }
            }
            if (depth >= MaxDepth)
            {
                return;
            }
            foreach (var folder in subfolders)
            {
                var sub = FolderData(folder);
                if (sub != null)
                {
                    ScanDirectory(sub, folder.FileReference, folder.IsDeleted, depth + 1);
                }
            }
        }

        /// <summary>A folder's entries: its FAT chain, or for a deleted folder the free contiguous
        /// clusters from its start cluster while they still read as its entries. Null when nothing is left.</summary>
        private DirData FolderData(FileInformation folder)
        {
            uint start = (uint)folder.FirstCluster;
            if (!ValidCluster(start) || dirClustersSeen.Contains(start))
            {
                return null;
            }
            var table = Fat;
            var regions = new List<KeyValuePair<long, long>>();
            if (!folder.IsDeleted)
            {
                foreach (var c in Chain(start))
                {
                    if (!dirClustersSeen.Add(c))
                    {
                        break;
                    }
                    regions.Add(new KeyValuePair<long, long>(ClusterPosition(c), ClusterBytes));
                }
                return ReadDirectory(regions);
            }
            if (table[start] != 0)
            {
                return null;
            }
            // The first cluster of a folder starts with its "." entry pointing back at it.
            var head = ReadBytes(ClusterPosition(start), 32);
            if (head.Length < 32 || head[0] != 0x2E || head[1] != 0x20 || (head[11] & 0x10) == 0)
            {
                return null;
            }
            if (StartCluster(head, 0) != start)
            {
                return null;
            }
            for (uint c = start; ValidCluster(c) && table[c] == 0 && dirClustersSeen.Add(c); c++)
            {
                regions.Add(new KeyValuePair<long, long>(ClusterPosition(c), ClusterBytes));
                var bytes = ReadBytes(ClusterPosition(c), (int)ClusterBytes);
                if (EndsDirectory(bytes) || regions.Count >= 256)
                {
                    break;
                }
            }
            return ReadDirectory(regions);
        }

        /// <summary>The first cluster of the directory entry at (its high word only on FAT32).</summary>
        private uint StartCluster(byte[] data, int at)
        {
            uint cluster = BitConverter.ToUInt16(data, at + 26);
            if (fatBits == 32)
            {
                cluster |= (uint)BitConverter.ToUInt16(data, at + 20) << 16;
            }
            return cluster;
        }

        private static string ShortName(byte[] data, int at, bool deleted)
        {
            byte ntFlags = data[at + 12];
            var chars = new char[11];
            for (int k = 0; k < 11; k++)
            {
                chars[k] = OemChar(data[at + k]);
            }
            if (data[at] == 0x05)
            {
                chars[0] = OemChar(0xE5);
            }
            if (deleted)
            {
                chars[0] = '_';
            }
            string stem = new string(chars, 0, 8).TrimEnd(' ');
            string ext = new string(chars, 8, 3).TrimEnd(' ');
            if ((ntFlags & 0x08) != 0)
            {
                stem = stem.ToLowerInvariant();
            }
            if ((ntFlags & 0x10) != 0)
            {
                ext = ext.ToLowerInvariant();
            }
            return ext.Length > 0 ? stem + "." + ext : stem;
        }

        private static char OemChar(byte b)
        {
            return b < 0x80 ? (char)b : Cp437High[b - 0x80];
        }

        private const string Cp437High =
            "ÇüéâäàåçêëèïîìÄÅÉæÆôöòûùÿÖÜ¢£¥₧ƒáíóúñÑªº¿⌐¬½¼¡«»░▒▓│┤╡╢╖╕╣║╗╝╜╛┐└┴┬├─┼╞╟╚╔╩╦╠═╬╧╨╤╥╙╘╒╓╫╪┘┌█▄▌▐▀αßΓπΣσµτΦΘΩδ∞φε∩≡±≥≤⌠⌡÷≈°∙·√ⁿ²■\u00a0";

        private static byte Checksum(byte[] data, int at, byte first)
        {
            byte sum = 0;
            for (int k = 0; k < 11; k++)
            {
                byte c = k == 0 ? first : data[at + k];
                sum = (byte)((((sum & 1) << 7) | (sum >> 1)) + c);
            }
            return sum;
        }

        /// <summary>The long name from the LFN entries right before the short entry at, when they
        /// belong to it; otherwise null.</summary>
        private static string LongName(byte[] data, List<int> parts, int at, bool deleted)
        {
            if (parts.Count == 0)
            {
                return null;
            }
            byte sum = data[parts[0] + 13];
            for (int p = 0; p < parts.Count; p++)
            {
                int e = parts[p];
                if (data[e + 13] != sum || (data[e] == 0xE5) != deleted)
                {
                    return null;
                }
                if (!deleted)
                {
                    int order = parts.Count - p;
                    int expected = p == 0 ? order | 0x40 : order;
                    if (data[e] != expected)
                    {
                        return null;
                    }
                }
            }
            if (!deleted)
            {
                if (Checksum(data, at, data[at]) != sum)
                {
                    return null;
                }
            }
            else
            {
                // The lost first character is the one that makes the checksum match; it must be a
                // character a short name can start with.
                int match = -1;
                for (int b = 0; b < 256 && match < 0; b++)
                {
                    if (Checksum(data, at, (byte)b) == sum)
                    {
                        match = b;
                    }
                }
                if (match <= 0x20 || match == 0xE5 || (match >= 'a' && match <= 'z') || "\"*+,./:;<=>?[\\]|".IndexOf((char)match) >= 0)
                {
                    return null;
                }
            }
            var name = new StringBuilder();
            for (int p = parts.Count - 1; p >= 0; p--)
            {
                int e = parts[p];
                foreach (int off in new[] { 1, 3, 5, 7, 9, 14, 16, 18, 20, 22, 24, 28, 30 })
                {
                    char ch = (char)BitConverter.ToUInt16(data, e + off);
                    if (ch == 0 || ch == '\uffff')
                    {
                        goto done;
                    }
                    name.Append(ch);
                }
            }
        done:
            return name.Length > 0 ? name.ToString() : null;
        }

        protected override void ReadElement(FileInformation file, Stream output)
        {
            uint start = (uint)file.FirstCluster;
            long left = file.Size;
            if (left <= 0 || !ValidCluster(start))
            {
                return;
            }
            if (file.IsDeleted)
            {
                long end = ClusterPosition(clusterCount + 2);
                long from = ClusterPosition(start);
                CopyRun(from, Math.Min(left, end - from), output);
                return;
            }
            foreach (var c in Chain(start))
            {
                long n = Math.Min(left, ClusterBytes);
                long got = CopyRun(ClusterPosition(c), n, output);
                left -= got;
                if (left <= 0 || got < n)
                {
                    break;
                }
            }
        }
    }

    public class FAT16 : FatFileSystem
    {
        internal FAT16(string path, long offset, long length)
            : base(path, offset, length)
        {
        }

        public override string FileSystemName
        {
            get { return fatBits == 12 ? "FAT12" : "FAT16"; }
        }
    }

    public class FAT32 : FatFileSystem
    {
        internal FAT32(string path, long offset, long length)
            : base(path, offset, length)
        {
        }

        public override string FileSystemName
        {
            get { return "FAT32"; }
        }
    }
}
