/*
 * Drives a colour probe on the serial port and baud rate given to the constructor, which opens the
 * port at once. After remoteControlOn's command, the code only reads. read flushes the buffer,
 * skips two lines, and parses the third as comma-separated X, Y, Z, converting each sample to xyY
 * before averaging. isConnected moves through three states: it sends the command on an open port,
 * rebuilds a port that has closed, or, once connected, reads one line to confirm data still
 * arrives.
 */
using System;
using System.Threading;
using System.Management;
using System.Globalization;

namespace YokozunaProbe
{
    public class Pm5639 : IProbe
    {
        /// <summary>
        /// getWait reports 2000 ms; TIME_OUT is the 3000 ms read timeout for every line.
        /// </summary>
        const int waitmsec = 2000;
        const int TIME_OUT = 3000;

        SafeSerialPort serialPort;
        bool is_connect, is_open;
        /// <summary>
        /// Kept so isConnected can rebuild the port with the same name and baud rate.
        /// </summary>
        string serial_com_port;
        int serial_baud_rate;

        /// <summary>
        /// Probeのオフセットデータ（x4, y4）
        /// </summary>
        private int offset_x3 = 0, offset_y3 = 0, offset_Y = 0;

        bool need_calibration;

        /// <summary>
        /// 計測のXYZ値を平均化する回数
        /// </summary>
        int average_number;

        /// <summary>
        /// The port is opened here, so an Open failure propagates out of the constructor. value is
        /// the sample count that read averages and must be at least 1.
        /// </summary>
        public Pm5639(string com_port, int bo_rate, int value)
        {
            serial_com_port = com_port;
            serial_baud_rate = bo_rate;
            serialPort = new SafeSerialPort();
            serialPort.PortName = com_port;
            serialPort.BaudRate = bo_rate;         //ボーレート
            serialPort.Parity = System.IO.Ports.Parity.None;    //パリティ
            serialPort.DataBits = 8;             //データビット
            serialPort.StopBits = System.IO.Ports.StopBits.Two;//ストップビット
            serialPort.ReadTimeout = TIME_OUT;
            serialPort.Open();
            is_open = true;
            is_connect = false;
            average_number = value;
            need_calibration = false;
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
                // Closes the port when possible, then clears both flags and disposes it; an
                // exception skips the remaining steps and is only logged.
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
                Console.WriteLine(err.Message);
            }
        }

        /// <summary>
        /// 初期化処理　jobInitial使われているIMonitorProbe継承クラスで実装必要
        /// </summary>
        /// <returns></returns>
        public bool init()
        {
            // Only sends the remote command; its result is ignored and init always returns true.
            remoteControlOn();
            return true;
        }

