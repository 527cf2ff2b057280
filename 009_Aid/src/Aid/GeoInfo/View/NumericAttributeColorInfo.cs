/*
 * Maps a numeric attribute value to a paint colour and pen size. GetRatio resolves a lower and an
 * upper bound, each by its own DisplayingMinMaxValueType from stored settings or from a
 * NumericAttributeStatInfo, and places the value between them; GetPaintParamFromRatio optionally
 * snaps that position to GradationStep bands and interpolates colour and size between the min and
 * max settings. Pen and brush keep separate colour pairs but share one pen-size pair.
 * GetValueFromRatio resolves the bounds the same way to turn a position back into a value.
 */
namespace Aid.GeoInfo.View
{
	#region using

	using System;
	using Aid.Utility;

	#endregion


	/// <summary>
	/// 凡例の配色パターン
	/// </summary>
	public enum ColorPattern
	{
		GreenDense,
	}

	/// <summary>
	/// ペンサイズと塗りつぶし表現の情報クラス
	/// </summary>
	public class NumericAttributeColorInfo
	{
		/// <summary>
		/// ペンのデフォルトサイズ
		/// </summary>
		#region 定数

		private const double DEFAULT_PENSIZE = 0.75;

		/// <summary>
		/// ペンの表現のデフォルト色相間隔
		/// </summary>
		private const int DEFAULT_GRADATIONSTEP = 0;

		#endregion

		#region メンバ変数



		/// <summary>
		/// 色相の描画開始値
		/// </summary>
		private double m_MinPaintValue;
		/// <summary>
		/// 色相の描画終了値
		/// </summary>
		private double m_MaxPaintValue;


		/// <summary>
		/// 色相の描画開始値を計算するための種類
		/// </summary>
		private DisplayingMinMaxValueType m_MinPaintValueType;
		/// <summary>
		/// 色相の描画終了値を計算するための種類
		/// </summary>
		private DisplayingMinMaxValueType m_MaxPaintValueType;

		/// <summary>
		/// ペンの描画開始値の太さ
		/// </summary>
		private double m_MinPenSize;
		/// <summary>
		/// ペンの描画終了値の太さ
		/// </summary>
		private double m_MaxPenSize;
		/// <summary>
		/// ペンの描画開始値の色
		/// </summary>
		private AhsbColor m_MinPenColor;
		/// <summary>
		/// ペンの描画終了値の色
		/// </summary>
		private AhsbColor m_MaxPenColor;
		/// <summary>
		/// ペンの塗りつぶし描画開始値の色
		/// </summary>
		private AhsbColor m_MinBrushColor;
		/// <summary>
		/// ペンの塗りつぶし描画終了値の色
		/// </summary>
		private AhsbColor m_MaxBrushColor;
		/// <summary>
		/// ペンの表現色相間隔
		/// </summary>
		private int m_GradationStep;

		#endregion

		#region プロパティ

		#endregion

		#region 関連メソッド
		/// <summary>
		/// Default scheme: bounds come from the data's own min and max, and colours run from hue 0
		/// to hue 240 at full saturation; as hue is interpolated as a plain number, middle values
		/// pass through hue 120.
		/// </summary>
		public NumericAttributeColorInfo() :
			this
				(
					new DisplayingMinMaxValue(),
					new DisplayingMinMaxValue(),
					new AhsbColor(1, 0, 1, 0.45),
					new AhsbColor(1, 240, 1, 0.45),
					new AhsbColor(1, 0, 1, 0.5),
					new AhsbColor(1, 240, 1, 0.5),
					DEFAULT_GRADATIONSTEP,
				new PenSize(DEFAULT_PENSIZE, DEFAULT_PENSIZE))
		{
		}

		/// <summary>
		/// A pattern of one hue: GreenDense runs from a light green at the minimum to a dense green at
		/// the maximum, as a continuous blend.
		/// </summary>
		public NumericAttributeColorInfo(DisplayingMinMaxValue minVal, DisplayingMinMaxValue maxVal, ColorPattern pattern) :
			this
				(
					minVal,
					maxVal,
					new AhsbColor(1, 120, 1, 0.8),
					new AhsbColor(1, 120, 1, 0.25),
					new AhsbColor(1, 120, 1, 0.8),
					new AhsbColor(1, 120, 1, 0.25),
					DEFAULT_GRADATIONSTEP,
				new PenSize(DEFAULT_PENSIZE, DEFAULT_PENSIZE))
		{
		}

