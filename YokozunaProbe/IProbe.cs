/*
 * Defines the contract a colour probe driver fulfils: connection checking and setup, calibration,
 * averaged xyY reads returned through a ref CIExyY with an int status code, and shutdown through
 * Close.
 */
namespace YokozunaProbe
{
    public interface IProbe
    {
        // 初期化処理
        bool init();
        //比較先オフセット値変更メソッド
        void setOffset(int ofsx3, int ofsy3 , int ofsY);
        // キャリブレーションの為の機能 
        bool calibrate();
        // 基本プローブの計測値取得処理
        int read(ref CIExyY xyY);
        // キャリブレーション用ボタン押下確認メソッド
        bool isButtonPushed();
        // プローブの装着状態を文字列で取得
        string getMessageString(string situation);
        // 次の通信が可能となるまでの処理
        int getWait();
        //Instance終了処理Method
        void Close();
        // プロープへ接続を確認
        bool isConnected();
        // Probeのから得る文字列
        string getProbeType();
        bool needCalinration { get; set; }
    }
}
