/*
 * Holds the latest GNSS fix for navigation: fix quality, UTM position, time, satellite counts,
 * HDOP, headings, speed, attitude and the last GGA sentence. Decoders such as Nmea0183Decoder
 * write into an instance field by field. UpdateWith copies every value into another instance, and
 * its overload then replaces heading, speed and attitude with corrected values. Each RxStatus
 * records when a kind of data last arrived, using TimerCountUtility's count, and reports it as
 * active for Timeout afterwards.
 */
using System;

using Aid.GeoInfo;
using Aid.Utility;

namespace Aid.Navigation
{
    /// <summary>
    /// GNSS 受信機から得た測位情報（位置、測位状態、方位、速度、衛星数）を保持します。
    /// </summary>
    public class GnssProperties
    {
        /// <summary>
        /// 測位状態。値は GGA の測位品質と同じで、受信なしを -1 とします。
        /// </summary>
        public enum GnssStatusEnum
        {
            /// <summary>
            /// This is the starting value until a GGA sentence is decoded. The decoder casts the
            /// GGA quality number straight to this enum, so a quality outside 0 to 8 gives an
            /// unnamed value.
            /// </summary>
            NoConnection = -1,
            Invalid = 0,
            Single = 1,
            Dgps = 2,
            Ppp = 3,
            RtkFix = 4,
            RtkFloat = 5,
            Edr = 6,
            Manual = 7,
            Sim = 8,
        }

        /// <summary>
        /// 受信状態。Update から Timeout ミリ秒の間は有効とみなします。
        /// </summary>
        public class RxStatus
        {
            public const ulong Timeout = 3000;

            private ulong? UpdatedTimerCount { get; set; }

            /// <summary>
            /// Stays inactive until Update is first called. With an update at count 3000, a count
            /// of 5000 gives an age of 2000, which is active, while 6000 gives 3000, which is not,
            /// because the comparison is strict.
            /// </summary>
            public bool IsActive => this.UpdatedTimerCount.HasValue && TimerCountUtility.TimerCount - this.UpdatedTimerCount.Value < Timeout;

            public void Update()
            {
                this.UpdatedTimerCount = TimerCountUtility.TimerCount;
            }

            /// <summary>
            /// Copies only the time stamp, so both statuses expire together. Copying a status that
            /// was never updated makes this one inactive.
            /// </summary>
            public void OverwriteWith(RxStatus status)
            {
                this.UpdatedTimerCount = status.UpdatedTimerCount;
            }
        }

        public GnssStatusEnum GnssStatus { get; set; } = GnssStatusEnum.NoConnection;

        public UtmPoint UtmPoint { get; set; } = UtmPoint.Zero;

        /// <summary>
        /// Has no storage of its own: each get converts the UTM point, and each set replaces it.
        /// </summary>
        public LatLonPoint LatLonPoint
        {
            get { return this.UtmPoint.ToLatLonPoint(); }
            set { this.UtmPoint = value.ToUtmPoint(); }
        }

        /// <summary>
        /// The decoder keeps this date when a sentence brings only the time of day.
        /// </summary>
        public DateTime UtcDateTime { get; set; } = DateTime.UtcNow;

        public int NumOfSats { get; set; }

        public int NumOfSatsLocationListener { get; set; }

        public double Hdop { get; set; }

        public double SignalStrengthAverage { get; set; }

        /// <summary>
        /// 移動から求めた方位（度、北を 0 として反時計回り）
        /// </summary>
        public float? SingleAntennaHeading { get; set; }

        /// <summary>
        /// 速度（m/s）
        /// </summary>
        public float SingleAntennaVelocity { get; set; }

        /// <summary>
        /// 2 アンテナで求めた方位（度、北を 0 として反時計回り）
        /// </summary>
        public float? MultiAntennaHeading { get; set; }

        public float? Roll { get; set; }

        public float? Pitch { get; set; }

        public bool GeoMagHeadingEnabled { get; set; }

        public float GeoMagHeading { get; set; }

        public string LastGxggaMessage { get; set; }

        /// <summary>
        /// Refreshed only by a GGA sentence that carries a fix and coordinates, whereas
        /// GxggaMessageRxStatus is refreshed by every decoded GGA sentence.
        /// </summary>
        public RxStatus PositionStatus { get; } = new RxStatus();

        public RxStatus GxggaMessageRxStatus { get; } = new RxStatus();

        /// <summary>
        /// The two RxStatus properties are read-only, so their time stamps are copied into this
        /// instance's own objects rather than the objects being shared. A property added to the
        /// class must also be added here, or it keeps its old value.
        /// </summary>
        public void UpdateWith(GnssProperties source)
        {
            this.GnssStatus = source.GnssStatus;
            this.UtmPoint = source.UtmPoint;
            this.UtcDateTime = source.UtcDateTime;
            this.NumOfSats = source.NumOfSats;
            this.NumOfSatsLocationListener = source.NumOfSatsLocationListener;
            this.Hdop = source.Hdop;
            this.SignalStrengthAverage = source.SignalStrengthAverage;
            this.SingleAntennaHeading = source.SingleAntennaHeading;
            this.SingleAntennaVelocity = source.SingleAntennaVelocity;
            this.MultiAntennaHeading = source.MultiAntennaHeading;
            this.Roll = source.Roll;
            this.Pitch = source.Pitch;
            this.GeoMagHeadingEnabled = source.GeoMagHeadingEnabled;
            this.GeoMagHeading = source.GeoMagHeading;
            this.LastGxggaMessage = source.LastGxggaMessage;
            this.PositionStatus.OverwriteWith(source.PositionStatus);
            this.GxggaMessageRxStatus.OverwriteWith(source.GxggaMessageRxStatus);
        }

        /// <summary>
        /// 受信値を写し、方位・速度・姿勢は補正後の値で置き換えます。
        /// </summary>
        public void UpdateWith(GnssProperties source, float singleAntennaHeading, float singleAntennaVelocity, float? multiAntennaHeading, float roll, float pitch)
        {
            // The full copy must come first. Calling it after the assignments would bring back the
            // source's uncorrected values. Roll and pitch always end up non-null.
            this.UpdateWith(source);
            this.SingleAntennaHeading = singleAntennaHeading;
            this.SingleAntennaVelocity = singleAntennaVelocity;
            this.MultiAntennaHeading = multiAntennaHeading;
            this.Roll = roll;
            this.Pitch = pitch;
        }
    }
}
