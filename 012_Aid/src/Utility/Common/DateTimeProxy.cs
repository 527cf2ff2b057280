/*
 * Supplies local and UTC time from either the system clock or a stored playback time, selected by
 * ProxyType. The playback time changes only when Now or UtcNow is assigned. Both setters pass
 * through SetPlayBackUtcDateTime, which stores the value in UTC and raises static events with a
 * null sender. Assigning works in either mode, but the stored value is read only in Playback mode.
 */
using System;

namespace Aid.Utility.Common
{
    public static class DateTimeProxy
    {
        public const double PlaybackTimeJumpMinutesThreshold = 5;

        public static event EventHandler<EventArgs> PlaybackTimeStarted;
        public static event EventHandler<EventArgs> PlaybackTimeJumped;

        private static DateTime? PlayBackUtcDateTimeNow { get; set; } = null;
        public static ProxyTypeEnum ProxyType { get; set; }

        public static DateTime Now
        {
            get
            {
                switch (ProxyType)
                {
                    case ProxyTypeEnum.Real:
                        return DateTime.Now;
                    // Until a time has been assigned, Playback mode falls back to the system
                    // clock.
                    case ProxyTypeEnum.Playback:
                        if (PlayBackUtcDateTimeNow.HasValue)
                        {
                            return PlayBackUtcDateTimeNow.Value.ToLocalTime();
                        }
                        return DateTime.Now;
                    default:
                        // DO NOTHING
                        break;
                }

                return DateTime.Now;
            }
            set
            {
                SetPlayBackUtcDateTime(value.ToUniversalTime());
            }
        }

        public static DateTime UtcNow
        {
            get
            {
                switch (ProxyType)
                {
                    case ProxyTypeEnum.Real:
                        return DateTime.UtcNow;
                    case ProxyTypeEnum.Playback:
                        if (PlayBackUtcDateTimeNow.HasValue)
                            return PlayBackUtcDateTimeNow.Value;
                        else
                            return DateTime.UtcNow;
                    default:
                        // DO NOTHING
                        break;
                }

                return DateTime.UtcNow;
            }
            set
            {
                // Stored as given with no ToUniversalTime call, so the value must already be UTC.
                SetPlayBackUtcDateTime(value);
            }
        }

        /// <summary>
        /// If playback time jumps more than 5 minutes, it fires PlaybackTimeJumped event. 
        /// </summary>
        private static void SetPlayBackUtcDateTime(DateTime utcDateTime)
        {
            if (PlayBackUtcDateTimeNow.HasValue)
            {
                var timeShift = (utcDateTime - PlayBackUtcDateTimeNow.Value);
                // Stored before the event fires, so handlers see the new time. Example: with 12:00
                // stored, setting 12:04 is a 4 minute shift and raises nothing; setting 12:10 next
                // is a 6 minute shift and raises PlaybackTimeJumped; a shift of exactly 5 raises
                // nothing.
                PlayBackUtcDateTimeNow = utcDateTime;
                // if PB time jumps more than 5 minutes, fire PlaybackTimeJumped.
                if (PlaybackTimeJumpMinutesThreshold < Math.Abs(timeShift.TotalMinutes))
                {
                    PlaybackTimeJumped?.Invoke(null, new EventArgs());
                }
            }
            else
            {
                // Nothing in this class sets the field back to null, so this branch and
                // PlaybackTimeStarted run at most once per process.
                PlayBackUtcDateTimeNow = utcDateTime;
                PlaybackTimeStarted?.Invoke(null, new EventArgs());
            }
        }

        public enum ProxyTypeEnum
        {
            Real = 0,
            Playback
        }
    }
}
