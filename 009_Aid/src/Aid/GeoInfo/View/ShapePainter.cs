/*
 * Base for painters that draw map shapes onto an Android canvas. Subclasses supply the colour and
 * attribute variants of DrawShape, DrawUpdatedShape and FillShape, and the concrete DrawShape
 * overloads here forward to them with full opacity. DrawUpdatedAttributeValue takes the state
 * returned by an earlier call, which records its point count, and continues from there. Helpers
 * project a shape's points into one reusable screen-point array, which CreateLinePath can turn
 * into a path. ConvertColorFrom maps a System.Drawing colour to an Android colour in the channel
 * order chosen by ColorMode.
 */
using System;
using System.Drawing.Drawing2D;
using System.Linq;

using Aid.Geometry;
using Aid.Utility;
using Android.Graphics;

using SysColor = System.Drawing.Color;
using SysPoint = System.Drawing.Point;
using SysPointF = System.Drawing.PointF;
using SysRectangleF = System.Drawing.RectangleF;
using AidGeoInfoView.FieldImage;
using Aid.GeoInfo;
using Java.Util;
using Android.Views;


namespace Aid.GeoInfo.View
{
	/// <summary>
	/// 地図バッファへ形状を描画する機能を提するクラスの
	/// 抽象クラスです。
	/// </summary>
	public abstract class ShapePainter
	{
		#region Members

		/// <summary>
		/// 色情報を変数等に保持する順序を取得または設定します。既定値はRgbです。
		/// </summary>
		public ColorModeEnum ColorMode { get; set; } = ColorModeEnum.Rgb;

		/// <summary>
		/// Only Bgr changes ConvertColorFrom; every other value gives RGB order there.
		/// </summary>
		public enum ColorModeEnum
		{
			Rgb,
			Bgr,
			Constant,
			Vertex,
			Specified,
			UserColor
		}

		/// <summary>
		/// 描画する座標点バッファークラスのページサイズです。
		/// </summary>
		public const int RenderingPointBufferPageSize = 100;

		/// <summary>
		/// Shared by all RenderPointsToPointF calls on this painter and only ever grown, so each
		/// call overwrites the previous result, and callers must read only as many entries as the
		/// returned count.
		/// </summary>
		private SysPointF[] _RenderingPointBuffer;

		#endregion
		#region Painting Method

		/// <summary>
		/// 現在描画している形状情報を画像バッファに描画します。
		/// </summary>
		/// <param name="shape">書き込み対象形状情報</param>
		/// <param name="canvas">書き込み先画像クラス</param>
		/// <param name="viewParameter">描画変換パラメータ</param>
		/// <param name="color">書き込み色</param>
		/// <param name="penWidth">書き込みペン幅</param>
		/// <param name="alphaRatio">書き込み色の不透明度</param>
		/// <param name="offsetV">描画変換オフセットベクトル</param>
		/// <returns>状態情報</returns>
		public abstract ILastShapePainterState DrawShape(Shape shape, Canvas canvas, ViewParameter viewParameter,
			SysColor color, double penWidth, float alphaRatio, Vector3 offsetV);

		/// <summary>
		/// 現在描画している形状情報を画像バッファに描画します。
		/// </summary>
		/// <param name="shape">書き込み対象形状情報</param>
		/// <param name="canvas">書き込み先画像クラス</param>
		/// <param name="viewParameter">描画変換パラメータ</param>
		/// <param name="attrInfo">数値属性情報</param>
		/// <param name="attrColorInfo">属性色情報</param>
		/// <param name="interpolator">色補完補間法</param>
		/// <param name="alphaRatio">書き込み色の不透明度</param>
		/// <param name="offsetV">描画変換オフセットベクトル</param>
		/// <returns>状態情報</returns>
		public abstract ILastShapePainterState DrawShape(Shape shape, Canvas canvas, ViewParameter viewParameter,
			NumericAttributeInfo attrInfo, NumericAttributeColorInfo attrColorInfo, IInterpolator interpolator,
			float alphaRatio, Vector3 offsetV);

		/// <summary>
		/// 前回の状態を参照にして、現在描画している形状情報を画像バッファに描画します。
		/// </summary>
		/// <param name="shape">書き込み対象形状情報</param>
		/// <param name="canvas">書き込み先画像クラス</param>
		/// <param name="viewParameter">描画変換パラメータ</param>
		/// <param name="state">前回の状態情報</param>
		/// <param name="color">書き込み色</param>
		/// <param name="penWidth">書き込みペン幅</param>
		/// <param name="offsetV">描画変換オフセットベクトル</param>
		/// <returns>状態情報</returns>
		public abstract ILastShapePainterState DrawUpdatedShape(Shape shape, Canvas canvas, ViewParameter viewParameter,
			ILastShapePainterState state, SysColor color, double penWidth, Vector3 offsetV);

