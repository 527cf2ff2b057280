/*
 * Immutable pair of minimum and maximum pen widths, unpacked by the NumericAttributeColorInfo
 * constructor.
 */
namespace Aid.GeoInfo.View
{
    /// <summary>
    /// ペンサイズを保持するだけのクラス
    /// </summary>
    public class PenSize
    {
        public double Min { get; private set; }
        public double Max { get; private set; }

        public PenSize(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }
}
