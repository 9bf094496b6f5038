/*
 * Drives a serially attached instrument that is located through WMI's Win32_SerialPort list.
 * isConnected moves through three states on successive calls: first it finds and opens the port
 * and requests remote mode, then it confirms remote mode and raises the read timeout, and once
 * connected it only rechecks that the port is still listed. read sends the measurement command,
 * parses the exponent-formatted X, Y and Z from each reply, converts each sample to xyY and
 * averages average_number samples. The command-and-reply exchanges in init, read,
 * remoteControlCheck and getProbeType run under sync_pr_probe, so another thread's command cannot
 * take their reply.
 */
using System;
using System.Threading;
using System.Management;
using System.Globalization;

namespace YokozunaProbe
{
    public class PhotoResearchPR : IProbe
    {
        /// <summary>
        /// Delay in milliseconds that getWait reports to callers.
        /// </summary>
        const int waitmsec = 2000;
        /// <summary>
        /// ReadTimeout in ms once remote mode is confirmed, so a measurement reply may take up to
        /// 20 s. TIME_OUT_SEARCH (500 ms) applies while the port is being found and checked.
        /// </summary>
        const int TIME_OUT_READ_DATA = 20000;
        const int TIME_OUT_SEARCH = 500;
        /// <summary>
        /// Line settings that make_safe_serial_port applies before opening: 2400 baud, 8 data bits,
        /// no parity, one stop bit, RTS handshake.
        /// </summary>
        const int BAUD_RATE = 2400;
        const int DATA_BIT = 8;

        /// <summary>
        /// 計測のXYZ値を平均化する回数
        /// </summary>
        int average_number;


        /// <summary>
        /// sendMessage adds no terminator, so each command carries its own \n. REMOTE_MODE_ON has
        /// none; remoteControlCheck appends one, while remoteControlOn sends it bare.
        /// </summary>
        const string GET_XYZ_DATA_COMMAND = "M2\n";
        const string REMOTE_MODE_ON = "PHOTO";
        const string REMOTE_MODE_OFF = "Q\n";
        const string CLEAR_ERROR = "C\n";
        const string GET_STATUS = "I\n";
        const string GET_INSTRUMENT_MODEL = "D111\n";
        /// <summary>
        /// The two reply codes return_code_ok accepts; read accepts only RETURN_DATA_OK in the
        /// first field of a measurement reply.
        /// </summary>
        const string RETURN_COMMAND_OK = "0000";
        const string RETURN_DATA_OK = "00000";
        const string PR_6XX_FIRST = "PR";
        const string PR_6XX_FIRST_PRI = "PRI";
        const string PR_6XX_SECOND = "Instrument";

        SafeSerialPort serialPort;

        /// <summary>
        /// 順次処理同期オブジェクト
        /// </summary>
        private object sync_pr_probe;


        /// <summary>
        /// プローブが接続しているか否か
        /// </summary>
        bool is_connect, is_open;

        /// <summary>
        /// Starts false and changes only through the needCalinration setter.
        /// </summary>
        bool need_calibration;

        /// <summary>
        /// Probeのオフセットデータ（x4, y4）
        /// </summary>
        private int offset_x3 = 0, offset_y3 = 0, offset_Y = 0;

        /// <summary>
        /// SCAN_DATAの分割配列
        /// </summary>
        char[] data_splits = {',', 'e'};
        /// <summary>
        /// Indexes into a reply split on ',' and 'e'. Field 0 is the status code, and each colour
        /// is then a mantissa followed by its exponent, e.g. '1.234e+02' becomes '1.234' and '+02'.
        /// Inside an exponent, EXPONENT_INDEX_CODE is the sign position and EXPONENT_POWER_NUMBER
        /// the digit that is read.
        /// </summary>
        const int EXPONENT_INDEX_CODE = 0;
        const int EXPONENT_NUMBER = 10;
        const int EXPONENT_POWER_NUMBER = 2;

        const int COLOR_INDEX_X = 2;
        const int EXPONENT_INDEX_X = 3;
        const int COLOR_INDEX_Y = 4;
        const int EXPONENT_INDEX_Y = 5;
        const int COLOR_INDEX_Z = 6;
        const int EXPONENT_INDEX_Z = 7;

        const char PLUS = '+';

        /// <summary>
        /// The port is not opened here; only isConnected opens it, so init, read and getProbeType
        /// have a link to use only after isConnected has run.
        /// </summary>
        public PhotoResearchPR(int value)
        {
            is_open = false;
            is_connect = false;
            need_calibration = false;
            sync_pr_probe = new object();
            serialPort = new SafeSerialPort();
            average_number = value;
        }

