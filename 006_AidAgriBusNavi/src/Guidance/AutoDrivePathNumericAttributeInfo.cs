/*
 * Defines the numeric attributes, each with name, unit, display format and description, given to
 * the Polyline that SetPointA and CreateRefLineFromDirection build for a reference line.
 */
using System.Collections.Generic;
using Aid.GeoInfo;

namespace Aid.AgriBusNavi.Guidance
{
    /// <summary>
    /// 引照線（自動走行経路）の各点が持つ数値属性。引照線のジオ情報Blobと同じ名前です。
    /// </summary>
    public static class AutoDrivePathNumericAttributeInfo
    {
        /// <summary>
        /// Each key matches its attribute's own name, so lookups by key and by name agree.
        /// </summary>
        public static Dictionary<string, NumericAttributeInfo> NumericAttriuteSettings { get; } = new Dictionary<string, NumericAttributeInfo>
        {
            ["Heading"] = new NumericAttributeInfo("Heading", "°", "0.0", "作業方向を示します。", 0, 1000),
            ["SideOffsetOfCurve"] = new NumericAttributeInfo("SideOffsetOfCurve", "m", "0.00", "曲線の横方向のずれを示します。", 1, 1001),
            ["NextSideOffsetOfCurve"] = new NumericAttributeInfo("NextSideOffsetOfCurve", "m", "0.00", "次の点の曲線の横方向のずれを示します。", 2, 1002),
            ["DistanceTotalInPath"] = new NumericAttributeInfo("DistanceTotalInPath", "m", "0.00", "経路の始点からの距離を示します。", 3, 1003),
            ["NextDistanceTotalInPath"] = new NumericAttributeInfo("NextDistanceTotalInPath", "m", "0.00", "次の点の経路の始点からの距離を示します。", 4, 1004),
        };
    }
}
