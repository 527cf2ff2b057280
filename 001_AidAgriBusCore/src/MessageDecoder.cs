using System;
using System.Collections.Generic;
using Aid.Rtcm;

namespace Aid.AgriBusCore
{
    /// <summary>
    /// Reassembles the device's binary frames, UBX frames and NMEA sentences from one mixed byte
    /// stream, one byte at a time. A frame may be split across reads, and several may come in one.
    /// Frames that fail their check are dropped, and decoding starts again at the byte after the
    /// dropped frame's first byte.
    /// </summary>
    public class MessageDecoder
    {
        public const byte UbxSync1 = 0xB5;
        public const byte UbxSync2 = 0x62;
        public const byte NmeaStart = (byte)'$';
        /// <summary>
        /// The queue can reach 42 entries before trimming starts.
        /// </summary>
        public const int StoredMessageQueueSize = 40;
        /// <summary>
        /// A binary frame is handed on in a buffer of at least this size, since the message classes
        /// copy their whole buffer size out of it; the UBX satellite report has the largest.
        /// </summary>
        public const int ReceiveBufferSize = UbxNavSatMessage.BinarySize;

        private enum FrameKind
        {
            None,
            AgriBus,
            Ubx,
            Nmea
        }

        private List<byte> StoredRawBytes { get; } = new List<byte>();
        private FrameKind Kind { get; set; } = FrameKind.None;
        private int FrameLength { get; set; }
        private Queue<KeyValuePair<FrameKind, byte[]>> StoredMessageQueue { get; } = new Queue<KeyValuePair<FrameKind, byte[]>>();
        private object SyncRoot { get; } = new object();
        /// <summary>
        /// Bytes of a dropped frame that are to be decoded again before the next new byte.
        /// </summary>
        private LinkedList<byte> ReplayBytes { get; } = new LinkedList<byte>();

        public void AppendByteArray(byte[] byteArray, int startIndex, int length)
        {
            AppendByteArray(new ReadOnlySpan<byte>(byteArray, startIndex, length));
        }

        public void AppendByteArray(ReadOnlySpan<byte> bytes)
        {
            lock (SyncRoot)
            {
                foreach (var b in bytes)
                {
                    AppendByte(b);
                    while (0 < ReplayBytes.Count)
                    {
                        var replayByte = ReplayBytes.First.Value;
                        ReplayBytes.RemoveFirst();
                        AppendByte(replayByte);
                    }
                }
            }
        }

        private void AppendByte(byte b)
        {
            switch (Kind)
            {
                case FrameKind.None:
                    // Bytes outside a frame are dropped until a start byte appears.
                    if (b == AgriBusMessage.Preamble)
                    {
                        Kind = FrameKind.AgriBus;
                    }
                    else if (b == UbxSync1)
                    {
                        Kind = FrameKind.Ubx;
                    }
                    else if (b == NmeaStart)
                    {
                        Kind = FrameKind.Nmea;
                    }
                    else
                    {
                        return;
                    }
                    StoredRawBytes.Add(b);
                    FrameLength = 0;
                    break;

                case FrameKind.AgriBus:
                    StoredRawBytes.Add(b);
                    // The payload length is in bytes 1 and 2, little-endian.
                    if (StoredRawBytes.Count == 3)
                    {
                        FrameLength = AgriBusMessage.MessageHeaderSize + (StoredRawBytes[1] | (StoredRawBytes[2] << 8)) + AgriBusMessage.CrcSize;
                        // A length past the receive buffer is no frame's, as in the UBX branch.
                        if (ReceiveBufferSize < FrameLength)
                        {
                            Resync();
                        }
                    }
                    if (3 <= StoredRawBytes.Count && StoredRawBytes.Count == FrameLength)
                    {
                        var rawData = StoredRawBytes.ToArray();
                        CompleteFrame(IsValidFrame(rawData), rawData);
                    }
                    break;

                case FrameKind.Ubx:
                    StoredRawBytes.Add(b);
                    if (StoredRawBytes.Count == 2 && b != UbxSync2)
                    {
                        Resync();
                    }
                    else if (StoredRawBytes.Count == UbloxMessage.MessageHeaderSize)
                    {
                        FrameLength = UbloxMessage.MessageHeaderSize + (StoredRawBytes[4] | (StoredRawBytes[5] << 8)) + UbloxMessage.ChecksumSize;
                        if (UbloxMessage.RawDataSize < FrameLength)
                        {
                            Resync();
                        }
                    }
                    else if (UbloxMessage.MessageHeaderSize < StoredRawBytes.Count && StoredRawBytes.Count == FrameLength)
                    {
                        var rawData = StoredRawBytes.ToArray();
                        CompleteFrame(UbloxMessage.Validate(rawData, 0, rawData.Length), rawData);
                    }
                    break;

                case FrameKind.Nmea:
                    // A sentence ends at LF; the CR before it is not part of the message.
                    if (b == (byte)'\n')
                    {
                        if (0 < StoredRawBytes.Count && StoredRawBytes[StoredRawBytes.Count - 1] == (byte)'\r')
                        {
                            StoredRawBytes.RemoveAt(StoredRawBytes.Count - 1);
                        }
                        var rawData = StoredRawBytes.ToArray();
                        CompleteFrame(Nmea0183Message.Validate(rawData, 0, rawData.Length), rawData);
                    }
                    else
                    {
                        StoredRawBytes.Add(b);
                        // A sentence longer than the message limit is not NMEA.
                        if (Nmea0183Message.MaxMessageSize < StoredRawBytes.Count || b == AgriBusMessage.Preamble || b == UbxSync1)
                        {
                            Resync();
                        }
                    }
                    break;
            }
        }

