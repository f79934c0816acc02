/*
 * Loads the stored settings and the signatures before the main window is built, then runs that
 * window's message loop on an STA thread.
 */
using System;
using System.Windows.Forms;
using FileRecoveryWizard.Controls.FileTypesStep.foto;
using FileRecoveryWizard.myForms;

namespace FileRecoveryWizard
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Settings.Load();
            Signatures.Init();
            Application.Run(new frmMain());
        }
    }
}
