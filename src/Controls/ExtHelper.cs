/*
 * Builds, once, a shared image list and a table of file extension descriptions read from the
 * registry's classes root. CreateIcoList first adds seven fixed resource images. It then reads
 * every dot-prefixed subkey to record a description, a perceived-type group and a small shell icon
 * for that extension. FileDescription.ico stores its bitmap in the shared list and keeps only an
 * index into it, so CreateIcoList must run before any icon is read or set. GetPicN separately
 * returns the shell icon for a given path as a bitmap.
 */
using BraviRex.FileTypes;
using FileRecoveryWizard.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BraviRex.Extentions;
using BlackFox.Win32;
using Microsoft.Win32;

namespace FileRecoveryWizard.Controls
{
    static class ExtHelper
    {
        static RegistryKey key = Registry.ClassesRoot;
        public class FileDescription
        {
            /// <summary>
            /// Reading returns the shared list entry at ImageIndex; setting null points back to
            /// index 0, while setting a bitmap appends it and records its new index, so each
            /// non-null set adds one more list entry.
            /// </summary>
            public Bitmap ico
            {
                get
                {
                    return (Bitmap)images.Images[ImageIndex];
                }
                set
                {
                    if (value == null)
                    {
                        ImageIndex = 0;
                        return;
                    }
                    ImageIndex = images.Images.Count;
                    images.Images.Add(value);
                }
            }
            public string Extension = "";
            public string Description = "";
            public string Group = "";
            /// <summary>
            /// Index 0 is document_plain, the first image CreateIcoList adds.
            /// </summary>
            public int ImageIndex = 0;
            public FileDescription() { }
        }

        public static ImageList images;
        public static Dictionary<string, FileDescription> File_Descriptions;

        public static Bitmap GetPicN(string Filename)
        {
            IntPtr h;
            Windows32.SHFILEINFO fileInfo;
            fileInfo = new Windows32.SHFILEINFO();
            h = Windows32.SHGetFileInfo(Filename, 0, ref fileInfo, (uint)System.Runtime.InteropServices.Marshal.SizeOf(fileInfo), 1);
            // A zero return means the shell gave no information, so no bitmap is made.
            if (h == IntPtr.Zero) return null;
            Icon icon = Icon.FromHandle(fileInfo.hIcon);
            Bitmap bitmap = icon.ToBitmap();
            // The bitmap is a copy; the icon and the shell's handle are freed.
            icon.Dispose();
            Windows32.DestroyIcon(fileInfo.hIcon);
            return bitmap;
        }

        public static void CreateIcoList()
        {
            // Later calls keep the existing list and dictionary, so the registry is scanned only
            // on the first call.
            if (images != null) return;
            images = new ImageList();
            images.ColorDepth = ColorDepth.Depth32Bit;
            File_Descriptions = new Dictionary<string, FileDescription>();

            // These adds fix indexes 0 to 6; icons found in the registry are appended after them.
            images.Images.Add(Resources.document_plain);
            images.Images.Add(Resources.folder_closed);
            images.Images.Add(Resources.folder_closedD);
            images.Images.Add(Resources.folder_closedFD);
            images.Images.Add(Resources.up);
            images.Images.Add(Resources.down);
            images.Images.Add(Resources.empty);

            string[] SubKeyNames = key.GetSubKeyNames();
            foreach (string item in SubKeyNames)
            {
                // Only subkeys whose names start with a dot, which are extensions, are read; an
                // empty name is skipped before indexing its first character.
                if (item.Length > 0)
                    if (item[0] =='.')
                {
                    FileDescription newFd = new FileDescription();
                    newFd.Extension = item;
                    RegistryKey ext = key.OpenSubKey(item);
                    string[] valueNames = ext.GetValueNames();
                    foreach (var valueName in valueNames)
                    {
                        switch (valueName)
                        {
                            // The default value is taken as a type name, and that type's own
                            // default value replaces it as the description; if that key or value
                            // is absent, the exception is swallowed and the type name stays.
                            case "":
                                newFd.Description = ext.GetValue(valueName).ToString();
                                try
                                {
                                    using (RegistryKey type = Registry.ClassesRoot.OpenSubKey(newFd.Description, false))
                                    {
                                        var realname = newFd.Description = type.GetValue("").ToString();
                                        if (realname.Length > 0)
                                            newFd.Description = realname;
                                    }
                                }
                                catch { }
                                break;
                            // The first letter is capitalised, e.g. "image" becomes "Image"; an
                            // empty value stays empty.
                            case "PerceivedType":
                                newFd.Group = ext.GetValue(valueName).ToString();
                                if (newFd.Group.Length > 0)
                                    newFd.Group = newFd.Group[0].ToString().ToUpper() + newFd.Group.Remove(0, 1);
                                break;
                        }
                    }
                    ext.Close();
                    try
                    {
                        using (Icon icon = Icons.IconFromExtension(item, Icons.SystemIconSize.Small))
                            newFd.ico = icon.ToBitmap();
                    }
                    catch
                    {
                        // Any failure to get the extension's icon falls back to the plain document
                        // image.
                        newFd.ImageIndex = 0;
                    }
                    {
                        // Keys are lowercased, so among case variants such as ".JPG" and ".jpg"
                        // the first one enumerated is kept.
                        if (!File_Descriptions.ContainsKey(item.ToLower()))
                            File_Descriptions.Add(item.ToLower(), newFd);
                    }
                }
            }
        }
    }
}