        private void CompleteFrame(bool valid, byte[] rawData)
        {
            if (valid)
            {
                // Trimming runs only when the count is above the limit.
                if (StoredMessageQueueSize < StoredMessageQueue.Count)
                {
                    StoredMessageQueue.Dequeue();
                }
                StoredMessageQueue.Enqueue(new KeyValuePair<FrameKind, byte[]>(Kind, rawData));
                StoredRawBytes.Clear();
                Kind = FrameKind.None;
            }
            else
            {
                Resync();
            }
        }

        /// <summary>
        /// Drops the first byte of the frame in progress and feeds the rest again, so that a start
        /// byte inside a broken frame can begin the next one.
        /// </summary>
        private void Resync()
        {
            for (int n = StoredRawBytes.Count - 1; 1 <= n; n--)
            {
                ReplayBytes.AddFirst(StoredRawBytes[n]);
            }
            StoredRawBytes.Clear();
            Kind = FrameKind.None;
        }

        /// <summary>
        /// The header's payload length and the CRC must match the frame, as CreateFrom checks them.
        /// </summary>
        private static bool IsValidFrame(byte[] rawData)
        {
            int payloadLength = rawData[1] | (rawData[2] << 8);
            uint receivedCrc24 = (uint)((rawData[rawData.Length - 3] << 16) | (rawData[rawData.Length - 2] << 8) | rawData[rawData.Length - 1]);
            return AgriBusMessage.MessageHeaderSize + payloadLength + AgriBusMessage.CrcSize == rawData.Length &&
                Crc24.CalcFrom(rawData, AgriBusMessage.MessageHeaderSize + payloadLength) == receivedCrc24;
        }

        /// <summary>
        /// A received frame of its own, unlike the shared instance that CreateFrom returns, so that
        /// decoders on other threads do not overwrite it.
        /// </summary>
        internal sealed class ReceivedMessage : AgriBusMessage
        {
            public ReceivedMessage(byte[] binaryData, int rawDataLength)
            {
                BinaryData = binaryData;
                RawDataLength = (ushort)rawDataLength;
                UpdateFromBinaryData();
            }
        }

        private sealed class ReceivedUbloxMessage : UbloxMessage
        {
            public ReceivedUbloxMessage(byte[] rawData) : base(rawData, 0, rawData.Length) { }
        }

        private sealed class ReceivedNmea0183Message : Nmea0183Message
        {
            public ReceivedNmea0183Message(byte[] rawData) : base(rawData, 0, rawData.Length) { }
        }

        /// <summary>
        /// Sets message to the next decoded message, or to null when none is left. Each message is
        /// an instance of its own.
        /// </summary>
        public bool GetNextMessage(out IBinaryMessage message)
        {
            message = null;
            lock (SyncRoot)
            {
                while (message == null && 0 < StoredMessageQueue.Count)
                {
                    var frame = StoredMessageQueue.Dequeue();
                    var rawData = frame.Value;
                    switch (frame.Key)
                    {
                        case FrameKind.AgriBus:
                            var binaryData = new byte[Math.Max(rawData.Length, ReceiveBufferSize)];
                            Array.Copy(rawData, binaryData, rawData.Length);
                            message = new ReceivedMessage(binaryData, rawData.Length);
                            break;
                        case FrameKind.Ubx:
                            message = new ReceivedUbloxMessage(rawData);
                            break;
                        case FrameKind.Nmea:
                            message = new ReceivedNmea0183Message(rawData);
                            break;
                    }
                }
            }
            return message != null;
        }
    }
}
