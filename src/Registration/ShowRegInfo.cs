/*
 * Opens the Trial form as a modal dialog owned by frmMain.myForm, waiting until it closes.
 */
using System.Windows.Forms;
using FileRecoveryWizard;
using FileRecoveryWizard.myForms;

namespace FileRecoveryWizard.Registration
{
    public class ShowRegInfo
    {
        public static void CreateTrialForm()
        {
            Trial tOtimer = new Trial();
            tOtimer.ShowDialog(frmMain.myForm);
        }
    }
}
