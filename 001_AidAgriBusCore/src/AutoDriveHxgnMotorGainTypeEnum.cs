namespace Aid.AgriBusCore
{
    /// <summary>
    /// 自動操舵モーターのゲイン。値は操舵コマンドでそのまま送るゲインで、設定の既定値 500 が Normal です。
    /// </summary>
    public enum AutoDriveHxgnMotorGainTypeEnum
    {
        Low = 250,
        Normal = 500,
        High = 1000,
    }
}
