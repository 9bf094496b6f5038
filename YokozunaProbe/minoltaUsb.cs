/*
 * Drives a colorimeter through the CA200SRVRLib COM library and exposes averaged xyY readings
 * through IProbe. isConnected connects with AutoConnect on a worker thread under a time limit and
 * then runs init, which caches the Ca, Probe and Memory objects and sends the measuring settings.
 * read triggers Measure and reads Lv, sx and sy from the cached probe. Whenever connecting or a
 * liveness check fails, Close drops every COM reference and a fresh Ca200 is created, so the next
 * isConnected starts from scratch. sync_probe_access keeps a trigger from overlapping a connect or
 * a liveness check.
 */
using CA200SRVRLib;

using System;

using System.Runtime.CompilerServices;

using System.Threading;



namespace YokozunaProbe

{

    public class MinoltaUsb : IProbe
    {
        Ca200 ca200_obj;

        Ca connect_ca_obj;

        Probe connect_probe_obj;

        Memory memory_obj;

        object sync_probe_access;

        int offset_x3;
        int offset_y3;
        int offset_Y;

        const int waitmsec = 0;

        bool is_connect;

        bool need_calibration;

        int average_number;

        public MinoltaUsb(int value)
        {
            this.ca200_obj = new Ca200();

            sync_probe_access = new object();

            average_number = value;

            // Starts true and is returned by needCalinration; only the setter changes it.
            need_calibration = true;
        }

        public void setOffset(int ofsx3, int ofsy3, int ofsY)
        {
            offset_x3 = ofsx3;

            offset_y3 = ofsy3;

            offset_Y = ofsY;

        }

        /// <summary>
        /// After Close, ca200_obj and the cached objects are null, so only isConnected, which
        /// recreates Ca200, can be used next; init or read on this state throws
        /// NullReferenceException.
        /// </summary>
        public void Close()
        {
            is_connect = false;

            ca200_obj = null;

            connect_ca_obj = null;

            connect_probe_obj = null;

            memory_obj = null;

            System.GC.Collect();

        }

        public bool init()
        {
            // These three lookups sit outside the try, so an exception from them propagates to the
            // caller instead of producing false.
            connect_ca_obj = ca200_obj.SingleCa;

            connect_probe_obj = connect_ca_obj.SingleProbe;

            memory_obj = connect_ca_obj.Memory;

            try
            {
                // 設定
                connect_ca_obj.SyncMode = 3f;

                // 測定データの平均モードの設定
                connect_ca_obj.AveragingMode = 2;

                // 桁数の設定
                connect_ca_obj.DisplayDigits = 1;

                // アナログアウトのレンジを設定
                connect_ca_obj.SetAnalogRange(2.5f, 2.5f);

                // リモート画面解除
                connect_ca_obj.RemoteMode = 0;

                // リモート画面表示
                connect_ca_obj.RemoteMode = 1;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);

                return false;
            }

            return true;
        }

        public int getWait()
        {
            return waitmsec;
        }

        public bool calibrate()
        {
            try
            {
                // Zero Calibration
                connect_ca_obj.CalZero();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);

                return false;
            }

