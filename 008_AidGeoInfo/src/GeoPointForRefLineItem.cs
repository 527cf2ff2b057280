/*
 * Extends the field point with heading, curve side offsets and path distance totals, each with a
 * Next counterpart; the constructor sets only the coordinates, leaving these at zero.
 */
namespace Aid.GeoInfo
{
    /// <summary>
    /// 引照線のジオ情報Blobの1点：座標と誘導用の属性
    /// </summary>
    public class GeoPointForRefLineItem : GeoPointForFieldItem
    {
        public double Heading { get; set; }
        public double SideOffsetOfCurve { get; set; }
        public double NextSideOffsetOfCurve { get; set; }
        public double DistanceTotalInPath { get; set; }
        public double NextDistanceTotalInPath { get; set; }

        public GeoPointForRefLineItem(double lat, double lon, double z) : base(lat, lon, z)
        {
        }
    }
}
