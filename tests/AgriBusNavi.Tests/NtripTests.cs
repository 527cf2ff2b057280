/*
 * Tests the GNSS correction client against local stubs: an NTRIP caster that serves a temp file of
 * RTCM frames, a device server that records what reaches it, and a raw TCP listener that serves a
 * source table. The constructor writes three hand-built frames to the file, so every test serves
 * the same 96 bytes. The tests check that frames are forwarded in order and byte for byte, that
 * the GGA line reaches the caster, that a source table split across writes still parses, that a
 * wrong password is refused, and the whole setup on the guidance screen's correction page. The App
 * collection shares one AppFixture, so the UI test restores every setting it changes.
 */
using Aid.AgriBusConnect;
using Aid.AgriBusNavi;
using Aid.Ntrip;
using Aid.Rtcm;
using Android.Bluetooth;
using Android.Widget;
using GnssCorrection.Client;
using Stubs.Servers;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;
using static AgriBusNavi.Tests.AppFixture;

namespace AgriBusNavi.Tests
{
    /// <summary>
    /// The correction stream client fetches only while the service's session is online, so these
    /// run beside the app.
    /// </summary>
    [Collection("App")]
    public class NtripTests : IDisposable
    {
        /// <summary>
        /// Handed to the client as its NMEA position; the first test waits until the caster has
        /// received this exact line.
        /// </summary>
        private const string Gga = "$GPGGA,092750.000,3600.0000,N,14000.0000,E,1,8,1.03,61.7,M,55.2,M,,*7C";

        private readonly AppFixture _app;
        /// <summary>
        /// GetTempFileName creates an empty file, which the constructor overwrites with the frames.
        /// </summary>
        private readonly string _rtcmFile = Path.GetTempFileName();
        private readonly GnssCorrectionClient _client;

        public NtripTests(AppFixture app)
        {
            _app = app;
            // Two stations' 1005 frames and a 1077, sent in one write.
            File.WriteAllBytes(_rtcmFile, RtcmFrame(1005, 19, 77).Concat(RtcmFrame(1005, 19, 2417)).Concat(RtcmFrame(1077, 40)).ToArray());
            // A fresh client per test, stopped in Dispose.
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
            // The frame is 3 header bytes, the payload and 3 CRC bytes; length 19 gives 25 bytes
            // and length 40 gives 46, so the file holds 25 + 25 + 46 = 96.
            var frame = new byte[3 + length + 3];
            frame[0] = 0xD3;
            // Byte 1 takes the length's high bits and byte 2 its low byte; any length under 1024
            // fits the 10-bit field.
            frame[1] = (byte)(length >> 8);
            frame[2] = (byte)length;
            // For 1005 (0x3ED), byte 3 gets 0x3E, and byte 4 gets the low nibble 0xD shifted up,
            // with the station's top 4 bits below it; the byte cast drops the higher bits.
            frame[3] = (byte)(messageType >> 4);
            frame[4] = (byte)(messageType << 4 | station >> 8);
            // For station 2417 (0x971), byte 4's low nibble is 9 and byte 5 is 0x71.
            frame[5] = (byte)station;
            // The CRC covers the header and payload, the first 3 + length bytes, and is appended
            // big-endian.
            uint crc = GnssDeviceServer.Crc24(frame, 3 + length);
            frame[3 + length] = (byte)(crc >> 16);
            frame[4 + length] = (byte)(crc >> 8);
            frame[5 + length] = (byte)crc;
            return frame;
        }

        /// <summary>
        /// Only the port and password vary between tests; Start begins fetching, so the handler
        /// must be set before this call.
        /// </summary>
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
            // A one-minute repeat keeps the caster from resending during the test, so exactly
            // three messages arrive.
            using var caster = new NtripCasterServer("MP01", "farmer", "secret", _rtcmFile) { RepeatInterval = TimeSpan.FromMinutes(1) };
            using var device = new GnssDeviceServer();
            using var link = new DeviceLink(device.Port);
            // The device must be connected before any frame is forwarded over the link.
            await device.WaitConnectedAsync();

            var types = new List<(int, int)>();
            // As the service does for a receiver on a serial link: each message is written on.
            _client.OnReceivedRtcmMessageAsync = async rtcm =>
            {
                lock (types)
                {
                    // Records the message number together with the station ID for 1005 messages;
                    // other types record 0.
                    types.Add((rtcm.MessageType, (rtcm as StationaryAntennaRefPointNoHeightInfoMessage)?.ReferenceStationID ?? 0));
                }
                await link.WriteAsync(rtcm);
            };
            // The GGA is set before Start, so the client has a position to send upstream once
            // connected.
            _client.NtripUpdateNmea(Gga);
            StartClient(caster.Port, "secret");

