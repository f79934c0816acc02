/*
 * Covers the target folder (presets) page, step 4, reached by picking drive C: on a one-partition
 * FAT16 disk. DetectFolder is fed a series of folder texts while the message boxes answered by the
 * Ui timer are counted. This shows which inputs need a confirmation, which create the folder and
 * which fail. A second test edits values in the modal Settings dialog through Ui.OnDialog. It then
 * restarts the form on the same settings folder to see that the values are kept.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FileRecoveryWizard.myForms;
using Xunit;

namespace FileRecoveryWizard.Tests
{
    public class PresetsTests
    {
        /// <summary>
        /// Builds a 16384 KB FAT16 volume labelled DATA and makes it the only primary partition
        /// (type 0x06) of a disk image. It ends on the presets page and returns the test folder for
        /// later paths.
        /// </summary>
        static string StartOnPresets()
        {
            string dir = Images.NewDir(), disks = Path.Combine(dir, "disks");
            Directory.CreateDirectory(disks);
            string vol = Path.Combine(dir, "v.img");
            Images.Fat(vol, 16, 16384, "DATA");
            Images.Disk(Path.Combine(disks, "d.img"), new[] { Tuple.Create(vol, (byte)6) }, null);
            Ui.Start(disks);
            Ui.Row("C:").IsSelected = true;
            Ui.Pump(50);
            frmMain.myForm.btnNext.PerformClick();
            Assert.Equal(4, frmMain.wizard.Step);
            return dir;
        }

        /// <summary>DetectFolder's branches, in the order the page checks them.</summary>
        [Fact]
        public void DetectFolder_EmptySameDriveExistingCreatedAndFailing()
        {
            string dir = StartOnPresets();
            var page = frmMain.wizard.targetFolderStep;

            page.tbFolder.Text = "";
            Assert.False(frmMain.myForm.btnNext.Enabled);
            Assert.False(page.DetectFolder());

            // C: is the drive being scanned, so this path raises a same-disk confirmation, and
            // answering Cancel makes DetectFolder refuse it.
            page.tbFolder.Text = @"C:\Recovered";
            Ui.Answer = DialogResult.Cancel;
            Assert.False(page.DetectFolder());
            Ui.Answer = DialogResult.OK;
            // Here "C:\Recovered" is a name relative to the working folder; once confirmed it is created.
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = dir;
            try
            {
                Assert.True(page.DetectFolder());
                Assert.True(Directory.Exists(Settings.settings.RecoveryPath));
            }
            finally { Environment.CurrentDirectory = cwd; }
            // Both tries showed the same-disk box: the cancelled one and the confirmed one.
            Assert.Equal(2, Ui.Answered.Count(a => a.StartsWith(Classes.Constants.TARGET_FOLDER_SAMEDISK_TITLE)));
            // RecoveryPath is stored with a trailing directory separator.
            Assert.Equal(@"C:\Recovered" + Path.DirectorySeparatorChar, Settings.settings.RecoveryPath);

            // An existing folder and a new nested one are both accepted without any box. The
            // nested one is created, and the unticked checkbox is saved into KeepFolderStructure.
            Ui.Answered.Clear();
            page.tbFolder.Text = dir;
            Assert.True(page.DetectFolder());
            string created = Path.Combine(dir, "out", "new");
            page.tbFolder.Text = created;
            Ui.Field<CheckBox>(page, "chkFolderStructure").Checked = false;
            Assert.True(page.DetectFolder());
            Assert.True(Directory.Exists(created));
            Assert.False(Settings.settings.KeepFolderStructure);
            Assert.Empty(Ui.Answered);

            // A folder below a plain file cannot be created, so DetectFolder shows one error box
            // and returns false.
            File.WriteAllText(Path.Combine(dir, "afile"), "x");
            page.tbFolder.Text = Path.Combine(dir, "afile", "sub");
            Assert.False(page.DetectFolder());
            Assert.Single(Ui.Answered);
            Assert.StartsWith(Classes.Constants.RECOVERY_FOLDER_ERROR_TITLE, Ui.Answered[0]);

            // While that folder is still in the box, Next stays on step 4, but Back still returns
            // to the drive page, step 3.
            frmMain.myForm.btnNext.PerformClick();
            Assert.Equal(4, frmMain.wizard.Step);
            frmMain.myForm.btnBack.PerformClick();
            Assert.Equal(3, frmMain.wizard.Step);
        }

        /// <summary>The Settings dialog's changes show on the presets page and survive a restart.</summary>
        [Fact]
        public void SettingsDialog_ChangesShowOnPresets_AndSurviveRestart()
        {
            string dir = StartOnPresets();
            string temp = Path.Combine(dir, "temp");
            // Runs when the Settings dialog opens modally. The edits are posted with BeginInvoke
            // so they run inside the dialog's own message loop. The dialog must open on its
            // tabTryOpen tab.
            Ui.OnDialog = f =>
            {
                var s = f as frmSettings;
                Assert.Same(s.tabTryOpen, s.tcSettings.SelectedTab);
                s.BeginInvoke(new Action(() =>
                {
                    s.tbTempFolder.Text = temp;
                    s.chkConfirmScanAbort.Checked = false;
                    s.btnOK.PerformClick();
                }));
            };
            try { Ui.Field<Button>(frmMain.wizard.targetFolderStep, "btnSetting").PerformClick(); }
            finally { Ui.OnDialog = null; }
            Assert.Equal(temp, frmMain.wizard.targetFolderStep.tbTempFolder.Text);

            // keepSettings keeps the same XDG_CONFIG_HOME, so the new form reads the values the
            // dialog saved instead of starting fresh.
            frmMain.myForm.Close();
            Ui.Start(null, keepSettings: true);
            Assert.Equal(temp, Settings.settings.TempFolder);
            Assert.False(Settings.settings.ConfirmScanAbort);
        }
    }
}
