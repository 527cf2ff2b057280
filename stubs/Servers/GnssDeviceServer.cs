// Stand-in for a GNSS device (receiver with its controller) that the app reaches over TCP. It
// listens on loopback only, or connects to the app where the app listens (ConnectTo), sends the bytes it is given (binary frames, UBX, NMEA) to the
// connected app, keeps every byte the app sends (commands, RTCM corrections), and answers each
// binary command or request frame with an ack frame, unless its message type is in
// UnansweredMessageTypes. It makes no data of its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Stubs.Servers
{
    public sealed class GnssDeviceServer : IDisposable
    {
        private const byte Preamble = 0xad;
        private const int HeaderSize = 12;
        private const int CrcSize = 3;
        private const byte FunctionRequest = 0;
        private const byte FunctionCommand = 2;
        private const byte FunctionAck = 3;

        private readonly TcpListener _listener;
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private readonly List<byte> _received = new List<byte>();
        private readonly List<byte> _frame = new List<byte>();
        private readonly object _sync = new object();
        private NetworkStream _stream;
        private readonly TaskCompletionSource<bool> _connected = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        /// <summary>Message types whose frames get no ack.</summary>
        public HashSet<ushort> UnansweredMessageTypes { get; } = new HashSet<ushort>();

        /// <summary>Message types of the binary frames received, in order.</summary>
        public List<ushort> ReceivedMessageTypes { get; } = new List<ushort>();

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public GnssDeviceServer(int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Task.Run(() => ServeAsync(null));
        }

        public Task WaitConnectedAsync() => _connected.Task;

        /// <summary>
        /// Connects to the app where the app is the server, as a device set to send to a TCP port
        /// does; false while nothing listens there.
        /// </summary>
        public bool ConnectTo(string host, int port)
        {
            var client = new TcpClient();
            try
            {
                client.Connect(host, port);
            }
            catch (SocketException)
            {
                client.Dispose();
                return false;
            }
            Task.Run(() => ServeAsync(client));
            return true;
        }

        /// <summary>All bytes the app has sent so far.</summary>
        public byte[] ReceivedBytes
        {
            get { lock (_sync) { return _received.ToArray(); } }
        }

        /// <summary>Sends bytes to the app as they are.</summary>
        public void Send(byte[] data)
        {
            lock (_sync)
            {
                _stream.Write(data, 0, data.Length);
                _stream.Flush();
            }
        }

        private async Task ServeAsync(TcpClient client)
        {
            try
            {
                client ??= await _listener.AcceptTcpClientAsync(_stop.Token);
                _stream = client.GetStream();
                _connected.TrySetResult(true);
                var buffer = new byte[1024];
                while (!_stop.IsCancellationRequested)
                {
                    int count = await _stream.ReadAsync(buffer, 0, buffer.Length, _stop.Token);
                    if (count == 0)
                    {
                        break;
                    }
                    for (int i = 0; i < count; i++)
                    {
                        lock (_sync)
                        {
                            _received.Add(buffer[i]);
                        }
                        TakeFrameByte(buffer[i]);
                    }
                }
            }
            catch (Exception e) when (e is OperationCanceledException || e is IOException || e is SocketException || e is ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Collects binary frames out of the received bytes; other bytes (RTCM, text) are skipped.
        /// </summary>
        private void TakeFrameByte(byte b)
        {
            if (_frame.Count == 0 && b != Preamble)
            {
                return;
            }
            _frame.Add(b);
            if (_frame.Count < 3)
            {
                return;
            }
            int length = HeaderSize + (_frame[1] | (_frame[2] << 8)) + CrcSize;
            if (_frame.Count < length)
            {
                return;
            }
            var frame = _frame.ToArray();
            _frame.Clear();
            if (Crc24(frame, length - CrcSize) != (uint)((frame[length - 3] << 16) | (frame[length - 2] << 8) | frame[length - 1]))
            {
                return;
            }
            ushort messageType = (ushort)(frame[3] | (frame[4] << 8));
            lock (_sync)
            {
                ReceivedMessageTypes.Add(messageType);
            }
            if ((frame[5] == FunctionCommand || frame[5] == FunctionRequest) && !UnansweredMessageTypes.Contains(messageType))
            {
                Send(Frame(messageType, FunctionAck, frame[7], frame[6], new byte[] { 0, 0 }));
            }
        }

        /// <summary>
        /// Builds a binary frame: preamble, payload length, message type, function, destination and
        /// source address, a 32-bit time stamp, the payload and the CRC-24Q, high byte first.
        /// </summary>
        public static byte[] Frame(ushort messageType, byte function, byte destination, byte source, byte[] payload)
        {
            var frame = new byte[HeaderSize + payload.Length + CrcSize];
            frame[0] = Preamble;
            frame[1] = (byte)payload.Length;
            frame[2] = (byte)(payload.Length >> 8);
            frame[3] = (byte)messageType;
            frame[4] = (byte)(messageType >> 8);
            frame[5] = function;
            frame[6] = destination;
            frame[7] = source;
            Array.Copy(payload, 0, frame, HeaderSize, payload.Length);
            uint crc = Crc24(frame, HeaderSize + payload.Length);
            frame[frame.Length - 3] = (byte)(crc >> 16);
            frame[frame.Length - 2] = (byte)(crc >> 8);
            frame[frame.Length - 1] = (byte)crc;
            return frame;
        }

        /// <summary>CRC-24Q (polynomial 0x1864CFB), bit by bit.</summary>
        public static uint Crc24(byte[] data, int length)
        {
            uint crc = 0;
            for (int i = 0; i < length; i++)
            {
                crc ^= (uint)data[i] << 16;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc <<= 1;
                    if ((crc & 0x1000000) != 0)
                    {
                        crc ^= 0x1864CFB;
                    }
                }
            }
            return crc & 0xFFFFFF;
        }

        public void Dispose()
        {
            _stop.Cancel();
            _listener.Stop();
            _stream?.Dispose();
        }
    }
}
