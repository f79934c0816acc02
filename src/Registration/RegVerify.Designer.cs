using FileRecoveryWizard;
using FileRecoveryWizard.myForms;
using System.Windows.Forms;

namespace FileRecoveryWizard.Registration
{
    class RegVerify
    {
        public void SetRegStatus()
        {
            KeyVerify demo = new KeyVerify();
            demo.IsRegistered();
            switch (demo.IsRegistered())
            {
                case 0:
                    Settings.DemoN = Settings.RegStatus.ok;
                    break;
                case 1:
                    Settings.DemoN = Settings.RegStatus.trial;
                    break;
                case 2:
                    Settings.DemoN = Settings.RegStatus.blocked;
                    break;
            }
            if (Settings.DemoN == Settings.RegStatus.ok)
            {
                frmMain.myForm.RegOk();
            }
        }
    }
}
