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

    /// <summary>
    /// The program's state: the stored options, the drive chosen on the drive page and the
    /// licence status.
    /// </summary>
    public static class Settings
    {
        public enum RegStatus { ok, trial, blocked }

        public static SettingsData settings;
        public static FileRescueLib.Drive SelectedDrive;
        public static RegStatus DemoN = RegStatus.trial;

        /// <summary>
        /// settings.xml in the user's application data folder.
        /// </summary>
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
                // Unreadable: the defaults below.
            }
            if (settings == null)
                settings = new SettingsData();
        }

        /// <summary>
        /// Writes the settings file, creating its folder.
        /// </summary>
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
