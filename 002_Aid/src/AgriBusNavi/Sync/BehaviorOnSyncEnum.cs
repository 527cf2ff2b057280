namespace Aid.AgriBusNavi.Sync
{
    /// <summary>
    /// 保存・同期のときに項目に対して行う処理
    /// Stored as an integer column, so keep the numbering.
    /// </summary>
    public enum BehaviorOnSyncEnum
    {
        None = 0,
        Insert,
        Update,
        Delete
    }
}
