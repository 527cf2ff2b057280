/*
 * Names the selectable auto-drive module versions, with none at zero.
 */
namespace Aid.AgriBusNavi
{
    /// <summary>
    /// 自動運転モジュールの版。値は設定画面のスピナー順です。
    /// </summary>
    public enum AutoDriveModuleVersionEnum
    {
        none = 0,
        v20221111b = 1,
    }
}
