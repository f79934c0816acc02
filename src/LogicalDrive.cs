/*
 * Builds a logical volume entry from a WMI ManagementObject, fills its partition and file-system
 * details through FSHelper.LogicalSizeDetect, and resolves its Windows volume GUID path. The
 * constructor first names the volume. A caption without PARTITION or DRIVE is kept as the name;
 * otherwise the volume is matched by size against the caller's list of GUID records, and the
 * matched record is removed from that shared list. If the list supplied no GUID,
 * GetVolumeNameForVolumeMountPoint is asked for one, using the name as the mount point. Sector
 * counts are derived last, and readiness depends on a sector size having been found.
 */
using System;
using System.Text;
using System.Management;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using FileRecoveryWizard.classes.FileSystem;
using TestEDT;


namespace FileRecoveryWizard
{
    internal class LogicalDrive : FileSystemElement
    {
        /// <summary>
        /// This Win32 call maps a mount point such as C:\ to its volume GUID path. SetLastError
        /// lets the constructor turn a false return into an exception through
        /// GetHRForLastWin32Error.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetVolumeNameForVolumeMountPoint", SetLastError = true)]
        static extern bool GetVolumeNameForVolumeMountPoint(string lpszVolumeMountPoint,[Out] StringBuilder lpszVolumeName, uint cchBufferLength);



        /// <summary>
        /// Values are 0, 1 and 2. DriveType defaults to Fixed, and nothing in this class changes
        /// it.
        /// </summary>
        public enum LogicalDriveTypes
        {
            Fixed = 0,
            Removable,
            CdRom
        }
        
    

        /// <summary>
        /// Owning physical disk. The constructor does not set it, so it stays null until assigned
        /// through Parrent.
        /// </summary>
        private PhysDrive _parrent;
       
        private bool _isready = true;
        /// <summary>
        /// Stays empty until a GUID is found, and the empty string is the condition that triggers
        /// the system query in the constructor.
        /// </summary>
        private String _guid = "";
        private Byte _recognizedPartition = 0;
        private Byte _rewritePartition = 0;
        private Byte _bootIndicator = 0;
        private Byte _partitionStruct = 0;
        private Int64 _partitionOffset = 0;
        private Int64 _partitionNumber = 0;
        private Int64 _hiddenSectors = 0;
        private String _driveTypE = "";
        private String _volumeLabel = "";
        private Int64 _numberOfFreeClusters = 0;
        private DriveInfo _drive = null;
        private LogicalDriveTypes _type = LogicalDriveTypes.Fixed;
        private FileSystemElement.DriveCategory _category = FileSystemElement.DriveCategory.Logical;
        private string _systemPath = "";
        private string _description ="";
        private bool _bootable = false;
        private Int64 _totalSpace = 0;
        private Int64 _partSpace = 0;
        private Int64 _blockSize = 0;
        private string _driveLatter ="";
        private string _driveLabel = "";
        private string _fileSystem = "";
        private int _clusterSize = 0;
        private Int64 _totalClusters = 0;
        private Int64 _totalSectors = 0;
        private Int64 _partSectors = 0;
        private Int64 _bytesPerSector = 0;
        private Int64 _sectorPerClaster = 0;
        private string _serialNumber = "";
        private string _status = "";
       

        public LogicalDrive()
        {
            Type = FileSystemType.LogDrive;
            Category = FileSystemElement.DriveCategory.Logical;
        }

