/*
 * Frames and parses a binary message format with three parts. A 12-byte header holds the preamble,
 * a little-endian payload length and type, the function, destination and source, and a
 * little-endian 32-bit device time stamp. The payload follows, then a 24-bit CRC stored most
 * significant byte first. To send, a subclass calls UpdateBinaryData for the header, writes its
 * payload, then calls UpdateCrc24. To receive, CreateFrom checks length and CRC and loads the
 * shared Singleton, after which a typed subclass's OverWriteWith copies the bytes and parses them.
 * TimeStamp records when a message was parsed and drives the timeout checks.
 */
using System;
using Aid.Rtcm;
using Aid.Utility;

namespace Aid.AgriBusCore
{
    public class AgriBusMessage : IBinaryMessage
    {
        public const byte Preamble = 0xad;

        public const int MessageHeaderSize = 12;//プリアンブル1 + ペイロード長2 + メッセージ種別2 + メッセージ機能1 + 受信アドレス1 + 送信アドレス1 + デバイスタイムスタンプ4
        public const int CrcSize = 3;
        public const int HeaderLength = MessageHeaderSize;
        public const int CrcLength = CrcSize;
        public const int PayloadStartIndex = MessageHeaderSize;
        public const int MaxMessageSize = (1024 * 64);
        /// <summary>
        /// The smallest frame has an empty payload: 12 + 3 = 15 bytes.
        /// </summary>
        public const int MinBinaryDataSize = MessageHeaderSize + CrcSize;
        public const int MaxBinaryDataSize = MessageHeaderSize + MaxMessageSize + CrcSize;

        public ulong TimeStamp { get; set; }

        /// <summary>
        /// CAN通信機器側タイムスタンプ [ms]
        /// uint 0～0xffffffff (0～4294967295 = 49.7日)
        /// </summary>
        public UInt32 DeviceTimeStamp { get; protected set; }

        public virtual ushort RawDataLength { get; protected set; }

        public virtual ushort PayloadLength { get; protected set; }

        public MessageTypeEnum MessageType { get; protected set; }

        public MessageFunctionEnum MessageFunction { get; set; }

        public AddressEnum DestinationAddress { get; set; }

        public AddressEnum SourceAddress { get; set; }

        /// <summary>
        /// Reused by every successful CreateFrom call, so a result must be consumed or copied
        /// before the next call overwrites it.
        /// </summary>
        public static AgriBusMessage Singleton { get; } = new AgriBusMessage();

        public byte[] BinaryData { get; protected set; }

        public object SyncRoot { get; } = new object();

        public uint TimeoutTimeMs { get; protected set; } = 1000;

        /// <summary>
        /// Leaves BinaryData null; the Singleton gets its buffer from CreateFrom.
        /// </summary>
        protected AgriBusMessage() { }

        protected AgriBusMessage(int binaryDataSize)
        {
            // Accepts buffer sizes from 15 up to 12 + 65536 + 3 bytes; anything else throws before
            // allocating.
            if (binaryDataSize < MinBinaryDataSize || MaxBinaryDataSize < binaryDataSize)
            {
                throw new ArgumentOutOfRangeException();
            }
            BinaryData = new byte[binaryDataSize];
        }

        protected AgriBusMessage(int binaryDataSize, MessageTypeEnum messageType, MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress)
            : this(binaryDataSize)
        {
            MessageType = messageType;
            MessageFunction = messageFunction;
            DestinationAddress = dstAddress;
            SourceAddress = srcAddress;
        }

        public virtual void UpdateBinaryData()
        {
            // The frame to send is the header, the payload and the CRC.
            RawDataLength = (ushort)(MessageHeaderSize + PayloadLength + CrcSize);
            BinaryData[0] = Preamble;
            BinaryData[1] = (byte)(PayloadLength & 0xff);
            BinaryData[2] = (byte)((PayloadLength >> 8) & 0xff);
            UInt16 ut = (UInt16)MessageType;
            BinaryData[3] = (byte)(ut & 0xff);
            BinaryData[4] = (byte)((ut >> 8) & 0xff);
            BinaryData[5] = (byte)MessageFunction;
            BinaryData[6] = (byte)DestinationAddress;
            BinaryData[7] = (byte)SourceAddress;
            // Only the low 32 bits of the local timer count fit in the device time stamp field.
            UInt32 ut2 = (UInt32)TimerCountUtility.TimerCount;
            BinaryData[8] = (byte)(ut2 & 0xff);
            BinaryData[9] = (byte)((ut2 >> 8) & 0xff);
            BinaryData[10] = (byte)((ut2 >> 16) & 0xff);
            BinaryData[11] = (byte)((ut2 >> 24) & 0xff);
        }

