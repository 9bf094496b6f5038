using System;
using System.Text;
using System.Timers;

namespace YokozunaProbe
{
    /// <summary>
    /// The JETI_DLLWrapper class
    /// </summary>
    public class JETI_DLLWrapper
    {
        /// <summary>
        /// The flicker free warning no modulation
        /// </summary>
        public const uint FLICKER_FREE_WARNING_NO_MOD = 11;

        /// <summary>
        /// The flicker free warning fuzzy modulation
        /// </summary>
        public const uint FLICKER_FREE_WARNING_FUZZY_MOD = 12;

        /// <summary>
        /// The return code list
        /// </summary>
        public class ReturnCodeList
        {
            /// <summary>
            /// The success
            /// </summary>
            public const int SUCCESS = 0;
            /// <summary>
            /// The error open port
            /// </summary>
            public const int ERROR_OPEN_PORT = 2;

            /// <summary>
            /// The error port setting
            /// </summary>
            public const int ERROR_PORT_SETTING = 3;

            /// <summary>
            /// The error buffer size
            /// </summary>
            public const int ERROR_BUFFER_SIZE = 4;

            /// <summary>
            /// The error purge
            /// </summary>
            public const int ERROR_PURGE = 5;
            /// <summary>
            /// The error timeout setting
            /// </summary>
            public const int ERROR_TIMEOUT_SETTING = 6;

            /// <summary>
            /// The error send
            /// </summary>
            public const int ERROR_SEND = 7;

            /// <summary>
            /// The error timeout
            /// </summary>
            public const int ERROR_TIMEOUT = 8;

            /// <summary>
            /// The error recieve
            /// </summary>
            public const int ERROR_RECIEVE = 10;

            /// <summary>
            /// The error nak
            /// </summary>
            public const int ERROR_NAK = 11;
            /// <summary>
            /// The error convert
            /// </summary>
            public const int ERROR_CONVERT = 12;

            /// <summary>
            /// The error parameter
            /// </summary>
            public const int ERROR_PARAMETER = 13;
            /// <summary>
            /// The busy
            /// </summary>
            public const int BUSY = 14;
            /// <summary>
            /// The checksum error
            /// </summary>
            public const int CHECKSUM_ERROR = 17;
            /// <summary>
            /// The invalid stepwidth
            /// </summary>
            public const int INVALID_STEPWIDTH = 18;
            /// <summary>
            /// The invalid nuber
            /// </summary>
            public const int INVALID_NUBER = 19;
            /// <summary>
            /// The not connected
            /// </summary>
            public const int NOT_CONNECTED = 20;
            /// <summary>
            /// The invalid handle
            /// </summary>
            public const int INVALID_HANDLE = 21;
            /// <summary>
            /// The invalid calib
            /// </summary>
            public const int INVALID_CALIB = 22;
            /// <summary>
            /// The calib not read
            /// </summary>
            public const int CALIB_NOT_READ = 23;
            /// <summary>
            /// The measure fall
            /// </summary>
            public const int MEASURE_FALL = 32;
            /// <summary>
            /// The fatal error
            /// </summary>
            public const int FATAL_ERROR = 255;
        }

        /// <summary>
        /// The sysnc access specbos spectraval
        /// </summary>
        private object sync_access_specbos_spectraval;

        /// <summary>
        /// The device information
        /// </summary>
        public struct DeviceInfo
        {
            /// <summary>
            /// The device no.
            /// </summary>
            public uint device_no;

            /// <summary>
            /// The b conn type
            /// </summary>
            public byte bConnType;

            /// <summary>
            /// The b device type
            /// </summary>
            public byte bDeviceType;

            /// <summary>
            /// The c device serial
            /// </summary>
            public string cDeviceSerial;

            /// <summary>
            /// The w com port nr
            /// </summary>
            public ushort wComPortNr;

            /// <summary>
            /// The dw baudrate
            /// </summary>
            public uint dwBaudrate;

            /// <summary>
            /// The c IP address
            /// </summary>
            public string cIPAddress;

            /// <summary>
            /// The c USB serial
            /// </summary>
            public string cUSBSerial;

            /// <summary>
            /// The bt address
            /// </summary>
            public ulong btAddress;
        };


        /// <summary>
        /// The connected information
        /// </summary>
        private DeviceInfo connected_info;

