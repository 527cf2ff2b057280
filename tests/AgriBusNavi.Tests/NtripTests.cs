using Aid.Rtcm;
using GnssCorrection.Client;
using Stubs.Servers;
using Xunit;

namespace AgriBusNavi.Tests
{
    /// <summary>
    /// The correction stream client fetches only while the service's session is online, so these
    /// run beside the app.
    /// </summary>
    [Collection("App")]
    public class NtripTests : IDisposable
    {
        private const string Gga = "$GPGGA,092750.000,3600.0000,N,14000.0000,E,1,8,1.03,61.7,M,55.2,M,,*7C";

        private readonly string _rtcmFile = Path.GetTempFileName();
        private readonly GnssCorrectionClient _client;

        public NtripTests(AppFixture app)
        {
            // Two stations' 1005 frames and a 1077, sent in one write.
            File.WriteAllBytes(_rtcmFile, RtcmFrame(1005, 19, 77).Concat(RtcmFrame(1005, 19, 2417)).Concat(RtcmFrame(1077, 40)).ToArray());
            _client = new GnssCorrectionClient();
        }

        public void Dispose()
        {
            _client.Stop();
            File.Delete(_rtcmFile);
        }

        /// <summary>
        /// An RTCM 3 frame: preamble, 10-bit length, the 12-bit message number, the 12-bit station,
        /// zeros, CRC-24Q.
        /// </summary>
        private static byte[] RtcmFrame(int messageType, int length, int station = 0)
        {
            var frame = new byte[3 + length + 3];
            frame[0] = 0xD3;
            frame[1] = (byte)(length >> 8);
            frame[2] = (byte)length;
            frame[3] = (byte)(messageType >> 4);
            frame[4] = (byte)(messageType << 4 | station >> 8);
            frame[5] = (byte)station;
            uint crc = GnssDeviceServer.Crc24(frame, 3 + length);
            frame[3 + length] = (byte)(crc >> 16);
            frame[4 + length] = (byte)(crc >> 8);
            frame[5 + length] = (byte)crc;
            return frame;
        }

        private void StartClient(int port, string password)
        {
            _client.Protocol = GnssCorrectionClient.ConnectionProtocol.NtripV1;
            _client.Host = "127.0.0.1";
            _client.Port = (ushort)port;
            _client.Mountpoint = "MP01";
            _client.Username = "farmer";
            _client.Password = password;
            _client.Start();
        }

        [Fact]
        public async Task CorrectionsFromTheCasterReachTheDeviceAndThePositionGoesBack()
        {
            using var caster = new NtripCasterServer("MP01", "farmer", "secret", _rtcmFile) { RepeatInterval = TimeSpan.FromMinutes(1) };
            using var device = new GnssDeviceServer();
            using var link = new DeviceLink(device.Port);
            await device.WaitConnectedAsync();

            var types = new List<(int, int)>();
            // As the service does for a receiver on a serial link: each message is written on.
            _client.OnReceivedRtcmMessageAsync = async rtcm =>
            {
                lock (types)
                {
                    types.Add((rtcm.MessageType, (rtcm as StationaryAntennaRefPointNoHeightInfoMessage)?.ReferenceStationID ?? 0));
                }
                await link.WriteAsync(rtcm);
            };
            _client.NtripUpdateNmea(Gga);
            StartClient(caster.Port, "secret");

            // The caster sends its data once, in the same write as its reply line: each frame is
            // forwarded once, in order, the two stations' 1005 each with its own station.
            await DeviceTests.WaitUntil(() => types.Count == 3);
            Assert.Equal(new[] { (1005, 77), (1005, 2417), (1077, 0) }, types);
            Assert.Equal(GnssCorrectionClient.ConnectionStatus.Connected, _client.Status);
            Assert.True(_client.IsMpOnline);
            await DeviceTests.WaitUntil(() => device.ReceivedBytes.Length == File.ReadAllBytes(_rtcmFile).Length);
            Assert.Equal(File.ReadAllBytes(_rtcmFile), device.ReceivedBytes);
            await DeviceTests.WaitUntil(() => caster.ReceivedLines.Contains(Gga));
        }

        [Fact]
        public async Task WrongPasswordIsRefusedAndReported()
        {
            using var caster = new NtripCasterServer("MP01", "farmer", "secret", _rtcmFile);
            var received = 0;
            _client.OnReceivedRtcmMessageAsync = rtcm =>
            {
                received++;
                return Task.CompletedTask;
            };
            StartClient(caster.Port, "guess");

            await DeviceTests.WaitUntil(() => _client.Status == GnssCorrectionClient.ConnectionStatus.AuthError);
            Assert.Equal(1, caster.RefusedLogins);
            Assert.Equal(0, received);
        }
    }
}
