/*
 * Talks to a USB measuring device through native functions in Kmsecs200.dll and exposes it as an
 * IProbe. MinoltaCs200Wrapper turns each operation into a CRLF-terminated text command written to
 * the device, followed by one reply read into a 250-character buffer. Every native call is made
 * under a per-instance lock. MinoltaCs200 drives the wrapper for device index 0: isConnected opens
 * the pipe and runs init, and read issues a trigger and then polls measureData for each of
 * average_number samples before averaging them.
 */
using System;

using System.Runtime.InteropServices;

using System.Runtime.CompilerServices;

using System.Text;

using System.Threading;



namespace YokozunaProbe

{
    public class MinoltaCs200Wrapper
    {
        /// <summary>
        /// Held for each single native call only; a write and the read that follows it are two
        /// separate lock sections.
        /// </summary>
        private object sync_access_cs200;

        /// <summary>
        /// Device index passed to every native call; MinoltaCs200 constructs its wrapper with 0.
        /// </summary>
        private int index_num;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MinoltaCs200Wrapper(int index)
        {
            this.sync_access_cs200 = new object();

            index_num = index;        
        }

        /// <summary>
        /// 通信ポートを開く
        /// </summary>
        /// <returns></returns>
        public bool pipeOpen()
        {
            int ret;
            lock(sync_access_cs200)
            {
                // Success means exactly ConstDataCode.NoError; any other return, including a
                // positive value, gives false.
                ret = NativeCS200Methods.int_usb(this.index_num);
            }            
            if(ret == ConstDataCode.NoError)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// ゼロ校正
        /// </summary>
        /// <returns></returns>
        public bool zeroCalibration()
        {
            var receiveDat = new StringBuilder(250);
            var sendCmd = ("ZRC" + "\r\n").ToCharArray();
            int ret;

            lock(sync_access_cs200)
            {
                // The write length 5 matches "ZRC\r\n" exactly. The reply is read but not
                // inspected, so only a negative return from either call counts as failure.
                ret = NativeCS200Methods.write64_usb(this.index_num, sendCmd, 1, 5);
            }

            if (0 > ret)
            {
                return false;
            }
            else
            {
                lock(sync_access_cs200)
                {
                    ret = NativeCS200Methods.read64_usb(this.index_num, receiveDat, 1, 250);
                }
                if(0 > ret)
                {
                    return false;
                }

                return true;
            }
        }
        
        /// <summary>
        /// 測定スピードを設定
        /// </summary>
        /// <param name="speed"></param>
        public bool setMesasureSpeed(int speed)
        {
            var receiveDat = new StringBuilder(250);
            var sendCmd = ("SPS," + speed + "\r\n").ToCharArray();
            int ret;
            lock(sync_access_cs200)
            {
                // Here the length comes from the array, e.g. speed 6 gives "SPS,6\r\n", 7
                // characters.
                ret = NativeCS200Methods.write64_usb(this.index_num, sendCmd, 1, sendCmd.Length);
            }
            if (0 > ret)
            {
                return false;
            }
            else
            {
                lock(sync_access_cs200)
                {
                    ret = NativeCS200Methods.read64_usb(this.index_num, receiveDat, 1, 250);
                }
                if(0 > ret)
                {
                    return false;
                }

                return true;
            }
        }
               
        /// <summary>
        /// RM/LC画面表示。
        /// </summary>
        /// <returns></returns>
        public bool remoteOn()
        {
            var receiveDat = new StringBuilder(250);
            var sendCmd = ("RMT,1" + "\r\n").ToCharArray();
            int ret;

            lock(sync_access_cs200)
            {
                // 7 is the length of "RMT,1\r\n".
                ret = NativeCS200Methods.write64_usb(this.index_num, sendCmd, 1, 7);
            }
            if (0 > ret)
            {
                return false;
            }
            else
            {
                lock(sync_access_cs200)
                {
                    ret = NativeCS200Methods.read64_usb(this.index_num, receiveDat, 1, 250);
                }
                if(0 > ret)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// 測定トリガー
        /// </summary>
        public bool measureTrigger()
        {
            var receiveDat = new StringBuilder(250);
            var sendCmd = ("MES,1" + "\r\n").ToCharArray();
            // 7 is the length of "MES,1\r\n".
            var wrt_len = 7;
            int ret;
            lock(sync_access_cs200)
            {
                ret = NativeCS200Methods.write64_usb(this.index_num, sendCmd, 1, wrt_len);
            }
            if (0 > ret)
            {
                return false;
            }
            else
            {                
                lock(sync_access_cs200)
                {
                    ret = NativeCS200Methods.read64_usb(this.index_num, receiveDat, 1, 250);
                }
                if(0 > ret)
                {
                    return false;
                }
                else
                {
                    string receive_str = receiveDat.ToString();
                    // The status stands at the start of the reply, as measureData reads "ER" there.
                    if(receive_str.Substring(0, 2) == "OK")
                    {
                        // The wait is the reported time less half a second, e.g. "05" at positions
                        // 6–7 gives 5 × 1000 − 500 = 4500 ms before the caller goes on to
                        // measureData.
                        int sleep_time;
                        
                        // Characters 6 and 7 of the reply are read as a whole number of seconds; a
                        // reply shorter than 8 characters makes Substring throw
                        // ArgumentOutOfRangeException instead of returning false.
                        if(!int.TryParse(receive_str.Substring(6, 2), out sleep_time))
                        {
                            return false;
                        }
                        // スピードが送れた場合もあるのでOKを受け取ったと同時に入力
                        System.Threading.Thread.Sleep(sleep_time * 1000- 500);

                    }
                    else
                    {
                        return false;
                    }
                    return true;
                }
            }            
        }

        /// <summary>
        /// 測定データを取得する
        /// </summary>
        /// <param name="read_mode"></param>
        /// <returns></returns>
        public CIExyY measureData(string read_mode)
        {
            var receiveDat = new StringBuilder(250);
            // read_mode is spliced into "MDR,<mode>\r\n", but only 7 characters are written below,
            // which fits exactly a one-character mode such as "0"; a longer mode is cut off.
            var sendCmd = ("MDR," + read_mode + "\r\n").ToCharArray();
            int ret;
            // Starts zeroed; it is filled and returned only after a complete reply.
            var measure_data = new CIExyY();
            measure_data.Y = 0;
            measure_data.y4 = 0;
            measure_data.x4 = 0;

            // The loop has no retry limit: it repeats until a usable reply arrives or a write or
            // read returns a negative value.
            while (true)
            {
                lock(sync_access_cs200)
                {
                    ret = NativeCS200Methods.write64_usb(this.index_num, sendCmd, 1, 7);
                }
                if (0 > ret)
                {
                    // On an I/O failure it returns null after one second, so the caller cannot
                    // take it for a real dark reading.
                    System.Threading.Thread.Sleep(1000);
                    return null;
                }

                lock(sync_access_cs200)
                {
                    ret = NativeCS200Methods.read64_usb(this.index_num, receiveDat, 1, 250);
                }
                if (0 > ret)
                {
                    System.Threading.Thread.Sleep(1000);
                    return null;
                }

                string receive_str = receiveDat.ToString();
                // A reply starting with "ER" is taken as still measuring, and after 300 ms the
                // same command is sent again. A reply shorter than two characters makes Substring
                // throw.
                if (string.Compare(receive_str.Substring(0, 2), "ER") == 0)
                {
                    // 測定中のため待って再取得
                    System.Threading.Thread.Sleep(300);
                }
                else
                {
                    string[] items = receive_str.Split(',');
                    // The reply is split on commas and must have at least 12 fields. Fields 9, 10
                    // and 11 hold luminance, x and y, parsed with the invariant culture so that a
                    // dot is the decimal separator; a non-numeric field throws FormatException. A
                    // shorter reply is logged and the command is resent.
                    if (items.Length >= 12)
                    {
                        // Lv, x, y
                        float lv = float.Parse(items[9], System.Globalization.CultureInfo.InvariantCulture);
                        float x = float.Parse(items[10], System.Globalization.CultureInfo.InvariantCulture);
                        float y = float.Parse(items[11], System.Globalization.CultureInfo.InvariantCulture);
                        measure_data.Y = lv;
                        measure_data.x = x;
                        measure_data.y = y;
                        break;
                    }
                    System.Console.WriteLine(receive_str);
                }
            }

            return measure_data;
        }

        /// <summary>
        /// ポートを閉じる
        /// </summary>
        /// <returns></returns>
        public bool closePipe()
        {
            int ret;
            lock(sync_access_cs200)
            {
                // As in pipeOpen, only ConstDataCode.NoError counts as success.
                ret = NativeCS200Methods.end_usb(this.index_num);
            }
            if (ret == ConstDataCode.NoError)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 制御可能なCS200の数
        /// </summary>
        /// <returns></returns>
        public int canControlProbNum()
        {
            int ret = 0;
            lock(sync_access_cs200)
            {
                // The native count is returned unchanged; MinoltaCs200 reads a value above zero as
                // the device still being present.
                ret = NativeCS200Methods.get_num();
            }            
            return (ret);
        }



   
        /// <summary>
        /// CS200設定用の定数を定義する
        /// </summary>
        public class ConstDataCode
        {
            // デバイス・ドライバとの送受信関連
            public const int NoError = 0;              // 正常終了
            public const int WrongIndex = -1;       // 該当デバイスの失敗
            public const int NoDevice = -2;             //USBから該当のデバイスが無い、もしくはテスタと通信を行うために必要なデータ取得が出来ない場合など。
            public const int SendFifoOpenError = -3;    // XHCIの送信FIFOオープン失敗
            public const int RecvFifoOpenError = -4;    // XHCIの受信FIFOオープン失敗
            public const int SendDmaOpenError = -5;     // DMAの送信チャネルオープン失敗
            public const int RecvDmaOpenError = -6;     // DMAの受信チャネルオープン失敗
            /// <summary>
            /// Codes overlap: PipeOpenError equals NoDevice (-2), and SendError and RecvError equal
            /// SendFifoOpenError (-3), so a return value alone cannot tell these apart.
            /// </summary>
            public const int PipeOpenError = -2;        // パイプ失敗エラー
            public const int SendError = -3;            // 送信前のエラー。もしくは送信に失敗した場合
            public const int RecvError = -3;            // 受信に失敗
        }

        /// <summary>
        /// CS200デバイス設定の為のネイティブメソッドクラス
        /// </summary>
        internal static class NativeCS200Methods
        {
            /// <summary>
            /// USB通信用のデバイスドライバを初期化する
            /// </summary>
            /// <param name="index"></param>
            /// <returns></returns>
            [DllImport("Kmsecs200.dll")]
            public static extern int int_usb(int index);

            /// <summary>
            /// USB通信用のデバイスドライバを終了
            /// </summary>
            /// <param name="index"></param>
            /// <returns></returns>
            [DllImport("Kmsecs200.dll")]
            public static extern int end_usb(int index);

            /// <summary>
            /// USBで接続されたデバイスにライトコマンドを送信する
            /// </summary>
            /// <param name="Index"></param>
            /// <param name="Cmd"></param>
            /// <param name="Timeout"></param>
            /// <param name="WriteLen"></param>
            /// <returns></returns>
            [DllImport("Kmsecs200.dll")]
            public static extern int write64_usb(int Index, char[] Cmd, int Timeout, int WriteLen);

            /// <summary>
            /// USBで接続されたデバイスからデータを受信
            /// </summary>
            /// <param name="Index"></param>
            /// <param name="Dat"></param>
            /// <param name="Timeout"></param>
            /// <param name="ReadLen"></param>
            /// <returns></returns>
            [DllImport("Kmsecs200.dll")]
            public static extern int read64_usb(int Index, StringBuilder Dat, int Timeout, int ReadLen);

            /// <summary>
            /// 制御可能なデバイスの数を返す
            /// </summary>
            /// <returns></returns>
            [DllImport("Kmsecs200.dll")]
            public static extern int get_num();
        }

    }



    /// <summary>
    /// Adapts the wrapper to IProbe: init sends the settings, and is_connect holds the connection
    /// state between isConnected calls.
    /// </summary>
    public class MinoltaCs200 : IProbe

    {
        int offset_x3;
        int offset_y3;
        int offset_Y;

        const int waitmsec = 0;

        int average_number;

        /// <summary>
        /// Mode strings for the MDR command; read sends only ReadLvxyMode.
        /// </summary>
        public const string ReadLvxyMode = "0";
        public const string ReadLvuvMode = "1";
        public const string ReadLvTDuvMode = "2";
        public const string ReadXYZMode = "3";
        public const string ReadMainPhaseMode = "4";

        bool is_connect;

        bool need_calibration;

        MinoltaCs200Wrapper cs200;

        /// <summary>
        /// value is the number of samples averaged per read; the wrapper is bound to device index
        /// 0.
        /// </summary>
        public MinoltaCs200(int value)
        {
            cs200 = new MinoltaCs200Wrapper(0);

            is_connect = false;

            need_calibration = false;

            average_number = value;
        }

        public void setOffset(int ofsx3, int ofsy3, int ofsY)
        {
            offset_x3 = ofsx3;

            offset_y3 = ofsy3;

            offset_Y = ofsY;

        }

        public void Close()
        {
            is_connect = false;

            cs200.closePipe();
        }

        /// <summary>
        /// The results of both commands are ignored, so init reports true even when the device
        /// rejects them. Speed 6 goes out as "SPS,6".
        /// </summary>
        public bool init()
        {
            cs200.remoteOn();

            cs200.setMesasureSpeed(6);

            return true;
        }

        public int getWait()
        {

            return waitmsec;

        }

        /// <summary>
        /// Returns the wrapper's result, so a failed write or read of the zero-calibration command
        /// gives false.
        /// </summary>
        public bool calibrate()
        {
            return cs200.zeroCalibration();
        }

        public int read(ref CIExyY xyY)
        {
            var xyY_sum = new CIExyY[average_number];

            for (int i = 0; i < average_number; ++i)
            {
                xyY_sum[i] = new CIExyY();

                // The trigger result is ignored; when it fails, measureData still polls and fails
                // the read if the device does not answer.
                cs200.measureTrigger();

                // measureData keeps polling while the device answers "ER" and returns null only
                // when a native write or read fails, which ends the read with ILLEGAL_DATA.
                xyY_sum[i] = cs200.measureData(ReadLvxyMode);
                if (xyY_sum[i] == null)
                {
                    return ProbeStatus.ILLEGAL_DATA;
                }
            }

            // 平均算出
            int sum_x4 = 0;
            int sum_y4 = 0;
            float sum_Y = 0;

            for (int j = 0; j < average_number; ++j)
            {
                sum_x4 += xyY_sum[j].x4;
                sum_y4 += xyY_sum[j].y4;
                sum_Y += xyY_sum[j].Y;
            }

            // Truncating integer average; average_number must be positive, or the division throws
            // DivideByZeroException.
            xyY.x4 = sum_x4 / average_number;
            xyY.y4 = sum_y4 / average_number;
            xyY.Y = sum_Y / average_number;


            return ProbeStatus.OK;
        }

        public string getMessageString(string situation)
        {
            if (situation == "calibrate")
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
            return false;
        }

        public bool isConnected()
        {
            if(!is_connect)
            {
                // A successful open sets is_connect, waits 200 ms and runs init, yet this call
                // still falls through to return false; only the next call, which finds is_connect
                // set, can return true.
                if (cs200.pipeOpen())
                {
                    is_connect = true;

                    System.Threading.Thread.Sleep(200);

                    init();

                    System.Console.WriteLine("Connect Cs200");
                    
                }
                else
                {
                    // On a failed open the pipe is closed again and the call returns false.
                    cs200.closePipe();

                    cs200.canControlProbNum();
                    System.Console.WriteLine("Not Connect Cs200");
                }
            }
            else
            {
                // 100 cd/m2以下の測定中に抜線 ⇒ pipeos()がfalseのため、影響なし
                int canControlProbNum = cs200.canControlProbNum();

                // While connected, presence is judged by the native device count: above zero
                // reports true, while zero or a negative error code closes the pipe and returns
                // false.
                if ( canControlProbNum > 0 )
                {
                    return true;
                }
                Close();

                is_connect = false;
            }

            return false;
        }

        public string getProbeType()
        {
            return null;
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
