/*
 * Estimates an approach heading for the start or end of a track Shape. It averages the horizontal
 * UTM displacement of a run of consecutive segments and turns the mean into an angle in degrees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aid.Geometry;
using Aid.GeoInfo;

namespace Aid.AgriBusNavi
{
	public static class ApproachLine
	{
		/// <summary>
		/// シェープの始点側の指定された個数のトラック線分(歩行線分)から進入方向を計算する
		/// </summary>
		public static float? CalcHeadingApproachLineStart(Shape shape, int count = 5)
		{
			return CalcHeadingApproachLine(shape, 0, count);
		}

		/// <summary>
		/// シェープの終点側の指定された個数のトラック線分(歩行線分)から進入方向を計算する
		/// </summary>
		public static float? CalcHeadingApproachLineEnd(Shape shape, int count = 5)
		{
			// Starting at Count - count - 1 makes the run end on the last point: with 10 points
			// and count 5, segments 4→5 through 8→9 are used.
			return CalcHeadingApproachLine(shape, shape.Count - count - 1, count);
		}

		/// <summary>
		/// シェープの指定された位置以降の指定された個数のトラック線分(歩行線分)から進入方向を計算する
		/// </summary>
		public static float? CalcHeadingApproachLine(Shape shape, int start, int count)
		{
			List<Vector3> dv = new List<Vector3>();

			// 計算できない場合は戻る
			if (start < 0 || count < 1 || shape.Count - 1 < start + count)
			{
				// The run needs count+1 points from start, so a shape that is too short yields
				// null instead of an exception.
				return null;
			}
			
			// ベクトル配列を作成する
			for (int i = start; i < start + count; i++)
			{
				GeoPoint gp0 = shape[i];
				GeoPoint gp1 = shape[i + 1];
				Vector3 v = gp1.UtmPoint - gp0.UtmPoint;
				v.Z = 0;
				dv.Add(v);
			}
			
			// ベクトルの平均を求める
			Vector3 dvAve = new Vector3(
				dv.Select(x => x.X).Average(),
				dv.Select(x => x.Y).Average(),
				dv.Select(x => x.Z).Average());

			// The mean of the vectors equals (last point - first point) / count, so only the run's
			// endpoints matter. The result is -atan2(X, Y) in degrees, within -180 to 180: a run
			// heading +Y gives 0, and one heading +X gives -90.
			return (float)(-1.0 * Math.Atan2(dvAve.X, dvAve.Y) * (360.0 / (Math.PI * 2.0)));
		}
	}
}
