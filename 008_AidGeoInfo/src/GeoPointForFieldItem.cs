/*
 * Holds one field point's Lat, Lon and Z in settable properties, filled by the single constructor.
 */
namespace Aid.GeoInfo
{
    /// <summary>
    /// 圃場のジオ情報Blobの1点（JSONの名前はプロパティ名のまま）
    /// </summary>
    public class GeoPointForFieldItem
    {
        public double Lat { get; set; }
        public double Lon { get; set; }
        public double Z { get; set; }

        public GeoPointForFieldItem(double lat, double lon, double z)
        {
            Lat = lat;
            Lon = lon;
            Z = z;
        }
    }
}
