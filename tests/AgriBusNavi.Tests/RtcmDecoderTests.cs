/*
 * Builds RTCM 3 frames from bit fields, with a CRC computed apart from the decoder, and checks
 * what RtcmDecoder does with them. It must decode a station position with signed coordinates and
 * join a frame split across two appends. It must also skip leading bytes and a bad-CRC frame, and
 * report each frame's full length. Bits packs the fields and Frame wraps them; each decoder is fed
 * with AppendBinaryData and drained with GetNextMessage until it returns null.
 */
using System.Collections.Generic;
using System.Linq;
using Aid.Rtcm;
using Xunit;

namespace AgriBusNavi.Tests
{
    public class RtcmDecoderTests
    {
        // CRC-24Q computed bit by bit (polynomial 0x1864CFB), apart from the decoder's table.
        static uint Crc24Q(IList<byte> data)
        {
            uint crc = 0;
            foreach (var b in data)
            {
                // Each byte enters at bits 16 to 23. After each shift, a carry into bit 24 is
                // cleared by XOR with the polynomial, whose top bit is bit 24.
                crc ^= (uint)b << 16;
                for (var i = 0; i < 8; i++)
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

        static byte[] Frame(byte[] payload)
        {
            // Preamble 0xD3, then a 10-bit payload length: its top two bits go in the low bits of
            // the second byte and the rest in the third.
            var frame = new List<byte> { 0xD3, (byte)(payload.Length >> 8 & 0x03), (byte)payload.Length };
            frame.AddRange(payload);
            // The CRC covers preamble, length and payload and is appended high byte first.
            var crc = Crc24Q(frame);
            frame.AddRange(new[] { (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
            return frame.ToArray();
        }

        static byte[] Bits(params (long value, int bits)[] fields)
        {
            var bitList = new List<bool>();
            foreach (var (value, bits) in fields)
            {
                // Writes each value's lowest bits, most significant first. >> on long is
                // arithmetic, so a negative value yields its two's-complement bits; (-1, 3) gives
                // 111.
                for (var i = bits - 1; i >= 0; i--)
                {
                    bitList.Add(((value >> i) & 1) != 0);
                }
            }
            // The bit count rounds up to whole bytes, and spare bits at the end stay zero.
            var bytes = new byte[(bitList.Count + 7) / 8];
            for (var i = 0; i < bitList.Count; i++)
            {
                if (bitList[i])
                {
                    bytes[i / 8] |= (byte)(0x80 >> (i % 8));
                }
            }
            return bytes;
        }

        // A station near Tokyo: X is negative.
        static byte[] Station1005() => Frame(Bits((1005, 12), (2003, 12), (0, 6), (1, 1), (1, 1), (0, 1), (0, 1),
            (-39597851234, 38), (0, 1), (0, 1), (33522654321, 38), (0, 2), (36975501111, 38)));

        [Fact]
        public void StationFrameDecodesToSignedCoordinates()
        {
            var decoder = new RtcmDecoder();
            decoder.AppendBinaryData(Station1005());

            var message = Assert.IsType<StationaryAntennaRefPointNoHeightInfoMessage>(decoder.GetNextMessage());
            Assert.Equal(1005, message.MessageType);
            Assert.Equal(2003, message.ReferenceStationID);
            Assert.Equal(1, message.GpsIndicator);
            Assert.Equal(-39597851234L, message.AntennaReferencePointEcefX);
            Assert.Equal(33522654321L, message.AntennaReferencePointEcefY);
            Assert.Equal(36975501111L, message.AntennaReferencePointEcefZ);
            Assert.Null(decoder.GetNextMessage());
        }

        [Fact]
        public void FramesAreJoinedSplitCountedAndCrcChecked()
        {
            // 32 bits make a 4-byte payload and a 10-byte frame. The bad frame has 16 bits, a
            // 2-byte payload, 8 bytes in all and its last CRC byte flipped.
            var other = Frame(Bits((1077, 12), (0x5A5A5, 20)));
            var bad = Frame(Bits((1087, 12), (1, 4)));
            bad[bad.Length - 1] ^= 0x01;
            var stream = new byte[] { 0x00, 0x12 }.Concat(other).Concat(bad).Concat(Station1005()).ToArray();

            var decoder = new RtcmDecoder();
            // 15 bytes are two leading bytes, the 10-byte first frame and three bytes of the bad
            // frame's header, so the first append ends inside a frame.
            var split = other.Length + 5;
            decoder.AppendBinaryData(stream.Take(split).ToArray());
            decoder.AppendBinaryData(stream.Skip(split).ToArray());

            var first = decoder.GetNextMessage();
            Assert.Equal(1077, first.MessageType);
            // RawDataLength counts the whole frame, header and CRC included.
            Assert.Equal(other.Length, first.RawDataLength);
            // The bad frame is skipped, and the station frame after it is still found.
            Assert.IsType<StationaryAntennaRefPointNoHeightInfoMessage>(decoder.GetNextMessage());
            Assert.Null(decoder.GetNextMessage());
        }
    }
}
