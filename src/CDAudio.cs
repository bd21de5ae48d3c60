/*
 * Opens the CD audio device through the Windows MCI command interface. The open-parameters struct
 * is copied to unmanaged memory and sent with mciSendCommand. It is then read back, so the device
 * ID that the call writes is kept.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Geming.SimpleRec;
using UnityEngine;

public class CDAudio : MonoBehaviour
{
    uint _err;
    [Button("Open", "open")]
    public int _open;
    const int BufferLength = 256;
    SafeNativeMethods.MCI_OPEN_PARMS _parmsOpen = new SafeNativeMethods.MCI_OPEN_PARMS();
    void Open()
    {
        // This resets the ID, so the value read back afterwards comes only from this open call.
        _parmsOpen.wDeviceID = 0;
        // With MCI_OPEN_TYPE_ID the field holds the device-type id itself: 0x204, MCI_DEVTYPE_CD_AUDIO.
        _parmsOpen.lpstrDeviceType = (IntPtr)0x204;
        IntPtr pParms = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SafeNativeMethods.MCI_OPEN_PARMS)));
        Marshal.StructureToPtr(_parmsOpen, pParms, false);
        _err = SafeNativeMethods.mciSendCommand(0, SafeNativeMethods.MCI_OPEN, SafeNativeMethods.MCI_OPEN_TYPE | SafeNativeMethods.MCI_OPEN_TYPE_ID, pParms);
        // The code and its text are logged on every call, including success.
        Debug.LogError(_err.ToString() + GetError(_err));
        // The struct must be read back before FreeHGlobal releases the buffer.
        _parmsOpen = (SafeNativeMethods.MCI_OPEN_PARMS)Marshal.PtrToStructure(pParms, typeof(SafeNativeMethods.MCI_OPEN_PARMS));
        Marshal.FreeHGlobal(pParms);
    }
    static string GetError(uint errCode)
    {
        // The buffer capacity and the length passed to mciGetErrorString use the same constant.
        StringBuilder errInfo = new StringBuilder(BufferLength);
        SafeNativeMethods.mciGetErrorString(errCode, errInfo, BufferLength);
        return errInfo.ToString();
    }
}
