/*
 * Gathers the numeric attributes of GeoInfoItem shapes that can colour a track. It maps a chosen
 * attribute, by list position or by name, to its localized display name, its descriptor and a
 * colour scheme. AppendFrom and Append add attributes in the shape's sorted order, dropping names
 * on a fixed exclusion list and any name already present, and keep a list for position and a
 * dictionary for name lookup in step. Colour schemes come from a static per-name table filled by
 * the static constructor, with one shared default as fallback. Clear empties the collected
 * attributes, and AppendFrom adds to whatever is already held.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Aid.Utility;
using Aid.GeoInfo;
using Aid.GeoInfo.View;

namespace Aid.AgriBusNavi
{
	public class GeoInfoItemColorAttributes
	{
		/// <summary>
		/// Scheme for any attribute name absent from AttributeColorInfoDictionary. It is public and
		/// static, so a change to it affects every instance and every unmapped attribute. Its
		/// display range runs from 0 to 100 of Percent type.
		/// </summary>
		public static NumericAttributeColorInfo DefaultTrackPointsNumericAttributeColorInfo = new NumericAttributeColorInfo(
			new DisplayingMinMaxValue(DisplayingMinMaxValueType.Percent, 0.0d),
			new DisplayingMinMaxValue(DisplayingMinMaxValueType.Percent, 100.0d),
			new AhsbColor(0.6d, 240.0d, 0.8d, 0.65d),
			new AhsbColor(0.6d, 0.0d, 0.8d, 0.65d),
			new AhsbColor(0.6d, 240.0d, 0.8d, 0.7d),
			new AhsbColor(0.6d, 0.0d, 0.8d, 0.7d),
			0,
			new PenSize(0, 0));
			
		/// <summary>
		/// Holds the same values as the default scheme, registered under "Height".
		/// </summary>
		private static NumericAttributeColorInfo HeightAttributeColorInfo = new NumericAttributeColorInfo(
			new DisplayingMinMaxValue(DisplayingMinMaxValueType.Percent, 0.0d),
			new DisplayingMinMaxValue(DisplayingMinMaxValueType.Percent, 100.0d),
			new AhsbColor(0.6d, 240.0d, 0.8d, 0.65d),
			new AhsbColor(0.6d, 0.0d, 0.8d, 0.65d),
			new AhsbColor(0.6d, 240.0d, 0.8d, 0.7d),
			new AhsbColor(0.6d, 0.0d, 0.8d, 0.7d),
			0,
			new PenSize(0d, 0d));
			
		/// <summary>
		/// The only scheme whose upper bound uses MaxRatio instead of a percent type; registered
		/// under "Speed".
		/// </summary>
		private static NumericAttributeColorInfo SpeedAttributeColorInfo = new NumericAttributeColorInfo(
			new DisplayingMinMaxValue(DisplayingMinMaxValueType.MinusPercent, 0.0d),
			new DisplayingMinMaxValue(DisplayingMinMaxValueType.MaxRatio, 100.0d),
			new AhsbColor(0.6d, 240.0d, 0.8d, 0.65d),
			new AhsbColor(0.6d, 0.0d, 0.8d, 0.65d),
			new AhsbColor(0.6d, 240.0d, 0.8d, 0.7d),
			new AhsbColor(0.6d, 0.0d, 0.8d, 0.7d),
			0,
			new PenSize(0d, 0d));
		
		/// <summary>
		/// Registered under the key "Slant", not its field name. Like the two guidance schemes, it
		/// passes a trailing true and uses 120 where most schemes use 240 in the second colour
		/// component.
		/// </summary>
		private static NumericAttributeColorInfo AngularAttributeColorInfo = new NumericAttributeColorInfo(
			new DisplayingMinMaxValue(DisplayingMinMaxValueType.MinusPercent, 0.0d),
			new DisplayingMinMaxValue(DisplayingMinMaxValueType.MinusPercent, 12.0d),
			new AhsbColor(0.6d, 120.0d, 0.8d, 0.65d),
			new AhsbColor(0.6d, 0.0d, 0.8d, 0.65d),
			new AhsbColor(0.6d, 120.0d, 0.8d, 0.7d),
			new AhsbColor(0.6d, 0.0d, 0.8d, 0.7d),
			0,
			new PenSize(0, 0),
			true);
		
		/// <summary>
		/// Bounds of 0 to 1, the narrowest range in the table.
		/// </summary>
		private static NumericAttributeColorInfo GuidanceErrorAttributeColorInfo = new NumericAttributeColorInfo(
			new DisplayingMinMaxValue(DisplayingMinMaxValueType.MinusPercent, 0.0d),
			new DisplayingMinMaxValue(DisplayingMinMaxValueType.MinusPercent, 1.0d),
			new AhsbColor(0.6d, 120.0d, 0.8d, 0.65d),
			new AhsbColor(0.6d, 0.0d, 0.8d, 0.65d),
			new AhsbColor(0.6d, 120.0d, 0.8d, 0.7d),
			new AhsbColor(0.6d, 0.0d, 0.8d, 0.7d),
			0,
			new PenSize(0, 0),
			true);
		
		/// <summary>
		/// Bounds of 0 to 5 for the "GuidanceHeadingError" key.
		/// </summary>
		private static NumericAttributeColorInfo GuidanceHeadingErrorAttributeColorInfo = new NumericAttributeColorInfo(
			new DisplayingMinMaxValue(DisplayingMinMaxValueType.MinusPercent, 0.0d),
			new DisplayingMinMaxValue(DisplayingMinMaxValueType.MinusPercent, 5.0d),
			new AhsbColor(0.6d, 120.0d, 0.8d, 0.65d),
			new AhsbColor(0.6d, 0.0d, 0.8d, 0.65d),
			new AhsbColor(0.6d, 120.0d, 0.8d, 0.7d),
			new AhsbColor(0.6d, 0.0d, 0.8d, 0.7d),
			0,
			new PenSize(0, 0),
			true);
		
		private static NumericAttributeColorInfo IndexAttributeColorInfo = new NumericAttributeColorInfo(
			new DisplayingMinMaxValue(DisplayingMinMaxValueType.MinusPercent, 0.0d),
			new DisplayingMinMaxValue(DisplayingMinMaxValueType.MinusPercent, 15.0d),
			new AhsbColor(0.6d, 240.0d, 0.8d, 0.65d),
			new AhsbColor(0.6d, 0.0d, 0.8d, 0.65d),
			new AhsbColor(0.6d, 240.0d, 0.8d, 0.7d),
			new AhsbColor(0.6d, 0.0d, 0.8d, 0.7d),
			0,
			new PenSize(0d, 0d));
		
		private static NumericAttributeColorInfo HeadingAttributeColorInfo = new NumericAttributeColorInfo(
			new DisplayingMinMaxValue(DisplayingMinMaxValueType.MinusPercent, 0.0d),
			new DisplayingMinMaxValue(DisplayingMinMaxValueType.MinusPercent, 360.0d),
			new AhsbColor(0.6d, 0.0d, 0.8d, 0.65d),
			new AhsbColor(0.6d, 360.0d, 0.8d, 0.65d),
			new AhsbColor(0.6d, 0.0d, 0.8d, 0.7d),
			new AhsbColor(0.6d, 360.0d, 0.8d, 0.7d),
			0,
			new PenSize(0d, 0d));
		
		/// <summary>
		/// Bounds of 0 to 8 for the "GnssStatus" key.
		/// </summary>
		private static NumericAttributeColorInfo GnssStatusAttributeColorInfo = new NumericAttributeColorInfo(
			new DisplayingMinMaxValue(DisplayingMinMaxValueType.MinusPercent, 0.0d),
			new DisplayingMinMaxValue(DisplayingMinMaxValueType.MinusPercent, 8.0d),
			new AhsbColor(0.6d, 240.0d, 0.8d, 0.65d),
			new AhsbColor(0.6d, 0.0d, 0.8d, 0.65d),
			new AhsbColor(0.6d, 240.0d, 0.8d, 0.7d),
			new AhsbColor(0.6d, 0.0d, 0.8d, 0.7d),
			0,
			new PenSize(0d, 0d));

		/// <summary>
		/// The only scheme whose lower bound is nonzero: 4 to 15.
		/// </summary>
		private static NumericAttributeColorInfo GnssNumOfSatsAttributeColorInfo = new NumericAttributeColorInfo(
			new DisplayingMinMaxValue(DisplayingMinMaxValueType.MinusPercent, 4.0d),
			new DisplayingMinMaxValue(DisplayingMinMaxValueType.MinusPercent, 15.0d),
			new AhsbColor(0.6d, 240.0d, 0.8d, 0.65d),
			new AhsbColor(0.6d, 0.0d, 0.8d, 0.65d),
			new AhsbColor(0.6d, 240.0d, 0.8d, 0.7d),
			new AhsbColor(0.6d, 0.0d, 0.8d, 0.7d),
			0,
			new PenSize(0d, 0d));


		/// <summary>
		/// Filled once by the static constructor with seven name-to-scheme entries; both
		/// GetTrackColorInfo overloads read it by exact, case-sensitive attribute name.
		/// </summary>
		public static Dictionary<String, NumericAttributeColorInfo> AttributeColorInfoDictionary { get; } = new Dictionary<String, NumericAttributeColorInfo>();

		/* 注意)TrackPointsのNumeric属性の一覧に表示させたくない属性名一覧。
		         下線名は[XMLファイル作成時の凡例]
		         下線名は[トラックポイント表示パネルの16進数グリッド属性時の異常値表示対応]
		 */
		private static List<string> ExcludingTrackPointsNumericAttributeInfoNameList { get; } = new List<string>()
		{
			/* HeadingRollPitchDevice用 */
			"SingleAntennaHeading",			/* 旧仕様の方位。生値。_SingleHeading */
			"MultiAntennaHeading",			/* 新仕様の方位。生値。_MultiHeading */
			"Direction",								/* 旧仕様の方位。調整済値。haccView。GGA優先。_HeadingFeel */
			"Index",										/* 現在案内線分の線分番号(0～)。plotView。_RefLineIndex */
			"Heading",									/* 案内線に対する進行方向。plotView。_Heading(GLViewで使用) */
			/* TrackCommon用 */
			"WorkWidth",								/* 独自拡張トラックポイント情報 */
			"IsWorking",								/* 独自拡張トラックポイント情報 */
			/* RollPitch用（※1種類分のみを交互に） */
			"Roll",											/* 水平角度。haccView。Accel優先。_Roll */
			"Pitch",										/* 垂直角度。haccView。Accel優先。_Pitch */
			/* 傾斜角用 */
			"AccelX",										/* 3軸加速度センサのX角。 */
			"AccelY",										/* 3軸加速度センサのY角。 */
			"AccelZ",										/* 3軸加速度センサのZ角。 */
			/* 角速度用 */
			"GyroX",										/* 3軸ジャイロセンサのX角。 */
			"GyroY",										/* 3軸ジャイロセンサのY角。 */
			"GyroZ",										/* 3軸ジャイロセンサのZ角。 */
			/* 独自属性 */
			"RefLineExists",						/* 独自拡張トラックポイント情報 */
			"AutoSteerMode",						/* 独自拡張トラックポイント情報。_HXGNCommon.SteerSw */
			"AutoSteerMeasuredValue",	/* 独自拡張トラックポイント情報。_AutoSteerMeasuredValue. */
			"HxgnEncoderPositionFeedbackEnabled",
			"HxgnControlStatus",
			"HxgnEncoderCenterPosition",
			"HxgnEncoderPositionLimit",
			"HxgnEncoderPositionMin",
			"HxgnEncoderPositionMax",
			"AutoDriveIndexOnPath"};

		/// <summary>
		/// Runs before the class is first used. Dictionary.Add throws on a repeated key, so each
		/// name can be registered only once here.
		/// </summary>
		static GeoInfoItemColorAttributes()
		{
			AttributeColorInfoDictionary.Add("Height", HeightAttributeColorInfo);
			AttributeColorInfoDictionary.Add("Speed", SpeedAttributeColorInfo);
			AttributeColorInfoDictionary.Add("Slant", AngularAttributeColorInfo);
			AttributeColorInfoDictionary.Add("GuidanceError", GuidanceErrorAttributeColorInfo);
			AttributeColorInfoDictionary.Add("GuidanceHeadingError", GuidanceHeadingErrorAttributeColorInfo);

			AttributeColorInfoDictionary.Add("GnssStatus", GnssStatusAttributeColorInfo);
			AttributeColorInfoDictionary.Add("GnssNumOfSats", GnssNumOfSatsAttributeColorInfo);
		}

		// ---------------------------------------------------------
		// 外部参照プロパティ
		// ---------------------------------------------------------

		/// <summary>
		/// Numeric属性情報のリスト
		/// </summary>
		public List<NumericAttributeInfo> NumericAttributeInfoList { get; } = new List<NumericAttributeInfo>();

		/// <summary>
		/// Numeric属性情報の辞書
		/// </summary>
		public Dictionary<string, NumericAttributeInfo> NumericAttributeInfoDictionary { get; } = new Dictionary<string, NumericAttributeInfo>();
		
		/// <summary>
		/// GeoInfoModuleアクセサ
		/// </summary>
		public GeoInfoModule GeoInfoModule { get; private set; }
		
		/// <summary>
		/// Shapeアクセサ
		/// </summary>
		public Shape Shape { get; private set; }
		
		/// <summary>
		/// NumericAttributeInfoList に現在あるアイテム数
		/// </summary>
		public int NumOfAttributes { get; private set; }
		
		/// <summary>
		/// Supplies localized names. It must be non-null by the time a GetTrackColorInfo overload
		/// finds an attribute, because GetValue is called on it.
		/// </summary>
		private LocalizationTable TextLocalizationTable { get; set; }

		// ---------------------------------------------------------
		// コンストラクタ
		// ---------------------------------------------------------
		public GeoInfoItemColorAttributes(LocalizationTable textLocalizationTable)
		{
			this.TextLocalizationTable = textLocalizationTable;
		}

		// ---------------------------------------------------------
		// 外部参照メソッド
		// ---------------------------------------------------------
		public void Clear()
		{
			// Resets the collected attributes and the count together; GeoInfoModule and Shape keep
			// their last values.
			this.NumericAttributeInfoList.Clear();
			this.NumericAttributeInfoDictionary.Clear();
			this.NumOfAttributes = 0;
		}
		
		/// <summary>
		/// Adds to the existing collection instead of replacing it, so callers wanting only this
		/// item's attributes call Clear first. A null item, or one without a module, resets
		/// GeoInfoModule and Shape but leaves collected attributes in place. A module with a null
		/// Shape is kept, and nothing is added.
		/// </summary>
		public void AppendFrom(GeoInfoItem item)
		{
			if (item == null)
			{
				this.GeoInfoModule = null;
				this.Shape = null;
			}
			else
			{
				this.GeoInfoModule = item.Module;
				
				if (this.GeoInfoModule != null)
				{
					this.Shape = this.GeoInfoModule.Shape;

					if (this.Shape != null)
					{
						// List order follows SortedNumericAttributeInfo, and that order is what
						// the index overload of GetTrackColorInfo counts against.
						foreach (var attrInfo in this.Shape.SortedNumericAttributeInfo)
						{
							this.Append(attrInfo);
						}
					}
				}
				else
				{
					this.Shape = null;
				}
			}
			
			// NumOfAttributes is refreshed only here and in Clear, so attributes added by direct
			// Append calls are not counted until the next AppendFrom.
			this.NumOfAttributes = this.NumericAttributeInfoList.Count;
		}
		
		public void Append(NumericAttributeInfo attrInfo)
		{
			// Excluded names are matched exactly and dropped silently; attrInfo must be non-null
			// because its Name is read.
			if (GeoInfoItemColorAttributes.ExcludingTrackPointsNumericAttributeInfoNameList.Contains(attrInfo.Name))
			{
				return;
			}
			
			// The first descriptor seen for a name wins, and later ones with the same name are
			// ignored. The list and the dictionary are changed together, only here and in Clear,
			// so they hold the same entries.
			if (!this.NumericAttributeInfoDictionary.ContainsKey(attrInfo.Name))
			{
				this.NumericAttributeInfoList.Add(attrInfo);
				this.NumericAttributeInfoDictionary.Add(attrInfo.Name, attrInfo);
			}
		}

		// ---------------------------------------------------------
		// 数字属性の番号から色属性を参照
		// ---------------------------------------------------------
		public void GetTrackColorInfo(int index, out String localizedName, out NumericAttributeInfo attrInfo, out NumericAttributeColorInfo attrColorInfo)
		{
			// 無効値を返す場合の初期化
			localizedName = string.Empty;
			// With no attributes, every output stays at these values: an empty name and a null
			// descriptor and scheme.
			attrInfo = null;
			attrColorInfo = null;
			
			// 属性が無い場合は戻る
			if (this.NumericAttributeInfoList.Count == 0)
			{
				return;
			}
			
			// 番号が範囲外の場合は先頭(０)を参照
			if (index < 0 || this.NumericAttributeInfoList.Count <= index)
			{
				// Out-of-range positions fall back to the first attribute: with three attributes,
				// index 5 and index -1 both return attribute 0.
				index = 0;
			}
			
			// 指定番号の属性情報を取得
			attrInfo = this.NumericAttributeInfoList[index];
			
			// 属性名によって属性色情報を取得
			localizedName = this.TextLocalizationTable.GetValue(attrInfo.Name, "Name");

			// Names without an entry get the default scheme, so attrColorInfo is non-null whenever
			// attrInfo is.
			if (GeoInfoItemColorAttributes.AttributeColorInfoDictionary.ContainsKey(attrInfo.Name))
			{
				attrColorInfo = GeoInfoItemColorAttributes.AttributeColorInfoDictionary[attrInfo.Name];
			}
			else
			{
				attrColorInfo = GeoInfoItemColorAttributes.DefaultTrackPointsNumericAttributeColorInfo;
			}
		}

		/// <summary>
		/// Looks up by attribute name instead of position and also returns the attribute's list
		/// position. It gives -1 and null outputs when the name was never collected or was
		/// excluded.
		/// </summary>
		public void GetTrackColorInfo(string name, out String localizedName, out NumericAttributeInfo attrInfo, out NumericAttributeColorInfo attrColorInfo, out int index)
		{
			// 無効値を返す場合の初期化
			localizedName = string.Empty;
			attrInfo = null;
			attrColorInfo = null;
			index = -1;
			
			if (!this.NumericAttributeInfoDictionary.ContainsKey(name))
			{
				return;
			}
			
			attrInfo = this.NumericAttributeInfoDictionary[name];
			// Append adds each entry to both collections, so IndexOf finds the one taken from the
			// dictionary.
			index = this.NumericAttributeInfoList.IndexOf(attrInfo);
			
			// 属性名によって属性色情報を取得
			localizedName = this.TextLocalizationTable.GetValue(attrInfo.Name, "Name");

			if (GeoInfoItemColorAttributes.AttributeColorInfoDictionary.ContainsKey(attrInfo.Name))
			{
				attrColorInfo = GeoInfoItemColorAttributes.AttributeColorInfoDictionary[attrInfo.Name];
			}
			else
			{
				// Uses the same default fallback as the index overload.
				attrColorInfo = GeoInfoItemColorAttributes.DefaultTrackPointsNumericAttributeColorInfo;
			}
		}
	}
}
