namespace Aid.AgriBusNavi.Sync
{
    /// <summary>
    /// 項目の状態
    /// Stored as an integer column, so keep the numbering. New, the default, is left out of the
    /// filtered lists.
    /// </summary>
    public enum ItemStatusEnum
    {
        New = 0,
        /// <summary>無効な項目（読み込まない）</summary>
        Unregistered,
        /// <summary>モジュールを読み込んだ項目</summary>
        Load,
        /// <summary>モジュールを解放した項目</summary>
        Unload,
        StoreToRemote,
        StoreToNaas,
        /// <summary>アーカイブ（同期対象外）</summary>
        BackUpMade,
        /// <summary>削除済み（一覧からは外すがデータベースには残す）</summary>
        ItemRemoved
    }
}
