/*
 * Speaks a line-based text protocol with the probe over a serial port: ExecCommand builds a
 * command string, send_message writes it, and read_message waits for the reply lines that the
 * DataReceived handler splits on newlines and queues in receivedQ. Replies are colon-separated,
 * with the status in the first field and the result in the fourth. An RC reply carries a count
 * followed by that many "ID,name" lines, which the setting helpers use to map a wanted name to the
 * ID sent with SM. The queue is cleared on connect and after each reply, so lines left from one
 * exchange are dropped before the next.
 */
using System;

using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;

namespace YokozunaProbe
{
    /// <summary>
    /// ドライバドキュメント（http://www.konicaminolta.jp/instruments/download/software/pdf/CC-S2PCCABD3U.pdf）
    /// を参考にドライバクラスを作成する。
    /// </summary>
    public class CrProbeDriver
    {
        private SafeSerialPort serialPort;
        /// <summary>
        /// Poll interval in milliseconds used by read_message; the other wait constants are passed
        /// as poll counts, not milliseconds.
        /// </summary>
        private const int RECEIVE_WAIT_SHORT = 100; // 0.1s
        /// <summary>
        /// Passed as wait_count, so it allows up to 300 polls of 100 ms, about 30 s, for a reply.
        /// </summary>
        private const int RECEIVE_WAIT_MEDIUM = 300; // 0.3s
        /// <summary>
        /// Used as wait_count for Measure: up to 900 polls of 100 ms, about 90 s.
        /// </summary>
        private const int RECEIVE_WAIT_LONG = 900; //0.9s
        private const char RECEIVE_MSG_SEPARATOR = ':';
        /// <summary>
        /// Indexes into a colon-split reply: type (OK or ER), type data, echoed command, result.
        /// </summary>
        private const int RECEIVE_MSG_TYPE = 0;
        private const int RECEIVE_MSG_TYPEDATA = 1;
        private const int RECEIVE_MSG_COMMAND = 2;
        private const int RECEIVE_MSG_RESULT = 3;
        private const string RECEIVE_MSG_TYPE_ERR = "ER";
        private const string RECEIVE_MSG_TYPE_OK = "OK";
        /// <summary>
        /// These setting names are looked up in the probe's RC choice lists to find the ID that is
        /// then sent with SM.
        /// </summary>
        private const string SET_PROBE_SETTING_SPEED = "Normal";
        private const string SET_PROBE_SETTING_SYNC_MODE = "None";
        private const string SET_PROBE_SETTING_EX_MODE = "Auto"; 
        /// <summary>
        /// Sent as-is as the SM value, with no RC lookup.
        /// </summary>
        private const string SET_PROBE_SETTING_EXPOSURE_X = "1";

        /// <summary>
        /// Filled by the DataReceived handler on the port's event thread and drained by
        /// read_message on the caller's thread, hence a concurrent queue.
        /// </summary>
        private ConcurrentQueue<string> receivedQ = new ConcurrentQueue<string>();

        public CrProbeDriver()
        {
            serialPort = new SafeSerialPort();
            serialPort.DataReceived += new SerialDataReceivedEventHandler(_serialPort_DataReceived);
        }

        private void _serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            while (serialPort.BytesToRead != 0)
            {
                // ReadTo blocks until a full line arrives or throws after ReadTimeout (3000 ms);
                // the newline is stripped from the queued line.
                string line = serialPort.ReadTo(Environment.NewLine);
                receivedQ.Enqueue(line);
            }
        }

