namespace Aid.AgriBusNavi.Guidance
{
    /// <summary>
    /// 圃場面取得のモジュールです。親（トラクター）の状態を写して使います。
    /// </summary>
    public class FieldMakerModule : MobileModule
    {
    }
}
