// Stand-in for the outside file-system library TestEDT (no registry serves it): the full scan,
// which searches unallocated clusters for known file signatures and measures each file found.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using BraviRex.Signatures;

namespace TestEDT
{
    public class FullScan
    {
        public class LostFileInfo
        {
            /// <summary>Sector (from the volume start) where the file starts.</summary>
            public ulong SectorNumber { get; set; }
            public ulong FileReference { get; set; }
            public string FileName { get; set; }
            /// <summary>ID in BraviRex.Signatures.Signatures.SignaturesList.</summary>
            public int Signature { get; set; }
            public ulong Size { get; set; }
        }

        /// <summary>Geometry to scan a volume with when the file system gives none.</summary>
        public class FSSettings
        {
            public ulong FirstDataSector { get; set; }
            public uint SectorsInCluster { get; set; }
            /// <summary>Bytes to scan.</summary>
            public ulong Size { get; set; }
            public uint SectorSize { get; set; }
        }
    }

    /// <summary>One block of the full-scan map (SectorsInBlock sectors).</summary>
    public class BlockInfo
    {
        /// <summary>True when none of the block's sectors is allocated and no found file starts in it.</summary>
        public bool IsFree { get; set; }
        /// <summary>Files found starting in the block.</summary>
        public List<FullScan.LostFileInfo> Files { get; private set; }

        public BlockInfo()
        {
            IsFree = true;
            Files = new List<FullScan.LostFileInfo>();
        }
    }

    public abstract partial class FileSystem
    {
        /// <summary>Full-scan files get ids from here up.</summary>
        public const ulong FullScanIdBase = 1UL << 62;
        private const int MapBlocks = 4000;

        public event EventHandler FullScanCompleted;

        private volatile bool fullScanStop;
        private long sectorsDone;
        private int totalFullScanFiles;
        private Dictionary<ulong, BlockInfo> blocksInfo = new Dictionary<ulong, BlockInfo>();
        private Dictionary<ulong, FullScan.LostFileInfo> lostFiles = new Dictionary<ulong, FullScan.LostFileInfo>();

        /// <summary>Sectors the full scan has passed.</summary>
        public ulong SectorsDone
        {
            get { return (ulong)Interlocked.Read(ref sectorsDone); }
        }

        /// <summary>TotalSectors / 4000 rounded up, at least 1.</summary>
        public ulong SectorsInBlock
        {
            get
            {
                ulong s = (TotalSectors + MapBlocks - 1) / MapBlocks;
                return s > 0 ? s : 1;
            }
        }

        /// <summary>An entry for every block once the scan starts; empty before.</summary>
        public Dictionary<ulong, BlockInfo> BlocksInfo
        {
            get { return blocksInfo; }
        }

        public int TotalFullScanFiles
        {
            get { return Thread.VolatileRead(ref totalFullScanFiles); }
        }

        /// <summary>Files found by the full scan, keyed by FileReference.</summary>
        public Dictionary<ulong, FullScan.LostFileInfo> LostFiles
        {
            get { return lostFiles; }
        }

        /// <summary>Scans with the given geometry (for a volume without a known file system).</summary>
        public void BeginFullScan(FullScan.FSSettings settings)
        {
            FirstDataSector = settings.FirstDataSector;
            SectorsInCluster = settings.SectorsInCluster;
            BytesPerSector = settings.SectorSize;
            TotalSectors = settings.SectorSize > 0 ? settings.Size / settings.SectorSize : 0;
            BeginFullScan();
        }

