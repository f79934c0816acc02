// Stand-in for the outside signature library BraviRex.Signatures (no registry serves it): the
// file signatures the full scan searches for, with how each format's size is found.
using System.Collections.Generic;
using System.Text;

namespace BraviRex.Signatures
{
    public class Signatures
    {
        /// <summary>How the length of a found file is read from its bytes.</summary>
        public enum SizeMethod
        {
            /// <summary>Marker segments up to and through the scans, to the FFD9 end marker.</summary>
            JpegMarkers,
            /// <summary>Chunks up to and including IEND.</summary>
            PngChunks,
            /// <summary>Blocks up to the 0x3B trailer.</summary>
            GifBlocks,
            /// <summary>The file size field at offset 2.</summary>
            BmpHeader,
            /// <summary>Up to and including the first "%%EOF" and a following line end.</summary>
            PdfEof,
            /// <summary>Up to the end of the end-of-central-directory record and its comment.</summary>
            ZipEndRecord
        }

        public class FileSignatures
        {
            /// <summary>With the leading dot, ".jpg".</summary>
            public string extension;
            /// <summary>The bytes a file of this type starts with.</summary>
            public byte[] header;
            public SizeMethod sizeMethod;
            /// <summary>Largest size searched for the file's end.</summary>
            public ulong maxSize;
            public bool Enabled { get; set; }

            public FileSignatures(string extension, byte[] header, SizeMethod sizeMethod, ulong maxSize)
            {
                this.extension = extension;
                this.header = header;
                this.sizeMethod = sizeMethod;
                this.maxSize = maxSize;
                Enabled = true;
            }
        }

        /// <summary>The signatures the full scan uses, by ID; starts with the default set.</summary>
        public static Dictionary<int, FileSignatures> SignaturesList = DefaultSignatures();

        private static Dictionary<int, FileSignatures> DefaultSignatures()
        {
            const ulong MiB = 1024UL * 1024UL;
            Dictionary<int, FileSignatures> list = new Dictionary<int, FileSignatures>();
            list.Add(1, new FileSignatures(".jpg", new byte[] { 0xFF, 0xD8, 0xFF }, SizeMethod.JpegMarkers, 64 * MiB));
            list.Add(2, new FileSignatures(".png", new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, SizeMethod.PngChunks, 256 * MiB));
            list.Add(3, new FileSignatures(".gif", Encoding.ASCII.GetBytes("GIF8"), SizeMethod.GifBlocks, 64 * MiB));
            list.Add(4, new FileSignatures(".bmp", Encoding.ASCII.GetBytes("BM"), SizeMethod.BmpHeader, 256 * MiB));
            list.Add(5, new FileSignatures(".pdf", Encoding.ASCII.GetBytes("%PDF-"), SizeMethod.PdfEof, 512 * MiB));
            list.Add(6, new FileSignatures(".zip", new byte[] { 0x50, 0x4B, 0x03, 0x04 }, SizeMethod.ZipEndRecord, 1024 * MiB));
            return list;
        }
    }
}