        public bool serialPortConnect(string com)
        {
            if (!IsOpen)
            {
                // Stale lines from an earlier session are dropped before opening.
                receivedQ.Clear();
                serialPort.PortName = com;
                serialPort.BaudRate = 9600;
                serialPort.Parity = Parity.None;
                serialPort.DataBits = 8;
                serialPort.StopBits = StopBits.Two;
                serialPort.ReadTimeout = 3000;
                serialPort.Open();// 通信開始
            }

            // Returns true whether the port was just opened or already open; an exception from
            // Open goes to the caller instead.
            return true;
        }
        /// <summary>
        /// インスタンスメンバの serialPort がオープンしているかを判定する。
        /// </summary>
        public bool IsOpen
        {
            get { return serialPort.IsOpen; }
        }
        /// <summary>
        /// serialPortのクローズ関数
        /// </summary>
        public void Close()
        {
            try
            {
                if (serialPort.canClose())
                {
                    serialPort.Close();
                }
                // Dispose runs even when canClose reports false; any exception is only logged.
                serialPort.Dispose();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

        }
        /// <summary>
        /// 初期設定をProbeに設定する(SpeedはNormal　/　SyncingModeはNone)
        /// </summary>
        public bool setInitialSetting()
        {
            // Every setting is sent; the result is true only when all of them succeeded.
            bool result = true;
            result &= set_ex_mode();
            result &= set_exposure_x();
            result &= set_speed();
            result &= set_sync_mode();
            return result;
        }

        private bool set_ex_mode()
        {
            List<string> ret_data = new List<string>();
            string id = "";
            // RC returns the count and then one "ID,name" line per choice; the ID of the wanted
            // name is then set with SM.
            bool result = this.ExecCommand("RC", "ExposureMode", "", RECEIVE_WAIT_MEDIUM, ref ret_data);
            analysis_setting_item(ret_data, ret_data.Count, SET_PROBE_SETTING_EX_MODE, ref id);
            // If the name is not in the list, SM is skipped and the RC outcome alone is returned.
            if (result && id != "")
            {
                ret_data.Clear();
                // The outcome of the "SM" step decides the returned result.
                result &= this.ExecCommand("SM", "ExposureMode", id, RECEIVE_WAIT_MEDIUM, ref ret_data);
            }
            return result;
        }

        private bool set_exposure_x()
        {
            List<string> ret_data = new List<string>();
            return this.ExecCommand("SM", "ExposureX", SET_PROBE_SETTING_EXPOSURE_X, RECEIVE_WAIT_MEDIUM, ref ret_data);
        }


        private bool set_speed()
        {
            List<string> ret_data = new List<string>();
            string id = "";
            bool result = this.ExecCommand("RC", "Speed", "", RECEIVE_WAIT_MEDIUM, ref ret_data);
            analysis_setting_item(ret_data, ret_data.Count, SET_PROBE_SETTING_SPEED, ref id);
            if (result && id != "")
            {
                ret_data.Clear();
                result &= this.ExecCommand("SM", "Speed", id, RECEIVE_WAIT_MEDIUM, ref ret_data);
            }
            return result;
        }
        private bool set_sync_mode()
        {
            List<string> ret_data = new List<string>();
            string id = "";
            bool result = this.ExecCommand("RC", "SyncMode", "", RECEIVE_WAIT_MEDIUM, ref ret_data);
            analysis_setting_item(ret_data, ret_data.Count, SET_PROBE_SETTING_SYNC_MODE, ref id);
            if (result && id != "")
            {
                ret_data.Clear();
                result &= this.ExecCommand("SM", "SyncMode", id, RECEIVE_WAIT_MEDIUM, ref ret_data);
            }
            return result;
        }
        /// <summary>
        /// ret_data[0] holds the count from the RC reply line, so parsing starts at 1; each later
        /// entry is split into ID and name and indexed by name. Example: entries "0,Fast" and
        /// "1,Normal" with key Normal yield id "1".
        /// </summary>
        private bool analysis_setting_item(List<string> ret_data,int data_num,string key,ref string id)
        {
            var dic = new Dictionary<string, string>();
            for (int i = 1; i < data_num; ++i)
            {
                string[] tmp = ret_data[i].Split(',');//リターンは 　ID,名前
                // Each entry must contain a comma, otherwise tmp[1] throws.
                dic.Add(tmp[1], tmp[0]);
            }
            if (dic.TryGetValue(key, out id))
            {
                Console.WriteLine("  Search[{0}]->ID:{1}",key,id );

            }
            else
            {
                Console.WriteLine("  Key is not found!!");
                id = "";
                return false;
            }

            return true;
        }
        /// <summary>
        /// Probeのモデル名前を取得
        /// </summary>
        public bool getModelName(ref string model)
        {
            List<string> ret_data = new List<string>();
            bool result = this.ExecCommand("RC", "Model", "", RECEIVE_WAIT_MEDIUM, ref ret_data);
            if (result)
            {
                // For RC Model the result field is not a number, so read_message reads no further
                // lines and the model name is the single entry.
                model = ret_data[0];
            }
            return result;
        }
        /// <summary>
        /// 測定を開始する
        /// </summary>
        public bool Measure()
        {
            List<string> ret_data = new List<string>();
            // Measurement can take long, so the reply wait uses RECEIVE_WAIT_LONG.
            return this.ExecCommand("M", "", "", RECEIVE_WAIT_LONG, ref ret_data);
        }
        /// <summary>
        /// 測定結果を取得する
        /// </summary>
        public int getMeasuredData(out CIExyY ret_data)
        {
            ret_data = new CIExyY();
            bool result = true;
            List<string> ret_msg_xy = new List<string>();
            // Both replies must be OK to pass the check below. The empty-string checks are what
            // reject a missing reply.
            result &= this.ExecCommand("RM", "xy", "", RECEIVE_WAIT_MEDIUM, ref ret_msg_xy);
            string ret_str_xy = ret_msg_xy.Count > 0 ? ret_msg_xy[0] : "";

            List<string> ret_msg_Y = new List<string>();
            result &= this.ExecCommand("RM", "Y", "", RECEIVE_WAIT_MEDIUM, ref ret_msg_Y);
            string ret_str_Y = ret_msg_Y.Count > 0 ? ret_msg_Y[0] : "";

            if (result && ret_str_xy != "" && ret_str_Y != "")
            {
                // The xy reply is "x,y": for example "0.3127,0.3290" gives x 0.3127 and y 0.3290,
                // parsed with invariant culture so the dot is the decimal separator.
                string[] ret_data_split = ret_str_xy.Split(',');
                string ret_str_x = ret_data_split[0];
                string ret_str_y = ret_data_split[1];
                // A non-numeric field makes float.Parse throw instead of returning ILLEGAL_DATA.
                float Y = float.Parse(ret_str_Y, System.Globalization.CultureInfo.InvariantCulture);
                float x = float.Parse(ret_str_x, System.Globalization.CultureInfo.InvariantCulture);
                float y = float.Parse(ret_str_y, System.Globalization.CultureInfo.InvariantCulture);
                ret_data.Y = Y;
                ret_data.x = x;
                ret_data.y = y;
            }
            else
            {
                return ProbeStatus.ILLEGAL_DATA;
            }

            return ProbeStatus.OK;

        }






        /// <summary>
        /// Linux Uartドキュメントにある制御コマンドを発行する。
        /// </summary>
        public bool ExecCommand(string command, string func, string param,int wait_count, ref List<string> ret_data)
        {
            bool result = false;
            string cmd = "";
            // Builds the command text: M and MF stand alone, RC, RM and RS are followed by func,
            // and SM by func and param. Any other command leaves cmd empty, so nothing is sent and
            // false is returned.
            switch (command)
            {
                case "M":
                case "MF":
                    cmd = command;
                    break;
                case "RC":
                case "RM":
                case "RS":
                    cmd = command + " " + func;
                    break;
                case "SM":
                    cmd = command + " " + func + " " + param;
                    break;
                default:
                    break;
            }
            if (cmd != "")
            {
                Console.WriteLine(" send_messag: {0}", cmd);
                result = this.send_message(cmd);
                Thread.Sleep(20);
            }


            if (result)
            {
                int ret_num = 0;
                result = this.read_message(command, wait_count, ref ret_data, ref ret_num);
            }

            return result;
        }




        private bool send_message(string message)
        {
            try
            {
                message = message + Environment.NewLine;

                serialPort.WriteLine(message);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                // A write failure, such as writing to a closed port, is logged and reported as
                // false.
                return false;
            }


            return true;
        }




        private bool read_message(string command, int wait_count, ref List<string> ret_data, ref int ret_num)
        {
            bool result = true;

            // Waits for the first line; a choices reply then waits for each of the lines it lists.
            for (int i = 0; i < wait_count; i++)
            {
                if (receivedQ.Count != 0)
                {
                    break;
                }
                Thread.Sleep(RECEIVE_WAIT_SHORT);
            }

            if (receivedQ.Count != 0)
            {
                receivedQ.TryDequeue(out string msg);
                // Expects at least four colon-separated fields; the reply counts as success only
                // when the first field is exactly OK, and the fourth field is stored even for ER.
                string[] msg_split = msg.Split(RECEIVE_MSG_SEPARATOR);
                result = RECEIVE_MSG_TYPE_OK == msg_split[RECEIVE_MSG_TYPE];
                ret_data.Add(msg_split[RECEIVE_MSG_RESULT]);
                ret_num += 1;

                //受け取ったCOMであった場合
                if (result && msg_split[RECEIVE_MSG_COMMAND].StartsWith("RC"))
                {
                    int num = 0;
                    // If the field is not a number, num stays 0 and no extra lines are read.
                    int.TryParse(msg_split[RECEIVE_MSG_RESULT], out num);
                    for (int i = 0; i < num; ++i)
                    {
                        for (int wait = 0; wait < wait_count && receivedQ.Count == 0; wait++)
                        {
                            Thread.Sleep(RECEIVE_WAIT_SHORT);
                        }
                        if (receivedQ.TryDequeue(out string line))
                        {

                            ret_data.Add(line);
                            ret_num += 1;
                        }
                        else
                        {
                            // A missing line ends the loop but leaves result true, so callers get
                            // a shorter list.
                            Console.WriteLine("  Que is Empty!! parse now:{0}/{1}", i, num);
                            break;
                        }

                    }
                }

                // Anything still queued, such as late or unrequested lines, is discarded so it is
                // not taken as the next command's reply.
                receivedQ.Clear();

            }
            else
            {
                // On timeout nothing is added to ret_data and false is returned.
                Console.WriteLine("Recieved msg is Time Out!! ({0}ms)", wait_count * RECEIVE_WAIT_SHORT);
                result = false;
            }

            return result;
        }




    }
}
