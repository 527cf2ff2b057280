/*
 * Checks the path that device bytes take: frames in the AgriBus framing, some wrapping UBX or NMEA
 * traffic, are split by MessageDecoder into typed messages, AgriBusCore.HandleMessage stores them,
 * and AgriBusCore.Update filters and combines them into what the guidance reads. DeviceLink joins
 * a GnssDeviceServer over loopback TCP and pumps each read through the decoder on a background
 * task. The other tests build frames with GnssDeviceServer.Frame and feed them straight into a
 * decoder. Commands are matched to their acks through the device's AckMessageQueue by type and
 * address, with a timeout.
 */
using System.Net.Sockets;
using System.Text;
using Aid.AgriBusCore;
using Aid.Rtcm;
using MessageTypeEnum = Aid.AgriBusCore.MessageTypeEnum;
using Stubs.Servers;
using Xunit;

namespace AgriBusNavi.Tests
{
    /// <summary>
    /// The app's side of a device link over TCP, as the service joins it: every read goes into the
    /// device's decoder, each decoded message into HandleMessage, and a command is written and then
    /// waited for in the ack queue.
    /// </summary>
    internal sealed class DeviceLink : IDisposable
    {
        /// <summary>
        /// The socket is connected in the constructor, so a DeviceLink exists only once the server
        /// has accepted it.
        /// </summary>
        private readonly TcpClient _client = new TcpClient();
        private readonly NetworkStream _stream;
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        public AgriBusCore Device { get; } = new AgriBusCore();
        public List<string> Nmea { get; } = new List<string>();

        public DeviceLink(int port)
        {
            _client.Connect("127.0.0.1", port);
            _stream = _client.GetStream();
            // The read loop runs on the thread pool for the link's whole life; the constructor
            // does not wait for it.
            Task.Run(ReadAsync);
        }