        private bool remoteControlOn()
        {
            // The 200 ms pause follows the send whether or not it succeeded; the return value
            // reflects only the write.
            bool ret = sendMessage("XY;MC\r\n");
            Thread.Sleep(200);
            return ret;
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
            string data;
            bool ret = false;
            CIExyY[] ciexyY_data = new CIExyY[average_number];

            for (int read_count = 0; read_count < average_number; read_count++)
            {
                ciexyY_data[read_count] = new CIExyY();
                // Buffered bytes are dropped and two more lines discarded, so the line parsed
                // below was received after this sample began.
                flush();
                for (int dummy = 0; dummy < 2; dummy++)
                {
                    string dmy_data;
                    ret = readMessage(out dmy_data);
                    // A timed-out or failed read ends the whole read with NO_PROBE, dropping the
                    // samples already taken.
                    if (!ret) return ProbeStatus.NO_PROBE;
                    Console.WriteLine("dummy[{0}] -> data[{1}]", dummy, dmy_data);
                }
                ret = readMessage(out data);
                if (!ret) return ProbeStatus.NO_PROBE;
                Console.WriteLine(data);
                // A null line comes only through readMessage's InvalidOperationException path,
                // where the port was disposed, so is_connect is cleared.
                if (data == null)
                {
                    //command error
                    is_connect = false;
                    return ProbeStatus.ILLEGAL_DATA;
                }

                string[] tmp = data.Split(',');
                // Fields after the third are ignored. Fewer than three fields is illegal data, and
                // a non-numeric field makes float.Parse throw out of read. For example,
                // '12.5,13.1,14.0' gives X 12.5, Y 13.1 and Z 14.0.
                if (tmp.Length < 3) return ProbeStatus.ILLEGAL_DATA;
                float scanX = float.Parse(tmp[0], CultureInfo.InvariantCulture);
                float scanY = float.Parse(tmp[1], CultureInfo.InvariantCulture);
                float scanZ = float.Parse(tmp[2], CultureInfo.InvariantCulture);
                ciexyY_data[read_count] = ciexyY_data[read_count].convertXYZToxyY(scanX, scanY, scanZ);
                
                // A sample whose x, y and Y are all zero is rejected as illegal data.
                if (ciexyY_data[read_count].x == 0.0f && ciexyY_data[read_count].y == 0.0f && ciexyY_data[read_count].Y== 0.0f)
                {
                    return ProbeStatus.ILLEGAL_DATA;
                }
            }
            int x_total = 0, y_total = 0;
            float Y_total = 0.0f;
            for (int i = 0; i < average_number; i++)
            {
                x_total += ciexyY_data[i].x4;
                y_total += ciexyY_data[i].y4;
                Y_total += ciexyY_data[i].Y;
            }

            // Integer division truncates the x4 and y4 averages; Y is averaged in float.
            xyY.x4 = x_total / average_number;
            xyY.y4 = y_total / average_number;
            xyY.Y = Y_total / average_number;

            return ProbeStatus.OK;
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

        /// <summary>
        /// 接続があることを確認するメソッド
        /// </summary>
        /// <returns>True...OK False...NG</returns>
        public bool isConnected()
        {
            bool ret = false;
            // First state: the port is open but not connected. A successful send marks the
            // instance connected, but this call still returns false; the next call checks that
            // data arrives.
            if (!is_connect && serialPort.IsOpen)
            {
                ret = remoteControlOn();
                if (ret)
                {
                    is_connect = true;
                }
                return false;
            }
            else if (!is_connect && !serialPort.IsOpen)
            {
                // Arrayに、存在するポート名を格納
                string[] ports = System.IO.Ports.SerialPort.GetPortNames();

                // 設定されたポートが存在すれば開き直す
                foreach (string port in ports)
                {
                    // Only the configured port name is reopened. The old object is closed and a
                    // new one built with the saved settings. is_connect stays false, so the next
                    // call sends the remote command; if the name is not listed, nothing changes.
                    if(port == serial_com_port)
                    {
                        serialPort.Close();
                        serialPort = new SafeSerialPort();
                        serialPort.PortName = serial_com_port;
                        serialPort.BaudRate = serial_baud_rate;         //ボーレート
                        serialPort.Parity = System.IO.Ports.Parity.None;    //パリティ
                        serialPort.DataBits = 8;             //データビット
                        serialPort.StopBits = System.IO.Ports.StopBits.Two;//ストップビット
                        serialPort.ReadTimeout = TIME_OUT;
                        serialPort.Open();
                        is_open = true; 
                    }
                }
            }
            else
            {
                //comport書き込みは,write,read順書き込みを必須のプロトコルなので
                //write,read順を使わない、チェック手段がありません
                string recv_message = null;
                // Third state: one line must arrive within TIME_OUT. A failure or a null line
                // clears both flags, but the port object is left as it is.
                ret = readMessage(out recv_message);
                if (!ret || recv_message == null)
                {
                    //comport communication can't access 
                    is_connect = false;
                    is_open = false;
                }
            }
            return is_connect;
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
                // Writes the whole string in one call; an exception is logged and reported as
                // false.
                serialPort.Write(message);
            }
            catch (Exception err)
            {
                Console.WriteLine(err.Message);
                return false;
            }
            return true;
        }

        // 受信処理
        private bool readMessage(out string message)
        {
            // Lines end at '\r', which ReadTo strips. Returns false when the port is not open or
            // on a timeout or other error, and true with a null message when the port was found
            // closed, after disposing it.
            message = null;
            if (!is_open)
            {
                return false;
            }
            try
            {
                message = serialPort.ReadTo("\r");
            }
            catch (InvalidOperationException err)
            {
                Console.WriteLine("readMessage::{0}", err.Message);
                is_open = false;
                serialPort.Dispose();
            }
            catch (Exception err)
            {
                Console.WriteLine(err.Message);
                return false;
            }
            return true;
        }

        private void flush()
        {
            try
            {
                serialPort.ReadExisting();
            }
            catch (Exception err)
            {
                Console.WriteLine(err.Message);
            }
        }

        public string getProbeType()
        {
            // This probe reports no type and always returns null.
            return null;
        }
    }
}
