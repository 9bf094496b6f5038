/*
 * Drives a USB colour analyser through the CASDK2 library. init connects once, fetches the Ca,
 * memory and probe objects, and sets the sync, averaging and xyY display modes. read then takes
 * average_number measurements, applies the stored offsets and averages them into the caller's
 * CIExyY. calibrate, read, isConnected and Close hold the sync_access_probe lock around their SDK
 * calls. SDK return codes pass through get_error_msg, which logs nonzero ones; only AutoConnect's
 * code and the codes inside read change a method's result.
 */
using System;
using System.Threading;

namespace YokozunaProbe
{
    public class MinoltaUsbSdk2 : IProbe
    {
        /// <summary>
        /// Root object created in the constructor; init connects through it and gets obj_ca from
        /// it, and obj_ca in turn yields obj_memory and obj_probe.
        /// </summary>
        private CASDK2.CASDK2Ca200 obj_ca200;       //Cameraを取得することができるCaプロパティが付いたクラスのインスタンス
        private CASDK2.CASDK2Ca obj_ca;             //Cameraをコントロールするクラスのインスタンス
        private CASDK2.CASDK2Probe obj_probe;       //CA-210本体をコントロールするクラスのインスタンス
        private CASDK2.CASDK2Memory obj_memory;     //CA-210本体のメモリをコントロールするクラスのインスタンス

        const int waitmsec = 0;
        /// <summary>
        /// Lock shared by calibrate, read, isConnected and Close around their SDK calls; init's
        /// setup calls run outside it.
        /// </summary>
        private object sync_access_probe;

        
        /// <summary>
        ///  プローブが初期化済みか？
        /// </summary>
        private bool is_auto_connect = false;

        /// <summary>
        /// 測定を平均化する回数
        /// </summary>
        private int average_number = 0;

        /// <summary>
        /// プローブがキャリブレーションを必要とするか否か
        /// </summary>
        private bool need_calibration = false;

        /// <summary>
        /// Probeのオフセットデータ（x4, y4）
        /// </summary>
        private int offset_x3 = 0, offset_y3 = 0, offset_Y = 0;

        /// <summary>
        /// 正常コード
        /// </summary>
        private int SDK2_ERR_CODE_NO_ERR = 0;

        /// <summary>
        /// CA200として接続する台数
        /// </summary>
        private int CONNECT_NUM = 1;
        /// <summary>
        /// 使用する具体的なプローブータイプ
        /// </summary>
        private int PROBE_TYPE_USB = 0;

        /// <summary>
        /// 接続待機で同期する周波数のモード
        /// </summary>
        private int SYNC_MODE_UNIV = 3;

        /// <summary>
        /// 接続後最初に同期化する周波数
        /// </summary>
        private double SYNC_FREQ_60 = 60.0;

        /// <summary>
        /// 測定の平均化モード
        /// </summary>
        private int AVG_MODE_AUTO = 3;

        /// <summary>
        /// 表示モード 0:xyY
        /// </summary>
        private int DISP_MODE_xyY = 0;

        /// <summary>
        /// value becomes average_number, the sample count that read averages, and it must be at
        /// least 1. need_calibration starts true here.
        /// </summary>
        public MinoltaUsbSdk2(int value)
        {
            obj_ca200 = new CASDK2.CASDK2Ca200();
            sync_access_probe = new object();
            need_calibration = true;
            average_number = value;
        }

        /// <summary>
        /// read applies these offsets: the x and y offsets are multiplied by 10 into the
        /// ten-thousandths units of x4/y4, and the Y offset is added to luminance as is.
        /// </summary>
        public void setOffset(int ofsx3, int ofsy3, int ofsY)
        {
            offset_x3 = ofsx3;
            offset_y3 = ofsy3;
            offset_Y = ofsY;
        }