		/// <summary>
		/// Same colours and pen size as the default scheme, with caller-chosen bounds and gradation
		/// step.
		/// </summary>
		public NumericAttributeColorInfo(DisplayingMinMaxValue minVal, DisplayingMinMaxValue maxVal, int gradation) :
			this
				(
					minVal,
					maxVal,
					new AhsbColor(1, 0, 1, 0.45),
					new AhsbColor(1, 240, 1, 0.45),
					new AhsbColor(1, 0, 1, 0.5),
					new AhsbColor(1, 240, 1, 0.5),
					gradation,
				new PenSize(DEFAULT_PENSIZE, DEFAULT_PENSIZE))
		{
		}

		/// <summary>
		/// Attribute values are used signed, not as absolute values.
		/// </summary>
		public NumericAttributeColorInfo(
			DisplayingMinMaxValue minVal,
			DisplayingMinMaxValue maxVal,
			AhsbColor minPen,
			AhsbColor maxPen,
			AhsbColor minBrush,
			AhsbColor maxBrush,
			int gradation,
			PenSize penSize) :
			this(
				minVal,
				maxVal,
				minPen,
				maxPen,
				minBrush,
				maxBrush,
				gradation,
				penSize,
				false)
		{
		}

		/// <summary>
		/// The bound objects and the PenSize are unpacked into fields and not kept; the AhsbColor
		/// arguments are structs and are copied.
		/// </summary>
		public NumericAttributeColorInfo(
			DisplayingMinMaxValue minVal,
			DisplayingMinMaxValue maxVal,
			AhsbColor minPen,
			AhsbColor maxPen,
			AhsbColor minBrush,
			AhsbColor maxBrush,
			int gradation,
			PenSize penSize,
			bool valueHandleAsAbs)
		{
			if (minVal == null)
				throw new ArgumentNullException();
			if (maxVal == null)
				throw new ArgumentNullException();
			if (penSize == null)
				throw new ArgumentNullException();

			m_MinPaintValueType = minVal.ValueType;
			// For AverageAndFixed, DisplayingMinMaxValue has already limited Value to zero or
			// below, so the stored value is an offset from the average.
			m_MinPaintValue = minVal.Value;

			m_MaxPaintValueType = maxVal.ValueType;
			m_MaxPaintValue = maxVal.Value;

			m_MinPenSize = penSize.Min;
			m_MaxPenSize = penSize.Max;

			m_MinPenColor = minPen;
			m_MaxPenColor = maxPen;
			m_MinBrushColor = minBrush;
			m_MaxBrushColor = maxBrush;
			m_GradationStep = gradation;

			ValueHandleAsAbs = valueHandleAsAbs;
		}

		/// <summary>
		/// Copies every setting field by field; info is read without a null check.
		/// </summary>
		public NumericAttributeColorInfo(NumericAttributeColorInfo info)
		{
			m_MinPaintValue = info.m_MinPaintValue;
			m_MaxPaintValue = info.m_MaxPaintValue;
			m_MinPaintValueType = info.m_MinPaintValueType;
			m_MaxPaintValueType = info.m_MaxPaintValueType;

			m_MinPenSize = info.m_MinPenSize;
			m_MaxPenSize = info.m_MaxPenSize;

			m_MinPenColor = info.m_MinPenColor;
			m_MaxPenColor = info.m_MaxPenColor;
			m_MinBrushColor = info.m_MinBrushColor;
			m_MaxBrushColor = info.m_MaxBrushColor;
			m_GradationStep = info.m_GradationStep;

			ValueHandleAsAbs = info.ValueHandleAsAbs;
		}

