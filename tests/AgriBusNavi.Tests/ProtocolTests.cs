/*
 * Builds AgriBus frames, u-blox frames and NMEA sentences byte by byte and checks what the library
 * does with them. Messages must parse the frames into the expected values, refuse frames with a
 * wrong CRC, length or checksum, and build command frames that parse back. Frame and Ubx assemble
 * the bytes, and Payload places fields at fixed offsets in a zeroed payload. Parse and Send run
 * the bytes through AgriBusMessage.CreateFrom and then OverWriteWith. BinaryData offsets count
 * from the frame start, so payload offset n is frame byte 12 + n.
 */
using System;
using System.Linq;
using System.Text;
using Aid.AgriBusCore;
using Aid.AgriBusNavi;
using Aid.Rtcm;
using MessageTypeEnum = Aid.AgriBusCore.MessageTypeEnum;
using Xunit;

namespace AgriBusNavi.Tests
{
    // AgriBusMessage.CreateFrom hands out one shared message, so the frame tests run one at a time.
    [Collection("AgriBusMessage")]
    public class ProtocolTests
    {
        /// <summary>
        /// A frame as a device sends it: 0xAD, payload length, type, function, addresses, time stamp,
        /// payload and the CRC-24Q of all before it, high byte first.
        /// </summary>
        static byte[] Frame(MessageTypeEnum type, byte[] payload)
        {
            // Twelve header bytes, the payload and three CRC bytes, so an 8-byte payload gives a
            // 23-byte frame; header bytes 6 to 11 stay zero.
            var frame = new byte[12 + payload.Length + 3];
            frame[0] = 0xAD;
            // Length and type are written low byte first, unlike the CRC at the end.
            frame[1] = (byte)payload.Length;
            frame[2] = (byte)(payload.Length >> 8);
            frame[3] = (byte)(ushort)type;
            frame[4] = (byte)((ushort)type >> 8);
            frame[5] = (byte)MessageFunctionEnum.Value;
            payload.CopyTo(frame, 12);
            // The CRC covers the header and the payload, every byte but the last three, so
            // flipping any of them breaks the check.
            var crc = Crc24.CalcFrom(frame, 12 + payload.Length);
            frame[^3] = (byte)(crc >> 16);
            frame[^2] = (byte)(crc >> 8);
            frame[^1] = (byte)crc;
            return frame;
        }

        /// <summary>
        /// The frame handed on from a receive buffer of the largest frame size, as a device reader holds it.
        /// </summary>
        static T Parse<T>(T message, MessageTypeEnum type, byte[] payload) where T : AgriBusMessage
        {
            var frame = Frame(type, payload);
            // Passing frame.Length rather than the buffer size is what marks where the frame ends
            // inside the zero-filled buffer.
            var buffer = new byte[AgriBusMessage.MaxBinaryDataSize];
            frame.CopyTo(buffer, 0);
            // The generic message from CreateFrom goes to the typed message's OverWriteWith, and
            // the caller's own object is returned so its typed properties can be asserted.
            message.OverWriteWith(AgriBusMessage.CreateFrom(buffer, frame.Length));
            return message;
        }

        /// <summary>
        /// A u-blox frame: sync bytes, class, id, length, payload and the 8-bit Fletcher checksum from class on.
        /// </summary>
        static byte[] Ubx(byte messageClass, byte id, byte[] payload)
        {
            // Six header bytes (two sync, class, id and a little-endian length), the payload and
            // two checksum bytes.
            var frame = new byte[6 + payload.Length + 2];
            frame[0] = 0xB5;
            frame[1] = 0x62;
            frame[2] = messageClass;
            frame[3] = id;
            frame[4] = (byte)payload.Length;
            frame[5] = (byte)(payload.Length >> 8);
            payload.CopyTo(frame, 6);
            byte a = 0, b = 0;
            // The checksum runs over class, id, length and payload, skipping the sync bytes and
            // itself; byte additions wrap modulo 256, so no masking is needed.
            for (var i = 2; i < frame.Length - 2; i++)
            {
                a += frame[i];
                b += a;
            }
            frame[^2] = a;
            frame[^1] = b;
            return frame;
        }

        /// <summary>
        /// Returns a zero-filled payload of the given length with each field copied in at its
        /// index; a later field overwrites an earlier one where they overlap, and a field running
        /// past the end throws.
        /// </summary>
        static byte[] Payload(int length, params (int Index, byte[] Data)[] fields)
        {
            var payload = new byte[length];
            foreach (var field in fields)
            {
                field.Data.CopyTo(payload, field.Index);
            }
            return payload;
        }

