using System;
using System.Runtime.InteropServices;

namespace FlareNet.Core.Internals.WinTrust
{
    /// <summary>
    /// Mirrors native WINTRUST_FILE_INFO; field order and sequential layout must stay as they are
    /// for marshalling.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal class WinTrustFileInfo : IDisposable
    {
        /// <summary>
        /// The native size field: the marshalled size of this class itself.
        /// </summary>
        private uint StructSize = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo));
        private IntPtr pszFilePath;     // required, file name to be verified
        private IntPtr hFile = IntPtr.Zero;      // optional, open handle to FilePath
        private IntPtr pgKnownSubject = IntPtr.Zero; // optional: subject type if it is known
        
        public WinTrustFileInfo(string filePath)
        {
            // Unmanaged copy of the path; it leaks unless Dispose is called.
            pszFilePath = Marshal.StringToCoTaskMemAuto(filePath);
        }

        public void Dispose()
        {
            if (pszFilePath != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(pszFilePath);
                // Clearing the pointer makes a second Dispose do nothing.
                pszFilePath = IntPtr.Zero;
            }
        }
    }
}
