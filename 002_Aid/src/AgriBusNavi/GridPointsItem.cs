using SQLite;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// 参照点更新（グリッド状の補正値）
    /// </summary>
    [Table("GridPointsItems"), FetchOrder("ORDER BY CreatedDateTime")]
    public class GridPointsItem : GeoInfoItem
    {
    }
}
