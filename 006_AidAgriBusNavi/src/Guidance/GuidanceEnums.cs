namespace Aid.AgriBusNavi.Guidance
{
    /// <summary>
    /// 旋回制御のフェーズ
    /// </summary>
    public enum TurnPhaseEnum
    {
        None = 0,
        /// <summary>
        /// 旋回開始前の直進
        /// </summary>
        StraightPath1,
        /// <summary>
        /// 1 つ目の円弧
        /// </summary>
        JustBeforeBoundary,
        /// <summary>
        /// 円の中心間の直線
        /// </summary>
        WithinBoundary,
        /// <summary>
        /// 2 つ目の円弧
        /// </summary>
        JustAfterBoundary,
    }
}