        /// <summary>Runs the full scan on the calling thread, then raises FullScanCompleted.</summary>
        public void BeginFullScan()
        {
            fullScanStop = false;
            Interlocked.Exchange(ref sectorsDone, 0);
            Thread.VolatileWrite(ref totalFullScanFiles, 0);
            lostFiles = new Dictionary<ulong, FullScan.LostFileInfo>();

            ulong total = TotalSectors;
            ulong perBlock = SectorsInBlock;
            ulong spc = SectorsInCluster > 0 ? SectorsInCluster : 1;
            long bps = BytesPerSector > 0 ? BytesPerSector : 512;
            ulong blockCount = (total + perBlock - 1) / perBlock;
            Dictionary<ulong, BlockInfo> blocks = new Dictionary<ulong, BlockInfo>();
            for (ulong b = 0; b < blockCount; b++)
                blocks.Add(b, new BlockInfo());
            blocksInfo = blocks;

            List<KeyValuePair<int, Signatures.FileSignatures>> signatures = new List<KeyValuePair<int, Signatures.FileSignatures>>();
            foreach (KeyValuePair<int, Signatures.FileSignatures> pair in Signatures.SignaturesList)
            {
                if (pair.Value.Enabled)
                    signatures.Add(pair);
            }

            long volumeEnd = Math.Min(Length, (long)total * bps);
            ScanReader reader = new ScanReader(this, volumeEnd);
            int padWidth = total.ToString().Length;
            ulong nextId = FullScanIdBase;

            // The file system's own area before the first cluster.
            ulong first = Math.Min(FirstDataSector, total);
            for (ulong s = 0; s < first && !fullScanStop; s++)
            {
                if (IsSectorAllocated(s))
                    blocks[s / perBlock].IsFree = false;
            }
            Interlocked.Exchange(ref sectorsDone, (long)first);

            // Sectors before this one belong to a file already found.
            ulong searchFrom = 0;
            for (ulong s = first; s < total && !fullScanStop; s += spc)
            {
                ulong end = Math.Min(s + spc, total);
                bool allocated = IsSectorAllocated(s);
                if (allocated)
                {
                    for (ulong b = s / perBlock; b <= (end - 1) / perBlock; b++)
                        blocks[b].IsFree = false;
                }
                else if (s >= searchFrom)
                {
                    long position = (long)s * bps;
                    foreach (KeyValuePair<int, Signatures.FileSignatures> pair in signatures)
                    {
                        if (!reader.Matches(position, pair.Value.header)) continue;
                        long limit = (long)Math.Min((ulong)volumeEnd, (ulong)position + pair.Value.maxSize);
                        long fileEnd = FindFileEnd(reader, pair.Value.sizeMethod, position, limit);
                        if (fileEnd <= position) continue;

                        FullScan.LostFileInfo info = new FullScan.LostFileInfo();
                        info.SectorNumber = s;
                        info.FileReference = nextId++;
                        info.FileName = s.ToString().PadLeft(padWidth, '0') + pair.Value.extension;
                        info.Signature = pair.Key;
                        info.Size = (ulong)(fileEnd - position);
                        lostFiles.Add(info.FileReference, info);
                        BlockInfo block = blocks[s / perBlock];
                        block.Files.Add(info);
                        block.IsFree = false;
                        Interlocked.Increment(ref totalFullScanFiles);
                        searchFrom = (ulong)((fileEnd + bps - 1) / bps);
                        break;
                    }
                }
                Interlocked.Exchange(ref sectorsDone, (long)end);
            }

            if (!fullScanStop)
                Interlocked.Exchange(ref sectorsDone, (long)total);
            EventHandler completed = FullScanCompleted;
            if (completed != null)
                completed(this, EventArgs.Empty);
        }

        /// <summary>Ends a running full scan early; it then raises FullScanCompleted.</summary>
        public void StopFullScan()
        {
            fullScanStop = true;
        }

        /// <summary>Position just past the file's last byte, or -1 when no end is found before limit.</summary>
        private static long FindFileEnd(ScanReader r, Signatures.SizeMethod method, long start, long limit)
        {
            switch (method)
            {
                case Signatures.SizeMethod.JpegMarkers: return JpegEnd(r, start, limit);
                case Signatures.SizeMethod.PngChunks: return PngEnd(r, start, limit);
                case Signatures.SizeMethod.GifBlocks: return GifEnd(r, start, limit);
                case Signatures.SizeMethod.BmpHeader: return BmpEnd(r, start, limit);
                case Signatures.SizeMethod.PdfEof: return PdfEnd(r, start, limit);
                case Signatures.SizeMethod.ZipEndRecord: return ZipEnd(r, start, limit);
            }
            return -1;
        }

