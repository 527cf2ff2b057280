/*
 * Holds the vehicle settings, which here are just the wheelbase with a 3.0 m default. A factory
 * reset restores that default before the base marks the item modified.
 */
using SQLite;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// 車両設定
    /// </summary>
    [Table("VehicleSettingsItems"), FetchOrder("ORDER BY CreatedDateTime")]
    public class VehicleSettingsItem : SettingsItem
    {
        public const double DefaultWheelBase = 3.0;

        /// <summary>
        /// ホイールベース（m）
        /// </summary>
        public double WheelBase { get; set; } = DefaultWheelBase;

        public VehicleSettingsItem()
        {
        }

        public VehicleSettingsItem(bool forDemo)
            : base(forDemo)
        {
        }

        public override void RestoreFactorySettings()
        {
            // Reset before the base call, so the modified mark covers the new value.
            WheelBase = DefaultWheelBase;
            base.RestoreFactorySettings();
        }
    }
}
