/*
 * Declares P/Invoke bindings to shell32 for two jobs: asking the shell about a file (icon, display
 * name, type name, attributes) and resolving special folders. It also declares the SHFILEINFO
 * record those calls fill and the flag constants they take. The caller passes SHFILEINFO as an out
 * argument with cbFileInfo set to the struct's marshalled size, and ORs SHGFI flags to choose
 * which fields get filled.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace prj3DFilesBrowser
{
    public class Win32API
    {


        /// <summary>
        /// Contains information about a file object.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SHFILEINFO
        {
            /// <summary>
            /// Sizes the inline display-name buffer. ByValTStr embeds fixed-length character arrays
            /// so the managed layout matches the native struct, and CharSet.Auto selects the
            /// wide-character layout on Unicode Windows.
            /// </summary>
            private const int MAX_PATH = 260;
            /// <summary>
            /// Filled only when SHGFI_ICON is requested; per the Windows API the caller then owns
            /// this icon handle and must release it with DestroyIcon.
            /// </summary>
            public IntPtr hIcon;
            /// <summary>
            /// Index into the system image list, filled when SHGFI_SYSICONINDEX or SHGFI_ICON is
            /// requested.
            /// </summary>
            public int iIcon;
            public int dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        /// <summary>Defines single files or virtual folders (or network neighborhood) in the shell namespace.</summary>

        public enum ShellFolder : int
        {
            /// <summary>
            /// These values are shell CSIDL folder identifiers, passed as nFolder to the
            /// special-folder functions below; the hexadecimal and decimal literals are the same
            /// kind of identifier.
            /// </summary>
            Desktop = 0x0000,
            DesktopDirectory = 0x0010,
            MyComputer = 0x0011,
            MyDocuments = 5, //This is "My Documents" on the desktop
            MyPictures = 0x0027,
            History = 0x0022,
            Favorites = 0x0006,
            Fonts = 0x0014,
            ControlPanel = 0x0003,
            TemporaryInternetFiles = 0x0020,
            MyNetworkPlaces = 0x0013,
            NetworkNeighborhood = 0x0012,
            ProgramFiles = 38,
            RecentFiles = 0x0008,
            StartMenu = 0x000B,
            Windows = 36,
            Printers = 4,
            RecycleBin = 0x000A,
            Cookies = 0x0021,
            ApplicationData = 26,
            SendTo = 0x0009,
            StartUp = 0x0007
        }

        /// <summary>
        /// Passed as dwFileAttributes together with SHGFI_USEFILEATTRIBUTES, so the shell answers
        /// from the attributes and extension without opening the path.
        /// </summary>
        public const int FILE_ATTRIBUTE_NORMAL = 0x80;
        public const int FILE_ATTRIBUTE_READONLY = 0x00000001;
        public const int FILE_ATTRIBUTE_HIDDEN = 0x00000002;
        public const int FILE_ATTRIBUTE_SYSTEM = 0x00000004;
        public const int FILE_ATTRIBUTE_DIRECTORY = 0x00000010;
        public const int ILD_TRANSPARENT = 0x00000001;

        /// <summary>
        /// ORed together into uFlags. SHGFI_LARGEICON is zero, so a large icon is what you get
        /// whenever SHGFI_SMALLICON is not set.
        /// </summary>
        public const int SHGFI_ICON = 0x100;
        public const int SHGFI_DISPLAYNAME = 0x200;
        public const int SHGFI_TYPENAME = 0x400;
        public const int SHGFI_ATTRIBUTES = 0x800;
        public const int SHGFI_SMALLICON = 0x000000001;
        public const int SHGFI_LARGEICON = 0x000000000;
        public const int SHGFI_USEFILEATTRIBUTES = 0x000000010;
        public const int SHGFI_SYSICONINDEX = 0x00004000;
        public const int SHGFI_SHELLICONSIZE = 0x000000004;
        public const int SHGFI_EXETYPE = 0x2000;
        public const int SHGFI_LINKOVERLAY = 0x8000;
        public const int SHGFI_ATTR_SPECIFIED = 0x00020000;
        public const int SHGFI_OPENICON = 0x000000002;

        /// <summary>
        /// Path-string overload. With SHGFI_SYSICONINDEX the return value is the system image list
        /// handle; otherwise nonzero means success.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SHGetFileInfo(
            string pszPath,
            int dwFileAttributes,
            out SHFILEINFO psfi,
            int cbFileInfo,
            int uFlags
        );
        /// <summary>
        /// Same call, but it takes the first argument as a raw pointer, so an item ID list can be
        /// passed instead of a path string.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SHGetFileInfo(
            IntPtr pszPath,
            int dwFileAttributes,
            out SHFILEINFO psfi,
            int cbFileInfo,
            int uFlags
        );

        /// <summary>
        /// Returns an HRESULT (0 on success) and writes a shell-allocated item ID list to ppidl.
        /// </summary>
        [DllImport("Shell32.DLL")]
        public static extern int SHGetSpecialFolderLocation
        (
            IntPtr hwndOwner, // handle to owner window
            int nFolder, // folder ID            
            out IntPtr ppidl // address of a pointer to an item ID list 
            // that specifies a folder
        );

        /// <summary>
        /// lpszPath must have a capacity of at least MAX_PATH characters. SetLastError lets
        /// Marshal.GetLastWin32Error report the cause when this returns false.
        /// </summary>
        [DllImport("Shell32.DLL", SetLastError = true)]
        public static extern bool SHGetSpecialFolderPath
        (
            int hwndOwner, // handle to owner window
            System.Text.StringBuilder lpszPath, // buffer to receive folder path
            int nFolder, // folder ID            
            bool fCreate // create folder if doesn't exists (true)
        );

    }
}
