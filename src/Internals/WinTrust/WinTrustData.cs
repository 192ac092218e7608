using System;
using System.Runtime.InteropServices;

namespace FlareNet.Core.Internals.WinTrust
{
    /// <summary>
    /// Mirrors native WINTRUST_DATA for a file check; field order and sequential layout must stay
    /// as they are for marshalling.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class WinTrustData : IDisposable
    {
        private uint StructSize = (uint)Marshal.SizeOf(typeof(WinTrustData));
        private IntPtr PolicyCallbackData = IntPtr.Zero;
        private IntPtr SIPClientData = IntPtr.Zero;
        private WinTrustDataUIChoice UIChoice = WinTrustDataUIChoice.None;
        private WinTrustDataRevocationChecks RevocationChecks = WinTrustDataRevocationChecks.None;
        private WinTrustDataChoice UnionChoice = WinTrustDataChoice.File;
        private IntPtr FileInfoPtr;     // the union member: a marshalled copy of WinTrustFileInfo
        private WinTrustDataStateAction StateAction = WinTrustDataStateAction.Ignore;
        private IntPtr StateData = IntPtr.Zero;
        private IntPtr URLReference = IntPtr.Zero;
        private uint ProvFlags = 0;
        private WinTrustDataUIContext UIContext = WinTrustDataUIContext.Execute;

        public WinTrustData(WinTrustFileInfo fileInfo)
        {
            // Unmanaged copy of the file info; it leaks unless Dispose is called.
            FileInfoPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(WinTrustFileInfo)));
            Marshal.StructureToPtr(fileInfo, FileInfoPtr, false);
        }

        public void Dispose()
        {
            if (FileInfoPtr != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(FileInfoPtr);
                FileInfoPtr = IntPtr.Zero;
            }
        }
    }
}