        /// <summary>
        /// Does nothing once is_open is set. Otherwise it applies the line settings and opens the
        /// port, and an Open failure propagates out of isConnected.
        /// </summary>
        private void make_safe_serial_port(string com_port)
        {
            if (!is_open)
            {
                serialPort.PortName = com_port;
                serialPort.BaudRate = BAUD_RATE;         //ボーレート
                serialPort.Parity = System.IO.Ports.Parity.None;    //パリティ
                serialPort.DataBits = DATA_BIT;             //データビット
                serialPort.StopBits = System.IO.Ports.StopBits.One;//ストップビット
                serialPort.ReadTimeout = TIME_OUT_SEARCH;
                serialPort.Handshake = System.IO.Ports.Handshake.RequestToSend;
                serialPort.Open();
                is_open = true;
            }
        }

        public void setOffset(int ofsx3, int ofsy3, int ofsY)
        {
            offset_x3 = ofsx3;
            offset_y3 = ofsy3;
            offset_Y = ofsY;
        }

        /// <summary>
        /// Instance終了処理Method
        /// </summary>
        public void Close()
        {
            try
            {
                // When the port can close, remote mode is switched off before closing. The flags
                // are then cleared and the port disposed; an exception skips the remaining steps
                // and is only logged.
                if (serialPort.canClose())
                {
                    sendMessage(REMOTE_MODE_OFF);
                    serialPort.Close();
                }
                is_connect = false;
                is_open = false;
                serialPort.Dispose();
            }
            catch (Exception err)
            {
                Console.WriteLine("Close()::" + err.Message);
            }
        }

        /// <summary>
        /// Like Close but sends nothing. sendMessage calls it after a failed write, and isConnected
        /// calls it when the port has left the WMI list.
        /// </summary>
        private void ForceClose()
        {
            try
            {
                if (serialPort.canClose())
                {
                    serialPort.Close();
                }
                is_connect = false;
                is_open = false;
                serialPort.Dispose();
            }
            catch (Exception err)
            {
                Console.WriteLine("ForceClose()::" + err.Message);
            }
        }



        /// <summary>
        /// 初期化処理　jobInitial使われているIMonitorProbe継承クラスで実装必要
        /// </summary>
        /// <returns></returns>
        public bool init()
        {
            // Sends CLEAR_ERROR and consumes one reply line, which is discarded; init returns true
            // whatever happens. If the port is not open yet, the send fails and ForceClose runs.
            Monitor.Enter(sync_pr_probe);
            try
            {
                sendMessage(CLEAR_ERROR);
                string recv_message = null;
                readMessage(out recv_message);
            }
            finally
            {
                Monitor.Exit(sync_pr_probe);
            }
            return true;
        }

        private bool remoteControlOn()
        {
            // Sends REMOTE_MODE_ON without a terminator or the lock and reads no reply. Remote
            // mode is confirmed on a later isConnected call through remoteControlCheck.
            return sendMessage(REMOTE_MODE_ON);
        }

