/*
 * Adds a version pass to DocumentItemHandler for settings items. Each item older than the given
 * version code is upgraded and marked modified.
 */
namespace Aid.AgriBusNavi
{
    /// <summary>
    /// 設定データを扱う
    /// </summary>
    /// <typeparam name="T">設定データの型</typeparam>
    public class SettingsItemHandler<T> : DocumentItemHandler<T> where T : SettingsItem
    {
        public SettingsItemHandler(DocumentItemSync<T> sync)
            : base(sync) { }

        public void OnVersionChanged(int currentVersionCode)
        {
            foreach (T item in List.ItemListArray)
            {
                // For example, an item at version 3 with currentVersionCode 5 gets
                // OnVersionChanged(5) while its VersionCode is still 3, then becomes 5 and is
                // marked modified. Items at 5 or higher are left untouched.
                if (item.VersionCode < currentVersionCode)
                {
                    item.OnVersionChanged(currentVersionCode);
                    item.VersionCode = currentVersionCode;
                    item.SetModified();
                }
            }
        }
    }
}
