using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Aid.Utility;

namespace Aid.AgriBusCore
{
    /// <summary>
    /// Keeps the acks received from the device until a sender takes the one that answers its
    /// message. An ack answers a message when it has the same message type and comes from the
    /// address the message was sent to (any address for a broadcast).
    /// </summary>
    public class AckMessageQueue
    {
        /// <summary>
        /// The oldest ack is dropped when this many are waiting.
        /// </summary>
        public const int StoredMessageQueueSize = 20;

        private List<AckMessage> StoredMessages { get; } = new List<AckMessage>();
        private TaskCompletionSource<bool> Received { get; set; } = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        private object SyncRoot { get; } = new object();

        /// <summary>
        /// Stores a copy of the ack, so the decoder may reuse its instance.
        /// </summary>
        public void Enqueue(AgriBusMessage msg)
        {
            var ack = new AckMessage();
            ack.OverWriteWith(msg);
            TaskCompletionSource<bool> received;
            lock (SyncRoot)
            {
                if (StoredMessageQueueSize <= StoredMessages.Count)
                {
                    StoredMessages.RemoveAt(0);
                }
                StoredMessages.Add(ack);
                received = Received;
                Received = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            }
            received.SetResult(true);
        }

        public void Clear()
        {
            lock (SyncRoot)
            {
                StoredMessages.Clear();
            }
        }

        private static bool IsMatched(AckMessage ack, AgriBusMessage message)
        {
            return ack.MessageType == message.MessageType &&
                (message.DestinationAddress == AddressEnum.Broadcast || ack.SourceAddress == message.DestinationAddress);
        }

        /// <summary>
        /// Takes the ack that answers the message, waiting up to millisecondsTimeout for it.
        /// Returns null on timeout.
        /// </summary>
        public async Task<AckMessage> WaitMatchedAsync(AgriBusMessage message, int millisecondsTimeout, CancellationToken cancellationToken = default)
        {
            var limit = TimerCountUtility.TimerCount + (ulong)Math.Max(0, millisecondsTimeout);
            while (true)
            {
                Task received;
                lock (SyncRoot)
                {
                    var ack = StoredMessages.Find(a => IsMatched(a, message));
                    if (ack != null)
                    {
                        StoredMessages.Remove(ack);
                        return ack;
                    }
                    received = Received.Task;
                }

                var now = TimerCountUtility.TimerCount;
                if (limit <= now)
                {
                    return null;
                }
                await Task.WhenAny(received, Task.Delay((int)(limit - now), cancellationToken));
                cancellationToken.ThrowIfCancellationRequested();
            }
        }
    }
}
