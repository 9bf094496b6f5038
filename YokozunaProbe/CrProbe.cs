/*
 * Implements IProbe over a CrProbeDriver on one named serial port, averaging several measurements
 * into a single CIExyY result. isConnected opens the port on first use, checks the reported model
 * against MODEL_NAME_CR250 and then pushes the initial settings; once the port is open, later
 * calls only query the model again. read and isConnected lock the same object, so a measurement
 * and a connection check never use the port at the same time.
 */
using System;
namespace YokozunaProbe
{
	/// <summary>
	/// コニカミノルタ製CR-250用クラス
	/// </summary>
	public class CrProbe : IProbe
	{

		/// <summary>
		/// Number of readings read() averages into one result; it must be positive because the
		/// averages divide by it.
		/// </summary>
		private int average_number;

		private const int waitmsec = 2000;
		private bool need_calibration;

        // 接続するポート
        private string select_port;
        // 排他用オブジェクト
        private object sync_object;

        // プローブのデバイス をメンバとして持つ（CrProbeDriver)
        private CrProbeDriver cr_probe;

        private const string MODEL_NAME_CR250 = "CR-250";

        public CrProbe(int value, string port_num)
		{
			need_calibration = false;
			average_number = value;
            select_port = port_num;
            // Shared by read and isConnected so that measuring and connection checking never
            // interleave commands on the port.
            sync_object = new object();
            cr_probe = new CrProbeDriver();
		}

		public void setOffset(int ofsx3, int ofsy3, int ofsY)
		{
			System.Console.WriteLine("not implemented.");
		}
		public void Close()
		{
            System.Console.WriteLine("CrProbe::Close()");
            cr_probe.Close();
		}
		public bool init()
		{

			return true;
		}
		public int getWait()
		{
			System.Console.WriteLine("not implemented.");
			return waitmsec;
		}
		public bool calibrate()
		{
			return true;
		}
		/// <summary>
		/// Measures average_number times under the lock and stops at the first failed Measure or
		/// getMeasuredData; x4, y4 and Y of xyY are overwritten only when all readings succeeded,
		/// otherwise xyY keeps its incoming values.
		/// </summary>
		public int read(ref CIExyY xyY)
        {
            int result = ProbeStatus.OK;
            bool mf_result = false;
            CIExyY[] readings = new CIExyY[average_number];
            lock (sync_object)
            {
                for (int i = 0; i < average_number; ++i)
                {
                    readings[i] = new CIExyY();
                    mf_result = cr_probe.Measure();
                    if (mf_result)
                    {
                        result = cr_probe.getMeasuredData(out readings[i]);
                        Console.WriteLine(" [CrProbe] read_data[{0}] = [x:{1}, y:{2}, Y:{3}]", i, readings[i].x4, readings[i].y4, readings[i].Y);
                        if (result != ProbeStatus.OK)
                            break;
                    }
                    else
                    {
                        // Measure gives only a bool, so its failure is mapped to ILLEGAL_DATA.
                        result = ProbeStatus.ILLEGAL_DATA;
                        break;
                    }

                }

            }

            if (result == ProbeStatus.OK)
            {
                int x = 0;
                int y = 0;
                float Y = 0;
                for (int i = 0; i < average_number; ++i)
                {
                    x += readings[i].x4;
                    y += readings[i].y4;
                    Y += readings[i].Y;
                }
                // Integer division truncates: x4 readings 3127 and 3128 sum to 6255, and 6255 / 2
                // gives 3127; Y is averaged in float.
                xyY.x4 = x / average_number;
                xyY.y4 = y / average_number;
                xyY.Y = Y / average_number;
            }
            return result;
        }
        public string getMessageString(string situation)
        {
            return "";
        }



        public bool isButtonPushed()
        {
            System.Console.WriteLine("not implemented.");
            return false;

        }

        // プローブのポートを開いている状態かどうかを確認
        public bool isConnected()
        {
            bool result = false;
            // チェック中のコールを排他(待たせる)
            lock (sync_object)
            {
                result = is_connected();
            }
            return result;
        }
        /// <summary>
        /// プローブの接続状態を確認(未接続の場合は接続を試行)
        /// </summary>
        private bool is_connected()
        {
            string model = "";
            // 一度もcommでの通信を行ったことがない場合は接続
            // open済みの場合は再度の接続は行わず、接続中を維持する。
            if (!cr_probe.IsOpen)
            {
                // 接続を試行する。
                if (cr_probe.serialPortConnect(select_port))
                {
                    Console.WriteLine("First Connect()");
                    // The return value is ignored; model stays empty if the query fails, and
                    // check_available_model then rejects it.
                    cr_probe.getModelName(ref model);
                    if (check_available_model(model))
                    {
                        // The connection counts as good only if every initial setting was
                        // accepted.
                        return cr_probe.setInitialSetting();
                    }
                    else
                    {
                        // A port that answers with another model is closed again, and false is
                        // returned below.
                        this.Close();
                    }
                }
            }
            else
            {
                // 一度は接続に成功してCOM状態にはいる。
                cr_probe.getModelName(ref model);
                // Once the port is open, a failed model query leaves model empty and not connected
                // is reported, but the port stays open.
                if (model != "")
                {
                    return check_available_model(model);
                }
            }
            return false;
        }
        /// <summary>
        /// Probeのモデル名が検査用のProbでない場合、falseをreturn
        /// </summary>
        private bool check_available_model(string model)
        {
            // Exact, case-sensitive match against MODEL_NAME_CR250; anything else, including an
            // empty reply, fails.
            if (MODEL_NAME_CR250 == model)
                return true;
            else
                return false;
        }
        public string getProbeType()
		{
			System.Console.WriteLine("not implemented.");
			return null;
		}

		public bool needCalinration
		{
			get
			{
				return this.need_calibration;
			}
			set
			{
				System.Console.WriteLine("not implemented.");
			}
		 }

	}
}
