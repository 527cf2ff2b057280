/*
 * Keeps the auto-steer settings in their own table, read in creation order, and adds the wheelbase
 * as its one setting.
 */
using SQLite;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// 自動操舵設定
    /// </summary>
    [Table("AutoSteerSettingsItems"), FetchOrder("ORDER BY CreatedDateTime")]
    public class AutoSteerSettingsItem : SettingsItem
    {
        /// <summary>
        /// Used both as the property's initial value and by RestoreFactorySettings, so the two stay
        /// equal.
        /// </summary>
        public const double DefaultWheelBase = 3.0;

        /// <summary>
        /// ホイールベース（m）
        /// </summary>
        public double WheelBase { get; set; } = DefaultWheelBase;

        public AutoSteerSettingsItem()
        {
        }

        public AutoSteerSettingsItem(bool forDemo)
            : base(forDemo)
        {
        }

        public override void RestoreFactorySettings()
        {
            // The wheelbase is reset here before the base restores the settings it owns.
            WheelBase = DefaultWheelBase;
            base.RestoreFactorySettings();
        }
    }
}