            // The caster sends its data once, in the same write as its reply line: each frame is
            // forwarded once, in order, the two stations' 1005 each with its own station.
            await DeviceTests.WaitUntil(() => types.Count == 3);
            Assert.Equal(new[] { (1005, 77), (1005, 2417), (1077, 0) }, types);
            Assert.Equal(GnssCorrectionClient.ConnectionStatus.Connected, _client.Status);
            Assert.True(_client.IsMpOnline);
            // Waiting for the full length first keeps the byte comparison from running against a
            // partial write.
            await DeviceTests.WaitUntil(() => device.ReceivedBytes.Length == File.ReadAllBytes(_rtcmFile).Length);
            Assert.Equal(File.ReadAllBytes(_rtcmFile), device.ReceivedBytes);
            await DeviceTests.WaitUntil(() => caster.ReceivedLines.Contains(Gga));
        }

        [Fact]
        public async Task SourceTableThatArrivesInPartsKeepsItsMountPoints()
        {
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            const string table = "SOURCETABLE 200 OK\r\n\r\nSTR;MP01;Loopback;RTCM 3.2;;2;GPS;Stub;JPN;36.00;140.00;1;0;StandIn;none;B;N;9600;\r\nENDSOURCETABLE\r\n";
            var caster = Task.Run(async () =>
            {
                using var client = await listener.AcceptTcpClientAsync();
                // The table in two writes, the first ending inside the mount point's line.
                int split = table.IndexOf("MP01") + 2;
                await client.GetStream().WriteAsync(Encoding.ASCII.GetBytes(table.Substring(0, split)));
                // The delay makes the two parts arrive as separate reads.
                await Task.Delay(500);
                await client.GetStream().WriteAsync(Encoding.ASCII.GetBytes(table.Substring(split)));
                await Task.Delay(1000);
            });
            // The argument is passed as null as it stands.
            var ntrip = new GnssCorrectionDataStreamClient(null) { Host = "127.0.0.1", Port = ((IPEndPoint)listener.LocalEndpoint).Port };

            // A blocking call that returns once the table has been read, while the stub writes on
            // its own task.
            Assert.True(ntrip.GetMountPointListRaw());
            Assert.Equal(new[] { "MP01" }, ntrip.SourceTable.Select(element => element.MountPoint));
            // Awaiting the stub surfaces any exception it threw.
            await caster;
            listener.Stop();
        }

        [Fact]
        public async Task WrongPasswordIsRefusedAndReported()
        {
            using var caster = new NtripCasterServer("MP01", "farmer", "secret", _rtcmFile);
            var received = 0;
            _client.OnReceivedRtcmMessageAsync = rtcm =>
            {
                // This counter must stay zero: a refused login delivers no messages.
                received++;
                return Task.CompletedTask;
            };
            StartClient(caster.Port, "guess");

            await DeviceTests.WaitUntil(() => _client.Status == GnssCorrectionClient.ConnectionStatus.AuthError);
            // Exactly one login attempt is refused.
            Assert.Equal(1, caster.RefusedLogins);
            Assert.Equal(0, received);
        }