		public virtual DisplayingMinMaxValueType MinPaintValueType
		{
			get
			{
				return m_MinPaintValueType;
			}
			set
			{
				m_MinPaintValueType = value;
			}
		}
		public virtual DisplayingMinMaxValueType MaxPaintValueType
		{
			get
			{
				return m_MaxPaintValueType;
			}
			set
			{
				m_MaxPaintValueType = value;
			}
		}

		public double MinPaintValue
		{
			get
			{
				return m_MinPaintValue;
			}
			set
			{
				// When the upper bound's type is not MinMax, both stored values become the new
				// value; otherwise a value above the stored maximum is replaced by it, e.g. with
				// max 10, setting 15 stores 10.
				if (MaxPaintValueType != DisplayingMinMaxValueType.MinMax)
				{
					m_MinPaintValue = m_MaxPaintValue = value;
				}
				else
				{
					//最大値より大きい場合は取り消し
					if (value > m_MaxPaintValue)
						m_MinPaintValue = m_MaxPaintValue;
					else
						m_MinPaintValue = value;
				}
			}
		}
		public double MaxPaintValue
		{
			get
			{
				return m_MaxPaintValue;
			}
			set
			{
				// Mirror of MinPaintValue: a non-MinMax lower type sets both values; otherwise a
				// value below the stored minimum is raised to it, e.g. with min 5, setting 2
				// stores 5.
				if (MinPaintValueType != DisplayingMinMaxValueType.MinMax)
				{
					m_MinPaintValue = m_MaxPaintValue = value;
				}
				else
				{
					//最小値より小さい場合は取り消し
					if (value < m_MinPaintValue)
						m_MaxPaintValue = m_MinPaintValue;
					else
						m_MaxPaintValue = value;
				}
			}
		}
		public double MinPenSize
		{
			get
			{
				return m_MinPenSize;
			}
			set
			{
				m_MinPenSize = value;
			}
		}
		public double MaxPenSize
		{
			get
			{
				return m_MaxPenSize;
			}
			set
			{
				m_MaxPenSize = value;
			}
		}
		public AhsbColor MinPenColor
		{
			get
			{
				return m_MinPenColor;
			}
			set
			{
				m_MinPenColor = value;
			}
		}
		public AhsbColor MaxPenColor
		{
			get
			{
				return m_MaxPenColor;
			}
			set
			{
				m_MaxPenColor = value;
			}
		}
		public AhsbColor MinBrushColor
		{
			get
			{
				return m_MinBrushColor;
			}
			set
			{
				m_MinBrushColor = value;
			}
		}
		public AhsbColor MaxBrushColor
		{
			get
			{
				return m_MaxBrushColor;
			}
			set
			{
				m_MaxBrushColor = value;
			}
		}
		public int GradationStep
		{
			get
			{
				return m_GradationStep;
			}
			set
			{
				m_GradationStep = value;
			}
		}

		/// <summary>
		/// 属性値の絶対値をとる場合はtrue
		/// </summary>
		public bool ValueHandleAsAbs { get; set; }

