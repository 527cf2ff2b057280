/*
 * Holds one moving body's state: heading, attitude, UTM position, velocity vector, activity flag,
 * GNSS fix quality and direction of travel relative to the body. OverwriteWith copies a whole
 * state into an existing instance, so the instance can be refreshed in place.
 */
using Aid.GeoInfo;
using Aid.Geometry;

namespace Aid.Navigation
{
    /// <summary>
    /// 移動体（トラクター・作業機）の位置・姿勢・速度の状態を保持します。
    /// </summary>
    public class MobileStatus
    {
        /// <summary>
        /// 車体に対する進行方向
        /// </summary>
        public enum DirectionEnum
        {
            Forward = 0,
            Backward = 1,
            Right = 2,
        }

        /// <summary>
        /// 方位（度）。北を 0 として反時計回り。
        /// </summary>
        public float Heading { get; set; }

        /// <summary>
        /// 姿勢（X:ピッチ、Y:ロール、Z:ヨー、度）
        /// </summary>
        public Attitude Angle { get; set; } = Attitude.Zero;

        public UtmPoint Position { get; set; } = UtmPoint.Zero;

        /// <summary>
        /// 速度ベクトル（m/s）
        /// </summary>
        public Vector3 Velocity { get; set; } = Vector3.Zero;

        public bool IsActive { get; set; }

        public GnssProperties.GnssStatusEnum GnssStatus { get; set; } = GnssProperties.GnssStatusEnum.NoConnection;

        public DirectionEnum Direction { get; set; } = DirectionEnum.Forward;

        /// <summary>
        /// Assigns all seven properties. A property added later must also be assigned here, or it
        /// keeps its old value after an overwrite.
        /// </summary>
        public void OverwriteWith(MobileStatus status)
        {
            this.Heading = status.Heading;
            this.Angle = status.Angle;
            this.Position = status.Position;
            this.Velocity = status.Velocity;
            this.IsActive = status.IsActive;
            this.GnssStatus = status.GnssStatus;
            this.Direction = status.Direction;
        }
    }
}
