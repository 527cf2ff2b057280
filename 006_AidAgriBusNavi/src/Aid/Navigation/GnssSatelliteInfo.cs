namespace Aid.Navigation
{
    /// <summary>
    /// 衛星 1 機分の受信情報。受信機ごとのメッセージがこれを継承して値を埋める。
    /// </summary>
    public class GnssSatelliteInfo
    {
        public bool IsValid { get; set; }
        public int SatelliteId { get; protected set; }
        /// <summary>
        /// C/N0 [dBHz]
        /// </summary>
        public byte CarrerToNoiseRatio { get; protected set; }
        /// <summary>
        /// 仰角 [deg]
        /// </summary>
        public int Elevation { get; protected set; }
        /// <summary>
        /// 方位角 [deg]
        /// </summary>
        public int Azimuth { get; protected set; }
    }
}