		/// <summary>
		/// 比率から、値を取得する
		/// </summary>
		/// <param name="statInfo"></param>
		/// <param name="ratio"></param>
		/// <returns></returns>
		public double GetValueFromRatio(NumericAttributeStatInfo statInfo, double ratio)
		{
			// Applies the ratio linearly between the resolved bounds, without ValueHandleAsAbs or
			// gradation snapping: bounds 0 and 200 with ratio 0.25 give 50, and ratios outside 0–1
			// extrapolate.
			if (statInfo == null)
				throw new ArgumentNullException();

			double result = 0;

			double minVal = 0;
			double maxVal = 0;

			#region Min値取得

			// A type matched by no case leaves the bound at 0.
			switch (m_MinPaintValueType)
			{
				case DisplayingMinMaxValueType.Fixed:
					minVal = m_MinPaintValue;
					break;
				case DisplayingMinMaxValueType.MinMax:
					minVal = statInfo.MinValue;
					break;
				case DisplayingMinMaxValueType.AverageAndFixed:
					minVal = statInfo.Average + m_MinPaintValue;
					break;
				case DisplayingMinMaxValueType.AverageAndStdev2:
					// AverageAndStdev2 spans the average plus or minus twice the standard
					// deviation: average 50 and stdev 5 give 40 to 60.
					minVal = statInfo.Average - statInfo.Stdev * 2;
					break;
				case DisplayingMinMaxValueType.Average:
					minVal = statInfo.Average;
					break;
				case DisplayingMinMaxValueType.Stdev2:
					// Stdev2 centres the range on zero, not on the average: the lower bound is
					// minus twice the standard deviation.
					minVal = statInfo.Stdev * 2 * -1;
					break;
				case DisplayingMinMaxValueType.Percent:
					// Percent places the bound that far along the data range: MinValue 10,
					// MaxValue 110 and a stored 20 give 10 + 100 × 20 / 100 = 30.
					minVal = statInfo.MinValue + (statInfo.MaxValue - statInfo.MinValue) * m_MinPaintValue / 100;
					break;
				case DisplayingMinMaxValueType.MinusPercent:
					// MinusPercent uses the stored value as is, like Fixed.
					minVal = m_MinPaintValue;
					break;
				case DisplayingMinMaxValueType.MaxRatio:
					// MaxRatio is a percentage of the data maximum: MaxValue 80 with a stored 25
					// gives 20.
					minVal = statInfo.MaxValue * m_MinPaintValue / 100;
					break;
			}
			#endregion Min値取得

			#region Max値取得
			switch (m_MaxPaintValueType)
			{
				case DisplayingMinMaxValueType.Fixed:
					maxVal = m_MaxPaintValue;
					break;
				case DisplayingMinMaxValueType.MinMax:
					maxVal = statInfo.MaxValue;
					break;
				case DisplayingMinMaxValueType.AverageAndFixed:
					maxVal = statInfo.Average + m_MaxPaintValue;
					break;
				case DisplayingMinMaxValueType.AverageAndStdev2:
					maxVal = statInfo.Average + statInfo.Stdev * 2;
					break;
				case DisplayingMinMaxValueType.Average:
					maxVal = statInfo.Average;
					break;
				case DisplayingMinMaxValueType.Stdev2:
					maxVal = statInfo.Stdev * 2;
					break;
				case DisplayingMinMaxValueType.Percent:
					maxVal = statInfo.MinValue + (statInfo.MaxValue - statInfo.MinValue) * m_MaxPaintValue / 100;
					break;
				case DisplayingMinMaxValueType.MinusPercent:
					maxVal = m_MaxPaintValue;
					break;
				case DisplayingMinMaxValueType.MaxRatio:
					maxVal = statInfo.MaxValue * m_MaxPaintValue / 100;
					break;
			}
			#endregion Max値取得

			result = minVal + (maxVal - minVal) * ratio;

			return result;

		}
		/// <summary>
		/// ペン、ブラシの設定から色とサイズを取得する
		/// </summary>
		/// <param name="statInfo"></param>
		/// <param name="val"></param>
		/// <param name="color"></param>
		/// <param name="size"></param>
		public void GetPenParam(NumericAttributeStatInfo statInfo, double val, ref AhsbColor color, ref double size)
		{
			// Pen and brush share GetPaintParam and differ only in the colour pair they pass; both
			// use the same pen-size pair.
			GetPaintParam(statInfo, val, m_MinPenColor, m_MaxPenColor, ref color, ref size);
		}

		/// <summary>
		/// 比率から、ペンの色を取得する
		/// </summary>
		/// <param name="ratio">比率</param>
		/// <param name="color">色</param>
		/// <param name="size">サイズ</param>
		public void GetPenParamFromRatio(double ratio, ref AhsbColor color, ref double size)
		{
			GetPaintParamFromRatio(ratio, m_MinPenColor, m_MaxPenColor, ref color, ref size);
		}

		/// <summary>
		/// ペン、ブラシの設定から色とサイズを取得する
		/// </summary>
		/// <param name="statInfo"></param>
		/// <param name="val"></param>
		/// <param name="color"></param>
		/// <param name="size"></param>
		public void GetBrushParam(NumericAttributeStatInfo statInfo, double val, ref AhsbColor color, ref double size)
		{
			GetPaintParam(statInfo, val, m_MinBrushColor, m_MaxBrushColor, ref color, ref size);
		}

