/*
 * P/Invoke declarations for entry points in two native libraries, jeti_core64.dll for device
 * enumeration, opening and sync settings, and jeti_radio_ex64.dll for measuring and reading
 * results. Every entry point returns a uint status code, which JETI_DLLWrapper compares with
 * ReturnCodeList.SUCCESS or OR-combines across several calls. A ulong handle comes from
 * JETI_OpenDevice or JETI_OpenCOMDevice, is passed to the later calls, and is released by
 * JETI_CloseDevice. The class has no locking of its own; JETI_DLLWrapper wraps each call in its
 * own lock. In JETI_DLLWrapper a measurement runs JETI_MeasureEx, polls JETI_MeasureStatusEx, then
 * reads results with JETI_PhotoEx, JETI_ChromxyEx or JETI_ChromXYZEx.
 */
namespace YokozunaProbe
{
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// The JETI core DLL methods.
    /// </summary>
    internal static class NativeJETIDLLMethods
    {
        /// <summary>
        /// The entry points take a 64-bit ulong handle or a uint index.
        /// </summary>
        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_GetCoreDLLVersion(ref ushort wMajorVersion, ref ushort wMinorVersion, ref ushort wBuildNumber);

        /// <summary>
        /// JETI_DLLWrapper uses this count to walk device indexes 0 to count-1 through
        /// JETI_GetDeviceInfo.
        /// </summary>
        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_GetNumDevices(ref uint dwNumDevices);

        /// <summary>
        /// JETI_DLLWrapper passes a fixed baud rate of 921600 here.
        /// </summary>
        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_OpenCOMDevice(uint dwComPort, uint dwBaudrate, ref ulong dwDevice);

        /// <summary>
        /// dwDeviceNum is an enumeration index, not a handle.
        /// </summary>
        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_OpenDevice(uint dwDeviceNum, ref ulong dwDevice);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_CloseDevice(ulong dwDevice);

        /// <summary>
        /// These are ref parameters, so a caller must initialise all three floats before the call.
        /// </summary>
        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_FetchXYZ(ulong dwDevice, ref float fX, ref float fY, ref float fZ);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_FetchPhoto(ulong dwDevice, out float fL);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_FetchChromxy(ulong dwDevice, out float fx, out float fy);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_InitMeasure(ulong dwDevice);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_MeasCompDark(ulong dwDevice);

        /// <summary>
        /// A bool with no MarshalAs attribute is marshalled as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_MeasureStatusCore(ulong dwDevice, ref bool boStatus);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_Break(ulong dwDevice);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_Reset(ulong dwDevice);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_HardReset(ulong dwDevice);

        /// <summary>
        /// JETI_DLLWrapper compares the result with WP_PROBE_TYPE_SPECBOS_1211 (2) and
        /// WP_PROBE_TYPE_SPECTRAVAL_1501_1511 (3).
        /// </summary>
        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_GetDeviceType(ulong dwDevice, out byte bDeviceType);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_GetOptTrigg(ulong dwDevice, out bool boOptTrigg);

        /// <summary>
        /// JETI_DLLWrapper checks dwWarning against FLICKER_FREE_WARNING_NO_MOD (11) and
        /// FLICKER_FREE_WARNING_FUZZY_MOD (12).
        /// </summary>
        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_GetFlickerFreq(ulong dwDevice, out float fSyncFreq, out uint dwWarning);

        /// <summary>
        /// set_sync_mode only forwards mode 0 or 1. Any other value returns ERROR_PARAMETER without
        /// making this call.
        /// </summary>
        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_SetSyncMode(ulong dwDevice, byte bSyncMode);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_GetSyncMode(ulong dwDevice, ref byte bSyncMode);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_SetSyncFreq(ulong dwDevice, float fSyncFreq);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_GetSyncFreq(ulong dwDevice, out float fSyncFreq);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_SetDefault(ulong dwDevice);

        /// <summary>
        /// JETI_DLLWrapper allocates each StringBuilder with a capacity of 16. No buffer length is
        /// passed. With no CharSet given, the strings are marshalled as ANSI.
        /// </summary>
        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_GetDeviceInfo(uint dwDeviceNum,
                            ref byte bConnType,
                            ref byte bDeviceType,
                            StringBuilder cDeviceSerial,
                            ref ushort wComPortNr,
                            ref uint dwBaudrate,
                            StringBuilder cIPAddress,
                            StringBuilder cUSBSerial,
                            ref ulong btAddress);

        [DllImport("jeti_radio_ex64.dll")]
        public static extern uint JETI_GetNumRadioEx(ref uint dwNumDevices);

        [DllImport("jeti_radio_ex64.dll")]
        public static extern uint JETI_OpenRadioEx(uint dwDeviceNum, ref ulong dwDevice);

        [DllImport("jeti_radio_ex64.dll")]
        public static extern uint JETI_CloseRadioEx(ulong dwDevice);

        /// <summary>
        /// fTint is the integration time; both measurement methods pass INTEGRATION_TIME, 0.0.
        /// </summary>
        [DllImport("jeti_radio_ex64.dll")]
        public static extern uint JETI_MeasureEx(ulong dwDevice, float fTint, ushort wAver, uint dwStep);

        /// <summary>
        /// JETI_DLLWrapper polls this every 100 ms while boStatus is true. With LOOP_LIMIT_NUM at
        /// 1800, it gives up after roughly 180 seconds.
        /// </summary>
        [DllImport("jeti_radio_ex64.dll")]
        public static extern uint JETI_MeasureStatusEx(ulong dwDevice, out bool boStatus);

        /// <summary>
        /// JETI_DLLWrapper calls this when the polling limit is hit.
        /// </summary>
        [DllImport("jeti_radio_ex64.dll")]
        public static extern uint JETI_MeasureBreakEx(ulong dwDevice);


        /// <summary>
        /// Fills fSprad with one value per wavelength step from dwBeg to dwEnd.
        /// </summary>
        [DllImport("jeti_radio_ex64.dll")]
        public static extern uint JETI_SpecRadEx(ulong dwDevice, uint dwBeg, uint dwEnd, [Out] float[] fSprad);

        [DllImport("jeti_radio_ex64.dll")]
        public static extern uint JETI_RadioEx(ulong dwDevice, uint dwBeg, uint dwEnd, out float fRadio);

        /// <summary>
        /// measuredDataxyY takes this value as luminance Y and OR-combines its status with that of
        /// JETI_ChromxyEx.
        /// </summary>
        [DllImport("jeti_radio_ex64.dll")]
        public static extern uint JETI_PhotoEx(ulong dwDevice, out float fPhoto);

        [DllImport("jeti_radio_ex64.dll")]
        public static extern uint JETI_ChromxyEx(ulong dwDevice, out float fChromx, out float fChromy);

        [DllImport("jeti_radio_ex64.dll")]
        public static extern uint JETI_ChromXYZEx(ulong dwDevice, out float fX, out float fY, out float fZ);

        [DllImport("jeti_radio_ex64.dll")]
        public static extern uint JETI_CCTEx(ulong dwDevice, uint dwBeg, uint dwEnd, ref uint dwCCT);

        [DllImport("jeti_radio_ex64.dll")]
        public static extern uint JETI_CRIEx(ulong dwDevice, uint dwCCT, out float fCRI);

    }
}
