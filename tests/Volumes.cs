using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace FileRecoveryWizard.Tests
{
    /// <summary>The test volumes: a few folders, a long name, an empty folder, a picture and a
    /// deleted file, each file's bytes kept for comparison.</summary>
    class Volume
    {
        public string Image;
        public Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public string DeletedName;
        public byte[] Deleted;

        public static byte[] Picture(ImageFormat format, Color color)
        {
            using (var b = new Bitmap(48, 40))
            using (var g = Graphics.FromImage(b))
            using (var m = new MemoryStream())
            {
                g.Clear(color);
                g.FillEllipse(Brushes.White, 5, 5, 30, 20);
                b.Save(m, format);
                return m.ToArray();
            }
        }

        /// <summary>FAT16 or FAT32 with /docs/nested, /empty, files at several levels and
        /// /docs/gone.doc deleted (its first character lost: "_one.doc").</summary>
        public static Volume Fat(string dir, int bits)
        {
            var v = new Volume { Image = Path.Combine(dir, "fat" + bits + ".img") };
            Images.Fat(v.Image, bits, bits == 32 ? 66000 : 16384, "VOL" + bits);
            Images.Mmd(v.Image, "/docs");
            Images.Mmd(v.Image, "/docs/nested");
            Images.Mmd(v.Image, "/empty");
            v.Add(dir, "A long file name.txt", "/", Images.Data(70000, 1));
            v.Add(dir, "deep.dat", "/docs/nested/", Images.Data(40000, 2));
            v.Add(dir, "photo.png", "/", Picture(ImageFormat.Png, Color.Red));
            v.Deleted = Images.Data(3000, 3);
            Images.Mcopy(v.Image, Images.Local(dir, "gone.doc", v.Deleted), "/docs/");
            Images.Mdel(v.Image, "/docs/gone.doc");
            v.DeletedName = "_one.doc";
            return v;
        }

        /// <summary>NTFS (made by mkntfs, filled by ntfscp) with gone.doc deleted by clearing its
        /// record's in-use flag.</summary>
        public static Volume Ntfs(string dir)
        {
            var v = new Volume { Image = Path.Combine(dir, "ntfs.img") };
            Images.Ntfs(v.Image, 16, "NTVOL");
            foreach (var f in new[] { "A long file name.txt", "photo.png" })
            {
                byte[] data = f.EndsWith(".png") ? Picture(ImageFormat.Png, Color.Red) : Images.Data(70000, 1);
                v.Files["/" + f] = data;
                Images.Ntfscp(v.Image, Images.Local(dir, f.Replace(' ', '_'), data), "\"/" + f + "\"");
            }
            v.Deleted = Images.Data(3000, 3);
            Images.Ntfscp(v.Image, Images.Local(dir, "gone.doc", v.Deleted), "/gone.doc");
            Images.NtfsMarkDeleted(v.Image, "gone.doc");
            v.DeletedName = "gone.doc";
            return v;
        }

        void Add(string dir, string name, string folder, byte[] data)
        {
            Files[folder + name] = data;
            string local = Path.Combine(dir, "src");
            Directory.CreateDirectory(local);
            Images.Mcopy(Image, "\"" + Images.Local(local, name, data) + "\"", folder);
        }

        /// <summary>A disk with one primary partition holding the volume: logical drive C:.</summary>
        public string InDisk(string disks, byte type)
        {
            Images.Disk(Path.Combine(disks, "disk0.img"), new[] { Tuple.Create(Image, type) }, null);
            return disks;
        }
    }
}