        /// <summary>
        /// The default sync freq
        /// </summary>
        private const float DEFAULT_SYNC_FREQ_1211 = 60.0f;
        /// <summary>
        /// The sync mode not use sync freq
        /// </summary>
        private const byte SYNC_MODE_NOT_USE_SYNC_FREQ = 0;
        /// <summary>
        /// The sync mode use sync freq
        /// </summary>
        private const byte SYNC_MODE_USE_SYNC_FREQ = 1;

        /// <summary>
        /// The wp probe type invalid
        /// </summary>
        public const byte WP_PROBE_TYPE_INVALID = 0xFF;
        /// <summary>
        /// The wp probe type specbos1211
        /// </summary>
        public const byte WP_PROBE_TYPE_SPECBOS_1211 = 2;
        /// <summary>
        /// The wp probe type 1501 1511
        /// </summary>
        public const byte WP_PROBE_TYPE_SPECTRAVAL_1501_1511 = 3;

        /// <summary>
        /// The root limit number
        /// </summary>
        private int LOOP_LIMIT_NUM = 1800;
        /// <summary>
        /// The integration time
        /// </summary>
        private float INTEGRATION_TIME = 0.0f;
        /// <summary>
        /// The measure averaging
        /// </summary>
        private ushort MEASURE_AVERAGING = 1;
        /// <summary>
        /// The wavelength step
        /// </summary>
        private uint WAVELENGTH_STEP = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="JETI_DLLWrapper"/> class.
        /// </summary>
        public JETI_DLLWrapper()
        {
            // One lock object serialises every native call made through this wrapper instance.
            sync_access_specbos_spectraval = new object();
            connected_info = new DeviceInfo();
        }