		/// <summary>
		/// 前回の状態を参照にして、現在描画している形状情報を画像バッファに描画します。
		/// </summary>
		/// <param name="shape">書き込み対象形状情報</param>
		/// <param name="canvas">書き込み先画像クラス</param>
		/// <param name="viewParameter">描画変換パラメータ</param>
		/// <param name="state">前回の状態情報</param>
		/// <param name="attrInfo">数値属性情報</param>
		/// <param name="attrColorInfo">属性色情報</param>
		/// <param name="interpolator">色補完補間法</param>
		/// <param name="offsetV">描画変換オフセットベクトル</param>
		/// <returns>状態情報</returns>
		public abstract ILastShapePainterState DrawUpdatedShape(Shape shape, Canvas canvas, ViewParameter viewParameter,
			ILastShapePainterState state, NumericAttributeInfo attrInfo, NumericAttributeColorInfo attrColorInfo,
			IInterpolator interpolator, Vector3 offsetV);

		/// <summary>
		/// 対象ポリゴンを含む、現在描画している形状情報を画像バッファに描画します。
		/// </summary>
		/// <param name="shape">書き込み対象形状情報</param>
		/// <param name="boundary">塗りつぶしポリゴン</param>
		/// <param name="canvas">書き込み先画像クラス</param>
		/// <param name="viewParameter">描画変換パラメータ</param>
		/// <param name="color">塗りつぶし色</param>
		/// <param name="penWidth">塗りつぶし描画ペン幅</param>
		public abstract void FillShape(Shape shape, Polygon boundary, Canvas canvas, ViewParameter viewParameter,
			SysColor color, double penWidth);

		/// <summary>
		/// 対象ポリゴンを含む、現在描画している形状情報を画像バッファに描画します。
		/// </summary>
		/// <param name="shape">書き込み対象形状情報</param>
		/// <param name="boundary">塗りつぶしポリゴン</param>
		/// <param name="canvas">書き込み先画像クラス</param>
		/// <param name="viewParameter">描画変換パラメータ</param>
		/// <param name="attrInfo">数値属性情報</param>
		/// <param name="attrColorInfo">属性色情報</param>
		/// <param name="interpolator">色補完補間法</param>
		public abstract void FillShape(Shape shape, Polygon boundary, Canvas canvas, ViewParameter viewParameter,
			NumericAttributeInfo attrInfo, NumericAttributeColorInfo attrColorInfo, IInterpolator interpolator);

		/// <summary>
		/// 現在描画している形状情報を不透明色で画像バッファに描画します。
		/// </summary>
		/// <param name="shape">書き込み対象形状情報</param>
		/// <param name="canvas">書き込み先画像クラス</param>
		/// <param name="viewParameter">描画変換パラメータ</param>
		/// <param name="color">書き込み色</param>
		/// <param name="penWidth">書き込みペン幅</param>
		/// <param name="offsetV">描画変換オフセットベクトル</param>
		/// <returns>状態情報</returns>
		public ILastShapePainterState DrawShape(Shape shape, Canvas canvas, ViewParameter viewParameter,
			SysColor color, double penWidth, Vector3 offsetV)
		{
			// An alphaRatio of 1 draws fully opaque.
			return this.DrawShape(shape, canvas, viewParameter, color, penWidth, 1f, offsetV);
		}

		/// <summary>
		/// 現在描画している形状情報を不透明色で画像バッファに描画します。
		/// </summary>
		/// <param name="shape">書き込み対象形状情報</param>
		/// <param name="canvas">書き込み先画像クラス</param>
		/// <param name="viewParameter">描画変換パラメータ</param>
		/// <param name="attrInfo">数値属性情報</param>
		/// <param name="attrColorInfo">属性色情報</param>
		/// <param name="interpolator">色補完補間法</param>
		/// <param name="offsetV">描画変換オフセットベクトル</param>
		/// <returns>状態情報</returns>
		public ILastShapePainterState DrawShape(Shape shape, Canvas canvas, ViewParameter viewParameter,
			NumericAttributeInfo attrInfo, NumericAttributeColorInfo attrColorInfo, IInterpolator interpolator,
			Vector3 offsetV)
		{
			return this.DrawShape(shape, canvas, viewParameter, attrInfo, attrColorInfo, interpolator, 1f, offsetV);
		}

