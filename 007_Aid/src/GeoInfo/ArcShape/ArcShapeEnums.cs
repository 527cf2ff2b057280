/*
 * Enumerations for shapefile parts, geometry types and dBase column types. ArcShapeType uses
 * explicit numeric codes, while ArcMultiPatchPartType numbers its members implicitly from zero in
 * declared order, so reordering them changes their values.
 */
using System;

namespace Aid.GeoInfo.ArcShape
{
	[Serializable]
	public enum ArcMultiPatchPartType
	{
		TriangleStrip,
		TriangleFan,
		OuterRing,
		InnerRing,
		FirstRing,
		Ring
	}

	[Serializable]
	public enum ArcShapeType
	{
		NullShape = 0,
		Point = 1,
		PolyLine = 3,
		Polygon = 5,
		MultiPoint = 8,
		PointZ = 11,
		PolyLineZ = 13,
		PolygonZ = 15,
		MultiPointZ = 18,
		PointM = 21,
		PolyLineM = 23,
		PolygonM = 25,
		MultiPointM = 28,
		MultiPatch = 31
	}

	public enum dBaseFieldType
	{
		// 字符串格式，长度：1-254
		Character = 'C',// 67
									  // YYYYMMDD
		Date = 'D',// 68
						 // (, +, 0-9, . ),length = 20
		FloatingPointBinaryNumeric = 'F',// 70
														 //1-16 固定长度
		BinaryCodedDecimalNumeric = 'N',// 78
																		// A(ccepted), T(rue)
		Logical = 'L',// 76
									// Memo = Character类型 长度：10
		Memo = 'M'// 77
	}
}
