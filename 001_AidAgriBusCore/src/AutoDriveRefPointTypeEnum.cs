/*
 * Lists the guidance reference point choices: the tractor or its implement.
 */
namespace Aid.AgriBusCore
{
    /// <summary>
    /// 誘導の基準点。値は設定画面のスピナー順です。
    /// </summary>
    public enum AutoDriveRefPointTypeEnum
    {
        Tractor = 0,
        Implement = 1,
    }
}