        private bool remoteControlCheck()
        {
            string recv_message = null;
            Monitor.Enter(sync_pr_probe);
            try
            {
                // Sends the remote command with a newline and expects one reply line. A null
                // reply, left when the port turned out closed, counts as failure.
                sendMessage(REMOTE_MODE_ON + "\n");
                readMessage(out recv_message);
            }
            finally
            {
                Monitor.Exit(sync_pr_probe);
            }
            if (recv_message != null)
            {
                return return_code_ok(recv_message);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The reply must equal one of the two codes exactly; any other text, including extra
        /// characters, fails.
        /// </summary>
        private static bool return_code_ok(string recv_message)
        {
            return (string.Compare(recv_message, RETURN_COMMAND_OK) == 0)
                 || (string.Compare(recv_message, RETURN_DATA_OK) == 0);
        }

        /// <summary>
        /// XYZ値取得後の、次のプロセスまでの待機制御
        /// </summary>
        public int getWait()
        {
            return waitmsec;
        }


        /// <summary>
        ///  Calibration
        /// </summary>
        /// <returns></returns>
        public bool calibrate()
        {
            // no clibration method
            return true;
        }

        /// <summary>
        /// 計測値取得処理
        /// </summary>
        /// <param name="xyY">Output if data is available </param>
        /// <returns>0:OK 1:Device I/O  Error 2:Device read Error</returns>
        public int read(ref CIExyY xyY)
        {
            // average_number must be at least 1; with 0 the loop is skipped and the averaging
            // below divides by zero.
            CIExyY[] ciexyY_data = new CIExyY[average_number];

            for (int read_count = 0; read_count < average_number; read_count++)
            {
                ciexyY_data[read_count] = new CIExyY();

                string data;
                bool ret = false;
                // The command and its reply are handled together under the lock, so another
                // thread's exchange cannot read this reply.
                Monitor.Enter(sync_pr_probe);
                try
                {
                    sendMessage(GET_XYZ_DATA_COMMAND);
                    ret = readMessage(out data);
                }
                finally
                {
                    Monitor.Exit(sync_pr_probe);
                }
                // A false result means the port was not open, the read timed out or another read
                // error occurred; all of these are reported as no probe.
                if (!ret)
                {
                    return ProbeStatus.NO_PROBE;
                }

                // A null reply with ret true comes from readMessage's InvalidOperationException
                // path, where the port was disposed. is_connect is cleared so that isConnected
                // starts its search again.
                if (data == null)
                {
                    //command error
                    is_connect = false;
                    return ProbeStatus.ILLEGAL_DATA;
                }

                // For example, '00000,1,1.234e+02,...' splits into '00000', '1', '1.234', '+02',
                // and so on. A reply with too few fields or non-numeric parts throws out of read.
                string[] scan_datas = data.Split(data_splits);
                // 0=R command OK, 1=Sequential number, 
                if (scan_datas[EXPONENT_INDEX_CODE] == RETURN_DATA_OK)
                {                    
                    float scanX = convert_exponent(scan_datas[COLOR_INDEX_X], scan_datas[EXPONENT_INDEX_X]);
                    float scanY = convert_exponent(scan_datas[COLOR_INDEX_Y], scan_datas[EXPONENT_INDEX_Y]);
                    float scanZ = convert_exponent(scan_datas[COLOR_INDEX_Z], scan_datas[EXPONENT_INDEX_Z]);
                    ciexyY_data[read_count] = ciexyY_data[read_count].convertXYZToxyY(scanX, scanY, scanZ);
                }
                else
                {
                    //not receive check code
                   return ProbeStatus.ILLEGAL_DATA;
                }

                // A sample whose x, y and Y are all zero is rejected as illegal data, and the
                // samples already taken are dropped.
                if (ciexyY_data[read_count].x == 0.0f && ciexyY_data[read_count].y == 0.0f && ciexyY_data[read_count].Y== 0.0f)
                {
                    return ProbeStatus.ILLEGAL_DATA;
                }
            }
            // The int totals of x4 and y4 are divided by the count, so the averages truncate: 3147
            // and 3148 give 3147. Y is averaged in float.
            int x_total = 0, y_total = 0;
            float Y_total = 0.0f;
            for (int i = 0; i < average_number; i++)
            {
                x_total += ciexyY_data[i].x4;
                y_total += ciexyY_data[i].y4;
                Y_total += ciexyY_data[i].Y;                
            }

            xyY.x4 = x_total / average_number;
            xyY.y4 = y_total / average_number;
            xyY.Y = Y_total / average_number;

            return ProbeStatus.OK;
        }

        /// <summary>
        /// Expects the exponent as a sign followed by two digits and takes the power from the third
        /// character only. '1.234' with '+02' gives 123.4, and with '-03' gives 0.001234. Any sign
        /// other than '+' divides.
        /// </summary>
        private static float convert_exponent(string exponent_number, string exponent_power)
        {
            float number =  float.Parse(exponent_number, CultureInfo.InvariantCulture);
            int  power = int.Parse(exponent_power[EXPONENT_POWER_NUMBER].ToString());
            float value = 0.0f;
            if(exponent_power[EXPONENT_INDEX_CODE] == PLUS)
            {
                value = number * (float) Math.Pow(EXPONENT_NUMBER, power);
            }
            else
            {
                value = number / (float)Math.Pow(EXPONENT_NUMBER, power);
            }
            return value;
        }

        /// <summary>
        /// ボタンを押すよう促す／キャリブレーション終了通知メッセージも含む
        /// </summary>
        /// <param name="situation">調整状況を表す文字列文</param>
        /// <returns></returns>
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

        /// <summary>
        /// プローブの着脱ボタンを押したか
        /// </summary>
        /// <returns>True...Buttonを押していない, False...Button押下無し</returns>
        public bool isButtonPushed()
        {
            return false;
        }

        // プロープへ接続を確認するメソッド
        public bool isConnected()
        {
            bool ret = false;
            string comport;
            // First state: the port is open but remote mode is unconfirmed. On a good reply the
            // instance becomes connected, the read timeout is raised for measurements, and the
            // model name is logged if one comes back.
            if (!is_connect && serialPort.IsOpen)
            {
                ret = remoteControlCheck();
                if (ret)
                {
                    is_connect = true;
                    serialPort.ReadTimeout = TIME_OUT_READ_DATA;
                    string model = getProbeType();
                    if (model != null)
                    {
                        Console.WriteLine("Get Modle Name:" + model);
                    }
                }
            }
            else if (!is_connect && !serialPort.IsOpen)
            {
                // Second state: no open port. A matching WMI entry supplies the COM name, and the
                // port is opened and remote mode requested, but is_connect stays false. Connecting
                // therefore takes a second call, which lands in the first state.
                serialPort.ReadTimeout = TIME_OUT_SEARCH;
                if (is_probe_connected(out comport))
                {
                    make_safe_serial_port(comport);
                    remoteControlOn();
                }
            }
            else
            {
                //comport書き込みは,write,read順書き込みを必須のプロトコルなので
                //write,read順を使わない、チェック手段がありません
                if (is_probe_connected(out comport))
                {
                    // Third state: the instance is connected, and only the WMI listing is checked,
                    // with no bytes exchanged. Still listed means the connection is reported
                    // unchanged.
                    return is_connect;
                }
                else
                {
                    //comport communication can't access 
                    ForceClose();
                }
            }
            // When the port is no longer listed, ForceClose has cleared both flags, so this
            // returns false and the next call searches again.
            return is_connect;
        }

        private bool is_probe_connected(out string com_name)
        {
            com_name = null;
            var searcher = new ManagementClass("Win32_SerialPort");

            // Only captions of exactly three space-separated words are considered. The first word
            // must be PR_6XX_FIRST or PR_6XX_FIRST_PRI and the second PR_6XX_SECOND. The first
            // match supplies its DeviceID as com_name; with no match com_name stays null.
            foreach (var port in searcher.GetInstances())
            {
                string[] get_port_string = port.GetPropertyValue("Caption").ToString().Split(' ');
                if(get_port_string.Length == 3)
                {
                    if ((get_port_string[0] == PR_6XX_FIRST || get_port_string[0] == PR_6XX_FIRST_PRI) && (get_port_string[1] == PR_6XX_SECOND))
                    {
                        com_name = port.GetPropertyValue("DeviceID").ToString();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// This overload sends GET_STATUS and reports only whether a reply line was read, not what
        /// the line said.
        /// </summary>
        private bool is_probe_connected()
        {
            string recv_message;
            bool ret = false;
            Monitor.Enter(sync_pr_probe);
            try
            {
                sendMessage(GET_STATUS);
                ret = readMessage(out recv_message);
            }
            finally
            {
                Monitor.Exit(sync_pr_probe);
            }
            if (ret)
            {
                return true;
            }
            else
            {
                 return false;
            }            
        }


        public bool needCalinration
        {
            get { return need_calibration; }
            set { need_calibration = value; }
        }

        // 送信処理
        private bool sendMessage(string message)
        {
            try
            {
                // Writes one character per Write call. Any exception is logged, the port is
                // force-closed and false is returned.
                char[] write_buf = message.ToCharArray();
                for (int count = 0; count < message.Length; count++)
                {
                    serialPort.Write(write_buf, count, 1);
                }
            }
            catch (Exception err)
            {
                Console.WriteLine("sendMessage:{0}", err.Message);
                ForceClose();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Removes every Environment.NewLine sequence; null stays null.
        /// </summary>
        private string remove_CR(string message)
        {
            if (message != null)
                return message.Replace(Environment.NewLine, "");
            else
                return null;
        }
        // 受信処理
        private bool readMessage(out string message)
        {
            // Returns false when the port is not open or a read fails or times out. Returns true
            // with a null message when the port turned out closed (InvalidOperationException),
            // after disposing it and clearing is_open. Otherwise it returns true with the line,
            // without its terminator.
            message = null;
            if (!is_open)
            {
                return false;
            }
            try
            {
                message = serialPort.ReadTo(Environment.NewLine);
                
            }
            catch (InvalidOperationException err)
            {
                Console.WriteLine("readMessage::{0}", err.Message);
                is_open = false;
                serialPort.Dispose();
            }
            catch (Exception err)
            {
                Console.WriteLine("readMessage::{0}", err.Message);
                return false;
            }
            return true;
        }

        private void flush()
        {
            try
            {
                // Discards whatever is buffered; errors are only logged.
                serialPort.ReadExisting();
            }
            catch (Exception err)
            {
                Console.WriteLine("flush:{0}", err.Message);
            }
        }

        /// <summary>
        /// Returns the text after the single comma in the model reply, so 'a,NAME' gives 'NAME'. It
        /// returns null on a failed read, on a lost port (which also clears is_connect) or on a
        /// reply without exactly two fields.
        /// </summary>
        public string getProbeType()
        {
            string recv_message;
            bool ret = false;
            Monitor.Enter(sync_pr_probe);
            try
            {
                sendMessage(GET_INSTRUMENT_MODEL);
                ret = readMessage(out recv_message);
            }
            finally
            {
                Monitor.Exit(sync_pr_probe);
            }
            if (!ret)
            {
                return null;
            }
            if(recv_message == null)
            {
                is_connect = false;
                return null;
            }
            string[] scan_datas = recv_message.Split(',');
            if (scan_datas.Length != 2)
            {
                return null;
            }
            return scan_datas[1];
        }
    }
}
