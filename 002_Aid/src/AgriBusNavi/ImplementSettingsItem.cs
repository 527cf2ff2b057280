/*
 * Holds the implement settings in the ImplmentSettingsItems table, with SettingsItem's
 * two-constructor pattern and no fields of its own.
 */
using SQLite;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// 作業機設定
    /// </summary>
    [Table("ImplmentSettingsItems"), FetchOrder("ORDER BY CreatedDateTime")]
    public class ImplementSettingsItem : SettingsItem
    {
        public ImplementSettingsItem()
        {
        }

        public ImplementSettingsItem(bool forDemo)
            : base(forDemo)
        {
        }
    }
}
