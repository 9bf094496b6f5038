using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics;
namespace YokozunaProbe
{
    internal class EyeOneWrapperDll
    {
        private object sync_access_i1; //i1ProDLLアクセス排他用のオブジェクト

        /// <summary>
        /// ConnectTimeoutの1秒待機が入ると高速化の恩恵が受けれないため、
        /// ついなぎしたままを推奨
        /// </summary>
        public bool KeepConnect { get; set; }

        /// <summary>
        /// i1Pro単体に割り当てられたハンドル
        /// </summary>
        private IntPtr I1_handle = IntPtr.Zero;

        /// <summary>
        /// デバイスハンドルのリスト
        /// </summary>
		private List<IntPtr> DeviceHandleList = new List<IntPtr>();

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="device_no">デバイス番号</param>
		/// <param name="keep_connect">接続を残して置くかどうか</param>
		public EyeOneWrapperDll(int device_no = 0, bool keep_connect = true)
        {
            Debug.WriteLine("i1Pro EyeOneWrapperDll");
            sync_access_i1 = new object();
            this.I1_handle = IntPtr.Zero;
			this.KeepConnect = keep_connect;
			//デフォルトは接続を試み使い回すので多少待たされる
			if (0 > device_no)
			{
				//使い回さない場合は何もしない(カラーセッションオープン時に開通)
			}
			else
			{
				Open(device_no);
			}
		}

		/// <summary>
		/// デストラクタ
		/// </summary>
		~EyeOneWrapperDll()
        {
            Debug.WriteLine("i1Pro ~EyeOneWrapperDll");

			//デストラクタでもキープコネクトだったら解放する
			this.KeepConnect = false;
			Close();
		}

		/// <summary>
		/// ロジテック不要なデバイスが刺さっている時に誤動作するので再列挙
		/// </summary>
		private void updateDeviceHandleList()
		{
			Debug.WriteLine("i1Pro updateDeviceHandleList()");
			UInt64 count = 0;
			IntPtr pp_devices = IntPtr.Zero;          // デバイスハンドルを格納するポインタのポインタ
			I1_ErrorType code = NativeEyeOneMethods.I1_GetDevices(out pp_devices, ref count);
#if DEBUG
			Debug.WriteLine("  I1_GetDevices() -> Result = {0}, pp_devices = {1}, count = {2}", code, pp_devices, count);
#endif
			DeviceHandleList.Clear();
			if (0 < count && pp_devices != IntPtr.Zero)
			{
				//NONEやNULLはスキップ
				for (int i = 0; i < (int)count; i++)
				{
					IntPtr p_device = pp_devices + (Marshal.SizeOf(typeof(IntPtr)) * i);
					IntPtr handle = Marshal.ReadIntPtr(p_device);
					if (handle != IntPtr.Zero)
					{
						DeviceHandleList.Add(handle);
					}
				}
			}
		}

		/// <summary>
		/// ハンドルが有効な状態で存在しているか検知する
		/// </summary>
		private bool IsExist()
		{
			updateDeviceHandleList();
			if (I1_handle == IntPtr.Zero || DeviceHandleList.Count == 0)
			{
				return false;
			}
			else
			{
				return ! (DeviceHandleList.IndexOf(I1_handle) == -1);
			}
		}

		/// <summary>
		/// オープン中かどうかを検知
		/// </summary>
		private bool IsOpen()
        {
            bool result = false;
            if (I1_handle != IntPtr.Zero)
            {
                I1_ConnectionStatusType ret = NativeEyeOneMethods.I1_GetConnectionStatus(I1_handle);
                result = (ret == I1_ConnectionStatusType.eI1ProOpen);
            }
            else
            {
                Debug.WriteLine("i1Pro IsOpen(), I1_handle = {0}", I1_handle);
            }
            return result;
        }

        //***Option***
        /// <summary>
        /// 単発カラー測定モードをセットする
        /// </summary>
		public void SetSingleEmissionMode()
        {
            if (IsOpen())
            {
                lock(sync_access_i1)
                {
                    I1_ErrorType ret = NativeEyeOneMethods.I1_SetOption(this.I1_handle, "MeasurementMode", "EmissionSpot");
                    if (I1_ErrorType.eNoError != ret)
                    {
                        Debug.WriteLine("i1Pro MesuamentMode Error{0}", ret);
                    }
                }
            }
		}
		/// <summary>
		/// 測定光源にIlluminationキーを設定する
		/// </summary>
		public void SetIlluminationKey()
        {
            if (IsOpen())
            {
                lock(sync_access_i1)
                {
                    I1_ErrorType ret = NativeEyeOneMethods.I1_SetOption(this.I1_handle, "Colorimetric.Illumination", "Emission");
                    if (I1_ErrorType.eNoError != ret)
                    {
                        Debug.WriteLine("i1Pro Colorimetric.Illumination Error{0}", ret);
                    }
                }
            }

        }

