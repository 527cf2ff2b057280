/*
 * Holds the IMU settings in their own table, adding no fields to SettingsItem and only passing
 * forDemo through.
 */
using SQLite;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// IMU設定
    /// </summary>
    [Table("ImuSettingsItems"), FetchOrder("ORDER BY CreatedDateTime")]
    public class ImuSettingsItem : SettingsItem
    {
        public ImuSettingsItem()
        {
        }

        public ImuSettingsItem(bool forDemo)
            : base(forDemo)
        {
        }
    }
}