        private async Task ReadAsync()
        {
            // Reads are at most 256 bytes, so a longer frame spans several reads, and the
            // decoder's buffer joins them.
            var buffer = new Memory<byte>(new byte[256]);
            try
            {
                while (!_stop.IsCancellationRequested)
                {
                    var length = await _stream.ReadAsync(buffer, _stop.Token);
                    // A zero-byte read means the server closed the connection, which ends the
                    // loop.
                    if (length == 0)
                    {
                        break;
                    }
                    Device.MessageDecoder.AppendByteArray(buffer.Span.Slice(0, length));
                    // One read can complete none, one or several frames, so the loop drains every
                    // complete message before reading again.
                    while (Device.MessageDecoder.GetNextMessage(out IBinaryMessage msg))
                    {
                        Device.HandleMessage(msg);
                        if (msg is Nmea0183Message nmea)
                        {
                            // The list is filled on the read task while a test reads it, hence the
                            // lock around the add.
                            lock (Nmea)
                            {
                                Nmea.Add(nmea.Message);
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        public async Task WriteAsync(IBinaryMessage message)
        {
            // Only the first RawDataLength bytes of BinaryData are sent, which is the frame
            // itself.
            await _stream.WriteAsync(message.BinaryData, 0, message.RawDataLength);
        }

        public async Task<bool> TrySendAsync(AgriBusMessage message, int millisecondsTimeout)
        {
            await WriteAsync(message);
            // A null ack means none matched within the timeout; together with any result other
            // than NoError, that makes the send report false.
            var ack = await Device.AckMessageQueue.WaitMatchedAsync(message, millisecondsTimeout);
            return ack?.Result == AckMessage.ResultEnum.NoError;
        }

        public void Dispose()
        {
            // Cancelling the token ends a pending ReadAsync with OperationCanceledException, which
            // the read loop swallows.
            _stop.Cancel();
            _client.Dispose();
        }
    }

    public class DeviceTests
    {
        internal static async Task WaitUntil(Func<bool> condition)
        {
            // Polls every 25 ms for at most 600 rounds, about 15 seconds, and then asserts the
            // condition once more, so a timeout fails the test.
            for (int i = 0; i < 600 && !condition(); i++)
            {
                await Task.Delay(25);
            }
            Assert.True(condition());
        }

        private static byte[] SteerStatusFrame()
        {
            var payload = new byte[14];
            payload[0] = (byte)AutoDriveSteerTypeEnum.None;
            payload[2] = (byte)AutoDriveConnectionStatusEnum.Connected;
            // 0x04E2 is 1250, which the test reads back as 12.5.
            payload[6] = 0xE2; // 12.50 degrees in hundredths, little-endian
            payload[7] = 0x04;
            return GnssDeviceServer.Frame((ushort)MessageTypeEnum.AutoDriveSteerStatus, (byte)MessageFunctionEnum.Value, (byte)AddressEnum.Navi, (byte)AddressEnum.AutoDrive, payload);
        }

        /// <summary>
        /// Builds a UBX frame: the two sync bytes, class, id, a little-endian length, the payload,
        /// and two checksum bytes; the frame is 8 bytes longer than the payload.
        /// </summary>
        private static byte[] Ubx(byte ubxClass, byte ubxId, byte[] payload)
        {
            var frame = new byte[8 + payload.Length];
            frame[0] = 0xB5;
            frame[1] = 0x62;
            frame[2] = ubxClass;
            frame[3] = ubxId;
            frame[4] = (byte)payload.Length;
            frame[5] = (byte)(payload.Length >> 8);
            Array.Copy(payload, 0, frame, 6, payload.Length);
            byte a = 0, b = 0;
            // The 8-bit Fletcher checksum runs from the class byte to the last payload byte,
            // leaving out the sync bytes and the checksum itself; each byte adds to a, and each
            // new a adds to b, both wrapping at 256.
            for (int i = 2; i < frame.Length - 2; i++)
            {
                a += frame[i];
                b += a;
            }
            frame[frame.Length - 2] = a;
            frame[frame.Length - 1] = b;
            return frame;
        }

        /// <summary>
        /// A NAV-SAT report with two satellites, of which the first is used in the solution.
        /// </summary>
        private static byte[] NavSatFrame()
        {
            // An 8-byte header followed by one 12-byte block per satellite, so the first block
            // starts at offset 8 and the second at 20.
            var navSat = new byte[8 + 2 * 12];
            navSat[5] = 2;
            navSat[8 + 1] = 5;
            navSat[8 + 2] = 40;
            navSat[8 + 8] = 0x08;
            navSat[20 + 1] = 7;
            navSat[20 + 2] = 30;
            // The UBX frame goes inside an AgriBus SerialData frame from Gnss1, which is how a
            // receiver's traffic reaches the app.
            return GnssDeviceServer.Frame((ushort)MessageTypeEnum.SerialData, (byte)MessageFunctionEnum.Value, (byte)AddressEnum.Navi, (byte)AddressEnum.Gnss1, Ubx(0x01, 0x35, navSat));
        }

        /// <summary>
        /// The assertions read this GGA sentence as 53° 21.6802' N = 53.36134, 6° 30.3372' W =
        /// -6.50562, fix quality 1 (single) and 8 satellites.
        /// </summary>
        private const string Gga = "$GPGGA,092750.000,5321.6802,N,00630.3372,W,1,8,1.03,61.7,M,55.2,M,,*76";

        [Fact]
        public async Task FramesUbxAndNmeaFedOverTcpReachTheTypedMessages()
        {
            using var server = new GnssDeviceServer();
            using var link = new DeviceLink(server.Port);
            await server.WaitConnectedAsync();

            var steer = SteerStatusFrame();
            // The stream is cut at odd places: the first 10 bytes end inside the steer frame, and
            // the rest is sent in two writes split at byte 40, so frames must be joined across
            // reads.
            var rest = steer.Skip(10).Concat(Encoding.ASCII.GetBytes(Gga + "\r\n")).Concat(NavSatFrame()).ToArray();
            server.Send(steer.Take(10).ToArray());
            await Task.Delay(100);
            // A frame cut after 10 bytes must not produce a message.
            Assert.False(link.Device.AutoDriveSteerStatus.Available);
            server.Send(rest.Take(40).ToArray());
            await Task.Delay(50);
            server.Send(rest.Skip(40).ToArray());

            // The NAV-SAT frame comes last in the stream, so once it is available every frame
            // before it has been handled.
            await WaitUntil(() => link.Device.Gnss1UbxNavSatMessage.Available);
            Assert.True(link.Device.AutoDriveSteerStatus.Available);
            Assert.Equal(AutoDriveConnectionStatusEnum.Connected, link.Device.AutoDriveSteerStatus.SteerConnectionStatus);
            Assert.Equal(12.5f, link.Device.AutoDriveSteerStatus.SteerAngle, 3);
            // Of the two satellites only the first is counted, and its ratio of 40 is the average.
            Assert.Equal(1, link.Device.Gnss1UbxNavSatMessage.AvailableSats);
            Assert.Equal((byte)40, link.Device.Gnss1UbxNavSatMessage.AverageCarrerToNoiseRatio);
            // The frame came from Gnss1, so the second receiver's report stays empty.
            Assert.False(link.Device.Gnss2UbxNavSatMessage.Available);
            Assert.Equal(new[] { Gga }, link.Nmea);
            var gnss = link.Device.Gnss1Properties;
            Assert.Equal(Aid.Navigation.GnssProperties.GnssStatusEnum.Single, gnss.GnssStatus);
            Assert.Equal(8, gnss.NumOfSats);
            Assert.True(gnss.PositionStatus.IsActive);
            Assert.Equal(53.36134, gnss.LatLonPoint.Lat, 4);
            Assert.Equal(-6.50562, gnss.LatLonPoint.Lon, 4);

            // What the service hands the guidance after each Update: the reference point, 1.5 m
            // behind the antenna on a vehicle heading north.
            link.Device.GnssAntennaPosFromRefPoint = new Aid.Geometry.Vector3(0, 1.5, 0);
            // Update copies the latest GNSS fix into CalculatedGnssProperties; UpdateMobileStatus
            // then moves the position from the antenna to the reference point.
            link.Device.Update(100);
            Assert.Equal(8, link.Device.CalculatedGnssProperties.NumOfSats);
            var mobile = new Aid.Navigation.MobileStatus();
            link.Device.UpdateMobileStatus(mobile, Aid.Geometry.Vector3.Zero);
            Assert.True(mobile.IsActive);
            Assert.Equal(Aid.Navigation.GnssProperties.GnssStatusEnum.Single, mobile.GnssStatus);
            // Heading north, an antenna 1.5 m ahead of the reference point puts that point 1.5 m
            // lower in Y and at the same X.
            Assert.Equal(gnss.UtmPoint.Y - 1.5, mobile.Position.Y, 6);
            Assert.Equal(gnss.UtmPoint.X, mobile.Position.X, 6);
        }

        [Fact]
        public async Task CommandWaitsForItsAckAndOneWithoutAckTimesOut()
        {
            using var server = new GnssDeviceServer();
            // The server does not ack GPlusReset, so that send can only time out.
            server.UnansweredMessageTypes.Add((ushort)MessageTypeEnum.GPlusReset);
            using var link = new DeviceLink(server.Port);
            await server.WaitConnectedAsync();

            Assert.True(await link.TrySendAsync(new CommandMessage(MessageTypeEnum.GPlusStartup), 5000));

            var started = DateTime.UtcNow;
            Assert.False(await link.TrySendAsync(new CommandMessage(MessageTypeEnum.GPlusReset), 300));
            // The wait must last about the whole 300 ms timeout; 280 leaves a margin for timer
            // granularity.
            Assert.True(DateTime.UtcNow - started >= TimeSpan.FromMilliseconds(280));
            // The server records each command it receives, in order, whether or not it answers it.
            Assert.Equal(new[] { (ushort)MessageTypeEnum.GPlusStartup, (ushort)MessageTypeEnum.GPlusReset }, server.ReceivedMessageTypes);
        }

        [Fact]
        public void ImuValuesAreLowPassFilteredInTheVehicleAxesByUpdate()
        {
            var device = new AgriBusCore();
            var payload = new byte[ImuDataNewMessage.ImuMessagePayloadLength];
            // The offsets 8, 12 and 20 are where the parse reads the yaw rate, accel X and accel
            // Z; the other fields stay zero.
            BitConverter.GetBytes(2f).CopyTo(payload, 8);     // yaw rate
            BitConverter.GetBytes(0.5f).CopyTo(payload, 12);  // accel X
            BitConverter.GetBytes(0.866f).CopyTo(payload, 20); // accel Z
            var frame = GnssDeviceServer.Frame((ushort)MessageTypeEnum.ImuDataNew, (byte)MessageFunctionEnum.Value, (byte)AddressEnum.Navi, (byte)AddressEnum.Imu, payload);
            device.MessageDecoder.AppendByteArray(frame, 0, frame.Length);
            Assert.True(device.MessageDecoder.GetNextMessage(out IBinaryMessage msg));
            device.HandleMessage(msg);

            // 100 ms against a 250 ms time constant moves the filter 0.4 of the way.
            device.Update(100);
            // The filter starts at zero, so 0.4 of the step gives 0.5 × 0.4 = 0.2 for accel X and
            // 2 × 0.4 = 0.8 for the yaw rate.
            Assert.Equal(0.2, device.ImuAccel.X, 6);
            Assert.Equal(0.8, device.ImuGyroLowPass.Z, 6);
            // The asserts expect the 1000 ms step to bring the filtered values all the way to the
            // input, 2.0 to six places.
            device.Update(1000);
            // Accel X 0.5 against Z 0.866 is a tilt of 30 degrees, which the device reports as a
            // roll of -30.
            Assert.Equal(-30.0, device.ImuRoll, 1);
            Assert.Equal(2.0, device.ImuGyroLowPass.Z, 6);

            // Mounted on the ceiling, the X axis turns round.
            device.MountingFace = Aid.AgriBusNavi.ImuMountingFaceEnum.Ceiling;
            // The ceiling mounting flips the X axis, so the same 0.5 input settles at -0.5.
            device.Update(1000);
            Assert.Equal(-0.5, device.ImuAccel.X, 3);
        }

        [Fact]
        public void FirmwareVersionOfEachControllerIsKeptComparedAndForgotten()
        {
            var device = new AgriBusCore();
            // The frame comes from MCU2, and the asserts show that this address fills the NXP
            // version and leaves the ESP one unset.
            var frame = GnssDeviceServer.Frame((ushort)MessageTypeEnum.DeviceFwVersion, (byte)MessageFunctionEnum.Value, (byte)AddressEnum.Navi, (byte)AddressEnum.MCU2, new byte[] { 2, 5, 0, 1, 1, 0, 0, 0 });
            device.MessageDecoder.AppendByteArray(frame, 0, frame.Length);
            Assert.True(device.MessageDecoder.GetNextMessage(out IBinaryMessage msg));
            device.HandleMessage(msg);

            Assert.False(device.FwVersionEsp.Available);
            Assert.True(device.FwVersionNxp.Available);
            // The first four payload bytes are the four parts of the version, packed high to low:
            // 2, 5, 0, 1 gives 0x02050001.
            Assert.Equal(0x02050001u, device.FwVersionNxp.FirmwareVersionValue);
            Assert.Equal("2.5.0.1", device.FwVersionNxp.FirmwareVersionString);
            Assert.True(device.FwVersionNxp.CheckVersionGreaterOrEqual(2, 5, 0, 1));
            // The parts are compared as numbers, not as text, so 2.5 is below 2.10.
            Assert.False(device.FwVersionNxp.CheckVersionGreaterOrEqual(2, 10, 0, 0));
            Assert.True(device.FwVersionNxp.CheckVersionLessThan(3, 0, 0, 0));

            device.FwVersionNxp.Reset();
            Assert.False(device.FwVersionNxp.Available);
            // A forgotten version compares as lower than 2.5.0.0.
            Assert.True(device.FwVersionNxp.CheckVersionLessThan(2, 5, 0, 0));
        }

        [Fact]
        public void AntennaHeadingAgainstTheCourseGivesTheDirectionAndTheCourseTurnsTheShortWay()
        {
            var device = new AgriBusCore();
            var source = device.GnssPropertiesSource;
            // The offset adds 5 degrees of yaw, so the antenna heading of 175 becomes 180, as the
            // next asserts check.
            device.GnssAntennaAttitudeOffset = new Aid.Geometry.Attitude(0, 0, 5);
            source.MultiAntennaHeading = 175f;
            source.SingleAntennaHeading = 0f;
            device.Update(100);
            // A corrected antenna heading of 180 against a course of 0 means the vehicle moves
            // backward.
            Assert.Equal(Aid.Navigation.MobileStatus.DirectionEnum.Backward, device.Direction);
            Assert.Equal(180f, device.CalculatedGnssProperties.MultiAntennaHeading.Value, 3);
            source.SingleAntennaHeading = 90f;
            device.Update(100);
            // With the course at 90 and the heading at 180, the motion is to the right.
            Assert.Equal(Aid.Navigation.MobileStatus.DirectionEnum.Right, device.Direction);

            // 100 ms against a 1 s time constant closes a tenth of the turn from 0 to -20 degrees.
            var other = new AgriBusCore();
            other.GnssPropertiesSource.SingleAntennaHeading = 340f;
            other.Update(100);
            // 340 degrees is reached from 0 the short way, as -20, not as +340, so the first step
            // is -2 and the motion stays forward.
            Assert.Equal(-2f, other.CalculatedGnssProperties.SingleAntennaHeading.Value, 3);
            Assert.Equal(Aid.Navigation.MobileStatus.DirectionEnum.Forward, other.Direction);
        }

        [Fact]
        public void PollForSatellitesIsAUbxPollFrameToTheReceiver()
        {
            // The poll is addressed to Gnss2, which the decoded frame's destination must show.
            var poll = new UbxPollingMessage(UbloxMessage.UbxNAV.Sat, AddressEnum.Gnss2);
            var decoder = new MessageDecoder();
            decoder.AppendByteArray(poll.BinaryData, 0, poll.RawDataLength);
            Assert.True(decoder.GetNextMessage(out IBinaryMessage msg));
            var frame = (AgriBusMessage)msg;
            Assert.Equal(MessageTypeEnum.SerialData, frame.MessageType);
            Assert.Equal(AddressEnum.Gnss2, frame.DestinationAddress);
            // The UBX frame sits in the payload; skipping its two sync bytes leaves class 0x01, id
            // 0x35 and a zero length, a poll with no payload.
            Assert.True(UbloxMessage.Validate(frame.BinaryData, AgriBusMessage.PayloadStartIndex, frame.PayloadLength));
            Assert.Equal(new byte[] { 0x01, 0x35, 0, 0 }, frame.BinaryData.Skip(AgriBusMessage.PayloadStartIndex + 2).Take(4));
        }

        [Fact]
        public void SteerSwitchPressIsReportedOnceUntilReleased()
        {
            var device = new AgriBusCore();
            // Byte 11 of the steer status payload carries the switch; each call decodes and
            // handles one whole frame.
            void Status(byte autoDriveSwitch)
            {
                var payload = new byte[14];
                payload[11] = autoDriveSwitch;
                var frame = GnssDeviceServer.Frame((ushort)MessageTypeEnum.AutoDriveSteerStatus, (byte)MessageFunctionEnum.Value, (byte)AddressEnum.Navi, (byte)AddressEnum.AutoDrive, payload);
                device.MessageDecoder.AppendByteArray(frame, 0, frame.Length);
                device.MessageDecoder.GetNextMessage(out IBinaryMessage msg);
                device.HandleMessage(msg);
            }
            Status(0);
            Assert.False(device.AutoDriveSteerSwitchMessage.IsSwitchON);
            Status(1);
            Assert.True(device.AutoDriveSteerSwitchMessage.IsSwitchON);
            // The reader clears the flag once it has taken the press; a status still showing the
            // switch down must not set it again.
            device.AutoDriveSteerSwitchMessage.IsSwitchON = false;
            Status(1);
            Assert.False(device.AutoDriveSteerSwitchMessage.IsSwitchON);
            Status(0);
            // A release followed by a new press is reported again.
            Status(1);
            Assert.True(device.AutoDriveSteerSwitchMessage.IsSwitchON);
        }

        [Fact]
        public async Task AckAnswersOnlyItsOwnTypeFromTheAddressTheCommandWentTo()
        {
            var device = new AgriBusCore();
            void Ack(MessageTypeEnum type, AddressEnum source)
            {
                // Each frame is an ack of the given type from the given source address, with a
                // two-byte zero payload.
                var frame = GnssDeviceServer.Frame((ushort)type, (byte)MessageFunctionEnum.Ack, (byte)AddressEnum.Navi, (byte)source, new byte[] { 0, 0 });
                device.MessageDecoder.AppendByteArray(frame, 0, frame.Length);
                device.MessageDecoder.GetNextMessage(out IBinaryMessage msg);
                device.HandleMessage(msg);
            }
            Ack(MessageTypeEnum.GPlusStartup, AddressEnum.GPlus);
            // An ack of the right type but from the wrong address does not answer the command sent
            // to GPlus, yet it stays in the queue.
            Ack(MessageTypeEnum.GPlusReset, AddressEnum.MCU1);

            var reset = new CommandMessage(MessageTypeEnum.GPlusReset);
            // The GPlusStartup ack is of a different type and the MCU1 ack of a different address,
            // so nothing matches and the wait ends empty after 50 ms.
            Assert.Null(await device.AckMessageQueue.WaitMatchedAsync(reset, 50));
            Ack(MessageTypeEnum.GPlusReset, AddressEnum.GPlus);
            Assert.NotNull(await device.AckMessageQueue.WaitMatchedAsync(reset, 50));
            // A broadcast is answered from any address; each ack is taken once.
            var broadcast = new CommandMessage(MessageTypeEnum.GPlusReset, AddressEnum.Broadcast, AddressEnum.Navi);
            // The GPlus reset ack was taken by the wait above, so the broadcast takes the MCU1
            // reset ack, and after that none is left.
            Assert.NotNull(await device.AckMessageQueue.WaitMatchedAsync(broadcast, 50));
            Assert.Null(await device.AckMessageQueue.WaitMatchedAsync(broadcast, 50));
        }

        [Fact]
        public void BrokenFrameIsDroppedAndTheFrameInsideItIsStillRead()
        {
            var decoder = new MessageDecoder();
            var steer = SteerStatusFrame();
            var broken = SteerStatusFrame();
            // Flipping the last byte breaks the frame's check while keeping its start and length.
            broken[broken.Length - 1] ^= 0xff;
            // Noise, a frame cut short by the start of a sentence, then a frame with a bad CRC that
            // holds a whole valid frame after its first bytes.
            var stream = new byte[] { 0x00, 0x13 }
                .Concat(steer.Take(5)).Concat(Encoding.ASCII.GetBytes(Gga + "\r\n"))
                .Concat(broken.Take(3)).Concat(steer).Concat(broken.Skip(3)).ToArray();
            decoder.AppendByteArray(stream, 0, stream.Length);

            var kinds = new List<Type>();
            while (decoder.GetNextMessage(out IBinaryMessage msg))
            {
                kinds.Add(msg.GetType());
            }
            // The bytes before the sentence, the five-byte stub and the broken frame are skipped,
            // and the decoder picks up the sentence and the whole frame nested in the broken one.
            Assert.Equal(1, kinds.Count(k => typeof(Nmea0183Message).IsAssignableFrom(k)));
            Assert.Equal(1, kinds.Count(k => typeof(AgriBusMessage).IsAssignableFrom(k)));
        }

        [Fact]
        public void StrayBytesClaimingAFrameLongerThanAnyDoNotHoldBackTheFramesAfterThem()
        {
            var decoder = new MessageDecoder();
            // A preamble whose length bytes would make a frame of 30,015 bytes.
            var stream = new byte[] { 0xAD, 0x30, 0x75 }.Concat(SteerStatusFrame()).Concat(NavSatFrame()).ToArray();
            // The decoder must give up on a length it can never fill and resync on the frames that
            // follow, instead of waiting for 30,015 bytes.
            decoder.AppendByteArray(stream, 0, stream.Length);

            var types = new List<MessageTypeEnum>();
            while (decoder.GetNextMessage(out IBinaryMessage msg))
            {
                types.Add(((AgriBusMessage)msg).MessageType);
            }
            // Both frames come through, in stream order.
            Assert.Equal(new[] { MessageTypeEnum.AutoDriveSteerStatus, MessageTypeEnum.SerialData }, types);
        }
    }
}