        /// <summary>
        /// 測定画角にObserverキーを設定する
        /// </summary>
        public void SetObserverKey()
        {
            if (IsOpen())
            {
                lock(sync_access_i1)
                {
                    I1_ErrorType ret = NativeEyeOneMethods.I1_SetOption(this.I1_handle, "Colorimetric.Observer", "TwoDegree");
                    if (I1_ErrorType.eNoError != ret)
                    {
                        Debug.WriteLine("i1Pro Colorimetric.Observer Error{0}", ret);
                    }

                }
            }
		}

        /// <summary>
        /// 測定結果の出力色空間にCIExyYキーを設定する
        /// </summary>
        public void SetColorSpaceKey()
        {
            if (IsOpen())
            {
                lock(sync_access_i1)
                {
                    NativeEyeOneMethods.I1_SetOption(this.I1_handle, "ColorSpaceDescription.Type", "CIExyY");
                }
            }
        }

		/// <summary>
		/// 測定後のインジケータLEDをOffにする
		/// 測定間隔が30秒以上になるとLEDが黄色くなるため、新規ロット長時間測定の妨げ
		/// 光り始めの時間は2.5秒程度
		/// </summary>
		public void SetIndicatorLedOff()
		{
			if (IsOpen())
			{
				lock (sync_access_i1)
				{
					I1_ErrorType ret = NativeEyeOneMethods.I1_SetOption(this.I1_handle, "OnMeasurementSuccessNoLedIndication", "I1_YES");
					if (I1_ErrorType.eNoError != ret)
					{
						Debug.WriteLine("i1Pro IndicatorLedKey Error{0}", ret);
					}
				}
			}
		}

		#region "オープン・クローズメソッド"
		/// <summary>
		/// コネクトされていないのにハンドルが残っている状態である、もしくは
		/// キーピングコネクトである場合はコネクト状していない(ハンドルが解放され、デバイスがオープンされている)場合は再度・オープンを試みる
		/// </summary>
		/// <returns>コネクトが確認されれば、真</returns>
		public bool IsConnect()
		{
			bool have_connect = IsOpen();
			if(this.I1_handle != IntPtr.Zero && !have_connect)
			{
				//オープンされていない是正処理
				Close();//ハンドル開放
				this.I1_handle = IntPtr.Zero;
				return false;
			}
			else
            {
				if (this.KeepConnect && !have_connect)
                {
					have_connect = this.Open(0);//装置番号ゼロ固定
				}
                //一旦繋いだら繋っていると返し続けるのでそもそもここまで来ない
                return have_connect;
            }
		}


		/// <summary>
		/// オープンを試みる接続済みの場合は、真
		/// 何らかのエラーで接続が確立しない場合は、偽を返す
		/// 俗にコネクトボタンを押したのと同義であり、デバイスが無ければ何もできない
		/// </summary>
		private bool Open()
        {
            Debug.WriteLine("i1Pro Open()");
            bool result = false;
            lock(sync_access_i1)
            {
                //接続済みならば、そのまま返して良し
                if (IsOpen())
                {
                    Debug.WriteLine("  Open() -> Opened");
                    result = true;
                }
                else
                {
                    //装置の接続を試みる
                    if (I1_handle != IntPtr.Zero)
                    {
                        I1_ErrorType ret = NativeEyeOneMethods.I1_OpenDevice(I1_handle);
						Debug.WriteLine("  Open() -> result = {0}", ret);
						switch (ret)
                        {
                            case I1_ErrorType.eNoError:
                            case I1_ErrorType.eDeviceAlreadyOpen:
                                result = true;
                                break;
                            default:
                                result = false;
                                break;
                        }
                    }
                }
            }
            return result;
        }

        //装置番号毎のハンドルからの開通処理
        public bool Open(int device_no)
        {
            bool result = false;
            //kpネクとしている状態指定の場合はオープンしているものを返す
            updateDeviceHandleList();

            //デバイス検索直後一番はじめがkeepconnectであればOpenを試みる
            if (IsOpen())
            {
                return true;
            }
            else
            {
				if (0 < DeviceHandleList.Count && device_no < DeviceHandleList.Count)
				{
					I1_handle = DeviceHandleList[device_no];
					if (I1_handle != IntPtr.Zero)
					{
						result = Open();
					}
					if (!result)
					{
						I1_handle = IntPtr.Zero;
					}
				}
			}
			return result;
        }

        /// <summary>
        /// ハンドルを解放する
        /// </summary>
        public void Close()
        {
            Debug.WriteLine("i1Pro Close(), I1_handle = {0}", I1_handle);
            lock(sync_access_i1)
            {
                if (I1_handle != IntPtr.Zero)
                {
                    I1_ErrorType ret = NativeEyeOneMethods.I1_CloseDevice(I1_handle);
					Debug.WriteLine("  Close() -> result = {0}", ret);
				}
				I1_handle = IntPtr.Zero;
            }
        }
        #endregion

