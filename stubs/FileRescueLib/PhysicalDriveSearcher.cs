// Stand-in for Windows' disk enumeration in the outside library FileRescueLib: each file in the
// folder named by the environment variable FRW_DISKS is one physical drive (a raw disk image).
using System;
using System.Collections.Generic;
using System.IO;

namespace FileRescueLib
{
    public class PhysicalDriveSearcher
    {
        private const int SectorSize = 512;
        /// <summary>Stops a looping EBR chain.</summary>
        private const int MaxLogicalDrives = 128;

        private List<PhysicalDrive> phisicalDrives = new List<PhysicalDrive>();
        private char nextLetter = 'C';

        public PhysicalDriveSearcher()
        {
            string folder = Environment.GetEnvironmentVariable("FRW_DISKS");
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) return;

            string[] files = Directory.GetFiles(folder);
            Array.Sort(files, StringComparer.Ordinal);
            int index = 0;
            foreach (string file in files)
            {
                FileInfo fi = new FileInfo(file);
                PhysicalDrive disk = new PhysicalDrive();
                disk.Index = index++;
                disk.Name = fi.FullName;
                disk.Caption = fi.Name;
                disk.Size = (ulong)fi.Length;
                try
                {
                    ReadPartitions(disk);
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
                // A disk without partitions may be one bare volume.
                if (disk.GetPartitionDrives().Count == 0 && disk.Size > 0)
                    disk.FileSystemType = Drive.ReadFileSystemType(disk.Name, 0, (long)disk.Size);
                phisicalDrives.Add(disk);
            }
        }

        public List<PhysicalDrive> PhisicalDrives
        {
            get { return phisicalDrives; }
        }

        private struct Entry
        {
            public byte Type;
            public ulong Lba;
            public ulong Count;
        }

        private static bool IsExtended(byte type)
        {
            return type == 0x05 || type == 0x0F || type == 0x85;
        }

        private static string TypeName(byte type)
        {
            switch (type)
            {
                case 0x01: return "FAT12";
                case 0x04:
                case 0x06:
                case 0x0E: return "FAT16";
                case 0x07: return "NTFS";
                case 0x0B:
                case 0x0C: return "FAT32";
                case 0x05:
                case 0x0F:
                case 0x85: return "Extended";
                default: return string.Format("Type 0x{0:X2}", type);
            }
        }

        /// <summary>The four table entries of an MBR or EBR sector, or null without the 0x55AA
        /// signature, with a status byte other than 0x00/0x80, or (at LBA 0) for a file system's
        /// own boot sector.</summary>
        private static Entry[] ReadTable(FileStream fs, ulong lba)
        {
            byte[] sector = new byte[SectorSize];
            long pos = (long)(lba * SectorSize);
            if (pos + SectorSize > fs.Length) return null;
            fs.Position = pos;
            int read = 0;
            while (read < SectorSize)
            {
                int n = fs.Read(sector, read, SectorSize - read);
                if (n <= 0) return null;
                read += n;
            }
            if (sector[510] != 0x55 || sector[511] != 0xAA) return null;
            if (lba == 0 && IsBootSector(sector)) return null;
            Entry[] entries = new Entry[4];
            for (int i = 0; i < 4; i++)
            {
                int e = 446 + i * 16;
                if (sector[e] != 0x00 && sector[e] != 0x80) return null;
                entries[i].Type = sector[e + 4];
                entries[i].Lba = BitConverter.ToUInt32(sector, e + 8);
                entries[i].Count = BitConverter.ToUInt32(sector, e + 12);
            }
            return entries;
        }

        /// <summary>True for a bare volume's boot sector (NTFS, FAT12/16, FAT32).</summary>
        private static bool IsBootSector(byte[] sector)
        {
            string oem = System.Text.Encoding.ASCII.GetString(sector, 3, 8);
            string fat16 = System.Text.Encoding.ASCII.GetString(sector, 54, 3);
            string fat32 = System.Text.Encoding.ASCII.GetString(sector, 82, 5);
            return oem == "NTFS    " || fat16 == "FAT" || fat32 == "FAT32";
        }

        private void ReadPartitions(PhysicalDrive disk)
        {
            using (FileStream fs = new FileStream(disk.Name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                Entry[] mbr = ReadTable(fs, 0);
                if (mbr == null) return;
                for (int i = 0; i < 4; i++)
                {
                    Entry e = mbr[i];
                    if (e.Type == 0 || e.Count == 0) continue;
                    PartitionDrive part = new PartitionDrive();
                    part.Parent = disk;
                    part.Name = string.Format("Disk #{0}, Partition #{1}", disk.Index, i + 1);
                    part.Caption = string.Format("Partition {0}", i + 1);
                    part.StartingOffset = e.Lba * SectorSize;
                    part.Size = e.Count * SectorSize;
                    part.FileSystemType = TypeName(e.Type);
                    disk.GetPartitionDrives().Add(part);

                    if (IsExtended(e.Type))
                    {
                        ulong ebr = e.Lba;
                        for (int n = 0; n < MaxLogicalDrives; n++)
                        {
                            Entry[] table = ReadTable(fs, ebr);
                            if (table == null) break;
                            if (table[0].Type != 0 && table[0].Count != 0)
                                AddLogicalDrive(part, disk.Name, (ebr + table[0].Lba) * SectorSize, table[0].Count * SectorSize);
                            if (!IsExtended(table[1].Type) || table[1].Lba == 0) break;
                            ebr = e.Lba + table[1].Lba;
                        }
                    }
                    else
                    {
                        AddLogicalDrive(part, disk.Name, part.StartingOffset, part.Size);
                    }
                }
            }
        }

        private void AddLogicalDrive(PartitionDrive part, string diskPath, ulong start, ulong size)
        {
            LogicalDrive drive = new LogicalDrive();
            drive.Parent = part;
            drive.Name = string.Format("{0}:", nextLetter);
            drive.Caption = drive.Name;
            nextLetter++;
            drive.StartingOffset = start;
            drive.Size = size;
            drive.FileSystemType = "Unknown";
            try
            {
                TestEDT.FileSystem fs = TestEDT.FileSystem.GetFileSystem(diskPath, (long)start, (long)size);
                drive.FileSystemType = fs.FileSystemName;
                drive.VolumeName = fs.VolumeLabel ?? "";
                drive.FreeSpace = fs.GetFreeSpace();
            }
            catch (Exception) { }
            part.GetLogicalDrives().Add(drive);
        }
    }
}
