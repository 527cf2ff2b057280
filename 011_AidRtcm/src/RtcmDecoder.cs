/*
 * Reassembles RTCM 3 frames from a byte stream, which may arrive in chunks of any size, and queues
 * the decoded messages. Bytes are skipped until the 0xD3 preamble arrives, and the next two bytes
 * give the payload length. Once the header, payload and 3-byte CRC are all buffered, the frame
 * goes to RtcmMessage.CreateFrom, and any frame it rejects is dropped. Callers poll
 * GetNextMessage, which returns null when nothing is waiting.
 */
using System;
using System.Collections.Generic;

namespace Aid.Rtcm
{
    public class RtcmDecoder
    {
        public const byte Preamble = 0xD3;
        /// <summary>
        /// QueueMessage drops the oldest entry only once more than this many are waiting, so up to
        /// 21 messages can be held.
        /// </summary>
        public const int StoredMessageQueueSize = 20;

        /// <summary>
        /// Bytes of the frame being assembled; when non-empty, its first byte is always the
        /// preamble.
        /// </summary>
        private List<byte> StoredRawBytes { get; set; }
        private int MessageLength { get; set; }
        private Queue<RtcmMessage> StoredMessageQueue { get; set; }

        public RtcmDecoder()
        {
            StoredRawBytes = new List<byte>();
            MessageLength = 0;
            StoredMessageQueue = new Queue<RtcmMessage>();
        }

        public void AppendBinaryData(byte[] byteArray)
        {
            AppendBinaryData(byteArray, byteArray.Length);
        }

        public void AppendBinaryData(byte[] byteArray, int count)
        {
            if (byteArray.Length < count)
            {
                throw new ArgumentOutOfRangeException();
            }

            for (var i = 0; i < count; i++)
            {
                AppendBinaryData(byteArray[i]);
            }
        }

        public void AppendBinaryData(byte b)
        {

            switch (StoredRawBytes.Count)
            {
                case 0:
                    if (b != Preamble)
                    {
                        return;
                    }
                    StoredRawBytes.Add(b);
                    break;
                case 1:
                    StoredRawBytes.Add(b);
                    break;
                case 2:
                    StoredRawBytes.Add(b);
                    var v = (uint)StoredRawBytes[1] << 8 | StoredRawBytes[2];
                    // The low 10 bits of bytes 1 and 2 give the payload length; bytes 0x00, 0x13
                    // yield 19.
                    MessageLength = (int)(v & 0x3ff);
                    break;
                default:
                    StoredRawBytes.Add(b);
                    // A 19-byte payload completes at 25 bytes; the count grows by one per byte, so
                    // this matches once per frame.
                    if (RtcmMessage.MessageHeaderSize + MessageLength + RtcmMessage.CrcSize == StoredRawBytes.Count)
                    {
                        var rawData = StoredRawBytes.ToArray();
                        // Cleared before decoding, so the next byte resumes the preamble search
                        // whatever CreateFrom returns.
                        StoredRawBytes.Clear();
                        // Each frame gets a message of its own (no message is reused from an
                        // earlier frame of its type), as it may wait in the queue beside them.
                        var message = RtcmMessage.CreateFrom(rawData, 0, rawData.Length, new Dictionary<int, RtcmMessage>());
                        if (message != null)
                        {
                            QueueMessage(message);
                        }
                    }
                    break;
            }
        }

        private void QueueMessage(RtcmMessage rtcmMessage)
        {
            if (StoredMessageQueueSize < StoredMessageQueue.Count)
            {
                StoredMessageQueue.Dequeue();
            }
            StoredMessageQueue.Enqueue(rtcmMessage);
        }

        public RtcmMessage GetNextMessage()
        {
            if (0 < StoredMessageQueue.Count)
            {
                return StoredMessageQueue.Dequeue();
            }
            else
            {
                return null;
            }
        }
    }
}
