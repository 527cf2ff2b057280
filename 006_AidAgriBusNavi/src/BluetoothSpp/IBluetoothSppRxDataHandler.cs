using Android.App;
using Android.OS;
using Android.Content;
using Android.Widget;
using Android.Bluetooth;
using Java.Util;
using System.Net.Sockets;
using Java.Lang;
using static Java.Util.Jar.Attributes;
using Aid.AgriBusNavi.Io;

namespace BluetoothSpp
{
    /// <summary>
    /// Receives Bluetooth SPP data as a slice of a buffer; only bytes from startIndex for length
    /// bytes are valid.
    /// </summary>
    public interface IBluetoothSppRxDataHandler
    {
        /// <summary>
        /// 受信データの出力
        /// </summary>
        /// <param name="buffer">受信データ</param>
        /// <param name="startIndex">bufferの開始位置</param>
        /// <param name="length">読み込むバイト数</param>
        void OnReceived(byte[] buffer, int startIndex, int length);
    }
}
