namespace Aid.AgriBusCore
{
    /// <summary>
    /// 自動操舵の制御方式。値は設定画面のスピナー順です。
    /// </summary>
    public enum AutoDriveSteerControlTypeEnum
    {
        /// <summary>
        /// 角度指示型
        /// </summary>
        SteerAngleBase = 0,

        /// <summary>
        /// 運動制御型（ジャイロから推定した操舵角で PD 制御）
        /// </summary>
        GyroFeedback = 1,
    }
}
