// Stand-in for an NTRIP v1 caster, on loopback only. "GET /" (or an unknown mount point) is
// answered with the source table; a mount point asks for Basic authentication and is refused with
// "HTTP/1.0 401 Unauthorized" when the user or password is wrong. An accepted client gets
// "ICY 200 OK" and, in the same write, the RTCM bytes of the mount point's file; the file is sent
// again every RepeatInterval. Lines the client sends (its GGA position) are kept in ReceivedLines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Stubs.Servers
{
    public sealed class NtripCasterServer : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private readonly string _mountPoint;
        private readonly string _credentials;
        private readonly string _rtcmFile;
        private readonly List<string> _receivedLines = new List<string>();

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public TimeSpan RepeatInterval { get; set; } = TimeSpan.FromSeconds(1);

        /// <summary>Logins refused for a wrong user or password.</summary>
        public int RefusedLogins { get; private set; }

        public string[] ReceivedLines
        {
            get { lock (_receivedLines) { return _receivedLines.ToArray(); } }
        }

        public NtripCasterServer(string mountPoint, string userName, string password, string rtcmFile, int port = 0)
        {
            _mountPoint = mountPoint;
            _credentials = Convert.ToBase64String(Encoding.ASCII.GetBytes(userName + ":" + password));
            _rtcmFile = rtcmFile;
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Task.Run(AcceptAsync);
        }

        private async Task AcceptAsync()
        {
            try
            {
                while (!_stop.IsCancellationRequested)
                {
                    var client = await _listener.AcceptTcpClientAsync(_stop.Token);
                    _ = Task.Run(() => ServeAsync(client));
                }
            }
            catch (Exception e) when (e is OperationCanceledException || e is SocketException || e is ObjectDisposedException)
            {
            }
        }

        private async Task ServeAsync(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var header = await ReadHeaderAsync(stream);
                    var lines = header.Split("\r\n");
                    var request = lines[0].Split(' ');
                    string path = request.Length > 1 ? request[1].TrimStart('/') : string.Empty;
                    string authorization = null;
                    foreach (var line in lines)
                    {
                        if (line.StartsWith("Authorization: Basic ", StringComparison.OrdinalIgnoreCase))
                        {
                            authorization = line.Substring("Authorization: Basic ".Length).Trim();
                        }
                    }

                    if (path != _mountPoint)
                    {
                        await WriteAsync(stream, Encoding.ASCII.GetBytes(SourceTable()));
                        return;
                    }
                    if (authorization != _credentials)
                    {
                        RefusedLogins++;
                        await WriteAsync(stream, Encoding.ASCII.GetBytes("HTTP/1.0 401 Unauthorized\r\nContent-Type: text/plain\r\n\r\n"));
                        return;
                    }

                    var rtcm = File.ReadAllBytes(_rtcmFile);
                    var first = new List<byte>(Encoding.ASCII.GetBytes("ICY 200 OK\r\n"));
                    first.AddRange(rtcm);
                    await WriteAsync(stream, first.ToArray());
                    var reading = ReadLinesAsync(stream);
                    while (!_stop.IsCancellationRequested && !reading.IsCompleted)
                    {
                        // A real caster relays its stream as it arrives. This stub resends the
                        // whole file each RepeatInterval until the client's side closes
                        // (ReadLinesAsync ends) or the server stops, so the client gets the same
                        // messages again and again.
                        await Task.WhenAny(reading, Task.Delay(RepeatInterval, _stop.Token));
                        if (!reading.IsCompleted)
                        {
                            await WriteAsync(stream, rtcm);
                        }
                    }
                }
                catch (Exception e) when (e is OperationCanceledException || e is IOException || e is SocketException || e is ObjectDisposedException)
                {
                }
            }
        }

        private string SourceTable()
        {
            // The table is fixed: one STR entry for the configured mount point, with set format,
            // position and other fields. A real caster lists the streams it actually carries.
            var body = "STR;" + _mountPoint + ";Loopback;RTCM 3.2;1005(10),1077(1);2;GPS;Stub;JPN;36.00;140.00;1;0;StandIn;none;B;N;9600;\r\nENDSOURCETABLE\r\n";
            return "SOURCETABLE 200 OK\r\nServer: NTRIP stand-in\r\nContent-Type: text/plain\r\nContent-Length: " + body.Length + "\r\n\r\n" + body;
        }

        private async Task<string> ReadHeaderAsync(NetworkStream stream)
        {
            var header = new StringBuilder();
            var one = new byte[1];
            while (!header.ToString().EndsWith("\r\n\r\n"))
            {
                if (await stream.ReadAsync(one, 0, 1, _stop.Token) == 0)
                {
                    break;
                }
                header.Append((char)one[0]);
            }
            return header.ToString();
        }

        private async Task ReadLinesAsync(NetworkStream stream)
        {
            var line = new StringBuilder();
            var buffer = new byte[256];
            int count;
            while ((count = await stream.ReadAsync(buffer, 0, buffer.Length, _stop.Token)) > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    if (buffer[i] == '\n')
                    {
                        lock (_receivedLines)
                        {
                            _receivedLines.Add(line.ToString().TrimEnd('\r'));
                        }
                        line.Clear();
                    }
                    else
                    {
                        line.Append((char)buffer[i]);
                    }
                }
            }
        }

        private async Task WriteAsync(NetworkStream stream, byte[] data)
        {
            await stream.WriteAsync(data, 0, data.Length, _stop.Token);
            await stream.FlushAsync(_stop.Token);
        }

        public void Dispose()
        {
            _stop.Cancel();
            _listener.Stop();
        }
    }
}