        public override bool DriveIsReady()
        {
            return IsReady;
        }
        /// <summary>
        /// Takes the WMI volume object and the list of known volume GUID records. The list is
        /// modified, because a matched record is removed from it.
        /// </summary>
        public LogicalDrive(ManagementObject disk, List<FileSystem.myrec> guids)
            : this()
        {
            String rawVolumeName = WriteValue<String>(Name, disk, "Caption");
            // Convert.ToInt64 turns a null Size into 0. A TotalSpace of 0 can never match a
            // record, because zero-size records are skipped.
            TotalSpace = Convert.ToInt64(disk["Size"]);
            
            // ToUpper makes the test case-insensitive. A caption like C: is taken as the name,
            // while captions containing PARTITION or DRIVE fall through to size matching.
            if (!rawVolumeName.ToUpper().Contains("PARTITION") && !rawVolumeName.ToUpper().Contains("DRIVE"))
            {
                Name = rawVolumeName;
            }
            else
            {
                foreach (FileSystem.myrec g in guids)
                {
                    if (g.size==0)
                    {
                        continue;
                    }
                    // The first record whose size equals the volume size wins, so volumes of
                    // identical size are paired with records in list order.
                    if (g.size == TotalSpace)
                    {
                        VolumeGUID =  g.guid;
                        Name = g.guid;
                        // Name keeps the bare GUID, while VolumeGUID is overwritten with the \\?\
                        // prefixed form.
                        VolumeGUID = string.Format(@"\\?\{0}", g.guid);
                        // Removing the record stops a later volume of the same size from claiming
                        // it. The break is required because continuing a foreach after changing
                        // the list throws.
                        guids.Remove(g);   
                        break;
                    }    
                }
            }
           
            BlockSize = Convert.ToInt64(disk["BlockSize"]);           
            Description = Convert.ToString(disk["Description"]);            
            try
            {
                 // Opens the volume through the \\.\ device prefix, for example \\.\C: for a
                 // volume named C:. Any failure leaves the partition fields at their defaults,
                 // including BytesPerSector at 0.
                 FSHelper.PartitionInfo fsInfo = FSHelper.LogicalSizeDetect(@"\\.\"+Name);
                  // When the query reports a length of 0, PartSpace takes the WMI size instead.
                  if (fsInfo.PartitionLength != 0)
                  {
                      PartSpace =(long) fsInfo.PartitionLength;
                  }
                  else
                  {
                      PartSpace = TotalSpace;
                  }
                  HiddenSectors = fsInfo.HiddenSectors;
                  PartitionNumber = fsInfo.PartitionNumber;
                  PartitionOffset = (long)fsInfo.StartingOffset;
                  BootIndicator = fsInfo.BootIndicator;
                  RewritePartition = fsInfo.RewritePartition;
                  RecognizedPartition = fsInfo.RecognizedPartition;
                  BootIndicator = fsInfo.BootIndicator;
                  BytesPerSector = fsInfo.BytesPerSector;
                  NumberOfFreeClusters = fsInfo.cNumberOfFreeClusters;
                  SectorPerClaster = fsInfo.cSectorsPerCluster;
                  TotalClusters = fsInfo.cTotalNumberOfCluster;
                  VolumeLabel = fsInfo.VolumeName;
                  FileSystem = fsInfo.FileSystem;
                  SerialNumber = fsInfo.serial.ToString();
            }
            catch
            {
            }
            StringBuilder sb;
            // Runs only when no list record supplied a GUID, either because the caption was kept
            // as the name or because no size matched.
            if (this.VolumeGUID == "")
            {
                //query volume GUID from system and point on it
                try
                {
                     sb = new StringBuilder(100);

                    // The API needs a trailing backslash on the mount point, so C: is passed as
                    // C:\, and the 100-character buffer receives the result.
                    if (!GetVolumeNameForVolumeMountPoint(Name + "\\", sb, 100))
                        System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(System.Runtime.InteropServices.Marshal.GetHRForLastWin32Error());

                    VolumeGUID = sb.ToString();
                    // The API returns the path with a trailing backslash, as in \\?\Volume{...}\.
                    // The backslash is stripped to match the form built from the list.
                    if (VolumeGUID[VolumeGUID.Length - 1] == '\\')
                    VolumeGUID = VolumeGUID.Remove(VolumeGUID.Length - 1);
                }
                catch
                {
                }
            }

            // A volume still without a name, for example when the caption was generic and no
            // record matched, is named by its GUID path.
            if (Name.Trim() == string.Empty) Name = VolumeGUID;

            // Label is set only when the volume label is non-empty, wrapped in brackets, so a
            // label of Data shows as [Data].
            if (VolumeLabel != string.Empty) Label = string.Format("[{0}]", VolumeLabel);

            // The divisor falls back to 512 when no sector size was found, avoiding division by
            // zero. For example, 1,073,741,824 bytes at 4096 bytes per sector give 262,144
            // sectors.
            TotalSectors = TotalSpace / (BytesPerSector != 0 ? BytesPerSector : 512);
            PartSectors = PartSpace / (BytesPerSector != 0 ? BytesPerSector : 512);

            // A sector size of 0 means LogicalSizeDetect failed or returned none. The volume is
            // then marked not ready, even though the sector counts above used 512.
            if (BytesPerSector <= 0)
                IsReady = false;
            else
                IsReady = true;
        }
        public bool IsReady
        {
            get { return _isready; }
            set { _isready = value; }
        }
        public PhysDrive Parrent
        {
            get { return _parrent; }
            set { _parrent = value; }
        }
        public String VolumeGUID
        {
            get { return _guid; }
            set { _guid = value; }
        }
        public Byte RecognizedPartition
        {
            get { return _recognizedPartition; }
            set { _recognizedPartition = value; }
        }
        public Byte RewritePartition
        {
            get { return _rewritePartition; }
            set { _rewritePartition = value; }
        }
        public Byte BootIndicator
        {
            get { return _bootIndicator; }
            set { _bootIndicator = value; }
        }
        public Byte PartitionStruct
        {
            get { return _partitionStruct; }
            set { _partitionStruct = value; }
        }
        public Int64 PartitionOffset
        {
            get { return _partitionOffset; }
            set { _partitionOffset = value; }
        }
        public Int64 PartitionNumber
        {
            get { return _partitionNumber; }
            set { _partitionNumber = value; }
        }
        public long HiddenSectors
        {
            get { return _hiddenSectors; }
            set { _hiddenSectors = value; }
        }
        public String DriveTypE
        {
            get { return _driveTypE; }
            set { _driveTypE = value; }
        }
        public String VolumeLabel
        {
            get { return _volumeLabel; }
            set { _volumeLabel = value; }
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
        public LogicalDriveTypes DriveType
        {
            get { return _type; }
            set { _type = value; }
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
        public long PartSpace
        {
            get { return _partSpace; }
            set { _partSpace = value; }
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
        public long PartSectors
        {
            get { return _partSectors; }
            set { _partSectors = value; }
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
            get{return _status;}
            set{_status = value;}
        }

      
    }
}
