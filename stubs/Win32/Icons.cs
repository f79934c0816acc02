// Stand-in for BlackFox.Win32.Icons (shell icon of a file extension): the real shell32 call via
// BraviRex.FileTypes.Windows32. Where shell32 is missing or gives no icon it throws; ExtHelper
// then falls back to its plain document image.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using BraviRex.Extentions;
using BraviRex.FileTypes;

namespace BlackFox.Win32
{
    public static class Icons
    {
        public enum SystemIconSize
        {
            Small = 1
        }

        /// <summary>The shell's icon for files with this extension (".jpg").</summary>
        public static Icon IconFromExtension(string extension, SystemIconSize size)
        {
            Windows32.SHFILEINFO info = new Windows32.SHFILEINFO();
            uint flags = ShellIconFlags.SHGFI_ICON | ShellIconFlags.SHGFI_USEFILEATTRIBUTES | ShellIconFlags.SHGFI_SMALLICON;
            Windows32.SHGetFileInfo(extension, ShellIconFlags.FILE_ATTRIBUTE_NORMAL, ref info,
                (uint)Marshal.SizeOf(info), flags);
            if (info.hIcon == IntPtr.Zero)
                throw new Win32Exception("No shell icon for " + extension);
            Icon icon = (Icon)Icon.FromHandle(info.hIcon).Clone();
            Windows32.DestroyIcon(info.hIcon);
            return icon;
        }
    }
}
