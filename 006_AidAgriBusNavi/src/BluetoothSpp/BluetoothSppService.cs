/*
 * Manages one Bluetooth Classic RFCOMM link on Android. Accept listens for an incoming link, and
 * Connect dials a device by trying its service UUIDs in turn; both run as SmartThreadPool work
 * items and hand the open socket to Connected. Connected marks the state, notifies the Handler and
 * starts a reader work item. The reader feeds received bytes to the line converter and
 * RxDataHandler until the socket fails. The work items share the socket and stream properties,
 * ConnectionState and BluetoothSocketLinked, and the Cancel helpers close those sockets to end any
 * blocked call; Stop calls all three.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using Aid.AgriBusNavi;
using Aid.Utility;

using Amib.Threading;

using Android.App;
using Android.Bluetooth;
using Android.OS;
using Android.Util;

using Java.Util;

namespace Bluetooth.Classic.SPP
{
    public class BluetoothSppService
    {
        public enum ConnectionStateEnum
        {
            Disconnected,
            Connected
        }

        /// <summary>
        /// Request codes exposed for callers; nothing in this class reads them.
        /// </summary>
        public const int REQUEST_CONNECT_DEVICE = 1;
        public const int REQUEST_ENABLE_BT = 2;

        /// <summary>
        /// Handler message codes; this class posts only MESSAGE_CONNECTED, MESSAGE_FAIL and
        /// MESSAGE_LOST, each carrying the device name under DEVICE_NAME.
        /// </summary>
        public const int MESSAGE_STATE_CHANGE = 1;
        public const int MESSAGE_READ = 2;
        public const int MESSAGE_WRITE = 3;
        public const int MESSAGE_CONNECTED = 4;
        public const int MESSAGE_FAIL = 5;
        public const int MESSAGE_LOST = 6;
        public const string DEVICE_NAME = "device_name";

        private const string ServiceName = "BluetoothSpp";
        /// <summary>
        /// Used both as the listening server record and, when UseSppUuid is set, as the first UUID
        /// tried on connect.
        /// </summary>
        private static UUID Uuid = UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");

        private SmartThreadPool ThreadPool { get; set; }
        private Handler Handler { get; set; }

        /// <summary>
        /// Handles to queued work items, kept so each Cancel helper can drop the matching one
        /// before closing its socket.
        /// </summary>
        private IWorkItemResult AcceptThreadResult { get; set; }
        private IWorkItemResult ConnectThreadResult { get; set; }
        private IWorkItemResult ConnectedThreadResult { get; set; }

        private BluetoothAdapter BluetoothAdapter { get; set; }

        public BluetoothDevice BluetoothDevice { get; private set; }

        private BluetoothServerSocket BluetoothServerSocket { get; set; }
        /// <summary>
        /// One socket per role: the one being dialled, and the one the reader is using; each Cancel
        /// helper closes only its own.
        /// </summary>
        private BluetoothSocket BluetoothSocketConnect { get; set; }
        private BluetoothSocket BluetoothSocketConnected { get; set; }
        /// <summary>
        /// The socket of the latest link, set before an earlier reader is closed, so that reader
        /// can tell it was replaced.
        /// </summary>
        private BluetoothSocket BluetoothSocketLinked { get; set; }

        private Stream InStream { get; set; }
        private Stream OutStream { get; set; }

        /// <summary>
        /// Separate locks so a blocking read never holds up a writer, while concurrent writes stay
        /// serialized.
        /// </summary>
        private object InStreamLockObject { get; } = new object();
        private object OutStreamLockObject { get; } = new object();

        public IBluetoothSppRxDataHandler RxDataHandler { get; set; }

        public BytesToLineStringConverter ReceivedLineString { get; private set; } = new BytesToLineStringConverter();

        /// <summary>
        /// Guards that keep Accept and Connect from queueing a second work item while one is
        /// running; each run clears its flag on exit, whether it succeeded or not.
        /// </summary>
        private bool IsAccepting { get; set; }
        private bool IsConnecting { get; set; }

        public ConnectionStateEnum ConnectionState { get; set; }

        public bool IsConnected => ConnectionState == ConnectionStateEnum.Connected;

        public BluetoothSppService(Handler handler)
        {
            Handler = handler;
            ThreadPool = new SmartThreadPool();

            // Below Android 12 (API 31) the static default adapter is used; from then on the
            // adapter comes from the BluetoothManager system service.
            if (Build.VERSION.SdkInt < BuildVersionCodes.S)
            {
                BluetoothAdapter = BluetoothAdapter.DefaultAdapter;
            }
            else
            {
                BluetoothManager manager = (BluetoothManager)Application.Context
                    .GetSystemService(global::Android.Content.Context.BluetoothService);

                BluetoothAdapter = manager.Adapter;
            }

            ConnectionState = ConnectionStateEnum.Disconnected;
        }

        public void Stop()
        {
            CancelAcceptThreadTask();
            CancelConnectThreadTask();
            CancelConnectedThreadTask();
        }

        public void Accept()
        {
            // A repeated call while listening is ignored, so at most one server socket is open
            // through this path.
            if (IsAccepting == false)
            {
                IsAccepting = true;

                CancelAcceptThreadTask();
                AcceptThreadResult = ThreadPool.QueueWorkItem(() => AcceptThreadRun(), WorkItemPriority.Normal);
            }
        }

        /// <summary>
        /// An AgriBus device is tried on the serial port profile's UUID before the UUIDs it
        /// reports.
        /// </summary>
        public void Connect(BluetoothDevice device, bool isAgriBusDevice)
        {
            // The flag persists, so a later call to the one-argument Connect reuses whichever
            // value was last set.
            UseSppUuid = isAgriBusDevice;
            Connect(device);
        }

        private bool UseSppUuid { get; set; }

        public void Connect(BluetoothDevice device)
        {
            if (IsConnecting == false)
            {
                IsConnecting = true;

                CancelConnectThreadTask();
                ConnectThreadResult = ThreadPool.QueueWorkItem(() => ConnectThreadRun(device), WorkItemPriority.Normal);
            }
        }

        private void Connected(BluetoothSocket socket, BluetoothDevice device)
        {
            // Must run before CancelConnectedThreadTask closes the previous reader's socket, or
            // that reader would see itself as current and report a lost connection.
            BluetoothSocketLinked = socket;
            ConnectionState = ConnectionStateEnum.Connected;

            Message message = Handler.ObtainMessage(MESSAGE_CONNECTED);
            Bundle bundle = new Bundle();
            bundle.PutString(DEVICE_NAME, device.Name);
            message.Data = bundle;
            Handler.SendMessage(message);

            // Closes any older reader's socket before the new reader is queued, so only one reader
            // is left consuming streams.
            CancelConnectedThreadTask();
            ConnectedThreadResult = ThreadPool.QueueWorkItem(() => ConnectedThreadRun(socket, device), WorkItemPriority.Normal);

            (RxDataHandler as AgriBusDevice)?.OnBluetoothConnected(device.Name);
        }

        private void ConnectFailed(BluetoothDevice device)
        {
            ConnectionState = ConnectionStateEnum.Disconnected;

            Message message = Handler.ObtainMessage(MESSAGE_FAIL);
            Bundle bundle = new Bundle();
            bundle.PutString(DEVICE_NAME, device.Name);
            message.Data = bundle;
            Handler.SendMessage(message);
        }

        private void ConnectionLost(BluetoothDevice device)
        {
            ConnectionState = ConnectionStateEnum.Disconnected;

            Message message = Handler.ObtainMessage(MESSAGE_LOST);
            Bundle bundle = new Bundle();
            bundle.PutString(DEVICE_NAME, device.Name);
            message.Data = bundle;
            Handler.SendMessage(message);

            (RxDataHandler as AgriBusDevice)?.OnBluetoothDisconnected();
        }

        private void AcceptThreadRun()
        {
            try
            {
                BluetoothServerSocket = 
                    BluetoothAdapter.ListenUsingInsecureRfcommWithServiceRecord(ServiceName, Uuid);

                // Blocks until a peer connects or the server socket is closed by
                // CancelAcceptThreadTask, which makes Accept throw into the catch below.
                BluetoothSocket socket = BluetoothServerSocket?.Accept();

                // An incoming link wins over any dial in progress, closing the socket being
                // dialled.
                CancelConnectThreadTask();

                Connected(socket, socket.RemoteDevice);
            }
            catch (Exception exception)
            {
                CancelAcceptThreadTask();

                Log.Debug(nameof(AcceptThreadRun), exception.Message);
            }

            IsAccepting = false;
        }

        private void ConnectThreadRun(BluetoothDevice device)
        {
            BluetoothDevice = device;

            // GetUuids can return null, so an empty list is used; with no UUIDs and UseSppUuid
            // false the loop does nothing and no message is posted.
            var parcelUuids = new System.Collections.Generic.List<ParcelUuid>(device.GetUuids() ?? new ParcelUuid[0]);
            if (UseSppUuid)
            {
                // For example, a device reporting two UUIDs is tried on three: the fixed UUID
                // first, then the two it reported.
                parcelUuids.Insert(0, new ParcelUuid(Uuid));
            }
            foreach (ParcelUuid parcelUuid in parcelUuids)
            {
                try
                {
                    BluetoothSocketConnect = device.CreateInsecureRfcommSocketToServiceRecord(parcelUuid.Uuid);
                    // Blocks until the link opens or fails; on success the loop breaks and no
                    // further UUIDs are tried.
                    BluetoothSocketConnect.Connect();

                    CancelAcceptThreadTask();

                    Connected(BluetoothSocketConnect, device);
                }
                catch (Exception exception)
                {
                    CancelConnectThreadTask();
                    // Each failing UUID posts its own MESSAGE_FAIL, so a device with three failing
                    // UUIDs yields three of them.
                    ConnectFailed(device);

                    Log.Debug(nameof(ConnectThreadRun), exception.Message);

                    continue;
                }

                break;
            }

            IsConnecting = false;
        }

        private void ConnectedThreadRun(BluetoothSocket socket, BluetoothDevice device)
        {
            // The buffer is reused on every read, so at most 1024 bytes are handed on per pass.
            byte[] buffer = new byte[1024];

            try
            {
                BluetoothSocketConnected = socket;
                InStream = socket.InputStream;
                OutStream = socket.OutputStream;

                // The loop leaves only through an exception, such as when the peer drops or the
                // socket is closed, and that is reported as a lost connection unless a newer link
                // has replaced this one.
                while (true)
                {
                    lock (InStreamLockObject)
                    {
                        // Blocks until data arrives; closing the socket from a Cancel helper makes
                        // this throw and ends the loop.
                        int length = InStream.Read(buffer, 0, buffer.Length);

                        if (0 < length)
                        {
                            ReceivedLineString?.AppendByteArray(buffer, 0, length);

                            // Waiting for the handler is what keeps the reused buffer intact: the
                            // memory wraps the buffer, and the next read would overwrite it.
                            RxDataHandler?.OnReceived(new ReadOnlyMemory<byte>(buffer, 0, length)).Wait();
                        }
                    }

                    // Pauses about a millisecond between reads, outside the lock.
                    System.Threading.Thread.Sleep(1);
                }
            }
            catch (Exception exception)
            {
                // A reader closed by a newer link leaves that link's socket and state alone.
                if (BluetoothSocketLinked == socket)
                {
                    CancelConnectedThreadTask();
                    ConnectionLost(device);
                }

                Log.Debug(nameof(ConnectedThreadRun), exception.Message);
            }
        }

        public void Write(byte[] buffer)
        {
            // Sends the whole array; any exception, including one from a null OutStream before the
            // first link, is only logged, and the caller gets no result.
            Write(buffer, 0, buffer.Length);
        }

        public void Write(byte[] buffer, int startIndex, int length)
        {
            lock (OutStreamLockObject)
            {
                try
                {
                    OutStream.Write(buffer, startIndex, length);
                }
                catch (Exception exception)
                {
                    Log.Debug(nameof(Write), exception.Message);
                }
            }
        }

        /// <summary>
        /// Returns false when the link is not open or the write fails.
        /// </summary>
        public Task<bool> WriteAsync(byte[] buffer, int startIndex, int length, CancellationToken cancellationToken = default)
        {
            // The token only keeps the task from starting; once the write has begun it runs to
            // completion.
            return Task.Run(() =>
            {
                lock (OutStreamLockObject)
                {
                    try
                    {
                        OutStream.Write(buffer, startIndex, length);
                        return true;
                    }
                    catch (Exception exception)
                    {
                        Log.Debug(nameof(WriteAsync), exception.Message);
                        return false;
                    }
                }
            }, cancellationToken);
        }

        private void CancelAcceptThreadTask()
        {
            try
            {
                // Cancelling the work item does not interrupt a blocked Accept; closing the server
                // socket next is what ends it.
                AcceptThreadResult?.Cancel();
                AcceptThreadResult = null;
                BluetoothServerSocket?.Close();
                BluetoothServerSocket?.Dispose();
                BluetoothServerSocket = null;
            }
            catch (Exception exception)
            {
                Log.Debug(nameof(CancelAcceptThreadTask), exception.Message);
            }
        }

        private void CancelConnectThreadTask()
        {
            try
            {
                ConnectThreadResult?.Cancel();
                ConnectThreadResult = null;
                // Also closes the socket a successful dial handed to Connected, since that socket
                // stays in this property after connecting.
                BluetoothSocketConnect?.Close();
                BluetoothSocketConnect?.Dispose();
                BluetoothSocketConnect = null;
            }
            catch (Exception exception)
            {
                Log.Debug(nameof(CancelConnectThreadTask), exception.Message);
            }
        }

        private void CancelConnectedThreadTask()
        {
            try
            {
                ConnectedThreadResult?.Cancel();
                ConnectedThreadResult = null;
                // Closing this socket makes the reader's blocked Read throw, which ends
                // ConnectedThreadRun through its catch.
                BluetoothSocketConnected?.Close();
                BluetoothSocketConnected?.Dispose();
                BluetoothSocketConnected = null;
            }
            catch (Exception exception)
            {
                Log.Debug(nameof(CancelConnectedThreadTask), exception.Message);
            }
        }
    }
}