        /// <summary>
        /// Determines whether the specified is port open is connect.
        /// </summary>
        /// <param name="is_port_open">if set to <c>true</c> [is port open].</param>
        /// <param name="dwDevice">The dw device.</param>
        /// <returns><c>true</c> if the specified is port open is connect; otherwise, <c>false</c>.</returns>
        public bool isConnect(bool is_port_open, ulong dwDevice)
        {
            uint ret = ReturnCodeList.SUCCESS;

            if (!is_port_open)
            {
                uint connect_num = 0;
                ret = search_connect_probe(ref connect_num);
                if (ret == ReturnCodeList.SUCCESS && connect_num >= 1)
                {
                    return true;
                }
            }
            else
            {
                byte connect_probe_type_ = 0;
                // Return codes are OR-combined, so any non-zero code from either call fails the
                // check below; the code itself is not preserved.
                ret |= check_probe_connection(dwDevice, ref connect_probe_type_);

                DeviceInfo connect_info_tmp = new DeviceInfo();
                // Re-reads info by the enumeration index saved at connect time, then compares the
                // serial to see whether the same unit is still at that index.
                ret |= get_device_info(connected_info.device_no, ref connect_info_tmp);


                if (ret == ReturnCodeList.SUCCESS && 
                    ((connected_info.bDeviceType == connect_probe_type_) && (connected_info.cDeviceSerial == connect_info_tmp.cDeviceSerial))
                )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks the probe connection.
        /// </summary>
        /// <param name="dwDevice">The dw device.</param>
        /// <param name="connect_probe_type">Type of the connect probe.</param>
        /// <returns>System.UInt32.</returns>
        private uint check_probe_connection(ulong dwDevice, ref byte connect_probe_type)
        {
            uint ret = ReturnCodeList.SUCCESS;
            
            /*----- 接続デバイスの取得 -----*/
            System.Threading.Monitor.Enter(sync_access_specbos_spectraval);
            try
            {
                ret = NativeJETIDLLMethods.JETI_GetDeviceType(dwDevice, out connect_probe_type);
            }
            finally
            {
                System.Threading.Monitor.Exit(sync_access_specbos_spectraval);
            }

            return ret;
        }

        /// <summary>
        /// Seach the connect probe.
        /// </summary>
        /// <param name="connect_device">The connect device.</param>
        /// <returns>System.UInt32.</returns>
        private uint search_connect_probe(ref uint connect_device)
        {
            uint ret = ReturnCodeList.SUCCESS;

            /*----- 接続プローブ数の取得 -----*/
            System.Threading.Monitor.Enter(sync_access_specbos_spectraval);
            try
            {
                ret = NativeJETIDLLMethods.JETI_GetNumDevices(ref connect_device);
            }
            finally
            {
                System.Threading.Monitor.Exit(sync_access_specbos_spectraval);
            }
            return ret;
        }

        /// <summary>
        /// Gets the device information.
        /// </summary>
        /// <param name="num">The number.</param>
        /// <param name="info">The information.</param>
        /// <returns>System.UInt32.</returns>
        private uint get_device_info(uint num, ref DeviceInfo info)
        {
            uint ret = ReturnCodeList.SUCCESS;

            StringBuilder cDeviceSerial = new StringBuilder(16);
            StringBuilder cIPAddress = new StringBuilder(16);
            StringBuilder cUSBSerial = new StringBuilder(16);

            System.Threading.Monitor.Enter(sync_access_specbos_spectraval);
            try
            {
                ret = NativeJETIDLLMethods.JETI_GetDeviceInfo(num, ref info.bConnType, ref info.bDeviceType, cDeviceSerial, ref info.wComPortNr, ref info.dwBaudrate, cIPAddress, cUSBSerial, ref info.btAddress);
            }
            finally
            {
                System.Threading.Monitor.Exit(sync_access_specbos_spectraval);
            }
            if(ret == ReturnCodeList.SUCCESS)
            {
                info.device_no = num;
                info.cDeviceSerial = cDeviceSerial.ToString();
                info.cIPAddress = cIPAddress.ToString();
                info.cUSBSerial = cUSBSerial.ToString();
            }

            return ret;
        }

        /// <summary>
        /// Probes the connection.
        /// </summary>
        /// <param name="com_number">The com number.</param>
        /// <param name="dwDevice">The dw device.</param>
        /// <returns><c>true</c> if XXXX, <c>false</c> otherwise</returns>
        public bool probeConnection(uint com_number, out ulong dwDevice)
        {
            uint ret = ReturnCodeList.SUCCESS;
            // The handle stays 0 if the open fails.
            dwDevice = 0;

            System.Threading.Monitor.Enter(sync_access_specbos_spectraval);
            try
            {
                // The baud rate is fixed at 921600 for COM connections.
                ret = NativeJETIDLLMethods.JETI_OpenCOMDevice(com_number, 921600, ref dwDevice);
            }
            finally
            {
                System.Threading.Monitor.Exit(sync_access_specbos_spectraval);
            }

            return (ret == ReturnCodeList.SUCCESS);
        }

        /// <summary>
        /// Probes the connection.
        /// </summary>
        /// <param name="dwDevice">The dw device.</param>
        /// <param name="device_type">Type of the device.</param>
        /// <returns><c>true</c> if XXXX, <c>false</c> otherwise</returns>
        public bool probeConnection(out ulong dwDevice, byte device_type)
        {
            uint ret = ReturnCodeList.SUCCESS;
            dwDevice = 0;
            DeviceInfo device_info = new DeviceInfo();

            // A failed count leaves this at 0, so the method returns false without opening
            // anything.
            uint connect_device_no = 0;
            System.Threading.Monitor.Enter(sync_access_specbos_spectraval);
            try
            {
                ret = NativeJETIDLLMethods.JETI_GetNumDevices(ref connect_device_no);
            }
            finally
            {
                System.Threading.Monitor.Exit(sync_access_specbos_spectraval);
            }

            if (connect_device_no != 0 && ret == ReturnCodeList.SUCCESS)
            {
                bool device_detect_flag = false;

                // The first enumerated device whose type matches device_type is used, so with
                // several matching devices any later one is never selected.
                for (uint i = 0; i < connect_device_no; i++)
                {
                    ret = get_device_info(i, ref device_info);
                    if (ret == ReturnCodeList.SUCCESS && device_type == device_info.bDeviceType)
                    {
                        device_detect_flag = true;
                        break;
                    }
                }
                if (device_detect_flag)
                {
                    // The lock is released between enumeration and open, so another thread may
                    // call in between.
                    System.Threading.Monitor.Enter(sync_access_specbos_spectraval);
                    try
                    {
                        ret = NativeJETIDLLMethods.JETI_OpenDevice(device_info.device_no, ref dwDevice);
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(sync_access_specbos_spectraval);
                    }

                    if (ret != ReturnCodeList.SUCCESS)
                    {
                        System.Console.WriteLine("Connection failed!! OpenDevice");
                        return false;
                    }


                    // Determine probe type
                    byte probe_type = 0;
                    ret = check_probe_connection(dwDevice, ref probe_type);
                    // connected_info is updated only when the opened handle reports the expected
                    // type; isConnect compares against it.
                    if (ret == ReturnCodeList.SUCCESS && device_info.bDeviceType == probe_type)
                    {
                        connected_info = device_info;
                        return true;
                    }
                    else
                    {
                        System.Console.WriteLine("Connection failed!! type");
                        probeDisconnect(ref dwDevice);
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Probes the disconnect.
        /// </summary>
        /// <param name="dwDevice">The dw device.</param>
        /// <returns>System.UInt32.</returns>
        public uint probeDisconnect(ref ulong dwDevice)
        {
            uint ret = ReturnCodeList.SUCCESS;

            System.Threading.Monitor.Enter(sync_access_specbos_spectraval);
            try
            {
                ret = NativeJETIDLLMethods.JETI_CloseDevice(dwDevice);
            }
            finally
            {
                System.Threading.Monitor.Exit(sync_access_specbos_spectraval);
            }

            return ret;
        }

        /// <summary>
        /// Initializes the jeti probe.
        /// </summary>
        /// <param name="dwDevice">The dw device.</param>
        /// <returns><c>true</c> if XXXX, <c>false</c> otherwise</returns>
        public bool initJetiProbe(ulong dwDevice)
        {
            return true;
        }

        /// <summary>
        /// Measured the data XYZ.
        /// </summary>
        /// <param name="dwDevice">The dw device.</param>
        /// <param name="X">The x.</param>
        /// <param name="Y">The y.</param>
        /// <param name="Z">The z.</param>
        /// <returns><c>true</c> if XXXX, <c>false</c> otherwise</returns>
        public bool measuredDataXYZ(ref ulong dwDevice, out float X, out float Y, out float Z)
        {
            uint ret = 0;
            bool status = false;
            // The outputs are all zero on every false return.
            Z = Y = X = 0; // initialize

            System.Threading.Monitor.Enter(sync_access_specbos_spectraval);
            try
            {
                // Averages a fixed 3 measurements, unlike measuredDataxyY, which takes
                // MEASURE_AVERAGING.
                ret = NativeJETIDLLMethods.JETI_MeasureEx(dwDevice, INTEGRATION_TIME, 3, WAVELENGTH_STEP);

                // Error
                if (ret != ReturnCodeList.SUCCESS)
                {
                    System.Console.WriteLine("Measurement retuen code error!\nError code 0x{0}\n", ret);

                    return false;
                }

                // Polls every 100 ms for about 1801 rounds, roughly 180 s, while status stays
                // true, then aborts the measurement.
                int loop_counter = 0;
                do
                {
                    ret = NativeJETIDLLMethods.JETI_MeasureStatusEx(dwDevice, out status);
                    // Error
                    if (ret != ReturnCodeList.SUCCESS)
                    {
                        System.Console.WriteLine("Could not determine measurement status!\nError code 0x{0}\nPress any key to continue...", ret);

                        return false;
                    }

                    // timeout
                    if (LOOP_LIMIT_NUM < loop_counter++)
                    {
                        System.Console.WriteLine("Roop Counter Limit!");
                        ret = NativeJETIDLLMethods.JETI_MeasureBreakEx(dwDevice);
                        return false;
                    }
                    System.Threading.Thread.Sleep(100);
                }
                while (status);
                // Taken once more, so the lock stays held from the measurement to the fetch and
                // another caller cannot slip in between.
                System.Threading.Monitor.Enter(sync_access_specbos_spectraval);
            }
            finally
            {
                System.Threading.Monitor.Exit(sync_access_specbos_spectraval);
            }

            try
            {
                ret = NativeJETIDLLMethods.JETI_ChromXYZEx(dwDevice, out X, out Y, out Z);
            }
            finally
            {
                System.Threading.Monitor.Exit(sync_access_specbos_spectraval);
            }


            if (ret == ReturnCodeList.SUCCESS)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Measured the datax y.
        /// </summary>
        /// <param name="dwDevice">The dw device.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="Y">The y.</param>
        /// <returns><c>true</c> if XXXX, <c>false</c> otherwise</returns>
        public bool measuredDataxyY(ref ulong dwDevice, out float x, out float y, out float Y)
        {
            uint ret = 0;
            bool status = false;
            // The outputs are all zero on every false return.
            Y = y = x = 0; // initialize

            System.Threading.Monitor.Enter(sync_access_specbos_spectraval);
            try
            {
                try
                {

                    ret = NativeJETIDLLMethods.JETI_MeasureEx(dwDevice, INTEGRATION_TIME, MEASURE_AVERAGING, WAVELENGTH_STEP);

                    // Error
                    if (ret != ReturnCodeList.SUCCESS)
                    {
                        System.Console.WriteLine("Measurement retuen code error!\nError code 0x{0}\n", ret);

                        return false;
                    }

                    int loop_counter = 0;
                    do
                    {
                        ret = NativeJETIDLLMethods.JETI_MeasureStatusEx(dwDevice, out status);
                        // Error
                        if (ret != ReturnCodeList.SUCCESS)
                        {
                            System.Console.WriteLine("Could not determine measurement status!\nError code 0x{0}", ret);
                            return false;
                        }

                        // timeout
                        if (LOOP_LIMIT_NUM < loop_counter++)
                        {
                            System.Console.WriteLine("Roop Counter Limit!");
                            ret = NativeJETIDLLMethods.JETI_MeasureBreakEx(dwDevice);
                            return false;
                        }

                        System.Threading.Thread.Sleep(100);
                    }
                    while (status);
                }
                catch (Exception e1)
                {
                    System.Console.WriteLine(e1.Message);
                }
            }
            finally
            {
                try
                {
                    // Any exception from Exit is caught and printed here.
                    System.Threading.Monitor.Exit(sync_access_specbos_spectraval);
                }
                catch (Exception e2)
                {
                    System.Console.WriteLine(e2.Message);
                }
            }

            System.Threading.Monitor.Enter(sync_access_specbos_spectraval);
            try
            {
                // Both return codes are OR-combined, so either failure fails the outcome.
                ret = NativeJETIDLLMethods.JETI_PhotoEx(dwDevice, out Y);

                ret |= NativeJETIDLLMethods.JETI_ChromxyEx(dwDevice, out x, out y);
            }
            finally
            {
                System.Threading.Monitor.Exit(sync_access_specbos_spectraval);
            }

            if (ret == ReturnCodeList.SUCCESS)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the synchronize perform measurment.
        /// </summary>
        /// <param name="dwDevice">The dw device.</param>
        public void getSyncPerformMeasurment(ulong dwDevice)
        {
            // Get Sync Freq
            float fSyncFreq = 0.0f;
            uint ret = ReturnCodeList.SUCCESS;
            byte bSyncMode = 0;

            // Only logs the current settings; the combined code is not returned.
            System.Threading.Monitor.Enter(sync_access_specbos_spectraval);
            try
            {
                ret |= NativeJETIDLLMethods.JETI_GetSyncFreq(dwDevice, out fSyncFreq);
                ret |= NativeJETIDLLMethods.JETI_GetSyncMode(dwDevice, ref bSyncMode);
            }
            finally
            {
                System.Threading.Monitor.Exit(sync_access_specbos_spectraval);
            }

            System.Console.WriteLine("*****++++++++++ Setting SyncFreq[{0}] Mode[{1}]", fSyncFreq, bSyncMode);

        }

        /// <summary>
        /// Sets the synchronize perform measurment.
        /// </summary>
        /// <param name="dwDevice">The dw device.</param>
        /// <returns><c>true</c> if XXXX, <c>false</c> otherwise</returns>
        public bool setSyncPerformMeasurment(ulong dwDevice)
        {
            byte type = 0;
            if (check_probe_connection(dwDevice, ref type) != ReturnCodeList.SUCCESS)
            {
                System.Console.WriteLine(" Error!! ");
                return false;
            }

            // Starts true so that a failing GetOptTrigg cannot accidentally be read as "no option"
            // before ret is checked.
            bool sync_option = true;
            float fSyncFreq = 0;
            uint warning_type = ReturnCodeList.SUCCESS;
            uint ret = ReturnCodeList.SUCCESS;

            // The 1211 reads the flicker frequency only if its optical trigger option is present.
            // The 1501/1511 always tries to read it.
            switch (type)
            {
                case WP_PROBE_TYPE_SPECBOS_1211:
                    ret |= NativeJETIDLLMethods.JETI_GetOptTrigg(dwDevice, out sync_option);
                    if (ret == ReturnCodeList.SUCCESS && sync_option)
                    {
                        ret |= NativeJETIDLLMethods.JETI_GetFlickerFreq(dwDevice, out fSyncFreq, out warning_type);
                        System.Console.WriteLine("*****++++++++++ GetFlickerFreq[{0}] warning[{1}]", fSyncFreq, warning_type);
                    }
                    else
                    {
                        fSyncFreq = 0;
                    }
                    break;
                case WP_PROBE_TYPE_SPECTRAVAL_1501_1511:
                    ret |= NativeJETIDLLMethods.JETI_GetFlickerFreq(dwDevice, out fSyncFreq, out warning_type);
                    System.Console.WriteLine("*****++++++++++ GetFlickerFreq[{0}] warning[{1}]", fSyncFreq, warning_type);
                    break;
                default:
                    //ERROR!
                    System.Console.WriteLine("Unsupported Probe!!");
                    return false;
            }

            // Warnings are only logged; the frequency read alongside them is still applied below.
            switch (warning_type)
            {
                case FLICKER_FREE_WARNING_FUZZY_MOD:
                    System.Console.WriteLine(" Error too fuzzy.");
                    break;
                case FLICKER_FREE_WARNING_NO_MOD:
                    System.Console.WriteLine(" Warning no modulation.");
                    break;
            }
            switch (type)
            {
                case WP_PROBE_TYPE_SPECBOS_1211:
                    // The 1211 always syncs: without a measured frequency it falls back to 60 Hz.
                    if (0 == fSyncFreq) // sync_option = false, sync_option = true but unable to get freq.
                    {
                        fSyncFreq = DEFAULT_SYNC_FREQ_1211;
                    }
                    ret |= set_sync_mode(dwDevice, SYNC_MODE_USE_SYNC_FREQ);
                    ret |= set_sync_freq(dwDevice, fSyncFreq);
                    break;
                case WP_PROBE_TYPE_SPECTRAVAL_1501_1511:
                    // The 1501/1511 turns sync off instead when no frequency was read.
                    if (0 == fSyncFreq)
                    {
                        ret |= set_sync_mode(dwDevice, SYNC_MODE_NOT_USE_SYNC_FREQ);
                    }
                    else
                    {
                        ret |= set_sync_mode(dwDevice, SYNC_MODE_USE_SYNC_FREQ);
                        ret |= set_sync_freq(dwDevice, fSyncFreq);
                    }
                    break;
                default:
                    //ERROR!
                    System.Console.WriteLine("Unsupported Probe!!");
                    return false;
            }
            // True only if every OR-combined step returned 0.
            return ret == ReturnCodeList.SUCCESS;
        }

        /// <summary>
        /// Sets the sync mode.
        /// </summary>
        /// <param name="dwDevice">The dw device.</param>
        /// <param name="mode">The mode.</param>
        /// <returns>System.UInt32.</returns>
        private uint set_sync_mode(ulong dwDevice, byte mode)
        {
            // Rejects any mode other than 0 or 1 before reaching the device.
            if (mode != SYNC_MODE_NOT_USE_SYNC_FREQ && mode != SYNC_MODE_USE_SYNC_FREQ)
            {
                return ReturnCodeList.ERROR_PARAMETER;
            }

            uint ret = ReturnCodeList.SUCCESS;

            System.Threading.Monitor.Enter(sync_access_specbos_spectraval);
            try
            {
                ret = NativeJETIDLLMethods.JETI_SetSyncMode(dwDevice, mode);
            }
            finally
            {
                System.Threading.Monitor.Exit(sync_access_specbos_spectraval);
            }

            return ret;
        }

        /// <summary>
        /// Sets the sync freq.
        /// </summary>
        /// <param name="dwDevice">The dw device.</param>
        /// <param name="freq">The freq.</param>
        /// <returns>System.UInt32.</returns>
        private uint set_sync_freq(ulong dwDevice, float freq)
        {
            uint ret = ReturnCodeList.SUCCESS;

            System.Console.WriteLine("*****++++++++++ [set_sync_freq] SyncFreq[{0}]", freq);
            System.Threading.Monitor.Enter(sync_access_specbos_spectraval);
            try
            {
                ret = NativeJETIDLLMethods.JETI_SetSyncFreq(dwDevice, freq);
            }
            finally
            {
                System.Threading.Monitor.Exit(sync_access_specbos_spectraval);
            }

            return ret;
        }
    }
}
