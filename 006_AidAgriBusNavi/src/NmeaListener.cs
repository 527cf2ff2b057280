using Android.Locations;


using System;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// GPSで受信したNMEAデータを扱うリスナークラス。
    /// 受信したNMEAデータは、親クラスへ転送する。
    /// APIレベル24～。
    /// </summary>
    public class NmeaListener :
        Java.Lang.Object,
        IOnNmeaMessageListener
    {
        /// <summary>
        /// ナビサービス
        /// </summary>
        readonly AgriBusNaviService NaviService = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="naviService">ナビサービス</param>
        public NmeaListener(AgriBusNaviService naviService)
        {
            // A null service is allowed; every message is then dropped by the null-conditional
            // call below.
            this.NaviService = naviService;
        }

        #region IOnNmeaMessageListener

        /// <summary>
        /// [IOnNmeaMessageListenerメソッド実装]
        /// Nmeaメッセージ受信イベント
        /// </summary>
        /// <param name="message">Nmeaメッセージ</param>
        /// <param name="timestamp">タイムスタンプ</param>
        void IOnNmeaMessageListener.OnNmeaMessage(string message, long timestamp)
        {
            // The timestamp is not forwarded; only the sentence text reaches the service.
            this.NaviService?.AppendNmeaFromNmeaListener(message);
        }

        #endregion
    }

    /// <summary>
    /// GPSで受信したNMEAデータを扱う後方互換リスナークラス。
    /// 受信したNMEAデータは、親クラスへ転送する。
    /// APIレベル23以下。
    /// </summary>
    public class NmeaListenerObsolete :
        Java.Lang.Object,
        GpsStatus.INmeaListener
    {
        /// <summary>
        /// ナビサービス
        /// </summary>
        readonly AgriBusNaviService NaviService = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="naviService">ナビサービス</param>
        public NmeaListenerObsolete(AgriBusNaviService naviService)
        {
            this.NaviService = naviService;
        }

        #region INmeaListener

        /// <summary>
        /// [INmeaListenerメソッド実装]
        /// Nmeaメッセージ受信イベント
        /// </summary>
        /// <param name="timestamp">タイムスタンプ</param>
        /// <param name="nmea">Nmeaメッセージ</param>
        void GpsStatus.INmeaListener.OnNmeaReceived(long timestamp, string nmea)
        {
            // Same forwarding as NmeaListener, for the older GpsStatus callback, whose parameters
            // come timestamp first.
            this.NaviService?.AppendNmeaFromNmeaListener(nmea);
        }

        #endregion
    }
}
