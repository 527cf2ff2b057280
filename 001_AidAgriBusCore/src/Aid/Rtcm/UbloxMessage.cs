/*
 * Holds one u-blox UBX binary frame: two sync bytes, a class, an id, a little-endian payload
 * length, the payload and a two-byte checksum. CreateFrom optionally validates, then copies the
 * frame into the shared Singleton's fixed 4104-byte buffer, which each call overwrites. Validate
 * checks the minimum size and that the class is listed in MessageClassList. It also checks that
 * the length field matches the byte count and that the checksum matches.
 */
using Aid.Utility;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;

namespace Aid.Rtcm
{
    public class UbloxMessage : IBinaryMessage
    {
        public const int MessageHeaderSize = 6;// 同期文字(2) + クラス(1) + メッセージID(1) + ペイロード長(2)
        public const int ChecksumSize = 2;
        public const int MaxMessageSize = 4096;
        public const int MinRawDataLength = MessageHeaderSize + ChecksumSize;
        public const int RawDataSize = MaxMessageSize + 8;

        /// <summary>
        /// The class of the navigation reports, and the ids of those the app reads or polls.
        /// </summary>
        public const byte UbxClassNav = 0x01;

        public enum UbxNAV : byte
        {
            Pvt = 0x07,
            Sat = 0x35,
            RelPosNed = 0x3C
        }

        public ushort RawDataLength { get; private set; }

        public byte[] BinaryData { get; } = new byte[RawDataSize];

        /// <summary>
        /// The classes Validate accepts; a frame with any other value in byte 2 is rejected.
        /// </summary>
        private static List<UInt16> MessageClassList = new List<ushort> { 0x01, 0x02, 0x04, 0x05, 0x06, 0x09, 0x0a, 0x0b, 0x0d, 0x10, 0x13, 0x21, 0x27, 0x28, 0xf0, 0xf5 };

        public static UbloxMessage Singleton { get; } = new UbloxMessage();

        protected UbloxMessage() { }

        protected UbloxMessage(byte[] rawData, int startIndex, int rawDataLength)
        {
            OverwriteWith(rawData, startIndex, rawDataLength);
        }

        public void OverwriteWith(byte[] rawData, int startIndex, int rawDataLength)
        {
            if (RawDataSize < rawDataLength)
            {
                throw new ArgumentOutOfRangeException();
            }

            for (int n = 0; n < rawDataLength; ++n)
            {
                BinaryData[n] = rawData[startIndex + n];
            }

            RawDataLength = (ushort)rawDataLength;
        }

        public static bool IsValidClass(UInt16 classId)
        {
            return MessageClassList.Contains(classId);
        }

        public static UbloxMessage CreateFrom(byte[] rawData, int startIndex, int rawDataLength, bool validate)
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

            // The sync bytes at 0 and 1 are not checked here.
            if (!IsValidClass(rawData[startIndex + 2]))// クラス
            {
                return false;
            }

            // ペイロード長
            int payloadLength = rawData[startIndex + 4] | (rawData[startIndex + 5] << 8);

            // The length must match exactly: a 4-byte payload needs rawDataLength 6 + 4 + 2 = 12.
            if ((MessageHeaderSize + payloadLength + ChecksumSize) != rawDataLength)
            {
                return false;
            }

            // チェックサム
            byte ckA = 0;
            byte ckB = 0;
            // Computes two running byte sums over the class, id, length and payload, which are
            // bytes 2 to rawDataLength-3. Both sums wrap at 256, and ckB adds each new ckA. For
            // example, bytes 0x01 and 0x07 give ckA 0x08 and ckB 0x09.
            for (int n = 2; n < rawDataLength - 2; ++n)
            {
                byte c = rawData[startIndex + n];
                ckA += c;
                ckB += ckA;
            }

            // ckA must equal the second-to-last byte and ckB the last byte.
            if ((ckA == rawData[startIndex + rawDataLength - 2]) && (ckB == rawData[startIndex + rawDataLength - 1]))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