        /// <summary>
        /// On the guidance screen's correction page, home's NTRIP stays chosen when the page opens;
        /// with the caster switched off, NTRIP v1 set to the caster's host, port, mount point, user
        /// and password, and the app as the client, the app connects for a professional account
        /// and brings the caster's RTCM to the device over Bluetooth; a wrong password is refused.
        /// </summary>
        [Fact]
        public void CasterSetUpOnTheCorrectionPageBringsItsCorrectionsToTheDevice()
        {
            const string address = "00:11:22:33:44:77";
            var navi = _app.GuidanceScreen();
            var service = _app.App.NaviService;
            var correction = service.NaviSettings.CurrentGnssCorrectionSetting;
            var gnss = service.NaviSettings.CurrentGnssSetting;
            // Snapshots every setting the test changes; the finally block restores it by tuple
            // assignment, so later tests in the collection see the original configuration.
            var before = (correction.DataSource, correction.Host, correction.Port, correction.Path, correction.UserName, correction.NtripPassword, correction.UseSharedMountPoint, correction.SharedMountPoint, gnss.GnssSource, gnss.BluetoothDeviceAddress, service.IsBluetoothAvailable);
            using var caster = new NtripCasterServer("MP01", "farmer", "secret", _rtcmFile) { RepeatInterval = TimeSpan.FromMinutes(1) };
            using var device = new GnssDeviceServer();
            // Pairing maps the Bluetooth address to the device server's port, so the service's
            // serial link ends at the stub.
            BluetoothAdapter.Pair(address, "GNSS receiver", device.Port);
            try
            {
                // The account is created as Standard and then given Professional functionality;
                // the test waits until the service reports that plan.
                _app.Server.AddAccount("page@field.example", "page-pass", "Standard").Functionality = "Professional";
                service.ConnectSession.SignIn("page@field.example", "page-pass");
                WaitUntil(() => service.AccountManager.MyPlan == PlanEnum.Professional);
                (correction.DataSource, gnss.GnssSource, gnss.BluetoothDeviceAddress, service.IsBluetoothAvailable) = (GnssCorrectionDataSourceEnum.Ntrip, GnssSourceEnum.Bluetooth, address, true);
                // The device is linked before the caster is set up, so that none of its RTCM is missed.
                WaitUntil(() => service.BluetoothSppService.IsConnected);
                // View actions run on the main thread through OnMain.
                void Tap(int id) => OnMain(() => navi.FindViewById(id).PerformClick());
                void Type(int id, string text) => OnMain(() => navi.FindViewById<EditText>(id).Text = text);

                Tap(Resource.Id.GuidanceFormButton1);
                Tap(Resource.Id.gnss_correction_icon);
                Assert.True(OnMain(() => navi.FindViewById<CompoundButton>(Resource.Id.gnss_correction_caster_switch).Checked));
                Tap(Resource.Id.gnss_correction_caster_switch);
                Tap(Resource.Id.gnss_correction_ntrip_client_type_device);
                Tap(Resource.Id.gnss_correction_other_type_tcp_raw);
                // Choosing the client on the device stops the app's own client while the caster
                // settings are typed in.
                WaitUntil(() => correction.DataSource == GnssCorrectionDataSourceEnum.TcpRawOnDevice);
                // The app's own client stays stopped while the caster is typed in.
                WaitUntil(() => service.GnssCorrectionClient == null);
                Tap(Resource.Id.gnss_correction_other_type_ntrip_v1);
                Type(Resource.Id.gnss_correction_host, "127.0.0.1");
                Type(Resource.Id.gnss_correction_port, caster.Port.ToString());
                Type(Resource.Id.gnss_correction_ntrip_path, "MP01");
                Type(Resource.Id.gnss_correction_ntrip_user, "farmer");
                Type(Resource.Id.gnss_correction_ntrip_password, "secret");
                Tap(Resource.Id.gnss_correction_ntrip_client_type_navi);
                WaitUntil(() => correction.DataSource == GnssCorrectionDataSourceEnum.NtripV1OnNaviApp);

                var rtcm = File.ReadAllBytes(_rtcmFile);
                // The device may receive more than one copy, so only the first file-length bytes
                // are compared.
                WaitUntil(() => device.ReceivedBytes.Length >= rtcm.Length);
                Assert.Equal(rtcm, device.ReceivedBytes.Take(rtcm.Length));
                Assert.Equal(GnssCorrectionClient.ConnectionStatus.Connected, service.GnssCorrectionClient.Status);

                var refused = caster.RefusedLogins;
                // Editing the password field alone makes the client reconnect, and the test waits
                // for a new refusal and the Unauthorized status.
                Type(Resource.Id.gnss_correction_ntrip_password, "guess");
                WaitUntil(() => service.GnssCorrectionClient?.Status == GnssCorrectionClient.ConnectionStatus.Unauthorized && caster.RefusedLogins > refused);
            }
            finally
            {
                // Inside finally, so a failed assertion still returns home, stops the client and
                // the serial link, restores the settings and unpairs the device.
                _app.Home();
                service.StopGnssCorrectionDataStreamClient();
                (correction.DataSource, correction.Host, correction.Port, correction.Path, correction.UserName, correction.NtripPassword, correction.UseSharedMountPoint, correction.SharedMountPoint, gnss.GnssSource, gnss.BluetoothDeviceAddress, service.IsBluetoothAvailable) = before;
                service.StopBluetoothSpp();
                BluetoothAdapter.Unpair(address);
            }
        }
    }
}
