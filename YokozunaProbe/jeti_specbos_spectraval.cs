/*
 * Drives a JETI spectroradiometer through a JETI_DLLWrapper and reports averaged CIE xyY readings
 * through the IProbe interface. isConnected must succeed first, because that is where
 * probeConnection fills dwDevice. Until then the handle stays zero, and init and read pass that
 * zero on. The is_need_sync flag links three calls: getProbeType sets it, isButtonPushed clears
 * it, and read issues setSyncPerformMeasurment only while it is set. read takes average_number
 * samples and averages the integer x4/y4 fields and the float Y.
 */
using System;

using System.Runtime.CompilerServices;





namespace YokozunaProbe

{
    public class JETI_specbos_spectraval : IProbe
    {
        const int waitmsec = 0;

        int offset_x3;
        int offset_y3;
        int offset_Y;

        /// <summary>
        /// Device handle, zero until probeConnection in isConnected writes it through its out
        /// parameter; Close passes it by ref to probeDisconnect.
        /// </summary>
        ulong dwDevice;

        JETI_DLLWrapper jeti_control;

        bool need_calibration;
        bool is_connect;
        bool is_need_sync;

        int average_number;
        byte device_type;

        byte PROBE_TYPE_SPECBOS_1211 = 2;
        byte PROBE_TYPE_SPECTRAVAL_1501_1511 = 3;
          
        /// <summary>
        /// device_name must equal one of the two strings exactly, including case and spacing;
        /// anything else throws ArgumentException, so no object exists for an unknown model. value
        /// becomes the number of samples that read averages.
        /// </summary>
        public JETI_specbos_spectraval(string port_num, int value, string device_name)
        {
            jeti_control = new JETI_DLLWrapper();
            is_connect = false;
            is_need_sync = true;

            need_calibration = false;

            average_number = value;

            if (device_name == "JETI: specbos 1211")
            {
                device_type = PROBE_TYPE_SPECBOS_1211;
            }
            else if (device_name == "JETI: spectraval 1501/1511")
            {
                device_type = PROBE_TYPE_SPECTRAVAL_1501_1511;
            }
            else
            {
                throw new ArgumentException("[JETI_specbos_spectraval] device_name is not found.");
            }
            Console.WriteLine(@"use jeti_radio_ex.dll funcion");
        }

        public void setOffset(int ofsx3, int ofsy3, int ofsY)
        {
            offset_x3 = ofsx3;

            offset_y3 = ofsy3;

            offset_Y = ofsY;
        }

        public void Close()
        {
            jeti_control.probeDisconnect(ref dwDevice);
        }

        public bool init()
        {
            jeti_control.initJetiProbe(dwDevice);
            return true;
        }

        public int getWait()
        {
            return waitmsec;
        }

        public bool calibrate()
        {
            return true;
        }

        public int read(ref CIExyY xyY)
        {

            // 測定
            if (is_need_sync)
            {
                // A false return here ends the read with NO_PROBE before any sample is taken.
                bool b = jeti_control.setSyncPerformMeasurment(dwDevice);
                if (!b)
                    return ProbeStatus.NO_PROBE;
            }

            // average_number must be positive: with zero the loops do nothing and the integer
            // division below throws DivideByZeroException.
            CIExyY[] xyY_sum = new CIExyY[average_number];

            for (int i = 0; i < average_number; ++i)
            {
                jeti_control.getSyncPerformMeasurment(dwDevice);

                // 測定値取得
                xyY_sum[i] = new CIExyY();

                float x, y, Y;
                // One failed sample ends the whole read with ILLEGAL_DATA, and the samples already
                // taken are dropped.
                if (jeti_control.measuredDataxyY(ref dwDevice, out x, out y, out Y))
                {
                    xyY_sum[i].x = x;
                    xyY_sum[i].y = y;
                    xyY_sum[i].Y = Y;
                }
                else
                {
                    return ProbeStatus.ILLEGAL_DATA;
                }
            }

            int sum_x4 = 0;
            int sum_y4 = 0;
            float sum_Y = 0;

            for (int i = 0; i < average_number; ++i)
            {
                sum_x4 += xyY_sum[i].x4;
                sum_y4 += xyY_sum[i].y4;
                sum_Y += xyY_sum[i].Y;
            }

            // Integer division truncates: x4 samples 3127 and 3128 sum to 6255, and 6255 / 2 gives
            // 3127. Y stays a float division.
            xyY.x4 = sum_x4 / average_number;
            xyY.y4 = sum_y4 / average_number;
            xyY.Y = sum_Y / average_number;

            Console.WriteLine("       read data[{0}, {1}, {2}]", xyY.x4, xyY.y4, xyY.Y);

            return ProbeStatus.OK;
        }

        public string getMessageString(string situation)
        {
            if (situation == Properties.Resources.GET_MESSAGE_CALIBRATE)
            {
                return "";
            }
            else
            {
                return "";
            }
        }

        public bool isButtonPushed()
        {
            is_need_sync = false;

            return true;
        }


        public string getProbeType()
        {
            is_need_sync = true;

            return null;
        }

        public bool isConnected()
        {
            if (jeti_control.isConnect(is_connect, dwDevice))
            {
                if (!is_connect)
                {
                    // A connection is attempted only while the wrapper's isConnect reports true
                    // and none is held yet; a later false from isConnect just clears is_connect
                    // without disconnecting. Once connected, one getSyncPerformMeasurment is
                    // issued straight away.
                    is_connect = jeti_control.probeConnection(out dwDevice, device_type);

                    if (is_connect)
                    {
                        Console.WriteLine("Make specbos1211 object.");

                        // 非同期
                        jeti_control.getSyncPerformMeasurment(dwDevice);
                    }
                }
            }
            else
            {
                is_connect = false;
            }

            return is_connect;
        }

        public bool needCalinration
        {
            get
            {
                return false;
            }

            set
            {
                need_calibration = value;
            }
        }

    }
}
