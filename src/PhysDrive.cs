/*
 * Builds a physical disk entry from a WMI ManagementObject, reading its model, geometry, device
 * path and status. It then asks FSHelper.LogicalSizeDetect, on the device path, for the final size
 * and the media type. The disk constructor sets IsReady, which DriveIsReady reports, to true only
 * when a nonzero sector size was read.
 */
using System;
using System.Management;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing;
using System.Windows.Forms;
using TestEDT;
using FileRecoveryWizard.classes.FileSystem;

namespace FileRecoveryWizard
{
    public class PhysDrive : FileSystemElement
    {
        private bool _isready = true;
        /// <summary>
        /// Public field behind Category. It starts as Physical, which the parameterless constructor
        /// also sets.
        /// </summary>
        public FileSystemElement.DriveCategory _category = FileSystemElement.DriveCategory.Physical;
        private string _systemPath = "";
        private UInt64 _totalSpace = 0;
        private string _deviceNumber = "";    
        private string _mediaType = "";
        private UInt64 _totalCylinders = 0;
        private UInt32 _tracksPerCylinder = 0;
        private UInt32 _sectorsPerTrack = 0;
        private UInt32 _bytesPerSector = 0;
        private string _status = "";

        public PhysDrive()
        {
            Type = FileSystemType.PhysDrive;
            Category = FileSystemElement.DriveCategory.Physical;
        }
        public override bool DriveIsReady()
        {
            return IsReady;
        }

        /// <summary>
        /// Each WriteValue call passes the property's current value along with the WMI object and
        /// the property name.
        /// </summary>
        public PhysDrive(ManagementObject disk)
            : this()
        {
            Name = WriteValue<String>(Name, disk, "Model");
            // An empty model name falls back to the WMI Tag property.
            if (Name == String.Empty) Name = disk["Tag"].ToString();

            
            BytesPerSector = WriteValue<uint>(BytesPerSector, disk, "BytesPerSector");
            SectorsPerTrack = WriteValue<uint>(SectorsPerTrack, disk, "SectorsPerTrack");
            TracksPerCylinder = WriteValue<uint>(TracksPerCylinder, disk, "TracksPerCylinder");
            TotalCylinders = WriteValue<UInt64>(TotalCylinders, disk, "TotalCylinders");
            Size = WriteValue<UInt64>(Size, disk, "Size");

            SystemPath = WriteValue<String>(SystemPath, disk, "DeviceID");
            // DeviceNumber is the last character of DeviceID, so \\.\PHYSICALDRIVE1 gives 1.
            if (SystemPath !=null) DeviceNumber = SystemPath[SystemPath.Length - 1].ToString();
            State = WriteValue<string>(State, disk, "Status");
            // Unlike in LogicalDrive, this call has no try block around it, so an exception from
            // it leaves the constructor.
            FSHelper.PartitionInfo pInfo = FSHelper.LogicalSizeDetect(SystemPath);

            // Replaces the WMI Size read above unconditionally, so the final size is the length
            // reported for the device path.
            Size = pInfo.PartitionLength;
            
            // An Unknown media type leaves MediaType as an empty string.
            if(pInfo.MediaType!=FSHelper._MEDIA_TYPE.Unknown) MediaType = pInfo.MediaType.ToString();

            // A BytesPerSector of 0 after the WMI read marks the drive not ready.
            if (BytesPerSector == 0) IsReady = false; else  IsReady = true;
        }

        public bool IsReady
        {
            get { return _isready; }
            set { _isready = value; }
        }
        public FileSystemElement.DriveCategory Category
        {
            get { return _category; }
            set { _category = value; }
        }

        public string SystemPath
        {
            get { return _systemPath;}
            set { _systemPath = value;}
        }
        public UInt64 Size
        {
            get { return _totalSpace;}
            set { _totalSpace = value;}
        }
        public string DeviceNumber
        {
            get { return _deviceNumber; }
            set { _deviceNumber = value; }
        }
        
        public string MediaType
        {
            get { return _mediaType;}
            set { _mediaType = value;}
        }
        public UInt64 TotalCylinders
        {
            get { return _totalCylinders;}
            set { _totalCylinders = value;}
        }
        public UInt32 TracksPerCylinder
        {
            get { return _tracksPerCylinder;}
            set { _tracksPerCylinder = value;}
        }
        public UInt32 SectorsPerTrack
        {
            get { return _sectorsPerTrack;}
            set { _sectorsPerTrack = value;}
        }
        public UInt32 BytesPerSector
        {
            get { return _bytesPerSector;}
            set { _bytesPerSector = value;}
        }
        public string State
        {          
            get{return _status;}
            set{_status = value;}
        }
    }
}
