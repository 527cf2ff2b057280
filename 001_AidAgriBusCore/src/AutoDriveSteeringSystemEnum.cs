namespace Aid.AgriBusCore
{
    /// <summary>
    /// 操舵方式。設定には整数で保存され、既定値は 0 です。
    /// </summary>
    public enum AutoDriveSteeringSystemEnum
    {
    }
}
