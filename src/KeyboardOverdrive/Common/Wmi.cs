/*
 * Ejects removable media by sending Win32 device control codes to a volume handle. EjectMedia
 * opens the volume, locks it with up to ten tries, dismounts it, clears any removal lock and then
 * ejects, and each step runs only if the one before it succeeded. The return value reports whether
 * the dismount succeeded, not whether the eject did, and the handle is closed whenever it was
 * opened.
 */
using System;
using System.Runtime.InteropServices;

namespace KeyboardOverdrive.Common {    
    public static class Wmi {
        /// <summary>
        /// The invalid handle value
        /// </summary>
        const int INVALID_HANDLE_VALUE = -1;

        /// <summary>
        /// Generic read access mask
        /// </summary>
        const int GENERIC_READ = unchecked((int)0x80000000);

        /// <summary>
        /// Generic write access mask
        /// </summary>
        const int GENERIC_WRITE = 0x40000000;

        /// <summary>
        /// Mode of operation: share for read
        /// </summary>
        const int FILE_SHARE_READ = 1;

        /// <summary>
        /// Share for write mode of operation
        /// </summary>
        const int FILE_SHARE_WRITE = 2;

        /// <summary>
        /// Open device as existing
        /// </summary>
        const int OPEN_EXISTING = 3;

        /// <summary>
        /// Control code for lock
        /// </summary>
        const int FSCTL_LOCK_VOLUME = 0x00090018;

        /// <summary>
        /// Control code for dismount
        /// </summary>
        const int FSCTL_DISMOUNT_VOLUME = 0x00090020;

        /// <summary>
        /// Control code for eject
        /// </summary>
        const int IOCTL_STORAGE_EJECT_MEDIA = 0x2D4808;

        /// <summary>
        /// Control code for media removal
        /// </summary>
        const int IOCTL_STORAGE_MEDIA_REMOVAL = 0x2D4804;

        /// <summary>
        /// SetLastError lets the cause of a failure here be read back through
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateFile(
        [MarshalAs(UnmanagedType.LPWStr)]
        String lpFileName,
        int dwDesiredAccess,
        int dwShareMode,
        IntPtr lpSecurityAttributes,
        int dwCreationDisposition,
        int dwFlagsAndAttributes,
        IntPtr hTemplateFile
        );

        [DllImport("kernel32.dll", ExactSpelling = true, SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        [DllImport("kernel32.dll", ExactSpelling = true, SetLastError = true)]
        private static extern bool DeviceIoControl(IntPtr hDevice, int dwIoControlCode, byte[] lpInBuffer, int nInBufferSize, byte[] lpOutBuffer, int nOutBufferSize, out int lpBytesReturned, IntPtr lpOverlapped);

        /// <summary>
        /// sPhysicalDrive is appended to \\.\, so "E:" opens \\.\E:, the device path of that
        /// volume.
        /// </summary>
        public static bool EjectMedia(String sPhysicalDrive) {
            bool result = false;
            // Becomes true once the dismount succeeds; this flag, not result, is what the method
            // returns.
            bool WaitForMediaRemoval = false;

            // Read access with read and write sharing lets the open succeed while other handles to
            // the volume are open.
            System.IntPtr hVolume = CreateFile(@"\\.\" + sPhysicalDrive, GENERIC_READ, FILE_SHARE_READ | FILE_SHARE_WRITE, System.IntPtr.Zero, OPEN_EXISTING, 0, System.IntPtr.Zero);
            if(hVolume.ToInt32() == INVALID_HANDLE_VALUE) {
                return false;
            }

            // Up to ten lock attempts 500 ms apart; if every attempt fails, about 5 seconds pass
            // and all later steps are skipped.
            for(int i = 0; i < 10; i++) {
                int tmp;
                result = DeviceIoControl(hVolume, FSCTL_LOCK_VOLUME, null, 0, null, 0, out tmp, System.IntPtr.Zero);
                if(result == true) {
                    break;
                } else {
                    System.Threading.Thread.Sleep(500);
                }
            }

            if(result == true) {
                int tmp;
                result = DeviceIoControl(hVolume, FSCTL_DISMOUNT_VOLUME, null, 0, null, 0, out tmp, System.IntPtr.Zero);
                if(result == true) {
                    WaitForMediaRemoval = true;

                    // A zero byte is the PreventMediaRemoval value false, so this clears a removal
                    // lock before the eject.
                    byte[] arrInBuf = new byte[1];
                    arrInBuf[0] = 0;
                    int tmp2;
                    result = DeviceIoControl(hVolume, IOCTL_STORAGE_MEDIA_REMOVAL,
                                    arrInBuf, 1,
                                    null, 0, out tmp2,
                                    System.IntPtr.Zero);

                    if(result == true) {
                        result = DeviceIoControl(hVolume, IOCTL_STORAGE_EJECT_MEDIA, null, 0, null, 0, out tmp, System.IntPtr.Zero);
                    }
                }
            }

            // Closing the handle also releases the volume lock taken above; its result replaces
            // the eject result, which is never reported to the caller.
            result = CloseHandle(hVolume);
            return WaitForMediaRemoval;
        }
    }
}
