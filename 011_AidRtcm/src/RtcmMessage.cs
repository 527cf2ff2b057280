/*
 * Holds one RTCM 3 frame and reads big-endian bit fields from its payload. CreateFrom splits the
 * header into a 6-bit version and a 10-bit payload length, reads the 12-bit message type, and
 * checks the total length and the trailing CRC. It then refreshes a message cached in the caller's
 * dictionary or builds and caches a new one. Subclasses decode fields by calling
 * ResetDecodeBitCursor, then GetValue or GetSignedValue in field order.
 */
using System;

namespace Aid.Rtcm
{
    /// <summary>
    /// base class for all RTCM message classes
    /// </summary>
    public class RtcmMessage : IBinaryMessage
    {
        public const int MessageHeaderSize = 3;
        public const int CrcSize = 3;
        /// <summary>
        /// A 10-bit length reaches at most 1023, so every frame fits in 1030 bytes; an
        /// empty-payload frame is 6 bytes.
        /// </summary>
        public const int MaxMessageSize = 1024;
        public const int MinRawDataLength = MessageHeaderSize + CrcSize;
        public const int MaxRawDataSize = MessageHeaderSize + MaxMessageSize + CrcSize;
        private static byte[] DataBitMaskStart = new byte[] { 0xff, 0x7f, 0x3f, 0x1f, 0x0f, 0x07, 0x03, 0x01 };
        private static byte[] DataBitMaskEnd = new byte[] { 0x80, 0xc0, 0xe0, 0xf0, 0xf8, 0xfc, 0xfe, 0xff };

        public byte VersionInfo { get; private set; }
        public int MessageLength { get; private set; }
        public ushort MessageType { get; private set; }

        public byte[] BinaryData { get; private set; }
        public ushort RawDataLength { get; private set; }

        /// <summary>
        /// Bit offset into the payload, which starts just after the 3-byte header; bit 0 is the
        /// most significant bit of that byte.
        /// </summary>
        protected int DecodeBitCursor { get; private set; }

        protected RtcmMessage(int rawDataLength)
        {
            BinaryData = new byte[rawDataLength];
        }

        protected RtcmMessage(int rawDataLength, byte[] originalData, int startIndex, int dataLength, int messageLength,
            byte versionInfo, ushort messageType)
        {
            BinaryData = new byte[rawDataLength];

            OverwriteWith(originalData, startIndex, dataLength, messageLength, versionInfo, messageType);
        }

        /// <summary>
        /// Reuses the existing buffer, so bytes beyond dataLength keep earlier contents; throws
        /// when the buffer is smaller than dataLength.
        /// </summary>
        public virtual void OverwriteWith(byte[] rawData, int startIndex, int dataLength, int messageLength,
            byte versionInfo, ushort messageType)
        {
            if (BinaryData.Length < dataLength)
            {
                throw new ArgumentOutOfRangeException();
            }

            for (var i = 0; i < dataLength; i++)
            {
                BinaryData[i] = rawData[startIndex + i];
            }

            RawDataLength = (ushort)dataLength;

            MessageLength = messageLength;
            VersionInfo = versionInfo;
            MessageType = messageType;
        }

        protected void ResetDecodeBitCursor()
        {
            DecodeBitCursor = 0;
        }

        /// <summary>
        /// Reads 1 to 64 bits at the cursor, then advances it past them.
        /// </summary>
        protected ulong GetValue(int numOfBits)
        {
            if (numOfBits < 1 || 64 < numOfBits)
            {
                throw new ArgumentOutOfRangeException();
            }

            var v = GetValue(DecodeBitCursor, numOfBits);
            DecodeBitCursor += numOfBits;
            return v;
        }

        /// <summary>
        /// Sequential read of the next numOfBits as a two's complement signed integer (intN in
        /// RTCM 3).
        /// </summary>
        protected long GetSignedValue(int numOfBits)
        {
            var v = GetValue(numOfBits);
            // Moves the field's top bit to bit 63 and shifts back arithmetically; for 3 bits,
            // 0b111 shifted by 61 returns -1.
            var shift = 64 - numOfBits;
            return (long)(v << shift) >> shift;
        }

