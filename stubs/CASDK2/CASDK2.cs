// Stand-in for the Konica Minolta CA-SDK2 .NET assembly (namespace CASDK2): one CA probe on USB
// that measures the light STANDIN_XYZ. Only the members YokozunaProbe calls; every call returns
// an int error code, 0 for success. Not the vendor's code.
using System;
using System.Globalization;

namespace CASDK2
{
    public static class ErrorCodes
    {
        public const int NoError = 0;
        public const int NotConnected = 1;
        public const int InvalidParameter = 2;
    }

    public static class GlobalFunctions
    {
        /// <summary>
        /// The language argument is ignored and every message is in English, whereas the SDK
        /// returns the text in the language requested.
        /// </summary>
        public static int CASDK2_GetLocalizedErrorMsgFromErrorCode(int language, int errorCode, ref string message)
        {
            switch (errorCode)
            {
                case ErrorCodes.NoError: message = "No error."; break;
                case ErrorCodes.NotConnected: message = "The instrument is not connected."; break;
                case ErrorCodes.InvalidParameter: message = "A parameter is out of range."; break;
                default: message = "Unknown error."; return ErrorCodes.InvalidParameter;
            }
            return ErrorCodes.NoError;
        }
    }

    public class CASDK2DeviceData
    {
        /// <summary>0: USB.</summary>
        public int iConfigurationType;
    }

    public static class CASDK2Discovery
    {
        /// <summary>Fills the array with the USB devices found, as many as fit.</summary>
        public static int SearchAllUSBDevices(ref CASDK2DeviceData[] devices)
        {
            // Reports one USB device whenever the array has room, attached or not, whereas the SDK
            // searches the bus.
            if (devices.Length > 0)
            {
                devices[0] = new CASDK2DeviceData { iConfigurationType = 0 };
            }
            return ErrorCodes.NoError;
        }
    }

    public class CASDK2Ca200
    {
        private CASDK2Ca ca;

        /// <summary>
        /// Always succeeds, even though no instrument is attached, whereas the SDK returns an error
        /// code when it finds none.
        /// </summary>
        public int AutoConnect()
        {
            ca = new CASDK2Ca();
            return ErrorCodes.NoError;
        }

        public int AutoDisconnect()
        {
            if (ca == null) return ErrorCodes.NotConnected;
            ca.connected = false;
            ca = null;
            return ErrorCodes.NoError;
        }

        public int get_SingleCa(ref CASDK2Ca singleCa)
        {
            if (ca == null) return ErrorCodes.NotConnected;
            singleCa = ca;
            return ErrorCodes.NoError;
        }
    }

    public class CASDK2Ca
    {
        internal bool connected = true;
        private readonly CASDK2Probe probe = new CASDK2Probe();
        private readonly CASDK2Memory memory = new CASDK2Memory();

        public int get_Memory(ref CASDK2Memory m) { m = memory; return connected ? ErrorCodes.NoError : ErrorCodes.NotConnected; }

        public int get_SingleProbe(ref CASDK2Probe p) { p = probe; return connected ? ErrorCodes.NoError : ErrorCodes.NotConnected; }

        /// <summary>Modes 0 to 5; the frequency is used by the UNIV mode (3).</summary>
        public int put_SyncMode(int mode, double frequency)
        {
            if (mode < 0 || mode > 5 || (mode == 3 && (frequency < 40 || frequency > 240))) return ErrorCodes.InvalidParameter;
            return connected ? ErrorCodes.NoError : ErrorCodes.NotConnected;
        }

        public int put_AveragingMode(int mode)
        {
            if (mode < 0 || mode > 3) return ErrorCodes.InvalidParameter;
            return connected ? ErrorCodes.NoError : ErrorCodes.NotConnected;
        }

        public int put_DisplayMode(int mode)
        {
            if (mode < 0 || mode > 9) return ErrorCodes.InvalidParameter;
            return connected ? ErrorCodes.NoError : ErrorCodes.NotConnected;
        }

        public int CalZero()
        {
            return connected ? ErrorCodes.NoError : ErrorCodes.NotConnected;
        }

        public int Measure()
        {
            if (!connected) return ErrorCodes.NotConnected;
            probe.Take();
            return ErrorCodes.NoError;
        }
    }

    public class CASDK2Probe
    {
        private double lv, sx, sy;

        internal void Take()
        {
            string s = Environment.GetEnvironmentVariable("STANDIN_XYZ");
            double[] xyz = string.IsNullOrEmpty(s) ? new double[3] : Array.ConvertAll(s.Split(','), v => double.Parse(v, CultureInfo.InvariantCulture));
            double sum = xyz[0] + xyz[1] + xyz[2];
            lv = xyz[1];
            sx = sum > 0 ? xyz[0] / sum : 0;
            sy = sum > 0 ? xyz[1] / sum : 0;
        }

        public int get_Lv(ref double value) { value = lv; return ErrorCodes.NoError; }

        public int get_sx(ref double value) { value = sx; return ErrorCodes.NoError; }

        public int get_sy(ref double value) { value = sy; return ErrorCodes.NoError; }
    }

    public class CASDK2Memory
    {
        /// <summary>
        /// Always gives channel 0, whereas the SDK reports the instrument's selected memory
        /// channel.
        /// </summary>
        public int get_ChannelNO(ref int channel) { channel = 0; return ErrorCodes.NoError; }
    }
}
