/*
 * Result wizard step that only hosts the drive explorer filling its area; the lite scan fills and
 * triggers that explorer.
 */
using System.Windows.Forms;
using FileRecoveryWizard.classes;
using FileRecoveryWizard.myForms;
using FileRescueLib;
using FileRecoveryWizard.Controls.FullScan;
using TestEDT;

namespace FileRecoveryWizard.Controls.ResultScan
{
    public partial class ucScanResultStep : UserControl
    {
        public ucScanResultStep()
        {
            InitializeComponent();
            this.Dock = DockStyle.Fill;
        }
    }
}
