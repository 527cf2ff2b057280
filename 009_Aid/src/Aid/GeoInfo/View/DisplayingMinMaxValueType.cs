namespace Aid.GeoInfo.View
{
	/// <summary>
	/// 属性値最大最小定義の表示値定義直を表します。
	/// </summary>
	public enum DisplayingMinMaxValueType
	{
		/// <summary>
		/// 表示値が既定値で固定されています。
		/// </summary>
		Fixed,
		/// <summary>
		/// 各ファイルの最大最小値を表示値とします。
		/// </summary>
		MinMax,
		/// <summary>
		/// 平均値、標準偏差2ｺ分を表示値とします。
		/// </summary>
		AverageAndStdev2,
		/// <summary>
		/// 平均値と既定値で表示します。
		/// </summary>
		AverageAndFixed,
		/// <summary>
		/// 平均値を表示値とします。
		/// </summary>
		Average,
		/// <summary>
		/// 標準偏差2ｺ分を表示値とします。
		/// </summary>
		Stdev2,
		/// <summary>
		/// 最小値から最大値までの幅に対する百分率の位置を表示値とします。
		/// </summary>
		Percent,
		/// <summary>
		/// 指定値（負も可）を表示値とします。
		/// </summary>
		MinusPercent,
		/// <summary>
		/// 最大値に対する百分率を表示値とします。
		/// </summary>
		MaxRatio,
	}
}