            return true;
        }

        public int read(ref CIExyY xyY)
        {
            // 測定トリガーが効かない場合があるために、測定回数、データ取得をする
            CIExyY[] xyY_sum = new CIExyY[average_number];

            for (int i = 0; i < average_number; ++i)
            {
                xyY_sum[i] = new CIExyY();
                {
                    // The lock covers only the trigger; Lv, sx and sy are read afterwards, outside
                    // it.
                    lock (sync_probe_access)
                    {
                        try
                        {
                            // Trigger On
                            connect_ca_obj.Measure(0);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e.Message);

                            return ProbeStatus.ILLEGAL_DATA;
                        }
                    }

                    try
                    {
                        // 色測定値取得
                        xyY_sum[i].Y = connect_probe_obj.Lv + offset_Y;

                        // Chromaticity is scaled to four decimals, shifted by the offset in
                        // thousandths times ten, and rounded by adding 0.5 before truncation: sx
                        // 0.31274 with offset_x3 2 gives 3127.4 + 20 + 0.5 = 3147.9, stored as
                        // 3147. Y gets offset_Y added without scaling.
                        xyY_sum[i].x4 = (int)((connect_probe_obj.sx * 10000) + (offset_x3 * 10) + 0.5);

                        xyY_sum[i].y4 = (int)((connect_probe_obj.sy * 10000) + (offset_y3 * 10) + 0.5);
                    }
                    catch (Exception e)
                    {
                        System.Console.WriteLine("Minolta probe error::{0}", e.Message);
                        return ProbeStatus.ILLEGAL_DATA;
                    }
                }
            }

            // ここでポートが落ちる事があるため、下記をセクション化　⇒　排他しない
            {
                int sum_x4 = 0;
                int sum_y4 = 0;
                float sum_Y = 0;

                for (int i = 0; i < average_number; ++i)
                {
                    sum_x4 += xyY_sum[i].x4;
                    sum_y4 += xyY_sum[i].y4;
                    sum_Y += xyY_sum[i].Y;
                }

                // Truncating integer average; average_number must be positive, or the division
                // throws DivideByZeroException.
                xyY.x4 = sum_x4 / average_number;
                xyY.y4 = sum_y4 / average_number;
                xyY.Y = sum_Y / average_number;
            }

            return ProbeStatus.OK;
        }

        public string getMessageString(string situation)
        {
            if (situation == Properties.Resources.GET_MESSAGE_CALIBRATE)
            {
                return Properties.Resources.CALIBRATE_MESSAGE_MINOLTA_USB;
            }
            else if (situation == Properties.Resources.GET_MESSAGE_PROBE_TYPE)
            {
                try
                {
                    IProbeInfo pi = (IProbeInfo)connect_probe_obj;

                    // TypeNO 2100–2113 names one probe family and 2500 or above another. Any other
                    // number, including 2114–2499, falls through to PROBE_TYPE_CA100. A failing
                    // cast or property read returns an empty string.
                    if (pi.TypeNO >= 2100 && pi.TypeNO <= 2113)
                        return Properties.Resources.PROBE_TYPE_CA210;
                    if (pi.TypeNO >= 2500)
                        return Properties.Resources.PROBE_TYPE_CA310;
                }
                catch (Exception e)
                {
                    System.Console.WriteLine("getMessageString Error::{0}", e.Message);
                    return "";
                }

                return Properties.Resources.PROBE_TYPE_CA100;
            }
            else
            {
                return "";
            }
        }

        public bool isButtonPushed()
        {
            return false;
        }

        public string getProbeType()
        {
            return connect_ca_obj.CAType;
        }

        /// <summary>
        /// Runs on the worker thread started by isConnected; is_connect turns true only when
        /// AutoConnect returns without throwing.
        /// </summary>
        void autoConnectWrapper()
        {
            try
            {
                this.ca200_obj.AutoConnect();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);

                return;
            }

            is_connect = true;
        }

        public bool isConnected()
        {
            if(null == ca200_obj)
            {
                this.ca200_obj = new Ca200();
            }

            if(false == is_connect)
            {
                lock(sync_probe_access)
                {
                    try
                    {
                        var thread = new Thread(autoConnectWrapper);

                        thread.Start();

                        // The counter is checked before each one-second sleep, so the timeout
                        // fires on the pass where it reaches 7, about seven seconds after the
                        // thread started.
                        int timer_counter = 0;
                        
                        while (thread.IsAlive)
                        {
                            System.Console.WriteLine("timer counter[{0}]", timer_counter);
                            if (timer_counter > 6)
                            {
                                // On timeout the worker is aborted and everything is rebuilt. The
                                // TimeoutException is caught just below, so the caller sees only
                                // false.
                                thread.Abort();
                                Close();
                                this.ca200_obj = new Ca200();

                                throw new TimeoutException("Time out");
                            }

                            ++timer_counter;
                            Thread.Sleep(1000);                            
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                        Console.WriteLine("Can't Connect minolta probe!");
                        return false;
                    }
                }

                // is_connect can be true here only if autoConnectWrapper finished successfully; an
                // init failure then resets the connection just as a timeout does.
                if (is_connect)
                {
                    if(false == init())
                    {
                        is_connect = false;

                        Close();
                        this.ca200_obj = new Ca200();

                        return false;
                    }

                    Console.WriteLine("Connect minolta probe!");
                }
                else
                {
                    Console.WriteLine("Can't Connect minolta probe!");
                    return false;
                }
            }
            else
            {
                // While connected, reading CAType serves as the liveness check: if it throws, the
                // connection is torn down, a new Ca200 is created and false is returned.
                lock(sync_probe_access)
                {
                    try
                    {
                        // Minoltaの場合はconnectがfalseになるがcacheが残らないため、
                        // infoを取って確認する方式とする
                        _ = connect_ca_obj.CAType;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);

                        is_connect = false;

                        Close();
                        this.ca200_obj = new Ca200();

                        return false;
                    }
                }
            }

            // Reached after a successful connect plus init, or after a successful liveness check.
            return true;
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