        // Close処理
        public void Close()
        {
            // If init never connected there is nothing to release, and the SDK objects are left
            // untouched.
            if (!is_auto_connect) return;

            Monitor.Enter(sync_access_probe);
            try
            {
                // A failed disconnect is only logged; the connection state below is cleared
                // regardless.
                get_error_msg(obj_ca200.AutoDisconnect());
            }
            finally
            {
                Monitor.Exit(sync_access_probe);
            }
            is_auto_connect = false;

            // Because obj_ca200 is cleared as well, this instance cannot connect again afterwards;
            // a new instance is needed.
            obj_memory = null;
            obj_probe = null;
            obj_ca = null;
            obj_ca200 = null;
            GC.Collect();
        }


        public bool init()
        {
            // Once connected, a repeated init does nothing and returns true.
            if (!is_auto_connect)
            {
                // Only a failed AutoConnect makes init return false; errors from the setup calls
                // below are logged, but init still succeeds.
                if (SDK2_ERR_CODE_NO_ERR != obj_ca200.AutoConnect())
                {
                    return false; //接続に失敗
                }
                // This is set straight after connecting, so from here on Close disconnects even if
                // a setup step below reports an error.
                is_auto_connect = true;

                //カメラオブジェクトを取得
                get_error_msg(obj_ca200.get_SingleCa(ref obj_ca));
                //メモリオブジェクトを取得
                get_error_msg(obj_ca.get_Memory(ref obj_memory));
                //プローブオブジェクトを取得
                get_error_msg(obj_ca.get_SingleProbe(ref obj_probe));

                //同期周波数の設定
                get_error_msg(obj_ca.put_SyncMode(SYNC_MODE_UNIV, SYNC_FREQ_60));
                //自動測定毎の平均化の設定
                get_error_msg(obj_ca.put_AveragingMode(AVG_MODE_AUTO));
                //表示モードをxyYにセット
                get_error_msg(obj_ca.put_DisplayMode(DISP_MODE_xyY));

                // Only writes the memory channel number to the console; it changes no state.
                get_current_ch();
            }
            return true;
        }

        private void get_current_ch()
        {
            int memory_channel = 0;
            get_error_msg(obj_memory.get_ChannelNO(ref memory_channel));
            Console.WriteLine("Get memory_ch:{0}", memory_channel);
        }

        public int getWait()
        {
            return waitmsec;
        }

        //キャリブレーションを行う
        public bool calibrate()
        {
            // Without a connection there is no obj_ca to zero, so calibration reports failure.
            if (!is_auto_connect)
            {
                return false;
            }
            return apply_calibrate();
        }

        // キャリブレーションを実施
        private bool apply_calibrate()
        {
            // キャリブレーションを実施
            Monitor.Enter(sync_access_probe);
            try
            {
                // A nonzero CalZero code is logged but still counts as success; only an exception
                // makes this method return false.
                get_error_msg(obj_ca.CalZero());
            }
            catch (Exception err)
            {
                Console.WriteLine(err.Message);
                return false;
            }
            finally
            {
                Monitor.Exit(sync_access_probe);
            }
            return true;
        }

