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
        /// The core entry points take a 64-bit ulong handle or a uint index; some declarations here
        /// pass the handle as uint instead.
        /// </summary>
        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_GetCoreDLLVersion(ref ushort wMajorVersion, ref ushort wMinorVersion, ref ushort wBuildNumber);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_GetNumDevices(ref uint dwNumDevices);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_OpenCOMDevice(uint dwComPort, uint dwBaudrate, ref ulong dwDevice);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_OpenDevice(uint dwDeviceNum, ref ulong dwDevice);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_CloseDevice(ulong dwDevice);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_FetchXYZ(uint dwDevice, ref float fX, ref float fY, ref float fZ);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_FetchPhoto(uint dwDevice, out float fL);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_FetchChromxy(uint dwDevice, out float fx, out float fy);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_InitMeasure(uint dwDevice);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_MeasCompDark(uint dwDevice);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_MeasureStatusCore(uint dwDevice, ref bool boStatus);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_Break(uint dwDevice);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_Reset(uint dwDevice);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_HardReset(uint dwDevice);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_GetDeviceType(ulong dwDevice, out byte bDeviceType);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_GetOptTrigg(ulong dwDevice, out bool boOptTrigg);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_GetFlickerFreq(ulong dwDevice, out float fSyncFreq, out uint dwWarning);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_SetSyncMode(ulong dwDevice, byte bSyncMode);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_GetSyncMode(ulong dwDevice, ref byte bSyncMode);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_SetSyncFreq(ulong dwDevice, float fSyncFreq);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_GetSyncFreq(ulong dwDevice, out float fSyncFreq);

        [DllImport("jeti_core64.dll")]
        public static extern uint JETI_SetDefault(uint dwDevice);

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
        public static extern uint JETI_OpenRadioEx(uint dwDeviceNum, ref uint dwDevice);

        [DllImport("jeti_radio_ex64.dll")]
        public static extern uint JETI_CloseRadioEx(uint dwDevice);

        /// <summary>
        /// The integration time is a float despite the dw prefix. measuredDataXYZ passes 0.0 here.
        /// </summary>
        [DllImport("jeti_radio_ex64.dll")]
        public static extern uint JETI_MeasureEx(ulong dwDevice, float dwTint, ushort wAver, uint dwStep);

        /// <summary>
        /// Status stays true while a measurement is still running; the wrappers poll it until
        /// false.
        /// </summary>
        [DllImport("jeti_radio_ex64.dll")]
        public static extern uint JETI_MeasureStatusEx(ulong dwDevice, out bool boStatus);

        [DllImport("jeti_radio_ex64.dll")]
        public static extern uint JETI_MeasureBreakEx(ulong dwDevice);


        /// <summary>
        /// Declared with a uint handle and a single float output, while the ...Ex calls used above
        /// take a ulong handle.
        /// </summary>
        [DllImport("jeti_radio_ex64.dll")]
        public static extern uint JETI_SpecRadEx(uint dwDevice, uint dwBeg, uint dwEnd, out float fSprad);

        [DllImport("jeti_radio_ex64.dll")]
        public static extern uint JETI_RadioEx(uint dwDevice, uint dwBeg, uint dwEnd, out float fRadio);

        [DllImport("jeti_radio_ex64.dll")]
        public static extern uint JETI_PhotoEx(ulong dwDevice, out float fPhoto);

        [DllImport("jeti_radio_ex64.dll")]
        public static extern uint JETI_ChromxyEx(ulong dwDevice, out float fChromx, out float fChromy);

        [DllImport("jeti_radio_ex64.dll")]
        public static extern uint JETI_ChromXYZEx(ulong dwDevice, out float fX, out float fY, out float fZ);

        [DllImport("jeti_radio_ex64.dll")]
        public static extern uint JETI_CCTEx(uint dwDevice, uint dwBeg, uint dwEnd, ref uint dwCCT);

        [DllImport("jeti_radio_ex64.dll")]
        public static extern uint JETI_CRIEx(uint dwDevice, uint dwCCT, out float fCRI);

    }
}