        private static long JpegEnd(ScanReader r, long start, long limit)
        {
            long p = start + 2;
            while (p < limit)
            {
                if (r.Byte(p) != 0xFF) return -1;
                while (p < limit && r.Byte(p) == 0xFF) p++;
                if (p >= limit) return -1;
                int marker = r.Byte(p);
                p++;
                if (marker == 0xD9) return p;
                if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD8)) continue;
                if (marker == 0x00) return -1;
                int length = r.UInt16BE(p);
                if (length < 2) return -1;
                p += length;
                if (marker != 0xDA) continue;
                // Entropy-coded data: runs to the next marker that is not a stuffed byte or a restart.
                while (true)
                {
                    long ff = r.IndexOf(0xFF, p, limit);
                    if (ff < 0 || ff + 1 >= limit) return -1;
                    int next = r.Byte(ff + 1);
                    if (next == 0x00 || next == 0xFF || (next >= 0xD0 && next <= 0xD7))
                    {
                        p = ff + 1;
                        continue;
                    }
                    p = ff;
                    break;
                }
            }
            return -1;
        }

        private static readonly byte[] PngIend = Encoding.ASCII.GetBytes("IEND");

        private static long PngEnd(ScanReader r, long start, long limit)
        {
            long p = start + 8;
            while (p + 12 <= limit)
            {
                long length = r.UInt32BE(p);
                if (length < 0) return -1;
                bool iend = r.Matches(p + 4, PngIend);
                p += 12 + length;
                if (iend) return p <= limit ? p : -1;
            }
            return -1;
        }

        private static long GifEnd(ScanReader r, long start, long limit)
        {
            long p = start + 13;
            int flags = r.Byte(start + 10);
            if ((flags & 0x80) != 0) p += 3 * (2 << (flags & 7));
            while (p < limit)
            {
                int b = r.Byte(p);
                if (b == 0x3B) return p + 1;
                if (b == 0x21)
                {
                    p = GifSkipSubBlocks(r, p + 2, limit);
                }
                else if (b == 0x2C)
                {
                    int local = r.Byte(p + 9);
                    p += 10;
                    if ((local & 0x80) != 0) p += 3 * (2 << (local & 7));
                    p = GifSkipSubBlocks(r, p + 1, limit);
                }
                else return -1;
                if (p < 0) return -1;
            }
            return -1;
        }

        private static long GifSkipSubBlocks(ScanReader r, long p, long limit)
        {
            while (p < limit)
            {
                int size = r.Byte(p);
                if (size < 0) return -1;
                p++;
                if (size == 0) return p;
                p += size;
            }
            return -1;
        }

        private static long BmpEnd(ScanReader r, long start, long limit)
        {
            long size = r.UInt32LE(start + 2);
            long dataOffset = r.UInt32LE(start + 10);
            if (r.UInt32LE(start + 6) != 0) return -1;
            if (size < 26 || dataOffset < 26 || dataOffset > size) return -1;
            long end = start + size;
            return end <= limit ? end : -1;
        }

        private static readonly byte[] PdfEof = Encoding.ASCII.GetBytes("%%EOF");

        private static long PdfEnd(ScanReader r, long start, long limit)
        {
            long at = r.IndexOf(PdfEof, start, limit);
            if (at < 0) return -1;
            long end = at + PdfEof.Length;
            if (end < limit && r.Byte(end) == '\r') end++;
            if (end < limit && r.Byte(end) == '\n') end++;
            return end;
        }

        private static readonly byte[] ZipEndRecord = new byte[] { 0x50, 0x4B, 0x05, 0x06 };

        private static long ZipEnd(ScanReader r, long start, long limit)
        {
            long at = r.IndexOf(ZipEndRecord, start, limit);
            if (at < 0 || at + 22 > limit) return -1;
            long end = at + 22 + r.UInt16LE(at + 20);
            return end <= limit ? end : -1;
        }

        /// <summary>Reads the volume in 1 MiB pages for the scan, keeping the last one read.</summary>
        private class ScanReader
        {
            private const int PageBits = 20;
            private const int PageSize = 1 << PageBits;

            private readonly FileSystem fs;
            private readonly long end;
            private long lastIndex = -1;
            private byte[] lastPage;

            public ScanReader(FileSystem fs, long end)
            {
                this.fs = fs;
                this.end = end;
            }

            private byte[] Page(long index)
            {
                if (index != lastIndex)
                {
                    long position = index << PageBits;
                    lastPage = fs.ReadBytes(position, (int)Math.Min(PageSize, end - position));
                    lastIndex = index;
                }
                return lastPage;
            }

            /// <summary>The byte at position, or -1 outside the volume.</summary>
            public int Byte(long position)
            {
                if (position < 0 || position >= end) return -1;
                byte[] page = Page(position >> PageBits);
                int i = (int)(position & (PageSize - 1));
                return i < page.Length ? page[i] : -1;
            }

            public bool Matches(long position, byte[] pattern)
            {
                for (int i = 0; i < pattern.Length; i++)
                {
                    if (Byte(position + i) != pattern[i]) return false;
                }
                return true;
            }

            /// <summary>First position in [from, limit) holding value, or -1.</summary>
            public long IndexOf(byte value, long from, long limit)
            {
                limit = Math.Min(limit, end);
                long p = from;
                while (p < limit)
                {
                    byte[] page = Page(p >> PageBits);
                    long pageStart = (p >> PageBits) << PageBits;
                    int i = (int)(p - pageStart);
                    int stop = (int)Math.Min(page.Length, limit - pageStart);
                    if (i >= stop) return -1;
                    int found = Array.IndexOf(page, value, i, stop - i);
                    if (found >= 0) return pageStart + found;
                    p = pageStart + stop;
                }
                return -1;
            }

            /// <summary>First position in [from, limit) where pattern starts and ends before limit, or -1.</summary>
            public long IndexOf(byte[] pattern, long from, long limit)
            {
                long p = from;
                while (true)
                {
                    long at = IndexOf(pattern[0], p, limit - pattern.Length + 1);
                    if (at < 0) return -1;
                    if (Matches(at, pattern)) return at;
                    p = at + 1;
                }
            }

            public int UInt16BE(long p)
            {
                int a = Byte(p), b = Byte(p + 1);
                return (a < 0 || b < 0) ? -1 : (a << 8) | b;
            }

            public int UInt16LE(long p)
            {
                int a = Byte(p), b = Byte(p + 1);
                return (a < 0 || b < 0) ? -1 : (b << 8) | a;
            }

            public long UInt32BE(long p)
            {
                long v = 0;
                for (int i = 0; i < 4; i++)
                {
                    int b = Byte(p + i);
                    if (b < 0) return -1;
                    v = (v << 8) | (uint)b;
                }
                return v;
            }

            public long UInt32LE(long p)
            {
                long v = 0;
                for (int i = 3; i >= 0; i--)
                {
                    int b = Byte(p + i);
                    if (b < 0) return -1;
                    v = (v << 8) | (uint)b;
                }
                return v;
            }
        }
    }
}
