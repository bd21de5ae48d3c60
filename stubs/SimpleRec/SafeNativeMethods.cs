// Stand-in for Geming.SimpleRec.SafeNativeMethods (the SimpleRec asset's winmm.dll MCI imports).
// There is no winmm and no CD drive here, so these are managed stand-ins that answer as a Windows
// machine without a CD drive does: opening an MCI device finds no such device
// (MCIERR_INVALID_DEVICE_NAME), no device is ever open, and mciGetErrorString gives the text of
// those errors. The parameter block is left untouched, as MCI leaves it when an open fails.
// Own implementation.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Geming.SimpleRec
{
    public static class SafeNativeMethods
    {
        public const uint MCI_OPEN = 0x0803;
        public const uint MCI_OPEN_TYPE = 0x2000;
        public const uint MCI_OPEN_TYPE_ID = 0x1000;

        public const uint MCIERR_INVALID_DEVICE_ID = 257;
        public const uint MCIERR_INVALID_DEVICE_NAME = 263;

        /// <summary>MCI_OPEN's parameter block, laid out as winmm reads it.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MCI_OPEN_PARMS
        {
            public IntPtr dwCallback;
            public uint wDeviceID;
            public IntPtr lpstrDeviceType;
            public IntPtr lpstrElementName;
            public IntPtr lpstrAlias;
        }

        /// <summary>
        /// Sends an MCI command. MCI_OPEN finds no device of the requested type (no CD drive, and no
        /// other MCI device either); any other command names a device that is not open.
        /// </summary>
        public static uint mciSendCommand(uint IDDevice, uint uMsg, uint fdwCommand, IntPtr dwParam)
        {
            if (uMsg == MCI_OPEN) return MCIERR_INVALID_DEVICE_NAME;
            return MCIERR_INVALID_DEVICE_ID;
        }

        /// <summary>
        /// Writes the text of an MCI error code into the buffer (cut to cchErrorText - 1 characters);
        /// false, with an empty buffer, for a code this stand-in never returns.
        /// </summary>
        public static bool mciGetErrorString(uint fdwError, StringBuilder lpszErrorText, int cchErrorText)
        {
            string text;
            switch (fdwError)
            {
                case MCIERR_INVALID_DEVICE_NAME: text = "The specified device is not open or is not recognized by MCI."; break;
                case MCIERR_INVALID_DEVICE_ID: text = "Invalid MCI device ID. Use the ID returned when opening the MCI device."; break;
                default: text = null; break;
            }
            if (lpszErrorText == null) return false;
            lpszErrorText.Clear();
            if (text == null) return false;
            if (cchErrorText <= 0) return false;
            lpszErrorText.Append(text, 0, Math.Min(text.Length, cchErrorText - 1));
            return true;
        }
    }
}
