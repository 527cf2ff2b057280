using System;
using System.Threading.Tasks;

namespace Bluetooth.Classic.SPP
{
    /// <summary>
    /// Receives Bluetooth SPP data; the buffer is reused once the returned task has completed.
    /// </summary>
    public interface IBluetoothSppRxDataHandler
    {
        /// <summary>
        /// 受信データの出力
        /// </summary>
        /// <param name="buffer">受信データ</param>
        Task OnReceived(ReadOnlyMemory<byte> buffer);
    }
}