		/// <summary>
		/// 比率から、ブラシの色を取得する
		/// </summary>
		/// <param name="ratio">比率</param>
		/// <param name="color">色</param>
		/// <param name="size">サイズ</param>
		public void GetBrushParamFromRatio(double ratio, ref AhsbColor color, ref double size)
		{
			GetPaintParamFromRatio(ratio, m_MinBrushColor, m_MaxBrushColor, ref color, ref size);
		}




		/// <summary>
		/// 属性値→比率
		/// </summary>
		/// <param name="statInfo"></param>
		/// <param name="attr"></param>
		/// <returns></returns>
		public double GetRatio(NumericAttributeStatInfo statInfo, double attr)
		{
			if (statInfo == null)
				throw new ArgumentNullException("statInfo");

			double minVal = 0;
			double maxVal = 0;
			double result;

			#region 表示開始値取得
			// Same bound resolution as GetValueFromRatio; both switches must stay in step for a
			// value and its ratio to round-trip.
			switch (m_MinPaintValueType)
			{
				case DisplayingMinMaxValueType.Fixed:
					minVal = m_MinPaintValue;
					break;
				case DisplayingMinMaxValueType.MinMax:
					minVal = statInfo.MinValue;
					break;
				case DisplayingMinMaxValueType.AverageAndFixed:
					minVal = statInfo.Average + m_MinPaintValue;
					break;
				case DisplayingMinMaxValueType.AverageAndStdev2:
					minVal = statInfo.Average - statInfo.Stdev * 2;
					break;
				case DisplayingMinMaxValueType.Average:
					minVal = statInfo.Average;
					break;
				case DisplayingMinMaxValueType.Stdev2:
					minVal = statInfo.Stdev * 2 * -1;
					break;
				case DisplayingMinMaxValueType.Percent:
					minVal = statInfo.MinValue + (statInfo.MaxValue - statInfo.MinValue) * m_MinPaintValue / 100;
					break;
				case DisplayingMinMaxValueType.MinusPercent:
					minVal = m_MinPaintValue;
					break;
				case DisplayingMinMaxValueType.MaxRatio:
					minVal = statInfo.MaxValue * m_MinPaintValue / 100;
					break;
			}
			#endregion 表示開始値取得

			#region 表示終了値取得
			switch (m_MaxPaintValueType)
			{
				case DisplayingMinMaxValueType.Fixed:
					maxVal = m_MaxPaintValue;
					break;
				case DisplayingMinMaxValueType.MinMax:
					maxVal = statInfo.MaxValue;
					break;
				case DisplayingMinMaxValueType.AverageAndFixed:
					maxVal = statInfo.Average + m_MaxPaintValue;
					break;
				case DisplayingMinMaxValueType.AverageAndStdev2:
					maxVal = statInfo.Average + statInfo.Stdev * 2;
					break;
				case DisplayingMinMaxValueType.Average:
					maxVal = statInfo.Average;
					break;
				case DisplayingMinMaxValueType.Stdev2:
					maxVal = statInfo.Stdev * 2;
					break;
				case DisplayingMinMaxValueType.Percent:
					maxVal = statInfo.MinValue + (statInfo.MaxValue - statInfo.MinValue) * m_MaxPaintValue / 100;
					break;
				case DisplayingMinMaxValueType.MinusPercent:
					maxVal = m_MaxPaintValue;
					break;
				case DisplayingMinMaxValueType.MaxRatio:
					maxVal = statInfo.MaxValue * m_MaxPaintValue / 100;
					break;
			}
			#endregion 表示終了値取得

			//絶対値に変換
			if (ValueHandleAsAbs)
			{
				// With ValueHandleAsAbs, -30 and 30 land on the same ratio; the bounds themselves
				// are not made absolute.
				attr = System.Math.Abs(attr);
			}

			//比率の計算
			if (minVal != maxVal)
			{
				// The value goes through Calc.TrimValue with the two bounds before scaling; bounds
				// 0 and 200 with 50 give 0.25.
				result = (
					(Calc.TrimValue(attr, minVal, maxVal) - minVal)
					/ (maxVal - minVal));
			}
			else
			{
				// Equal bounds would divide by zero, so every value maps to the middle of the
				// scale.
				result = 0.5;
			}

			return result;
		}


