using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FileRecoveryWizard.myForms;
using FileRecoveryWizard.Registration;
using Xunit;

namespace FileRecoveryWizard.Tests
{
    public class StartTests
    {
        /// <summary>The program's start checks the stored key again, shows the trial dialog,
        /// refuses a typed and an empty key, and then shows the drive page.</summary>
        [Fact]
        public void Start_UnregisteredCopy_TrialRefusesKeys_ThenDrivePage()
        {
            Environment.SetEnvironmentVariable("FRW_DISKS", Images.NewDir());
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Images.NewDir());
            const string madeUpKey = "0123456789abcdef0123456789abcdef";
            Settings.settings = new SettingsData { RegKey = madeUpKey };
            Settings.Save();
            Settings.settings = null;
            Ui.Answered.Clear();
            Ui.WatchDialogs();
            int trials = 0;
            int stepSeen = 0;
            Ui.OnDialog = f =>
            {
                var t = f as Trial;
                if (t == null) { f.DialogResult = DialogResult.Cancel; return; }
                trials++;
                t.BeginInvoke(new Action(() =>
                {
                    t.tbKey.Text = "ABCD-1234-EFGH-5678";
                    t.btnRegister.PerformClick();
                    t.tbKey.Text = "";
                    t.btnRegister.PerformClick();
                    t.btnContinue.PerformClick();
                    // Back in the main form's loop: the drive page is up; closing ends Main.
                    frmMain.myForm.BeginInvoke(new Action(() =>
                    {
                        stepSeen = frmMain.wizard.Step;
                        frmMain.myForm.Close();
                    }));
                }));
            };
            try
            {
                // What Program.Main does, with the test's loop in place of Application.Run.
                Settings.Load();
                FileRecoveryWizard.Controls.FileTypesStep.foto.Signatures.Init();
                var form = new frmMain();
                form.Show();
                Ui.Until(() => form.IsDisposed);
            }
            finally { Ui.OnDialog = null; }

            Assert.Equal(1, trials);
            Assert.Equal(2, Ui.Answered.Count);
            Assert.Equal(Settings.RegStatus.trial, Settings.DemoN);
            Assert.Equal(madeUpKey, Settings.settings.RegKey);
            Assert.Equal(3, stepSeen);
            Assert.True(File.Exists(Settings.FileName));
        }
    }
}
