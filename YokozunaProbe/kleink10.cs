/*
 * Reads CIE xyY values from a Klein K10 colorimeter over a serial port through the KClmtrWrap
 * library and averages several samples per read. The COM number fixed in the constructor is reused
 * by isConnected to reopen the port when it reappears in the system's port list. A single
 * sync_object lock serializes closePort, getNextMeasurement and the reconnect, so Close cannot run
 * while a measurement call or a reopen is in progress.
 */
using System;

using System.Runtime.CompilerServices;


using System.Threading;


using System.IO.Ports;




namespace YokozunaProbe

{
    public class KleinK10 : IProbe
    {
        const int K10_NO_ERROR = 0;
        const int waitmsec = 2000;

        int offset_x3;
        int offset_y3;
        int offset_Y;

        KClmtrBase.KClmtrWrapper.KClmtrWrap k10_control;

        /// <summary>
        /// COM number parsed in the constructor, e.g. "COM7" gives 7; isConnected matches the
        /// system's port names against it.
        /// </summary>
        int available_com = 0;
        int average_number;
        const string STRING_NAME_COM = "COM";

        object sync_object;

        bool need_calibration;

        /// <summary>
        /// Pause in milliseconds after each reopen attempt in openK10Port, taken while isConnected
        /// still holds the lock.
        /// </summary>
        int OPEN_WAIT_TIME = 1000;

        public KleinK10(string port_num, int value)
        {
            k10_control = new KClmtrBase.KClmtrWrapper.KClmtrWrap();
            need_calibration = false;
            // Only the "COM" text is removed, so port_num must reduce to digits: "COM12" becomes
            // "12", while a name like "USB1" makes int.Parse throw FormatException and the
            // constructor fails.
            string port_str = port_num.Replace(STRING_NAME_COM, "");
            sync_object = new object();

            // check com port
            available_com = k10_control.port = int.Parse(port_str);

            average_number = value;
            k10_control.connect(available_com);

            k10_control.MeasureSpeedMode = (KClmtrBase.SpeedMode)2;
            k10_control.MaxAverageCount = 8;
        }

        public void setOffset(int ofsx3, int ofsy3, int ofsY)
        {
            offset_x3 = ofsx3;

            offset_y3 = ofsy3;

            offset_Y = ofsY;
        }

        public void Close()
        {
            // IProbeを通してclosePortを呼ぶと落ちる かつ、closePortが不安定なため、排他を見直し
            lock (sync_object)
            {
                k10_control.closePort();
            }
        }

        public bool init()
        {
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
            var xyY_sum = new CIExyY[average_number];

            for (int i = 0; i < average_number; ++i)
            {
                xyY_sum[i] = new CIExyY();

                // Each sample waits 300 ms first, so a read of average_number samples takes at
                // least 300 × average_number ms, e.g. 1.2 s for four.
                System.Threading.Thread.Sleep(300);

                // A closed port fails the read, as a measurement error does.
                if (k10_control.isPortOpen == true)
                {
                    KClmtrBase.KClmtrWrapper.wMeasurement per_measure;

                    lock (sync_object)
                    {
                        // 測定
                        per_measure = k10_control.getNextMeasurement(-1);
                    }

                    // Any nonzero error code is logged and ends the read with ILLEGAL_DATA; the
                    // samples already taken are discarded.
                    if (per_measure.errorcode == K10_NO_ERROR)
                    {
                        xyY_sum[i].x = (float)per_measure.CIE1931_x;
                        xyY_sum[i].y = (float)per_measure.CIE1931_y;
                        xyY_sum[i].Y = (float)per_measure.BigY;
                    }
                    else
                    {
                        Console.WriteLine("Error:" + (int)per_measure.errorcode);
                        return ProbeStatus.ILLEGAL_DATA;
                    }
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

            // Truncating integer division: x4 values 3127, 3128 and 3128 sum to 9383 and give
            // 3127. average_number must be positive, or this throws DivideByZeroException.
            xyY.x4 = sum_x4 / average_number;
            xyY.y4 = sum_y4 / average_number;
            xyY.Y = sum_Y / average_number;

            return ProbeStatus.OK;
        }

        public string getMessageString(string situation)
        {
            return "";
        }

        public bool isButtonPushed()
        {
            return false;
        }

        public bool isConnected()
        {
            lock (sync_object)
            {
                bool is_k10_connect_port = false;

                try
                {
                    is_k10_connect_port = k10_control.isPortOpen;
                    // An open port counts as connected without further checks.
                    if (is_k10_connect_port)
                    {
                        return true;
                    }

                    // 使用可能なCOMが追加された場合
                    string[] ports = System.IO.Ports.SerialPort.GetPortNames();
                    if (ports == null) return false;

                    foreach (string port in ports)
                    {
                        int port_num = 0;
                        string port_str = port.Replace(STRING_NAME_COM, "");
                        if (int.TryParse(port_str, out port_num))
                        {
                            // When the configured port is listed, it is closed and reopened, but
                            // this call still returns false; only a later call that sees
                            // isPortOpen reports true. The inner lock is on the same object and
                            // simply re-enters, since Monitor locks are reentrant.
                            if (available_com == port_num)
                            {
                                lock (sync_object)
                                {
                                    k10_control.closePort();
                                    openK10Port(available_com);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from listing the ports or from the reopen are logged, and the
                    // call falls through to report not connected.
                    Console.WriteLine(e.Message);
                }
            }

            return false;
        }

        // 指定したポートをオープン
        void openK10Port(int com)
        {
            Console.WriteLine("Open port start!");

            try
            {
                // Connect failures are only logged; the outcome shows up through isPortOpen on the
                // next isConnected call.
                k10_control.connect(com);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            Console.WriteLine("Open port done!");

            System.Threading.Thread.Sleep(OPEN_WAIT_TIME);
        }

        public string getProbeType()
        {
            return null;
        }

        public bool needCalinration
        {
            get
            {
                return need_calibration;
            }

            set
            {
                need_calibration = value;
            }
        }

    }
}
