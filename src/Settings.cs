using System;
using System.IO;
using System.Xml.Serialization;

namespace FileRecoveryWizard
{
    /// <summary>
    /// The options kept between runs; written to and read from settings.xml.
    /// </summary>
    public class SettingsData
    {
        public string RecoveryPath = "";
        public bool KeepFolderStructure = true;
        public bool ShowEmpty = true;
        public bool ShowExists = true;
        public string TempFolder = Path.GetTempPath() + "FileRecoveryWizard";
        public bool CheckDeleted = true;
        public bool ConfirmScanAbort = true;
        public string defsignID = "";
        public string RegKey = "";
    }

    public static class Settings
    {
        public enum RegStatus { ok, trial, blocked }

        public static SettingsData settings;
        public static FileRescueLib.Drive SelectedDrive;
        public static RegStatus DemoN = RegStatus.trial;

        public static string FileName
        {
            get
            {
                return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FileRecoveryWizard"), "settings.xml");
            }
        }

        /// <summary>
        /// Reads the settings file; a missing or unreadable file gives the defaults.
        /// </summary>
        public static void Load()
        {
            settings = null;
            try
            {
                if (File.Exists(FileName))
                {
                    using (FileStream fs = File.OpenRead(FileName))
                    {
                        settings = (SettingsData)new XmlSerializer(typeof(SettingsData)).Deserialize(fs);
                    }
                }
            }
            catch
            {
                settings = null;
            }
            if (settings == null)
                settings = new SettingsData();
        }

        public static void Save()
        {
            if (settings == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(FileName));
            using (FileStream fs = File.Create(FileName))
            {
                new XmlSerializer(typeof(SettingsData)).Serialize(fs, settings);
            }
        }
    }
}
