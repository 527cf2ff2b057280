/*
 * Gives each turn direction a multiplier, and None zeroes any product.
 */
namespace Aid.AgriBusCore
{
    /// <summary>
    /// 旋回方向。値は操舵角の符号（左が正）で、旋回の計算にそのまま掛けます。
    /// </summary>
    public enum TurnDirectionEnum
    {
        Right = -1,
        None = 0,
        Left = 1,
    }
}
