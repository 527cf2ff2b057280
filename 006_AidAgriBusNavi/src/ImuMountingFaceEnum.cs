/*
 * Defines the IMU mounting faces and device faces as numbered values; the named mounting faces are
 * aliases that share the values of the axis codes.
 */
namespace Aid.AgriBusNavi
{
    /// <summary>
    /// IMU の取付面。値は設定画面のスピナー順（床、天井、背面、正面、左側面、右側面）で、GPlusMountingInfoMessage では 1 バイトで送られる。
    /// </summary>
    public enum ImuMountingFaceEnum
    {
        XpYu = 0,
        XmYu = 1,
        XpZp = 2,
        XmZp = 3,
        XmYp = 4,
        XpYp = 5,

        /// <summary>
        /// Each name equals the code above it, so Floor == XpYu (0).
        /// </summary>
        Floor = XpYu,
        Ceiling = XmYu,
        Back = XpZp,
        Front = XmZp,
        Left = XmYp,
        Right = XpYp
    }

    /// <summary>
    /// IMU のデバイス面（電源ランプ方向）。DfPx から DfNz は設定画面のスピナー順（前、左、後、右）。
    /// </summary>
    public enum ImuDeviceFaceEnum
    {
        DfPx = 0,
        DfNx = 1,
        DfPz = 2,
        DfNz = 3,
        /// <summary>
        /// Top to Left are distinct values 4 to 7, not aliases of DfPx to DfNz.
        /// </summary>
        Top = 4,
        Bottom = 5,
        Right = 6,
        Left = 7
    }
}
