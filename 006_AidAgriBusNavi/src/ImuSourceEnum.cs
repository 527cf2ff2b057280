namespace Aid.AgriBusNavi
{
    /// <summary>
    /// 姿勢推定に使う IMU
    /// </summary>
    public enum ImuSourceEnum
    {
        None = 0,
        External = 1,
    }
}