        public int read(ref CIExyY xyY)
        {
            // The sample array is sized by average_number. With 0 the loops are skipped and the
            // integer division further down throws DivideByZeroException.
            CIExyY[] ciexyY_data = new CIExyY[average_number];
            double Y = 0.0, cieyY_x = 0.0, cieyY_y = 0.0;

            if (!is_auto_connect)
            {
                // Return codes: 0 OK, 1 not connected, 2 SDK call failed or threw. The array above
                // is already allocated by now.
                return ProbeStatus.NO_PROBE;
            }

            // Each pass measures once and then reads Lv, sx and sy under the lock, so no other
            // locked SDK call can run between the measurement and its readback.
            for (int i = 0; i < average_number; i++)
            {
                ciexyY_data[i] = new CIExyY();

                Monitor.Enter(sync_access_probe);
                try
                {
                    // The || chain stops at the first nonzero code, which get_error_msg has
                    // already logged; the finally block still releases the lock on this early
                    // return.
                    if (get_error_msg(obj_ca.Measure()) != SDK2_ERR_CODE_NO_ERR
                        || get_error_msg(obj_probe.get_Lv(ref Y)) != SDK2_ERR_CODE_NO_ERR
                        // CIE（1931）x色度
                        || get_error_msg(obj_probe.get_sx(ref cieyY_x)) != SDK2_ERR_CODE_NO_ERR
                        // CIE（1931）y色度
                        || get_error_msg(obj_probe.get_sy(ref cieyY_y)) != SDK2_ERR_CODE_NO_ERR)
                    {
                        return ProbeStatus.ILLEGAL_DATA;
                    }
                }
                catch (Exception err)
                {
                    Console.WriteLine("Minolta probe error::{0}", err.Message);
                    return ProbeStatus.ILLEGAL_DATA;
                }
                finally
                {
                    Monitor.Exit(sync_access_probe);
                }

                // 輝度
                ciexyY_data[i].Y = (float)(Y + offset_Y);
                // CIE（1931）x色度
                //「* 10000」で小数点第5位以下まで数値を拾い,
                // オフセットを加えて四捨五入し,小数点以下を切り捨て
                ciexyY_data[i].x4 = (int)(cieyY_x * 10000.0 + offset_x3 * 10 + 0.5);
                // CIE（1931）y色度
                ciexyY_data[i].y4 = (int)(cieyY_y * 10000.0 + offset_y3 * 10 + 0.5);
            }
            // x4 and y4 hold chromaticity in ten-thousandths. For example, sx 0.31274 with
            // offset_x3 2 gives 3127.4 + 20 + 0.5 = 3147.9, which the cast truncates to 3147.
            int x_total = 0, y_total = 0;
            float Y_total = 0.0f;
            for (int i = 0; i < average_number; i++)
            {
                x_total += ciexyY_data[i].x4;
                y_total += ciexyY_data[i].y4;
                Y_total += ciexyY_data[i].Y;
            }

            // Integer division truncates the averages: samples 3147 and 3148 give 6295 / 2 = 3147.
            // Y is averaged in float.
            xyY.x4 = x_total / average_number;
            xyY.y4 = y_total / average_number;
            xyY.Y = Y_total / average_number;

            return ProbeStatus.OK;
        }

        /// <summary>
        /// Returns an empty string whatever the situation; the comparison with the resource string
        /// does not change the result.
        /// </summary>
        public string getMessageString(string situation)
        {
            if (situation == YokozunaProbe.Properties.Resources.GET_MESSAGE_CALIBRATE)
            {
                return "";
            }
            return "";
        }

        public bool isButtonPushed()
        {
            return false;
        }

        public string getProbeType()
        {
            return "";
        }

        /// <summary>
        /// Reports presence from a USB device search, independently of is_auto_connect. It returns
        /// true when one of the first CONNECT_NUM entries is non-null and has configuration type
        /// PROBE_TYPE_USB; the search's own return code is only logged.
        /// </summary>
        public bool isConnected()
        {
            bool ret = false;
            CASDK2.CASDK2DeviceData[] eDeviceData =
                new CASDK2.CASDK2DeviceData[CONNECT_NUM];

            Monitor.Enter(sync_access_probe);
            try
            {
                get_error_msg(CASDK2.CASDK2Discovery.SearchAllUSBDevices(ref eDeviceData));

                for (int i = 0; i < CONNECT_NUM; i++)
                {
                    if (null != eDeviceData[i])
                    {
                        if (PROBE_TYPE_USB == eDeviceData[i].iConfigurationType)
                        {
                            ret = true; break;
                        }
                    }
                }
            }
            catch (Exception err)
            {
                Console.WriteLine(err.Message);
                ret = false;
            }
            finally
            {
                Monitor.Exit(sync_access_probe);
            }
            return ret;
        }

        public bool needCalinration
        {
            get { return need_calibration; }
            set { need_calibration = value; }
        }

        /// <summary>
        /// Logs the localized text for a nonzero SDK code and returns the code; it never throws.
        /// </summary>
        private int get_error_msg(int err)
        {
            // Zero means success and is passed back without logging; callers compare the returned
            // code with SDK2_ERR_CODE_NO_ERR.
            if (err != 0)
            {
                string erm = "";
                CASDK2.GlobalFunctions.CASDK2_GetLocalizedErrorMsgFromErrorCode(0, err, ref erm);
                Console.WriteLine("CA-SDK2 error({0}): {1}", err, erm);
            }
            return err;
        }
    }
}
