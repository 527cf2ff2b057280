/*
 * Accepts TCP connections, on the loopback address by default, and feeds the received bytes into a
 * line converter. Start runs DoTasks on a thread pool thread, which serves one client at a time
 * until that client disconnects. Stop clears the loop flag and stops the listener. A blocked
 * Accept then throws a SocketException, which ends DoTasks. IPAddress and Port are read when
 * DoTasks creates the listener, so they must be set before Start.
 */
using System.Net;
using System.Net.Sockets;

namespace Aid.Utility
{
    public class TcpServer
    {
        public const int DefaultPort = 51020;
        public const int DefaultReceiveBufferSize = 4096;

        /// <summary>
        /// This plain flag is only checked between reads. A blocked Read does not see it until data
        /// arrives or the connection ends.
        /// </summary>
        private bool _ContinueTasks;

        private TcpListener TcpListener { get; set; }
        public IPAddress IPAddress { get; set; }
        public int Port { get; set; }

        BytesToLineStringConverter _Converter = new BytesToLineStringConverter();
        byte[] _ReceiveBuffer = new byte[DefaultReceiveBufferSize];

        TcpClient _CurrentClient = null;

        public TcpServer()
        {
            this.IPAddress = IPAddress.Loopback;
            this.Port = DefaultPort;
        }

        public void Start()
        {
            _ContinueTasks = true;
            // スレッドプールで実行する
            System.Threading.ThreadPool.QueueUserWorkItem(o => DoTasks());
        }

        public void DoTasks()
        {
            _CurrentClient = null;

            try
            {
                // リスナー生成
                TcpListener = new TcpListener(this.IPAddress, this.Port);
                TcpListener.Start();   // Listen開始

                while (_ContinueTasks)
                {
                    // 受信
                    _CurrentClient = TcpListener.AcceptTcpClient();
                    
                    bool receive = true;
                    // データを受信する
                    var ns = _CurrentClient.GetStream();
                    // Read returns 0 when the peer closes the connection, and an IOException is
                    // treated the same way. Either case ends this client's loop.
                    while (receive && _ContinueTasks)
                    {
                        int read;
                        try
                        {
                            read = ns.Read(_ReceiveBuffer, 0, _ReceiveBuffer.Length);
                        }
                        catch (System.IO.IOException)
                        {
                            // 接続が中断された場合も切断と判断する
                            read = 0;
                        }
                        if (read == 0)
                        {
                            // 全部読み込んだら切断と判断する
                            receive = false;
                        }
                        else
                        {
                            _Converter.AppendByteArray(_ReceiveBuffer,0,read);
                            // If more bytes are already waiting, they are appended before
                            // GetNextLine is called. GetNextLine still runs once after the
                            // disconnect is detected.
                            if (ns.DataAvailable)
                                continue;
                        }
                        _Converter.GetNextLine();
                    }
                    // ソケットを閉じる
                    ns.Close();
                    _CurrentClient.Close();
                }
            }
            catch (SocketException)
            {
                // Listenerの強制中断時にここにくる。
            }
        }

        /// <summary>
        /// Tasksで使用する。
        /// </summary>
        public void Stop()
        {
            _ContinueTasks = false;
            // Calling Stop before DoTasks has created the listener throws a
            // NullReferenceException, because TcpListener is still null.
            TcpListener.Stop();
        }

    }
}
