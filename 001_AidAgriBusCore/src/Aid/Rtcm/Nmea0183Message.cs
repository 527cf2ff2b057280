/*
 * Holds one NMEA 0183 sentence both as raw ASCII bytes and as a string, optionally checking its
 * XOR checksum first. CreateFrom validates if asked, then copies the bytes into the shared
 * Singleton's fixed buffer and decodes the string. Each call overwrites the Singleton, so a caller
 * must read it before the next call. Validate relies on GetAsciiHex2Dec to read the two checksum
 * characters at the end.
 */
using Aid.Utility;
using System;
using System.Text;

namespace Aid.Rtcm
{
    public class Nmea0183Message : IBinaryMessage
    {
        private static sbyte[] AsciiHex2DecTable = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, -1, -1, -1, -1, -1, -1, -1, 10, 11, 12, 13, 14, 15, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, 10, 11, 12, 13, 14, 15, -1, -1, -1, -1, -1, -1, -1, -1, -1 };

        public const int MessageHeaderSize = 6; // 先頭の"$" + メッセージID 5byte
        public const int ChecksumSize = 2;
        public const int MaxMessageSize = 1024;
        public const int MinRawDataLength = MessageHeaderSize + ChecksumSize;
        public const int RawDataSize = MaxMessageSize + 8;

        public ushort RawDataLength { get; private set; }

        public string Message { get; set; }

        public byte[] BinaryData { get; } = new byte[RawDataSize];

        public static Nmea0183Message Singleton { get; } = new Nmea0183Message();

        protected Nmea0183Message() { }

        protected Nmea0183Message(byte[] rawData, int startIndex, int rawDataLength)
        {
            OverwriteWith(rawData, startIndex, rawDataLength);
        }

        public void OverwriteWith(byte[] rawData, int startIndex, int rawDataLength)
        {
            // Lengths above the 1032-byte buffer throw. Only rawDataLength bytes from startIndex
            // are copied; bytes beyond them keep their earlier contents but are not part of
            // Message.
            if (RawDataSize < rawDataLength)
            {
                throw new ArgumentOutOfRangeException();
            }

            for (int n = 0; n < rawDataLength; ++n)
            {
                BinaryData[n] = rawData[startIndex + n];
            }

            RawDataLength = (ushort)rawDataLength;

            Message = Encoding.ASCII.GetString(BinaryData, 0, RawDataLength);
        }

        public static sbyte GetAsciiHex2Dec(byte c)
        {
            // Characters outside 0x30..0x66 give -1. Inside that range the table is indexed from
            // 0x30, and a negative entry also means the character is not a hex digit, which
            // Validate treats as having no valid checksum.
            if (0x30 <= c && c <= 0x66)// 0x30:'0' ～ 0x66:'f'
            {
                return AsciiHex2DecTable[c - 0x30];
            }
            return -1;
        }

        public static Nmea0183Message CreateFrom(byte[] rawData, int startIndex, int rawDataLength, bool validate)
        {
            if (RawDataSize < rawDataLength)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (validate && !Validate(rawData, startIndex, rawDataLength))
            {
                return null;
            }

            Singleton.OverwriteWith(rawData, startIndex, rawDataLength);
            return Singleton;
        }

        public static bool Validate(byte[] rawData, int startIndex, int rawDataLength)
        {
            // rawData長 < メッセージヘッダサイズ + Checksum
            if (rawDataLength < MinRawDataLength)
            {
                return false;
            }

            // チェックサム
            byte checkSum = 0;
            // XORs bytes 1 through rawDataLength-4. It leaves out the first character and the last
            // three: the character before the checksum and the two checksum digits.
            for (int n = 1; n < rawDataLength - (ChecksumSize + 1); ++n)
            {
                byte c = rawData[startIndex + n];
                checkSum ^= c;
            }

            sbyte checkSumL = GetAsciiHex2Dec(rawData[startIndex + rawDataLength - 2]);
            sbyte checkSumR = GetAsciiHex2Dec(rawData[startIndex + rawDataLength - 1]);
            if (0 <= checkSumL && 0 <= checkSumR)
            {
                // The two digits form one byte, high nibble first: digits A and 3 give 0xA3.
                byte receivedCheckSum = (byte)((((byte)checkSumL) << 4) | (byte)checkSumR);
                if (checkSum != receivedCheckSum)
                {
                    return false;
                }
            }

            // A sentence whose last two characters are not hex digits has no checksum to match.
            return 0 <= checkSumL && 0 <= checkSumR;
        }
    }
}