        public void UpdateCrc24()
        {
            UInt32 crc24 = Crc24.CalcFrom(BinaryData, MessageHeaderSize + PayloadLength);
            // crcIndex is one past the end of the frame. For a 2-byte payload it is 17, so the CRC
            // lands in bytes 14 to 16 and covers the header and payload. This must run after the
            // payload is written.
            int crcIndex = MessageHeaderSize + PayloadLength + CrcSize;
            BinaryData[crcIndex - 3] = (byte)((crc24 >> 16) & 0xff);
            BinaryData[crcIndex - 2] = (byte)((crc24 >> 8) & 0xff);
            BinaryData[crcIndex - 1] = (byte)(crc24 & 0xff);
        }

        public virtual void UpdateFromBinaryData()
        {
            // Stamps arrival with the local timer, which CheckTimeout and Available measure
            // against.
            TimeStamp = TimerCountUtility.TimerCount;
            PayloadLength = (ushort)((BinaryData[1] | (ushort)(BinaryData[2] << 8)));
            DeviceTimeStamp = BinaryData[8] | (UInt32)(BinaryData[9] << 8) | (UInt32)(BinaryData[10] << 16) | (UInt32)(BinaryData[11] << 24);
            try
            {
                MessageType = (MessageTypeEnum)(BinaryData[3] | (ushort)(BinaryData[4] << 8));
                MessageFunction = (MessageFunctionEnum)BinaryData[5];
                DestinationAddress = (AddressEnum)BinaryData[6];
                SourceAddress = (AddressEnum)BinaryData[7];
            }
            catch
            {
            }
        }

        public virtual void OverWriteWith(AgriBusMessage msg)
        {

        }

        public bool CheckTimeout(uint timeoutTimeMs)
        {
            // A message is timed out once the elapsed time reaches the limit. With TimeStamp 5000
            // and a limit of 1000, a timer count of 5999 gives false and 6000 gives true.
            return (timeoutTimeMs > TimerCountUtility.TimerCount - TimeStamp) ? false : true;
        }

        public bool CheckTimeout()
        {
            return CheckTimeout(TimeoutTimeMs);
        }

        public bool Available
        {
            get
            {
                return !CheckTimeout();
            }
        }

        public static AgriBusMessage CreateFrom(byte[] binaryData, int rawDataLength)
        {
            AgriBusMessage binaryMessage = null;

            // A length beyond the largest frame throws, while a length below the 15-byte minimum
            // returns null instead.
            if (MaxBinaryDataSize < rawDataLength)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (rawDataLength < MinBinaryDataSize) return null;

            try
            {
                ushort payloadLength = (ushort)(binaryData[1] | (ushort)(binaryData[2] << 8));
                MessageTypeEnum mtype = (MessageTypeEnum)(binaryData[3] | (ushort)(binaryData[4] << 8));
                MessageFunctionEnum mfunction = (MessageFunctionEnum)binaryData[5];
                Byte dstAddress = binaryData[6];
                Byte srcAddress = binaryData[7];
                UInt32 deviceTimeStamp = binaryData[8] | (UInt32)(binaryData[9] << 8) | (UInt32)(binaryData[10] << 16) | (UInt32)(binaryData[11] << 24);
                // The received CRC is read from the last three bytes of the given length, high
                // byte first, matching what UpdateCrc24 writes.
                UInt32 receivedCrc24 = (UInt32)((binaryData[rawDataLength - 3] << 16) | (binaryData[rawDataLength - 2] << 8) | (binaryData[rawDataLength - 1]));
                UInt32 crc24 = Crc24.CalcFrom(binaryData, (MessageHeaderSize + payloadLength));

                // The frame is accepted only when the declared payload length accounts for exactly
                // rawDataLength bytes and the CRC matches; otherwise null is returned. Any
                // exception from reading the buffer is swallowed by the outer catch, which also
                // gives null.
                if ((MessageHeaderSize + payloadLength + CrcSize) == rawDataLength
                    && crc24 == receivedCrc24)
                {
                    try
                    {
                        Singleton.TimeStamp = TimerCountUtility.TimerCount;
                        // The caller's array is held by reference, not copied, so the caller must
                        // not refill it while the Singleton is still being read.
                        Singleton.BinaryData = binaryData;
                        Singleton.RawDataLength = (ushort)rawDataLength;
                        Singleton.PayloadLength = payloadLength;
                        Singleton.MessageType = mtype;
                        Singleton.MessageFunction = mfunction;
                        Singleton.DestinationAddress = (AddressEnum)dstAddress;
                        Singleton.SourceAddress = (AddressEnum)srcAddress;
                        Singleton.DeviceTimeStamp = deviceTimeStamp;

                        binaryMessage = Singleton;
                    }
                    catch (Exception)
                    {
                        // まず発生しない。
                    }
                }
            }
            catch
            {
            }

            return binaryMessage;
        }
    }
}
