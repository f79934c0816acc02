// Stand-in for BraviRex.Extentions: the shell32 SHGetFileInfo flag and attribute values that
// BlackFox.Win32.Icons passes to BraviRex.FileTypes.Windows32.SHGetFileInfo.
namespace BraviRex.Extentions
{
    public static class ShellIconFlags
    {
        public const uint SHGFI_ICON = 0x000000100;
        public const uint SHGFI_SMALLICON = 0x000000001;
        public const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
        public const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;
    }
}
