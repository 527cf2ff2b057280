namespace Aid.AgriBusNavi
{
    /// <summary>
    /// 設定の配布元。TRM の場合は TRM で設定した内容だけを表示します。
    /// </summary>
    public enum ConfigStatusEnum
    {
        Normal,
        TrmConfig,
    }

    /// <summary>
    /// The user's profile as the account manager caches it; ConfigType tells where the settings
    /// shown on the configuration page come from.
    /// </summary>
    public class FireProfile
    {
        public int ConfigType { get; set; }
    }
}
