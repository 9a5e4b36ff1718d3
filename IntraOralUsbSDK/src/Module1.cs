using System.Runtime.InteropServices;

namespace IntraOralUsbSDK
{
    /// <summary>
    /// The launcher module's globals: the handle of the loaded SDK library.
    /// </summary>
    public static unsafe class Module1
    {
        public static void* hLib;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern void* LoadLibraryW(string lpLibFileName);

        [DllImport("kernel32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool FreeLibrary(void* hLibModule);

        /// <summary>Loads the SDK library and keeps its handle in hLib.</summary>
        public static bool LoadLibrary()
        {
            hLib = LoadLibraryW("IO_XRayUSB_MD_VC80.dll");
            return hLib != null;
        }
    }
}