		/// <summary>
		/// 現在描画している属性情報を画像バッファに描画します。
		/// </summary>
		/// <param name="shape">書き込み対象形状情報</param>
		/// <param name="canvas">書き込み先画像クラス</param>
		/// <param name="viewParameter">描画変換パラメータ</param>
		/// <param name="attrInfo">数値属性情報</param>
		/// <param name="fontColor">文字色</param>
		/// <returns>状態情報</returns>
		public virtual ILastShapePainterState DrawAttributeValue(Shape shape, Canvas canvas, ViewParameter viewParameter,
			NumericAttributeInfo attrInfo, SysColor fontColor)
		{
			// Covers every point, indices 0 to Count - 1, and returns a state holding the count,
			// so a later DrawUpdatedAttributeValue starts after them; an empty shape gives an
			// empty range and a state of 0.
			if (shape == null) throw new ArgumentNullException();
			int count = shape.Count;

			this.DrawUpdatedAttributeValue(shape, canvas, viewParameter, attrInfo, fontColor, 0, count - 1);
			return new LastShapePainterState(count);
		}

		/// <summary>
		/// 前回の状態を参照にして、現在描画している属性情報を画像バッファに描画します。
		/// </summary>
		/// <param name="shape">書き込み対象形状情報</param>
		/// <param name="canvas">書き込み先画像クラス</param>
		/// <param name="viewParameter">描画変換パラメータ</param>
		/// <param name="state">前回の状態情報</param>
		/// <param name="attrInfo">数値属性情報</param>
		/// <param name="fontColor">文字色</param>
		/// <returns>状態情報</returns>
		public ILastShapePainterState DrawUpdatedAttributeValue(Shape shape, Canvas canvas, ViewParameter viewParameter,
			ILastShapePainterState state, NumericAttributeInfo attrInfo, SysColor fontColor)
		{
			if (shape == null) throw new ArgumentNullException();

			// Without a previous state nothing is drawn, and the returned state marks all current
			// points as handled.
			if (state == null) return new LastShapePainterState(shape.Count);

			int count = shape.Count;
			// state must be a LastShapePainterState, or the cast throws. Example: a last count of
			// 5 with 8 points now covers indices 5 to 7.
			int lastCount = ((LastShapePainterState)state).NumOfPoints;

			this.DrawUpdatedAttributeValue(shape, canvas, viewParameter, attrInfo, fontColor, lastCount, count - 1);
			return new LastShapePainterState(count);
		}

		private void DrawUpdatedAttributeValue(Shape shape, Canvas canvas, ViewParameter viewParameter,
			NumericAttributeInfo attrInfo, SysColor fontColor, int startIndex, int endIndex)
		{
			// Without attribute info nothing is done.
			if (attrInfo == null) return;

			using (Paint textPaint = new Paint())
			{
				textPaint.Color = this.ConvertColorFrom(fontColor);

				// The shape object itself is locked while its points and attribute values are
				// read; the index range is inclusive at both ends.
				lock (shape)
				{
					for (int i = startIndex; i <= endIndex; i++)
					{
						GeoPoint geoPoint = shape[i];
						double value = shape.GetNumericAttributeValue(geoPoint, attrInfo);
						string text = value.ToString(attrInfo.Format);
						Paint.FontMetrics fontMetrics = new Paint.FontMetrics();
						float textWidth = textPaint.MeasureText(text);
						SysPointF screenPoint = viewParameter.ToScreenPoint(geoPoint.UtmPoint);
					}
				}
			}
		}

    #endregion

    #region PointF Buffer

    /// <summary>
    /// 指定したポイント群をスクリーン座標系に変換して取得します。
    /// </summary>
    /// <param name="shape">座標点群を保持する形状情報</param>
    /// <param name="viewParameter">描画変換ユーティリティ</param>
    /// <param name="points">形状座標点</param>
    /// <returns>変換した形状点数</returns>
    public int RenderPointsToPointF(Shape shape, ViewParameter viewParameter, out SysPointF[] points)
		{
			return this.RenderPointsToPointF(shape, viewParameter, out points, Vector3.Zero);
		}

