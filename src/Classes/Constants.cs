/*
 * Holds the program's fixed interface texts as compile-time constants, grouped by the page or
 * dialog that shows them. Some texts carry numbered placeholders, whose meaning the summary above
 * each one gives. A caller must pass at least as many arguments as the highest index plus one, or
 * string.Format throws a FormatException. Because these are const, their values are copied into
 * every assembly that uses them, so changing one means rebuilding those assemblies too.
 */
namespace FileRecoveryWizard.Classes
{
    /// <summary>
    /// The program's texts. Placeholders are filled by the string.Format calls that use them.
    /// </summary>
    public class Constants
    {
        // Drive page (ucDrives)
        public const string Drives_lblTop = "Select the drive, partition or drive image to recover files from:";
        /// <summary>
        /// Column header texts for the drive list, in the order name, label, file system, start and
        /// size.
        /// </summary>
        public const string Drives_clmName = "Name";
        public const string Drives_clmLabel = "Label";
        public const string Drives_clmFS = "File System";
        public const string Drives_clmStart = "Start";
        public const string Drives_clmSize = "Size";
        /// <summary>
        /// The Main_ texts are kept with the drive page texts, though their prefix differs.
        /// </summary>
        public const string Main_RootNode = "Computer";
        public const string Main_miDriveLoadImage = "Load drive image...";
        public const string Main_miDriveImageRemove = "Remove drive image";
        public const string Main_miDriveRescan = "Rescan drives";

        // Presets page (ucTargetFolder)
        public const string TARGET_FOLDER_TOP_TEXT = "The target folder where the recovered files will be saved:";
        public const string BROWSE_BUTTON_TEXT = "Browse...";
        /// <summary>
        /// The hint and the same-disk question state one rule: writing recovered data to the source
        /// disk can overwrite deleted data that has not been recovered yet.
        /// </summary>
        public const string TARGET_FOLDER_HINT = "Never save recovered files to the same logical disk where they are recovered from as this may cause unpredictable results and loss of data!";
        public const string TARGET_FOLDER_CHECK = "Keep the folder structure";
        public const string TARGET_FOLDER_SAMEDISK = "The target folder is on the drive you are recovering files from. Writing there may overwrite the files you want to recover. Continue anyway?";
        public const string TARGET_FOLDER_SAMEDISK_TITLE = "Warning";
        /// <summary>{0}: the folder path.</summary>
        public const string RECOVERY_FOLDER_ERROR = "The folder \"{0}\" cannot be created. Please choose another target folder.";
        /// <summary>
        /// Title paired with RECOVERY_FOLDER_ERROR, as TARGET_FOLDER_SAMEDISK_TITLE is paired with
        /// the same-disk question.
        /// </summary>
        public const string RECOVERY_FOLDER_ERROR_TITLE = "Error";
        /// <summary>
        /// Both texts are worded as negatives, so a ticked box means the matching items are hidden.
        /// </summary>
        public const string stepPreset_ShowEmpty = "Do not show empty folders";
        public const string stepPreset_ShowExists = "Do not show existing files";
        public const string stepPreset_lblViewOptions = "File list view options:";
        public const string stepPreset_lblTempFolder = "Temporary folder:";
        public const string stepPreset_chkDeleted = "Mark deleted files for recovery";
        /// <summary>
        /// In Windows Forms the ampersand marks the next letter as the keyboard access key and is
        /// not itself shown.
        /// </summary>
        public const string stepPreset_btnSettings = "&Settings...";

        // Settings dialog and the scan-abort question
        public const string Settings_ConfirmScanAbort = "Confirm scan abort";
        public const string Settings_ConfirmScanAbortQuestion = "Do you really want to stop the scan?";

        // Lite scan page (ucLiteScan)
        public const string LiteScan_lblProgress = "Scan progress:";
        public const string LiteScan_lblSelectedVolume = "Selected volume:";
        /// <summary>{0}: elements found so far.</summary>
        public const string LiteScan_Elements = "Found {0} Elements";

        // Results (ucDriveExplorer, TypeFilter)
        /// <summary>{0}: size in bytes; {1}: the same size as text.</summary>
        public const string DriveExplorer_SizeResult = "File list size: {0} bytes ({1})";
        public const string DriveExplorer_FailedScan = "File system scan failed.";
        public const string DriveExplorer_UnknownGroup = "Other";
        public const string DriveExplorer_OtherType = "Other file types";

        // Full scan page (ucFullScan)
        public const string FullScan_btnStart = "&Start";
        /// <summary>
        /// With "&amp;Start" and "S&amp;top" the access keys are Alt+S and Alt+T, so the two
        /// buttons do not share one.
        /// </summary>
        public const string FullScan_btnStop = "S&top";
        /// <summary>
        /// The initial label texts show the formatted texts below with zeros filled in; for
        /// example, FullScan_KnownTypes with 0 gives "Files of Known Types 0 |".
        /// </summary>
        public const string FullScan_lblScanProgress = "Scan progress 0%";
        public const string FullScan_lblBlockSize = "Block 0 of 0 (0 Sector)";
        public const string FullScan_lblSelectedBlock = "";
        public const string FullScan_lblKnownTypes = "Files of Known Types 0 |";
        /// <summary>
        /// The two spaces after "Bad Sectors" also appear in FullScan_BadSectors, which keeps the
        /// two texts identical apart from the number.
        /// </summary>
        public const string FullScan_lblBadSectors = "Bad Sectors  0 |";
        public const string FullScan_lblPartitionTable = "Partition Table";
        /// <summary>{0}: current block; {1}: total blocks; {2}: sectors done; {3}: total sectors.</summary>
        public const string FullScan_ScanProgress = "Block {0} of {1} ({2} of {3} sectors)";
        /// <summary>{0}: files of known types found.</summary>
        public const string FullScan_KnownTypes = "Files of Known Types {0} |";
        /// <summary>{0}: bad sectors.</summary>
        public const string FullScan_BadSectors = "Bad Sectors  {0} |";
        /// <summary>{0}: percent done.</summary>
        public const string FullScan_ScanPercet = "Scan progress {0}%";
        public const string FullScan_ScanCompleted = "Scan completed";
        public const string FullScan_ScanStarted = "Full scan started.";
        public const string FullScan_Interrupt = "Full scan interrupted.";
        /// <summary>
        /// ucDriveExplorer shows this name for element 333 (FullScanID) when that element has no
        /// name of its own.
        /// </summary>
        public const string FullScan_FolderForFullScanFiles = "Full scan";
        /// <summary>{0}: the sector number.</summary>
        public const string FullScan_Sector = "Sector {0}";
        /// <summary>{0}: block number.</summary>
        public const string FullScan_MouseSelectedBlock = "Selected Block: {0}, free space";
        /// <summary>{0}: block number.</summary>
        public const string FullScan_MouseSelectedBlockFat = "Selected Block: {0}, file system data";
        /// <summary>{0}: block number; {1}: files found in it.</summary>
        public const string FullScan_MouseSelectedBlockNotFree = "Selected Block: {0}, Files: {1}";
    }
}
