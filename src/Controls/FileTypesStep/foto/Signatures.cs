/*
 * Keeps a working copy of the library's signature table and rebuilds the library's active table
 * from the user's saved choice. Init snapshots the library dictionary into SignaturesList and then
 * calls LoadSignatures. That method clears the library table and refills it, either with the whole
 * copy or with only the IDs listed in defsignID, marking each of those Enabled. Init has to run
 * first, because the library table is emptied before it is refilled.
 */
using System;
using System.Collections.Generic;
using LibrarySignatures = BraviRex.Signatures.Signatures;

namespace FileRecoveryWizard.Controls.FileTypesStep.foto
{
    internal class Signatures
    {
        public static Dictionary<int, LibrarySignatures.FileSignatures> SignaturesList;
        public static Dictionary<int, LibrarySignatures.FileSignatures> PreviewSignatureList;
        public static List<string> ExtList;
        public static void Init()
        {
            ExtList = new List<string>();
            // The snapshot is needed because LoadSignatures clears the library dictionary; the
            // copy shares the same FileSignatures objects.
            SignaturesList = new Dictionary<int, LibrarySignatures.FileSignatures>(LibrarySignatures.SignaturesList);
            worker_DoWork();
        }

        private static void worker_DoWork()
        {
            LoadSignatures();

        }

        public static void LoadSignatures()
        {
            if (LibrarySignatures.SignaturesList == null)
                LibrarySignatures.SignaturesList = new Dictionary<int, LibrarySignatures.FileSignatures>();
            LibrarySignatures.SignaturesList.Clear();
            // Without a snapshot the library table is left empty.
            if (SignaturesList == null) return;

            try
            {
                if (Settings.settings.defsignID == string.Empty)			//if no custom file types defined
                { //copy whole file type list
                    LibrarySignatures.SignaturesList = new Dictionary<int, LibrarySignatures.FileSignatures>(SignaturesList);
                }
                else
                {
                    // E.g. "3,7," gives "3", "7" and ""; the empty part is skipped, and 3 and 7
                    // are enabled and added only if the snapshot holds them. A non-numeric part
                    // throws, and the catch keeps the IDs added so far.
                    string[] wsID = Settings.settings.defsignID.Split(new char[] { ',' });
                    foreach (string ws in wsID)
                    {
                        if (ws == string.Empty) continue;
                        int ID = Convert.ToInt32(ws);
                        if (SignaturesList.ContainsKey(ID))
                        {
                            SignaturesList[ID].Enabled = true;
                            if (!LibrarySignatures.SignaturesList.ContainsKey(ID))
                                LibrarySignatures.SignaturesList.Add(ID, SignaturesList[ID]);
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