        /// <summary>
        /// Used for fixed-width text fields, so the bytes after the string remain zero.
        /// </summary>
        static byte[] Ascii(string s) => Encoding.ASCII.GetBytes(s);

        [Fact]
        public void StatusFramesParseIntoTheirMessages()
        {
            // Curvature is written as 32128 plus 4 and expected as 1.0, and the angle as -1234,
            // expected as -12.34; BitConverter writes in the machine's byte order, little-endian
            // on common hardware.
            var autoDrive = Parse(new AutoDriveSteerStatusMessage(), MessageTypeEnum.AutoDriveSteerStatus,
                Payload(14, (4, BitConverter.GetBytes((ushort)(32128 + 4))), (6, BitConverter.GetBytes((short)-1234))));
            Assert.Equal(-12.34f, autoDrive.SteerAngle, 3);
            Assert.Equal(1.0f, autoDrive.Curvature);

            // Values of 1000 at offset 2 and 990 at offset 8 are expected to read as an angle of
            // -2.0.
            var hxgn = Parse(new HxgnSteerStatusMessage(), MessageTypeEnum.HxgnSteerStatus,
                Payload(22, (2, BitConverter.GetBytes((ushort)1000)), (8, BitConverter.GetBytes((ushort)990))));
            Assert.Equal(-2.0f, hxgn.CurrentSteeringAndle, 3);

            // Two 32-bit values, 1100 at offset 2 and 1000 at offset 6, are expected to give 0.24.
            var keya = Parse(new KeyaSteerStatusMessage(), MessageTypeEnum.KeyaSteerStatus,
                Payload(48, (2, BitConverter.GetBytes(1100)), (6, BitConverter.GetBytes(1000))));
            Assert.Equal(0.24, keya.CurrentSteeringAndle, 6);

            // The MAM status arrives in a CanData frame, and its angle bytes at offset 10 are high
            // byte first, so 0xFF 0x9C is the 16-bit two's complement -100.
            var mam = Parse(new MamSteerStatusMessage(MessageFunctionEnum.Value, AddressEnum.Navi, AddressEnum.Can1), MessageTypeEnum.CanData,
                Payload(14, (0, new byte[] { 8, 1 }), (10, new byte[] { 0xFF, 0x9C })));
            Assert.Equal(-100, mam.SteerAngle);

            // 0x21 sets bits 0 and 5 of the byte at offset 4, and both Control and SettingsEnabled
            // are expected true.
            var motor = Parse(new AutoSteerMotorStatusMessage(), MessageTypeEnum.AutoSteerMotorStatus,
                Payload(16, (0, BitConverter.GetBytes((short)-300)), (4, new byte[] { 0x21 })));
            Assert.Equal(-300, motor.SteeringWheelAngle);
            Assert.True(motor.Control && motor.SettingsEnabled);

            // In a 384-byte payload: bytes 1 and 2, the mountpoint from offset 3, the host from
            // 104 and the port from 360; the expected status is ReceivingData.
            var ntrip = Parse(new NtripClientStatusMessage(), MessageTypeEnum.NtripClientStatus,
                Payload(384, (1, new byte[] { 1, 2 }), (3, Ascii("MP1")), (104, Ascii("caster.example")), (360, BitConverter.GetBytes((ushort)2101))));
            Assert.Equal(NtripClientStatusMessage.ConnectionStatusEnum.ReceivingData, ntrip.ConnectionStatus);
            Assert.Equal(("MP1", "caster.example", (ushort)2101), (ntrip.Mountpoint, ntrip.Host, ntrip.Port));

            // With bytes 1 to 8, the major version comes from the first, the firmware revision
            // from the fourth and the boot revision from the last.
            var version = Parse(new FwVersionMessage(), MessageTypeEnum.DeviceFwVersion, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
            Assert.Equal((1, 4, 8), (version.FwVerMajor, version.FwVerRevision, version.BootVerRevision));

            // The mode is the first payload byte.
            Assert.Equal(3, Parse(new RtkModeMessage(), MessageTypeEnum.DeviceRtkMode, Payload(8, (0, new byte[] { 3 }))).Mode);

            // Two version strings are placed, at 17 and at 29, and FirmwareVersion is expected to
            // come from the one at 29.
            var info = Parse(new GPlusDeviceInfoValueMessage(), MessageTypeEnum.GPlusDeviceInfo,
                Payload(71, (0, Ascii("SN000000000000001")), (17, Ascii("1.0.0")), (29, Ascii("2.3.4")), (41, Ascii("440100000000001"))));
            Assert.Equal(("SN000000000000001", "2.3.4", "440100000000001"), (info.SerialNumber, info.FirmwareVersion, info.Imsi));

            // Channel count 2 is at offset 0, and the second channel's state 1 is at offset 8 with
            // its low total time 500 at offset 10.
            var digitalIn = Parse(new DigitalInDataMessage(), MessageTypeEnum.DigitalInData,
                Payload(50, (0, new byte[] { 2 }), (8, new byte[] { 1, 0 }), (10, BitConverter.GetBytes((ushort)500))));
            Assert.Equal((2, (byte)1, (ushort)500), (digitalIn.NumOfChannels, digitalIn.Data[1].State, digitalIn.Data[1].LowTotalTime));

            // Wheel-based speed is read from offset 8 and PTO speed from offset 20, with no
            // scaling expected.
            var sar = Parse(new SarInfoMessage(), MessageTypeEnum.SarInfo,
                Payload(81, (8, BitConverter.GetBytes((ushort)1234)), (20, BitConverter.GetBytes((ushort)540))));
            Assert.Equal((1234, 540), (sar.WheelBasedSpeed, sar.PtoSpeed));

            // A one-byte payload of 6 maps to Complete.
            Assert.Equal(FWUpdateStatusMessage.StatusEnum.Complete,
                Parse(new FWUpdateStatusMessage(), MessageTypeEnum.FWUpdateStatus, new byte[] { 6 }).Status);

            // Bytes 1, 7, -80 and 1 are expected to give Online and Good; -80 goes in through
            // unchecked as 0xB0.
            var modem = Parse(new ModemStatusMessage(), MessageTypeEnum.ModemStatus, Payload(32, (0, new byte[] { 1, 7, unchecked((byte)-80), 1 })));
            Assert.Equal((ModemStatusMessage.NetworkStatus.Online, ModemStatusMessage.SignalStrength.Good), (modem.Network, modem.Signal));

            // Gyro Y is written as 2.5 and expected as -2.5, so its sign is flipped on reading;
            // accel Z is taken from offset 20.
            var imu = Parse(new ImuDataMessage(), MessageTypeEnum.ImuData,
                Payload(52, (0, BitConverter.GetBytes(1.5f)), (4, BitConverter.GetBytes(2.5f)), (20, BitConverter.GetBytes(9.75f))));
            Assert.Equal((1.5, -2.5, 9.75), (imu.Gyro.X, imu.Gyro.Y, imu.Accel.Z));

            // The layout matches the MAM frame: length 8 and an extended flag of 1 in the first
            // two bytes, then the 32-bit CAN id from offset 2.
            var can = Parse(new CanDataMessage(), MessageTypeEnum.CanData, Payload(14, (0, new byte[] { 8, 1 }), (2, BitConverter.GetBytes(0x18FEF100u))));
            Assert.Equal((0x18FEF100u, true, 8), (can.CanId, can.IsExtendedId, can.CanDataLength));
        }

        [Fact]
        public void FramesWithBadCrcOrLengthAreRefused()
        {
            // An 8-byte payload makes a 23-byte frame. A length one byte short fails, and so does
            // 14, which is below the 15 bytes of header and CRC alone.
            var frame = Frame(MessageTypeEnum.DeviceRtkMode, new byte[8]);
            Assert.NotNull(AgriBusMessage.CreateFrom(frame, frame.Length));
            Assert.Null(AgriBusMessage.CreateFrom(frame, frame.Length - 1));
            Assert.Null(AgriBusMessage.CreateFrom(frame, 14));
            // Byte 13 is the second payload byte, and flipping one bit there leaves the stored CRC
            // stale.
            frame[13] ^= 0x01;
            Assert.Null(AgriBusMessage.CreateFrom(frame, frame.Length));
            // A frame of the right type but another payload length is not taken by the message.
            Assert.Throws<ArgumentException>(() => Parse(new AutoDriveSteerStatusMessage(), MessageTypeEnum.AutoDriveSteerStatus, new byte[13]));
        }

        /// <summary>
        /// What the device gets: the BinaryData bytes up to RawDataLength, checked as a received frame.
        /// </summary>
        static AgriBusMessage Send(AgriBusMessage message)
        {
            // UpdateBinaryData must run first so that BinaryData holds the current property values
            // and CRC before it is sliced; RawDataLength marks where the frame ends within it.
            message.UpdateBinaryData();
            var sent = message.BinaryData.Take(message.RawDataLength).ToArray();
            // A null here means the built frame failed its own length or CRC check.
            var received = AgriBusMessage.CreateFrom(sent, sent.Length);
            Assert.NotNull(received);
            Assert.Equal(message.MessageType, received.MessageType);
            return received;
        }

        [Fact]
        public void CommandFramesAreBuiltWhole()
        {
            // -12.34 is expected as -1234 at frame byte 18 (payload offset 6), and the command bit
            // at byte 15.
            var steer = new AutoDriveSteerCommandMessage { SteerAngle = -12.34f, AutoDriveSystemCommandBit = AutoDriveSystemCommandBitEnum.ResetDriveError };
            var sent = Send(steer);
            Assert.Equal(-1234, BitConverter.ToInt16(sent.BinaryData, 18));
            Assert.Equal((byte)AutoDriveSystemCommandBitEnum.ResetDriveError, sent.BinaryData[15]);
            // Once the frame is built, the command bit on the message reads None again, so the
            // reset is carried by this frame and cleared on the message.
            Assert.Equal(AutoDriveSystemCommandBitEnum.None, steer.AutoDriveSystemCommandBit);

            // These lines only check that each command builds a frame that passes CreateFrom with
            // its own type.
            Send(new AutoDriveSpeedAndDirectionCommandMessage { Speed = 1.5f, Direction = AutoDriveDirectionEnum.Forward });
            Send(new AutoDriveHitchAndPtoCommandMessage { RearHitchAvailable = true, RearHitchPosition = 50 });
            Send(new AutoSteerMotorCommandMessage { SteeringWheelAngle = -300, Control = true });
            Send(new AutoSteerMotorSettingsCommandMessage());
            Send(new HxgnSteerSettingsCommandMessage { EncoderCenterPosition = 990 });
            Send(new KeyaSteerSettingsCommandMessage { EncoderRawCountCenter = 1000 });
            Send(new HxgnOverrideGainMessage(100));
            Send(new HxgnClearAlarmsMessage());
            Send(new MamRobotCommandMessage(MessageFunctionEnum.Command, AddressEnum.Mam, AddressEnum.Navi));
            Send(new MamSteerCommandMessage(MessageFunctionEnum.Command, AddressEnum.Mam, AddressEnum.Navi) { SteeringAngle = -100 });
            // The GNSS mode sits in the second payload byte, frame byte 13.
            Assert.Equal((byte)GPlusGnssModeCommandMessage.GnssModeEnum.GPlusMBL,
                Send(new GPlusGnssModeCommandMessage { GnssMode = GPlusGnssModeCommandMessage.GnssModeEnum.GPlusMBL }).BinaryData[13]);
            var mounting = Send(new GPlusMountingInfoMessage
            {
                MountingFace = ImuMountingFaceEnum.Front, DeviceFace = ImuDeviceFaceEnum.DfNz,
                MountingAttitude = new Aid.Geometry.Attitude(1, 2, 3), GnssAntennaPosFromRefPoint = new Aid.Geometry.Vector3(0.5, 0, 2.5),
            });
            // Mounting face and device face are each expected as 3 in the first two payload bytes.
            // The doubles at 30 and 54 are the attitude's third value and the antenna's Z,
            // consistent with attitude then antenna position as doubles from byte 14.
            Assert.Equal((3, 3, 3.0, 2.5), (mounting.BinaryData[12], mounting.BinaryData[13], BitConverter.ToDouble(mounting.BinaryData, 30), BitConverter.ToDouble(mounting.BinaryData, 54)));
            var matrix = Send(new GPlusImuConversionMatrixMessage { Matrix = new Aid.Geometry.Matrix3(1, 2, 3, 4, 5, 6, 7, 8, 9), GyroDrift = new Aid.Geometry.Attitude(0.25, 0, 0) });
            // Matrix elements 2 and 9 land at bytes 18 and 46, consistent with nine floats from
            // byte 14 in constructor order; the gyro drift's first value is at 62.
            Assert.Equal((2f, 9f, 0.25f), (BitConverter.ToSingle(matrix.BinaryData, 18), BitConverter.ToSingle(matrix.BinaryData, 46), BitConverter.ToSingle(matrix.BinaryData, 62)));
            Send(new DeviceAuthenticationMessage());
            Send(new RequestMessage(MessageTypeEnum.DeviceFwVersion));
            Send(new CommandMessage(MessageTypeEnum.DeviceRtkMode));
            Send(new FWUpdateCommandMessage { FileSize = 1024 });
            Send(new FWUpdateDataMessage { SequenceNumber = 1 });
        }

        [Fact]
        public void CommandFramesParseBackToTheSameValues()
        {
            // The settings are built with the Command function and read into a message made with
            // Value, so one field layout must serve both.
            var settings = new GnssCorrectionSettingsMessage(MessageFunctionEnum.Command)
            {
                DataSource = GnssCorrectionDataSourceEnum.Ntrip, Host = "caster.example", Port = 2101, Path = "MP1",
                UserName = "user", Password = "pass", SendGga = true, EGCast = true,
            };
            var read = new GnssCorrectionSettingsMessage(MessageFunctionEnum.Value);
            read.OverWriteWith(Send(settings));
            Assert.Equal((GnssCorrectionDataSourceEnum.Ntrip, "caster.example", (ushort)2101, "MP1", "user", "pass", true, true),
                (read.DataSource, read.Host, read.Port, read.Path, read.UserName, read.Password, read.SendGga, read.EGCast));

            var ack = new AckMessage();
            // The result code must survive a build and a parse.
            ack.OverWriteWith(Send(new AckMessage { Result = AckMessage.ResultEnum.DataError }));
            Assert.Equal(AckMessage.ResultEnum.DataError, ack.Result);
        }
   
        [Fact]
        public void UbloxReportsInSerialDataFramesAreDecoded()
        {
            // Three 12-byte satellite blocks follow an 8-byte header whose byte 5 holds the count.
            var sat = Parse(new UbxNavSatMessage(), MessageTypeEnum.SerialData, Ubx(0x01, 0x35, Payload(8 + 3 * 12,
                (5, new byte[] { 3 }),
                (8, new byte[] { 0, 5, 40, 0xF6, 90, 0, 0, 0, 0x08, 0, 0, 0 }),
                (20, new byte[] { 2, 7, 41, 30, 0, 1, 0, 0, 0x08, 0, 0, 0 }),
                (32, new byte[] { 0, 9, 20, 10, 0, 0, 0, 0, 0x00, 0, 0, 0 }))));
            // The first two blocks carry 0x08 in their ninth byte and the third carries 0. From
            // C/N0 values of 40, 41 and 20, the test expects two available satellites and an
            // average of 40.
            Assert.Equal((2, (byte?)40), (sat.AvailableSats, sat.AverageCarrerToNoiseRatio));
            // Elevation byte 0xF6 is the signed value -10, and azimuth 90 is read from the two
            // bytes after it.
            Assert.Equal((5, -10, 90), (sat.SatInfo[0].SatelliteId, sat.SatInfo[0].Elevation, sat.SatInfo[0].Azimuth));
            // Only three blocks were sent, so the fourth entry is expected to be invalid.
            Assert.False(sat.SatInfo[3].IsValid);

            // 0x83 at offset 21 and 14 at offset 23 give the fixed status and the satellite count.
            var pvt = Parse(new UbxNavPvtMessage(), MessageTypeEnum.SerialData, Ubx(0x01, 0x07, Payload(92,
                (21, new byte[] { 0x83, 0, 14 }), (48, BitConverter.GetBytes(1500)), (56, BitConverter.GetBytes(200)),
                (60, BitConverter.GetBytes(1510)), (64, BitConverter.GetBytes(9000000)), (76, BitConverter.GetBytes((ushort)125)))));
            // Ground speed 1510 reads as 1.51 and 125 at offset 76 as 1.25, while a raw heading of
            // 9000000 is expected as -90.
            Assert.Equal(((int)GnssMblStatusEnum.Fixed, 14, -90f, 1.51f, 1.25f), (pvt.GnssStatus, (int)pvt.NumOfSats, pvt.Heading, pvt.Velocity, pvt.Hdop));
            // North speed 1500 becomes Y 1.5 and down speed 200 becomes Z -0.2, so Z points up.
            Assert.Equal((1.5, -0.2), (pvt.VelocityVector.Y, pvt.VelocityVector.Z));

            // Longitude 1395000000 is at offset 8 and latitude 355000000 at offset 12, with height
            // 12345 at offset 20 and extension bytes from 24.
            var hppos = Parse(new UbxNavHpposLlhMessage(), MessageTypeEnum.SerialData, Ubx(0x01, 0x14, Payload(36,
                (8, BitConverter.GetBytes(1395000000)), (12, BitConverter.GetBytes(355000000)), (20, BitConverter.GetBytes(12345)), (24, new byte[] { 5, 0, 0, 3 }))));
            // Traced: 1395000000 × 1e-7 = 139.5, plus 5 × 1e-9 from byte 24, gives 139.500000005.
            // 12345 mm plus 3 × 0.1 mm from byte 27 gives 12.3453. Latitude has no extension and
            // stays 35.5.
            Assert.Equal((35.5, 139.500000005, 12.3453), (hppos.LatLonPoint.Lat, Math.Round(hppos.LatLonPoint.Lon, 9), Math.Round(hppos.LatLonPoint.Z, 6)));

            // Version 1 at offset 0, 150 at offset 12 and flags 0x15 at offset 60.
            var relPos = Parse(new UbxNavRelposNedMessage(), MessageTypeEnum.SerialData, Ubx(0x01, 0x3C, Payload(64,
                (0, new byte[] { 1 }), (12, BitConverter.GetBytes(150)), (60, BitConverter.GetBytes(0x15u)))));
            // These are expected to read as a fixed heading status and a multi-antenna heading of
            // -90.
            Assert.Equal((GnssMblStatusEnum.Fixed, -90f), (relPos.HeadingStatus, relPos.MultiAntennaHeading));

            // North 150, east -20 and down 5 sit at offsets 4, 8 and 12, with ground speed 151 at
            // 20 and heading 9000000 at 24.
            var velNed = Parse(new UbxNavVelNedMessage(), MessageTypeEnum.SerialData, Ubx(0x01, 0x12, Payload(36,
                (4, BitConverter.GetBytes(150)), (8, BitConverter.GetBytes(-20)), (12, BitConverter.GetBytes(5)),
                (20, BitConverter.GetBytes(151u)), (24, BitConverter.GetBytes(9000000)))));
            // East -20 maps to X -0.2, north 150 to Y 1.5 and down 5 to Z -0.05, so units are
            // hundredths and Z points up; rounding absorbs float error.
            Assert.Equal((-0.2, 1.5, -0.05), (Math.Round(velNed.Velocity.X, 6), Math.Round(velNed.Velocity.Y, 6), Math.Round(velNed.Velocity.Z, 6)));
            // Unlike in the PVT case, the same raw heading of 9000000 is expected here as 90.
            Assert.Equal((1.51f, 90f), (velNed.ScalarVeocity2D, velNed.Heading));
        }

        [Fact]
        public void RawUbloxAndNmeaFramesAreChecked()
        {
            // The two leading bytes make the validator honour its offset argument.
            var ubx = new byte[] { 0x00, 0x00 }.Concat(Ubx(0x01, 0x12, new byte[36])).ToArray();
            Assert.True(UbloxMessage.Validate(ubx, 2, ubx.Length - 2));
            // One byte short drops the last checksum byte, so validation fails.
            Assert.False(UbloxMessage.Validate(ubx, 2, ubx.Length - 3));
            // Byte 10 is the third payload byte, after the two leading bytes and the six-byte
            // header.
            ubx[10] ^= 0x01;
            Assert.False(UbloxMessage.Validate(ubx, 2, ubx.Length - 2));

            const string sentence = "GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,";
            // The NMEA checksum is the XOR of every character between '$' and '*', written as two
            // upper-case hex digits.
            var checksum = sentence.Aggregate(0, (x, c) => x ^ c);
            var nmea = Encoding.ASCII.GetBytes($"xx${sentence}*{checksum:X2}");
            // The offset skips the two leading bytes, and the returned sentence keeps its '$' and
            // its checksum.
            Assert.Equal($"${sentence}*{checksum:X2}", Nmea0183Message.CreateFrom(nmea, 2, nmea.Length - 2, true)?.Message);
            // Changing the last hex digit makes the checksum disagree.
            nmea[^1] = (byte)(nmea[^1] == '0' ? '1' : '0');
            Assert.Null(Nmea0183Message.CreateFrom(nmea, 2, nmea.Length - 2, true));
            // With '*' in place of the last digit, the sentence no longer ends in a two-digit
            // checksum.
            nmea[^1] = (byte)'*';
            Assert.False(Nmea0183Message.Validate(nmea, 2, nmea.Length - 2));
        }
    }
}
