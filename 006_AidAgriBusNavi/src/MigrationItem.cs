namespace Aid.AgriBusNavi
{
    /// <summary>
    /// Firestoreへ移行する旧データの項目
    /// </summary>
    public class MigrationItem
    {
    }
}
