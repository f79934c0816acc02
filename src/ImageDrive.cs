/*
 * Describes a disk image file as a drive: the constructor sizes it from the file's length,
 * assuming 512-byte sectors, then asks TestEDT.FileSystem.GetFileSystem to recognise a file system
 * inside the image. For NTFS, FAT32 or FAT16 it replaces that geometry with values read from the
 * file system. Every other member is a plain property over a private field. DriveIsReady reports
 * the IsReady flag, which the file constructor sets to true. A parse failure is swallowed, so the
 * file-size estimate survives and the drive still reports ready.
 */
using System;
using System.Management;
using System.IO;
namespace FileRecoveryWizard
{
   internal class ImageDrive :FileSystemElement
    {
       private bool _isready = true;
       private String _driveTypE = "";
       private DateTime _created = DateTime.Now;
       private String _volumeLabel = "";
       private long _totalNumberOfCluster = 0;
       private long _numberOfFreeClusters = 0;
       private DriveInfo _drive = null;
       /// <summary>
       /// Starts as Logical, but the parameterless constructor replaces it with ImageDrive, so an
       /// instance built through either constructor reports ImageDrive.
       /// </summary>
       private FileSystemElement.DriveCategory _category = FileSystemElement.DriveCategory.Logical;
       private string _systemPath = "";
       private string _description ="";
       private bool _bootable = false;
       private long _totalSpace = 0;
       private long _blockSize = 0;
       private string _driveLatter ="";
       private string _driveLabel = "";
       private string _fileSystem = "";
       private int _clusterSize = 0;
       private long _totalClusters = 0;
       private long _totalSectors = 0;
       private long _bytesPerSector = 0;
       private long _sectorPerClaster = 0;
       private string _serialNumber = "";
       private string _status = "";

       /// <summary>
       /// The file-path constructor chains to this one, so the Type and Category set here apply to
       /// both ways of building an ImageDrive.
       /// </summary>
       public ImageDrive()
       {
           Type = FileSystemType.ImageDrive;
           Category = FileSystemElement.DriveCategory.ImageDrive;
       }

       public override bool DriveIsReady()
       {
           return IsReady;
       }
       /// <summary>
       /// FileInfo.Length throws if the file does not exist, and that read happens before the try
       /// block, so a missing file fails the constructor rather than yielding an empty drive.
       /// </summary>
       public ImageDrive(string imageName)
           : this()
       {
           FileInfo fi = new FileInfo(imageName);
           Name = fi.Name;
           SystemPath = imageName;
           TotalSpace = fi.Length;
           BytesPerSector = 512;
           // This is a provisional count from the file length: a 1,048,576-byte image gives 2048
           // sectors. It stays only if no recognised file system overwrites it.
           TotalSectors = TotalSpace / BytesPerSector;
           IsReady = true;
           DriveTypE = "Image";
           VolumeLabel = fi.Name;
           DateCreadted = fi.CreationTime;
           try
           {
               // Parses the image from offset 0 up to its byte length. Any exception here or in
               // the branches below is caught by the empty catch, leaving the 512-byte estimates
               // in place.
               TestEDT.FileSystem fs = TestEDT.FileSystem.GetFileSystem(imageName, 0, TotalSpace);
               // The checks compare exact runtime types, so an object whose type is a subclass of
               // these three would match none of the branches, and FileSystem would stay empty.
               if (fs.GetType() == typeof(TestEDT.NTFS))
               {
                   TestEDT.NTFS fsp = fs as TestEDT.NTFS;
                   TotalSectors = (long)fsp.TotalSectors;
                   // The cast applies to TotalSectors before the multiplication, so the product is
                   // computed as long: 2,097,152 sectors of 512 bytes give 1,073,741,824 bytes.
                   TotalSpace = (long)fsp.TotalSectors * fsp.BytesPerSector;
                   BytesPerSector = fsp.BytesPerSector;
                   FileSystem = "NTFS";
                   // ClusterSize receives the sectors-per-cluster count, not a size in bytes.
                   ClusterSize = fsp.SectorsInCluster;
               }
               if (fs.GetType() == typeof(TestEDT.FAT32))
               {
                   TestEDT.FAT32 fsp = fs as TestEDT.FAT32;
                   TotalSectors = (long)fsp.TotalSects;
                   // Same derivation as the NTFS branch, using the FAT32 parser's TotalSects.
                   TotalSpace = (long)fsp.TotalSects * fsp.BytesPerSector;
                   BytesPerSector = fsp.BytesPerSector;
                  
                   FileSystem = "FAT32";
                   ClusterSize = fsp.SectorsInCluster;
               }
               if (fs.GetType() == typeof(TestEDT.FAT16))
               {
                   TestEDT.FAT16 fsp = fs as TestEDT.FAT16;
                   TotalSectors = (long)fsp.TotalSectors;
                   TotalSpace = (long)fsp.TotalSectors * fsp.BytesPerSector;
                   BytesPerSector = fsp.BytesPerSector;
                  
                   FileSystem = "FAT16";
                   ClusterSize = fsp.SectorsInCluster;
               }
           }
           catch
           {
           }
       }

       public bool IsReady
       {
           get { return _isready; }
           set { _isready = value; }
       }
       public String DriveTypE
       {
           get { return _driveTypE; }
           set { _driveTypE = value; }
       }
       public DateTime DateCreadted
       {
           get { return _created; }
           set { _created = value; }
       }
       public String VolumeLabel
       {
           get { return _volumeLabel; }
           set { _volumeLabel = value; }
       }
       public long TotalNumberOfCluster
       {
           get { return _totalNumberOfCluster; }
           set { _totalNumberOfCluster = value; }
       }
       public long NumberOfFreeClusters
       {
           get { return _numberOfFreeClusters; }
           set { _numberOfFreeClusters = value; }
       }
       public DriveInfo DriveInfo
       {
           get { return _drive; }
           set { _drive = value; }
       }
       public FileSystemElement.DriveCategory Category
       {
           get { return _category; }
           set { _category = value; }
       }

       public string SystemPath
       {
           get { return _systemPath; }
           set { _systemPath = value; }
       }
       public string Description
       {
           get { return _description; }
           set { _description = value; }
       }
       public bool Bootable
       {
           get { return _bootable; }
           set { _bootable = value; }
       }
       public long TotalSpace
       {
           get { return _totalSpace; }
           set { _totalSpace = value; }
       }
       public long BlockSize
       {
           get { return _blockSize; }
           set { _blockSize = value; }
       }
       public string DriveLatter
       {
           get { return _driveLatter; }
           set { _driveLatter = value; }
       }
       public string DriveLabel
       {
           get { return _driveLabel; }
           set { _driveLabel = value; }
       }
       public string FileSystem
       {
           get { return _fileSystem; }
           set { _fileSystem = value; }
       }
       public int ClusterSize
       {
           get { return _clusterSize; }
           set { _clusterSize = value; }
       }
       public long TotalClusters
       {
           get { return _totalClusters; }
           set { _totalClusters = value; }
       }
       public long TotalSectors
       {
           get { return _totalSectors; }
           set { _totalSectors = value; }
       }
       public long BytesPerSector
       {
           get { return _bytesPerSector; }
           set { _bytesPerSector = value; }
       }
       public long SectorPerClaster
       {
           get { return _sectorPerClaster; }
           set { _sectorPerClaster = value; }
       }
       public String SerialNumber
       {
           get { return _serialNumber; }
           set { _serialNumber = value; }
       }
       public string State
       {
           get { return _status; }
           set { _status = value; }
       }
    }
}
