/*
 * Holds the GNSS correction settings in their own SQLite table. The constructor with forDemo
 * creates a new item through SettingsItem, and the empty one leaves every field at its default.
 */
using SQLite;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// GNSS補正設定
    /// </summary>
    [Table("GnssCorrectionSettingsItems"), FetchOrder("ORDER BY CreatedDateTime")]
    public class GnssCorrectionSettingsItem : SettingsItem
    {
        public GnssCorrectionSettingsItem()
        {
        }

        public GnssCorrectionSettingsItem(bool forDemo)
            : base(forDemo)
        {
        }
    }
}