		#endregion

		/// <summary>
		/// ペン、ブラシの設定から色とサイズを取得する
		/// </summary>
		/// <param name="statInfo"></param>
		/// <param name="attr"></param>
		/// <param name="minColor"></param>
		/// <param name="maxColor"></param>
		/// <param name="color"></param>
		/// <param name="size"></param>
		protected virtual void GetPaintParam(NumericAttributeStatInfo statInfo, double attr, AhsbColor minColor, AhsbColor maxColor, ref AhsbColor color, ref double size)
		{
			if (statInfo == null)
				throw new ArgumentNullException("statInfo");

			// Composes GetRatio and GetPaintParamFromRatio; overriding either virtual method
			// changes both the pen and the brush paths, since both route through here.
			GetPaintParamFromRatio(GetRatio(statInfo, attr), minColor, maxColor, ref color, ref size);
		}

		/// <summary>
		/// 比率から、ペンの色を取得する
		/// </summary>
		/// <param name="ratio">比率</param>
		/// <param name="minColor"></param>
		/// <param name="maxColor"></param>
		/// <param name="color">色</param>
		/// <param name="size">サイズ</param>
		protected virtual void GetPaintParamFromRatio(double ratio, AhsbColor minColor, AhsbColor maxColor, ref AhsbColor color, ref double size)
		{
			#region 色相の画像表現割合処理

			// GradationStep 0 or below keeps the ratio continuous; 1 gives every value the start
			// colour and start pen size.
			if (m_GradationStep == 1)
				ratio = 0f; //表示開始色のみ表示する
			else if (m_GradationStep > 1)
			{
				// Snaps to GradationStep evenly spaced levels: with 5 steps, ratio 0.55 gives
				// index (int)2.75 = 2 and ratio 2/4 = 0.5; ratio 1.0 gives index 5, trimmed to 4,
				// so the top colour is still reached.
				int colorIndex = Calc.TrimValue((int)(ratio * m_GradationStep), 0, m_GradationStep - 1);
				ratio = 1.0 / (m_GradationStep - 1) * colorIndex;
			}

			#endregion

			#region 表示色・サイズの補間
			//ペン径は補間値として算出
			size = (m_MaxPenSize - m_MinPenSize) * ratio + m_MinPenSize;

			//色は補間値
			color.Alpha = (maxColor.Alpha - minColor.Alpha) * ratio + minColor.Alpha;
			// Hue is interpolated with no wrap at 360, so a 0-to-240 pair passes through 120 at
			// ratio 0.5 rather than going the short way through 300.
			color.Hue = (maxColor.Hue - minColor.Hue) * ratio + minColor.Hue;
			color.Saturation = (maxColor.Saturation - minColor.Saturation) * ratio + minColor.Saturation;
			color.Brightness = (maxColor.Brightness - minColor.Brightness) * ratio + minColor.Brightness;
			#endregion

		}

		/// <summary>
		/// 指定情報の内容で自身の値を置き換える
		/// </summary>
		/// <param name="info"></param>
		public void OverwriteWith(NumericAttributeColorInfo info)
		{
			// Replaces this instance's settings in place, field by field like the copy
			// constructor, so every holder of this reference sees the new settings.
			m_MinPaintValue = info.m_MinPaintValue;
			m_MaxPaintValue = info.m_MaxPaintValue;
			m_MinPaintValueType = info.m_MinPaintValueType;
			m_MaxPaintValueType = info.m_MaxPaintValueType;

			m_MinPenSize = info.m_MinPenSize;
			m_MaxPenSize = info.m_MaxPenSize;

			m_MinPenColor = info.m_MinPenColor;
			m_MaxPenColor = info.m_MaxPenColor;
			m_MinBrushColor = info.m_MinBrushColor;
			m_MaxBrushColor = info.m_MaxBrushColor;
			m_GradationStep = info.m_GradationStep;

			ValueHandleAsAbs = info.ValueHandleAsAbs;
		}


	}
}
