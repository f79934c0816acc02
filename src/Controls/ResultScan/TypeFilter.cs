/*
 * Builds a grouping of recovered files by type inside the shared element dictionary, and looks
 * files up by extension. CreateTree adds a group node under the type root for each group name, a
 * subgroup node per distinct extension label, and links each file to its subgroup. Files go into
 * subgroups' reserved lists, and deleted files flag their subgroup, group and root. The dictionary
 * must already hold the type root entry.
 */
using FileRecoveryWizard.Classes;
using System.Collections.Generic;

namespace FileRecoveryWizard.Controls.ResultScan
{
    class TypeFilter
    {
        class GroupNode
        {
            public TestEDT.FileInformation info = new TestEDT.FileInformation();
            public Dictionary<string, ulong> subGroups = new Dictionary<string, ulong>();
            public GroupNode()
            {
            }
        }

        Dictionary<string, GroupNode> Groups = new Dictionary<string, GroupNode>();
        Dictionary<ulong, TestEDT.FileInformation> elementsList = null;

        public TypeFilter(Dictionary<ulong, TestEDT.FileInformation> list)
        {
            elementsList = list;
        }

        /// <summary>
        /// Returns files whose extension equals ext exactly, so the match is case-sensitive;
        /// folders are skipped and an unmatched ext yields an empty list.
        /// </summary>
        public List<TestEDT.FileInformation> GetElementsForFolder(string ext)
        {
            List<TestEDT.FileInformation> res = new List<TestEDT.FileInformation>();

            // Iterates over a snapshot of the values rather than the dictionary itself.
            List<TestEDT.FileInformation> tmp_list = new List<TestEDT.FileInformation>(
                    elementsList.Values);

            for (int i = 0; i < tmp_list.Count; i++)
            {
                if (!tmp_list[i].IsFile) continue;
                if (tmp_list[i].Extension == ext)
                {
                    res.Add(tmp_list[i]);
                }
            }
            return res;
        }

        public void CreateTree()
        {
            // Snapshot is required because the loop adds group and subgroup entries to
            // elementsList, which would invalidate enumeration of the dictionary itself.
            List<TestEDT.FileInformation> tmp_list = new List<TestEDT.FileInformation>(
                    elementsList.Values);

            int cnt = tmp_list.Count;
            // New node IDs are handed out from 1000 upward in creation order, e.g. first group
            // 1000, its first subgroup 1001.
            ulong StartCounter = 1000;
            for (int i = (cnt - 1); i >= 0; i--)
            {
                if (!tmp_list[i].IsFile) continue;
                string ext = tmp_list[i].Extension;
                string keyDesc = "";
                string keyName = Constants.DriveExplorer_UnknownGroup;

                // Lookup is by lower-cased extension. An unknown or empty extension goes to the
                // unknown group with the other-type description.
                if (ExtHelper.File_Descriptions.ContainsKey(ext.ToLower()))
                {
                    keyDesc = ExtHelper.File_Descriptions[ext.ToLower()].Description;
                    keyName = ExtHelper.File_Descriptions[ext.ToLower()].Group;
                    // A known extension with a blank group name still falls back to the unknown
                    // group.
                    if (keyName.Trim() == "")
                        keyName = Constants.DriveExplorer_UnknownGroup;
                }

                GroupNode tmpNode;
                if (!Groups.ContainsKey(keyName))
                {
                    tmpNode = new GroupNode();
                    tmpNode.info.FileReference = StartCounter;
                    tmpNode.info.ParentDirectoryID = ucDriveExplorer.TypeRootID;
                    tmpNode.info.Name = keyName;
                    StartCounter++;
                    Groups.Add(keyName, tmpNode);
                    // Registers the group as a child of the type root; throws if the root entry is
                    // absent.
                    elementsList[ucDriveExplorer.TypeRootID].ReservedFilesInFolder.Add(tmpNode.info.FileReference);
                    elementsList.Add(tmpNode.info.FileReference, tmpNode.info);
                }

                if (keyDesc == "") keyDesc = Constants.DriveExplorer_OtherType;

                TestEDT.FileInformation _info = new TestEDT.FileInformation();

                // Subgroup key keeps the extension's original case, so "JPG" and "jpg" share a
                // description but form separate subgroups, e.g. "(JPG)  <desc>".
                if (ext.Length > 0) _info.Name = string.Format("({0})  {1}", ext, keyDesc);
                else _info.Name = string.Format("{0}", keyDesc);

                // The formatted label, not the bare description, becomes the subgroup key.
                keyDesc = _info.Name;

                if (!Groups[keyName].subGroups.ContainsKey(keyDesc))
                {
                    _info.FileReference = StartCounter;
                    Groups[keyName].info.ReservedFilesInFolder.Add(StartCounter);
                    Groups[keyName].subGroups.Add(keyDesc, StartCounter);
                    _info.ParentDirectoryID = Groups[keyName].info.FileReference;
                    elementsList.Add(StartCounter, _info);
                    StartCounter++;
                }
                ulong subGroupId = Groups[keyName].subGroups[keyDesc];

                // Type parent is recorded separately from ParentDirectoryID, so the file keeps its
                // real folder.
                tmp_list[i].ParentTypeID = elementsList[subGroupId].FileReference;
                elementsList[subGroupId].ReservedFilesInFolder.Add(tmp_list[i].FileReference);

                if (tmp_list[i].IsDeleted)
                    MarkParent(tmp_list[i].ParentTypeID);
            }
        }

        /// <summary>
        /// Walks up ParentDirectoryID links setting IsIncludeDeleted, stopping at the type root or
        /// at a node already flagged, so repeated deleted files in one subgroup cost one step each.
        /// </summary>
        void MarkParent(ulong id)
        {
            if (elementsList[id].IsIncludeDeleted) return;
            elementsList[id].IsIncludeDeleted = true;
            
            if (elementsList[id].FileReference != ucDriveExplorer.TypeRootID)
                MarkParent(elementsList[id].ParentDirectoryID);
        }
    }
}