		/// <summary>
		/// 指定したポイント群をスクリーン座標系に変換して取得します。
		/// </summary>
		/// <param name="shape">座標点群を保持する形状情報</param>
		/// <param name="viewParameter">描画変換ユーティリティ</param>
		/// <param name="points">形状座標点</param>
		/// <returns>変換した形状点数</returns>
		public int RenderPointsToPointF(Shape shape, ViewParameter viewParameter, out SysPointF[] points,
			Vector3 offset)
		{
			if (shape == null) throw new ArgumentNullException();
			if (viewParameter == null) throw new ArgumentNullException();

			int shapeCount = 0;
			// The count and every point are read under the shape's removal lock, so removals that
			// take the same lock cannot run between reading Count and indexing.
			lock (shape.GeoPointRemovingSyncRoot)
			{
				shapeCount = shape.Count;
				UpdateRenderingPointBuffer(shapeCount);
				points = this._RenderingPointBuffer;

				for (int i = 0; i < shapeCount; i++)
				{
					// The offset is added in UTM space before projection.
					this._RenderingPointBuffer[i]
						= viewParameter.ToScreenPoint(shape[i].UtmPoint + offset);
				}
			}
			return shapeCount;
		}

		/// <summary>
		/// Same as the Shape overload, for a vectorized shape and with no offset.
		/// </summary>
		public int RenderPointsToPointF(VectorizedShape vShape, ViewParameter viewParameter,
			out SysPointF[] points)
		{
			return this.RenderPointsToPointF(vShape, viewParameter, out points, Vector3.Zero);
		}

		public int RenderPointsToPointF(VectorizedShape vShape, ViewParameter viewParameter,
			out SysPointF[] points, Vector3 offset)
		{
			if (vShape == null) throw new ArgumentNullException();
			if (viewParameter == null) throw new ArgumentNullException();

			int shapeCount = 0;
			lock (vShape.PointRemovingSyncRoot)
			{
				shapeCount = vShape.Count;
				UpdateRenderingPointBuffer(shapeCount);
				points = this._RenderingPointBuffer;

				for (int i = 0; i < shapeCount; i++)
				{
					// Each vectorized point is mapped back to its original point before
					// projection, under the vectorized shape's own removal lock.
					this._RenderingPointBuffer[i]
						= viewParameter.ToScreenPoint(
						vShape.GetOriginalPointOf(vShape[i]).Value + offset);
				}
			}
			return shapeCount;
		}

		private void UpdateRenderingPointBuffer(int shapeCount)
		{
			// Rounds up to the next whole page, always strictly above the count: 250 points give
			// 300 slots, 300 give 400, and 0 give 100. The array is replaced only when it is too
			// short, and the replacement does not keep the old contents.
			int shiftedShapeCount =
				(shapeCount / RenderingPointBufferPageSize + 1) * RenderingPointBufferPageSize;

			if (this._RenderingPointBuffer == null ||
				this._RenderingPointBuffer.Length < shiftedShapeCount)
			{
				this._RenderingPointBuffer = new SysPointF[shiftedShapeCount];
			}
		}

		/// <summary>
		/// 指定した点を結んで作成したパスを取得します。
		/// </summary>
		/// <param name="points">配列の長さは十分である必要がある</param>
		/// <param name="numOfPoints">パスに含める点の数</param>
		/// <param name="close">終点と始点を結ぶ場合はtrue</param>
		/// <returns></returns>
		public Path CreateLinePath(SysPointF[] points, int numOfPoints, bool close)
		{
			if (points == null) throw new ArgumentNullException();

			// Points are joined in array order: the first starts a contour and each later one adds
			// a straight segment. numOfPoints 0 gives an empty path, and entries past numOfPoints
			// are ignored, which suits the oversized shared buffer.
			Path path = new Path();

			for (int i = 0; i < numOfPoints; i++)
			{
				if (i == 0)
				{
					path.MoveTo(points[i].X, points[i].Y);
				}
				else
				{
					path.LineTo(points[i].X, points[i].Y);
				}
			}

			if (close)
			{
				// Closing adds a segment from the last point back to the first.
				path.Close();
			}

			return path;
		}
		#endregion

		public Color ConvertColorFrom(SysColor color)
		{
			if (this.ColorMode == ColorModeEnum.Bgr)
			{
				// Bgr swaps the red and blue channels, while alpha and green stay in place.
				return Color.Argb(color.A, color.B, color.G, color.R);
			}
			else
			{
				return Color.Argb(color.A, color.R, color.G, color.B);
			}
		}
	}
}
