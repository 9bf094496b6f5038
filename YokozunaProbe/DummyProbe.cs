/*
 * Implements IProbe with no device behind it: read returns fixed values with OK, and init,
 * calibrate and isConnected report false.
 */
using System.Threading;

namespace YokozunaProbe
{
	/// <summary>
	/// テスト・ダミー用のクラス
	/// </summary>
	public class DummyProbe : IProbe
	{
		private const int waitmsec = 0;
		private int offset_x3;
		private int offset_y3;
		private int offset_Y;
		private bool need_calibration;
		private int average_number;

		public DummyProbe(int value)
		{
			need_calibration = true;
			average_number = value;
		}

		public void setOffset(int ofsx3, int ofsy3, int ofsY)
		{
			this.offset_x3 = ofsx3;
			this.offset_y3 = ofsy3;
			this.offset_Y = ofsY;
		}
		public void Close()
		{
		}
		public bool init()
		{
			return false;
		}
		public int getWait()
		{
			return 0;
		}
		public bool calibrate()
		{
			return false;
		}
		public int read(ref CIExyY xyY)
		{
			Thread.Sleep(0);
			// Writes only x3, y3 and Y; the other fields of xyY are left as they were passed in.
			xyY.x3 = 313; xyY.y3 = 329; xyY.Y = 100.0f;
			return ProbeStatus.OK;
		}
		public string getMessageString(string situation)
		{
			// Any situation other than the calibrate key, including unknown ones, gets the
			// check-is-running message.
			if (situation == YokozunaProbe.Properties.Resources.GET_MESSAGE_CALIBRATE)
			{
				return YokozunaProbe.Properties.Resources.ELSE_MESSAGE_WAIT_CALIBRATION;
			}
			else
			{
				return YokozunaProbe.Properties.Resources.ELSE_MESSAGE_CHECK_IS_RUNNING;
			}
		}

		public bool isButtonPushed()
		{
			return false;
		}

		public bool isConnected()
		{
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
				return this.need_calibration;
			}
			set
			{
				this.need_calibration = value;
			}
		}

	}
}
