/*
 * Implements IProbe over an EyeOneWrapperDll that opens device 0 and keeps the connection. init
 * sets the emission measurement mode, illumination and xyY color-space options when the device is
 * connected, while calibrate and isButtonPushed pass straight to the wrapper. read triggers
 * average_number measurements in turn, converts each chromaticity to scaled integers with the
 * stored offsets added, and averages them into the caller's xyY. The calibration flag starts true
 * and is only stored and returned through needCalinration.
 */
using System.Diagnostics;
using System.Threading;

namespace YokozunaProbe
{
    /// <summary>
    /// i1Pro64.dll を使用するEyeOne用クラス
    /// </summary>
    public class EyeOne : IProbe
    {
        private EyeOneWrapperDll eyeone; //EyeonewrapperDllのインスタンス

        private const int waitmsec = 0; //待ち時間 (単位：msec) ms単位の精度
        private int offset_x3;
        private int offset_y3;
        private int offset_Y;
        private bool need_calibration;
        private int average_number;

        public EyeOne(int value)
        {
            // Device 0 with KeepConnect on; the wrapper tries to open the device during
            // construction, so the device may already be connected here.
            eyeone = new EyeOneWrapperDll(0, true);//0番台装置でそのまま保ち続ける
            average_number = value;
            need_calibration = true;
        }

        public void setOffset(int ofsx3, int ofsy3, int ofsY)
        {
            offset_x3 = ofsx3;
            offset_y3 = ofsy3;
            offset_Y = ofsY;
        }

        public bool init()
        {
            // IsConnect may reopen device 0 or release a stale handle first; the options are
            // applied only when it reports connected.
            if (eyeone.IsConnect())
            {
                eyeone.SetSingleEmissionMode();
                eyeone.SetIlluminationKey();
                eyeone.SetColorSpaceKey();
                return true;
            }
            else
            {
                return false;
            }
        }
        public bool isConnected()
        {
            return eyeone.IsConnect();
        }

        public void Close()
        {
            eyeone.Close();
        }

        public int getWait()
        {
            return 0;//アイワンプロの遅延は0とする。
        }

        public bool calibrate()
        {
            if (eyeone.Calibrate())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public int read(ref CIExyY xyY)
        {
            // average_number must be positive because the averages divide by it.
            CIExyY[] readings = new CIExyY[average_number];
            for (int i = 0; i < average_number; ++i)
            {
                Thread.Sleep(0);
                readings[i] = new CIExyY();
                // Any failed trigger returns ILLEGAL_DATA at once and leaves xyY unchanged.
                if (eyeone.TriggerMeasurement())
                {
                    float sx = 0;
                    float sy = 0;
                    float LY = 0;
                    eyeone.GetTriStimulus(out sx, out sy, out LY);
                    // Chromaticity is scaled by 10000 and truncated, then the offset times 10 is
                    // added: sx 0.25 with offset_x3 3 gives 2500 + 30 = 2530.
                    readings[i].x4 = (int)(sx * 10000) + offset_x3 * 10;
                    readings[i].y4 = (int)(sy * 10000) + offset_y3 * 10;
                    // The Y offset is added to every reading, so it shifts the average by exactly
                    // offset_Y.
                    readings[i].Y = LY + offset_Y;
					Debug.WriteLine("Eyeone read x4[{0}]/y4[{1}]/Y[{2}]", readings[i].x4, readings[i].y4, readings[i].Y);
				}
				else
                {
                    return ProbeStatus.ILLEGAL_DATA;
                }
            }
            int x = 0;
            int y = 0;
            float Y = 0;
            for (int i = 0; i < average_number; ++i)
            {
                x += readings[i].x4;
                y += readings[i].y4;
                Y += readings[i].Y;
            }
            // The integer average truncates: 2530 and 2531 give 5061 / 2 = 2530.
            xyY.x4 = x / average_number;
            xyY.y4 = y / average_number;
            xyY.Y = Y / average_number;//0.01df単位でYは表現される
			return ProbeStatus.OK;
        }
        public string getMessageString(string situation)
        {
            if (situation == YokozunaProbe.Properties.Resources.GET_MESSAGE_CALIBRATE)
            {
                return YokozunaProbe.Properties.Resources.CALIBRATE_MESSAGE_EYEONE;
            }
            else if (situation == YokozunaProbe.Properties.Resources.GET_MESSAGE_INITERROR)
            {
                return YokozunaProbe.Properties.Resources.INITERROR_MESSAGE_EYEONE;
            }
            else if (situation == YokozunaProbe.Properties.Resources.GET_MESSAGE_CALIBRATERROR)
            {
                return YokozunaProbe.Properties.Resources.CALIBRATERROR_MESSAGE_EYEONE;
            }
            else
            {
                // Unknown situations get an empty message.
                return "";
            }
        }

        public bool isButtonPushed()
        {
            // True for any button status other than the not-pressed code.
            return eyeone.IsKeyPressed();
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