        private ulong GetValue(int startBit, int numOfBits)
        {
            if (numOfBits < 1 || 64 < numOfBits)
            {
                throw new ArgumentOutOfRangeException();
            }

            ulong value = 0;

            // Example: startBit 12 and numOfBits 12 give st 1, ss 4, endBit 23, ed 2, es 7 and a
            // final shift of 0, joining payload bytes 1 and 2.
            var st = startBit / 8;
            var ss = startBit % 8;
            var ssMask = DataBitMaskStart[ss];

            var endBit = startBit + numOfBits - 1;
            var ed = endBit / 8;
            var es = endBit % 8;
            var esMask = DataBitMaskEnd[es];

            var rsMask = (7 - es);

            for (var i = st; i <= ed; i++)
            {
                value <<= 8;
                var rawData = BinaryData[MessageHeaderSize + i];

                if (i == st)
                {
                    rawData &= ssMask;
                }

                if (i == ed)
                {
                    rawData &= esMask;
                }

                value |= rawData;
            }

            // Shifting right by 7 - es drops the bits of the last byte that lie after endBit.
            value >>= rsMask;

            return value;
        }

        public static RtcmMessage CreateFrom(byte[] rawData, int startIndex, int rawDataLength,
            System.Collections.Generic.Dictionary<int, RtcmMessage> messageDictionary)
        {
            RtcmMessage message = null;

            // Oversized input throws, while input under 6 bytes, too short for a header and CRC,
            // yields null.
            if (MaxRawDataSize < rawDataLength)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (rawDataLength < MinRawDataLength)
            {
                return null;
            }

            var versionAndLength = rawData[startIndex + 1] << 8 | rawData[startIndex + 2];
            // In bytes 1 and 2, the top 6 bits are the version and the low 10 bits are the payload
            // length.
            var messageLength = (ushort)(versionAndLength & 0x3ff);
            var versionInfo = (byte)((versionAndLength >> 10) & 0x3f);

            // The type is the first 12 payload bits: bytes 0x3E, 0xD0 give 0x3E0 | 0xD = 1005.
            var messageType = (ushort)((rawData[startIndex + 3] << 4 & 0xff0) | ((rawData[startIndex + 4] >> 4) & 0x0f));

            var expectedCrc = (uint)(rawData[startIndex + rawDataLength - 3] << 16 | rawData[startIndex + rawDataLength - 2] << 8 |
                                     rawData[startIndex + rawDataLength - 1]);
            // Math.Min keeps the length passed to Crc24 within the supplied bytes when the header
            // claims a longer payload.
            var actualCrc = Crc24.CalcFrom(rawData, Math.Min(MessageHeaderSize + messageLength, rawDataLength), startIndex);

            // On a length mismatch or a wrong CRC, message stays null.
            if (rawDataLength == (MessageHeaderSize + messageLength + CrcSize) && expectedCrc == actualCrc)
            {
                // A cached instance is returned again, so any message obtained earlier from this
                // dictionary changes in place.
                if (messageDictionary.ContainsKey(messageType))
                {
                    message = messageDictionary[messageType];
                    message.OverwriteWith(rawData, startIndex, rawDataLength, messageLength, versionInfo,
                        messageType);
                }
                else
                {
                    // 1005 gets its own decoded class; other types get a generic message sized for
                    // the largest frame. Either is cached so later frames of that type reuse it.
                    if (messageType == (ushort)MessageTypeEnum.StationaryAntennaRefPointNoHeightInfo)
                    {
                        // Its buffer holds 25 bytes, so a longer 1005 frame throws; the overridden
                        // OverwriteWith decodes fields during construction.
                        message = new StationaryAntennaRefPointNoHeightInfoMessage(rawData, startIndex, rawDataLength,
                            messageLength, versionInfo, messageType);
                    }
                    else
                    {
                        // Sizing for the largest frame lets the cached instance take later frames
                        // of any length.
                        message = new RtcmMessage(MaxRawDataSize, rawData, startIndex, rawDataLength, messageLength, versionInfo,
                            messageType);
                    }
                        messageDictionary.Add(messageType, message);
                }
            }

            return message;
        }
    }
}
