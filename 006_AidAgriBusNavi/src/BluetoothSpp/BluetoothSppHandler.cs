using Android.OS;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// Bluetooth SPP サービスの接続通知（接続・失敗・切断）を UI スレッドで受けるハンドラ。
    /// The service reads the connection state from BluetoothSppService itself, so the messages
    /// need no handling of their own.
    /// </summary>
    public class BluetoothSppHandler : Handler
    {
        private AgriBusNaviService NaviService { get; }

        private AgriBusNaviApplication NaviApplication { get; }

        public BluetoothSppHandler(AgriBusNaviService naviService, AgriBusNaviApplication naviApplication)
            : base(Looper.MainLooper)
        {
            NaviService = naviService;
            NaviApplication = naviApplication;
        }
    }
}