        //***カラー測定メソッド***
        public bool Calibrate()
        {
            if(!IsOpen()) { return false; }
            I1_ErrorType ret = I1_ErrorType.eException;
            lock(sync_access_i1)
            {
                ret = NativeEyeOneMethods.I1_Calibrate(I1_handle); //プローブキャリブレーション
                Debug.WriteLine("i1Pro Calibrate() -> result = {0}", ret);
            }
            if (ret == I1_ErrorType.eNoError) { return true; }
            else return false;

        }
        public bool IsKeyPressed()
        {
            if (!IsOpen()) { return false; }
            int ret;
            lock(sync_access_i1)
            {
                ret = NativeEyeOneMethods.I1_GetButtonPressedD(I1_handle);
            }
            if (ret == (int)I1_ButtonStatusType.eButtonNotPressed) { return false; }
            else return true;
        }

        public bool TriggerMeasurement()
        {
            if (!IsOpen()) { return false; }
            I1_ErrorType ret = I1_ErrorType.eException;
            lock(sync_access_i1)
            {
                ret = NativeEyeOneMethods.I1_TriggerMeasurement(I1_handle);
            }
            if (ret != I1_ErrorType.eNoError) { return false; }
            else return true;
        }

        public void GetTriStimulus(out float sx, out float sy, out float LY)
        {
            sx = 0f;
            sy = 0f;
            LY = 0f;
            if (!IsOpen()) { return; }

            float[] readData = new float[3];
            lock(sync_access_i1)
            {
                NativeEyeOneMethods.I1_GetTriStimulus(I1_handle, readData, 0);
            }
            sx = readData[0]; 
            sy = readData[1];
            LY = readData[2];
        }
        //***デバイスの手動トリガ―測定処理***
        public enum I1_ButtonStatusType
        {
            eButtonIsPressed = 1000,//boolに割り当て
            eButtonNotPressed = 1001, //boolに割り当て
        }
        public enum I1_ConnectionStatusType
        {
            eInvalidConnectionHandle = 0, //開通ハンドルなし
            eI1ProClosed = 1,//ハンドルあり、だが装置は閉じている
            eI1ProOpen = 3,//ハンドルあり装置も開いている
        }
		/// <summary>
		/// Eye-oneのエラー型
		/// </summary>
		public enum I1_ErrorType
		{
			eNoError = 0,
			eException = 1,
			eBadBuffer = 2,
			eInvalidHandle = 9,
			eInvalidArgument = 10,
			eDeviceNotOpen = 11,
			eDeviceNotConnected = 12,
			eDeviceNotCalibrated = 13,
			eNoDataAvailable = 14,
			eNoMeasureModeSet = 15,
			eNoReferenceChartLine = 17,
			eNoSubstrateWhite = 18,
			eNotLicensed = 19,
			eDeviceAlreadyOpen = 20,
			eDeviceAlreadyInUse = 51,
			eDeviceCommunicationError = 52,
			eUSBPowerProblem = 53,
			eNotOnWhiteTile = 54,
			eStripRecognitionFailed = 60,
			eChartCorrelationFailed = 61,
			eInsufficientMovement = 62,
			eExcessiveMovement = 63,
			eEarlyScanStart = 64,
			eUserTimeout = 65,
			eIncompleteScan = 66,
			eDeviceNotMoved = 67,
			eDeviceCorrupt = 71,
			eWavelengthShift = 72,
		};
	internal static class NativeEyeOneMethods
        {
            [DllImport("i1Pro64.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern I1_ErrorType I1_GetDevices(out IntPtr devices, ref UInt64 count);

            [DllImport("i1Pro64.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern I1_ErrorType I1_OpenDevice(IntPtr devHndl);

            [DllImport("i1Pro64.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern I1_ErrorType I1_CloseDevice(IntPtr devHndl);

            [DllImport("i1Pro64.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern I1_ConnectionStatusType I1_GetConnectionStatus(IntPtr devHndl);

            //コールドスタートから測定するのに必要な関数
            [DllImport("i1Pro64.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern I1_ErrorType I1_SetOption(IntPtr handle, string key, string value);

            [DllImport("i1Pro64.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern I1_ErrorType I1_Calibrate(IntPtr handle);

            [DllImport("i1Pro64.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern I1_ErrorType I1_TriggerMeasurement(IntPtr handle);

            [DllImport("i1Pro64.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern I1_ErrorType I1_GetTriStimulus(IntPtr handle, float[] readData, int key);
            [DllImport("i1Pro64.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern int I1_GetButtonPressedD(IntPtr handle);

        }
    }
}
