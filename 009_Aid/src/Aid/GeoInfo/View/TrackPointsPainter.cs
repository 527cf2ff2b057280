/*
 * Draws a vehicle track as a filled ribbon, one quadrilateral per pair of consecutive points,
 * whose width follows per-point work-width attributes and whose orientation follows the heading.
 * The public DrawShape overloads lock the shape and draw every segment into a fresh
 * LastShapePainterState. DrawUpdatedShape resumes from the state's NumOfPoints so only appended
 * segments are drawn. Both route to a private DrawShape, either single colour or coloured by a
 * numeric attribute, which skips far-off points, sets the colour through SetColor and hands each
 * segment to DrawPoint. DrawTrackByGeoPointList draws an already loaded point list with a fixed
 * colour and does not use a Shape. All calls on one instance share the same Paint, Path and Color
 * objects.
 */
using System;
using System.Drawing;
using Aid.Geometry;
using Aid.GeoInfo;
using Aid.Utility;
using Android.Graphics;
using Color = System.Drawing.Color;
using PointF = System.Drawing.PointF;

namespace Aid.GeoInfo.View
{
	/// <summary>
	/// トラック行跡を作業幅に応じて太さを変化させて描画するクラスです。
	/// 
	/// </summary>
	public class TrackPointsPainter : ShapePainter
	{
		/// <summary>
		/// These names are looked up on each shape at every draw, so changing one takes effect on
		/// the next call; a name the shape does not carry leaves that attribute treated as absent.
		/// </summary>
		private String m_WidthInfoName = "WorkWidth";
		private String m_RightWidthInfoName = "RightWorkWidth";
		private String m_LeftWidthInfoName = "LeftWorkWidth";
		private String m_HeadingInfoName = "Heading";
		private String m_IsWorkingInfoName = "IsWorking";

		/// <summary>
		/// 既定の作業幅属性値の名前を設定又は取得します。
		/// </summary>
		public string WidthInfoName
		{
			get { return m_WidthInfoName; }
			set { m_WidthInfoName = value; }
		}
		/// <summary>
		/// 右作業幅属性値の名前を設定又は取得します。
		/// </summary>
		public string RightWidthInfoName
		{
			get { return m_RightWidthInfoName; }
			set { m_RightWidthInfoName = value; }
		}
		/// <summary>
		/// 左作業幅属性値の名前を設定又は取得します。
		/// </summary>
		public string LeftWidthInfoName
		{
			get { return m_LeftWidthInfoName; }
			set { m_LeftWidthInfoName = value; }
		}
		/// <summary>
		/// トラック方位属性値の名前を設定又は取得します。
		/// </summary>
		public string HeadingInfoName
		{
			get { return m_HeadingInfoName; }
			set { m_HeadingInfoName = value; }
		}
		/// <summary>
		/// 作業中属性値の名前を設定又は取得します。
		/// </summary>
		public string IsWorkingInfoName
		{
			get { return m_IsWorkingInfoName; }
			set { m_IsWorkingInfoName = value; }
		}
		/// <summary>
		/// 重複した区間（セクション）を表示するかを設定又は取得します。
		/// </summary>
		public bool ShowOverlappedSections { get; set; }

		/// <summary>
		/// 作業記録の区間（セクション）制御の設定を設定又は取得します。
		/// </summary>
		public bool UseSectionControl { get; set; }
		public int NumOfSections { get; set; }
		public System.Collections.Generic.List<double> SectionWidthList { get; set; }

		/// <summary>
		/// サーバーから読み込んだ行跡の1点です。
		/// </summary>
		public class GeoPointWithInfo
		{
			public UtmPoint UtmPoint { get; set; }
			/// <summary>
			/// Heading is in degrees, since every use multiplies it by DegreeToRadian; Width is a
			/// full width in meters and is halved before drawing.
			/// </summary>
			public float Heading { get; set; }
			public float Index { get; set; }
			public bool IsWorking { get; set; }
			public float Width { get; set; }
			public float SectionStatusList0 { get; set; }
			public float SectionStatusList1 { get; set; }
			public float SectionStatusList2 { get; set; }
			public float SectionStatusList3 { get; set; }
		}

		/// <summary>
		/// 点のリストを受け取り、作業幅と方位で行跡を描画します。
		/// </summary>
		public void DrawTrackByGeoPointList(System.Collections.Generic.List<GeoPointWithInfo> geoPoints, Android.Graphics.Canvas canvas, ViewParameter viewParameter, double penWidth, float alphaRatio, Vector3 offsetV)
		{
			// Pen width in meters is converted to pixels by the current scale, e.g. 0.5 m at 10
			// px/m gives a 5 px stroke.
			float pwidth = (float)(penWidth * viewParameter.PixelPerMeter);
			_Paint.StrokeWidth = pwidth;
			_Paint.SetStyle(Android.Graphics.Paint.Style.Fill);
			// Each iteration draws the segment from point i to point i+1, so a list of n points
			// gives n-1 quads, and an empty or single-point list draws nothing.
			for (int i = 0; i + 1 < geoPoints.Count; i++)
			{
				GeoPointWithInfo geoPoint = geoPoints[i];
				GeoPointWithInfo nextGeoPoint = geoPoints[i + 1];
				// The colour is fixed here; only its alpha varies, halved for idle points by
				// SetColor.
				SetColor(Color.FromArgb(160, 255, 255, 192), geoPoint.IsWorking, alphaRatio);
				// Idle stretches are drawn 1 m wide, as DrawPoint does.
				double halfWidth = (geoPoint.IsWorking ? geoPoint.Width : 1) / 2 * viewParameter.PixelPerMeter;
				// The offset vector is rotated by the point's own heading before being added, so
				// it stays fixed relative to the vehicle rather than to the map.
				PointF p1 = viewParameter.ToScreenPoint(geoPoint.UtmPoint + Matrix3.RotateAroundAxisZ(geoPoint.Heading * Calc.DegreeToRadian) * offsetV);
				PointF p2 = viewParameter.ToScreenPoint(nextGeoPoint.UtmPoint + Matrix3.RotateAroundAxisZ(nextGeoPoint.Heading * Calc.DegreeToRadian) * offsetV);
				// A unit X vector is turned by the heading relative to the view rotation and
				// scaled to half the width in pixels; with heading 0 and no view rotation it stays
				// (1,0,0), i.e. sideways on screen for a track running up the screen.
				Vector3 uv1 = Matrix3.RotateAroundAxisZ(-1.0 * (geoPoint.Heading - (viewParameter.Direction + viewParameter.RefDirection)) * Calc.DegreeToRadian) * new Vector3(1, 0, 0) * halfWidth;
				Vector3 uv2 = Matrix3.RotateAroundAxisZ(-1.0 * (nextGeoPoint.Heading - (viewParameter.Direction + viewParameter.RefDirection)) * Calc.DegreeToRadian) * new Vector3(1, 0, 0) * halfWidth;
				// The shared path is rewound so that no outline from the previous segment remains
				// in it.
				_Path.Rewind();
				_Path.MoveTo(p1.X + (float)uv1.X, p1.Y + (float)uv1.Y);
				_Path.LineTo(p1.X - (float)uv1.X, p1.Y - (float)uv1.Y);
				_Path.LineTo(p2.X - (float)uv2.X, p2.Y - (float)uv2.Y);
				_Path.LineTo(p2.X + (float)uv2.X, p2.Y + (float)uv2.Y);
				_Path.Close();
				canvas.DrawPath(_Path, _Paint);
			}
		}

		/// <summary>
		/// Shapeを受け取り、行跡を描画します。
		/// </summary>
		/// <param name="shape"></param>
		/// <param name="canvas"></param>
		/// <param name="viewParameter"></param>
		/// <param name="color"></param>
		/// <param name="penWidth"></param>
		/// <param name="alphaRatio"></param>
		/// <param name="offsetV"></param>
		public override ILastShapePainterState DrawShape(Shape shape, Android.Graphics.Canvas canvas, ViewParameter viewParameter, Color color, double penWidth, float alphaRatio, Vector3 offsetV)
		{
            // The lock on GeoPointRemovingSyncRoot keeps points from being removed while the loop
            // indexes shape[i + 1].
            if (shape == null) throw new System.ArgumentNullException();
            //パス、表示範囲は、非同期的にアクセスされる可能性がある。
            var state = new LastShapePainterState();
            lock (shape.GeoPointRemovingSyncRoot)
            {
                // Passing Count-1 as the end makes the loop stop at the last segment; a shape with
                // 0 or 1 point draws nothing and returns the fresh state.
                DrawShape(state, shape, canvas, viewParameter,
                          color, penWidth,
                          0, shape.Count - 1,
                          alphaRatio, offsetV);
            }
            return state;
		}
		/// <summary>
		/// Shapeを描画します。
		/// </summary>
		/// <param name="shape"></param>
		/// <param name="canvas"></param>
		/// <param name="viewParameter"></param>
		/// <param name="attrInfo"></param>
		/// <param name="attrColorInfo"></param>
		/// <param name="interpolator"></param>
		/// <param name="alphaRatio"></param>
		/// <param name="offsetV"></param>
		public override ILastShapePainterState DrawShape(Shape shape, Android.Graphics.Canvas canvas, ViewParameter viewParameter,
			NumericAttributeInfo attrInfo, NumericAttributeColorInfo attrColorInfo, IInterpolator interpolator, float alphaRatio, Vector3 offsetV)
		{
            if (shape == null) throw new System.ArgumentNullException();
            //パス、表示範囲は、非同期的にアクセスされる可能性がある。
            var state = new LastShapePainterState();
            lock (shape.GeoPointRemovingSyncRoot)
            {
                DrawShape(state, shape, canvas, viewParameter,
                          attrInfo, attrColorInfo, interpolator,
                          0, shape.Count - 1,
                          alphaRatio, offsetV);
            }
            return state;
		}
		/// <summary>
		/// 追加された頂点の描画のみ行います。
		/// </summary>
		/// <param name="shape"></param>
		/// <param name="canvas"></param>
		/// <param name="viewParameter"></param>
		/// <param name="state"></param>
		/// <param name="color"></param>
		/// <param name="penWidth"></param>
		/// <param name="offsetV"></param>
		public override ILastShapePainterState DrawUpdatedShape(Shape shape, Android.Graphics.Canvas canvas, ViewParameter viewParameter, ILastShapePainterState state,
			Color color, double penWidth, Vector3 offsetV)
		{
            if (shape == null) throw new System.ArgumentNullException();
            if (state == null) throw new System.ArgumentNullException();
            lock (shape.GeoPointRemovingSyncRoot)
            {//パス、表示範囲は、非同期的にアクセスされる可能性がある。
                int endIndex = shape.Count;
                // Resumes from the number of segments the state has recorded. One is added for
                // every segment, whether drawn, drawn as a fallback circle or skipped off screen,
                // so this count matches the next point index.
                int startIndex = ((LastShapePainterState)state).NumOfPoints;
                // Incremental updates always use full alpha and no offset, whatever the full draw
                // used.
                DrawShape((LastShapePainterState)state, shape, canvas,
                          viewParameter, color, penWidth,
                          startIndex, endIndex - 1, 1f, new Vector3(0,0,0));
            }

            return state;
		}
		/// <summary>
		/// 追加された頂点の描画のみ行います。
		/// </summary>
		/// <param name="shape"></param>
		/// <param name="canvas"></param>
		/// <param name="viewParameter"></param>
		/// <param name="state"></param>
		/// <param name="attrInfo"></param>
		/// <param name="attrColorInfo"></param>
		/// <param name="interpolator"></param>
		/// <param name="offsetV"></param>
		public override ILastShapePainterState  DrawUpdatedShape(Shape shape, Android.Graphics.Canvas canvas, ViewParameter viewParameter, ILastShapePainterState state,
			NumericAttributeInfo attrInfo, NumericAttributeColorInfo attrColorInfo, IInterpolator interpolator, Vector3 offsetV)
		{
            if (shape == null) throw new System.ArgumentNullException();
            if (state == null) throw new System.ArgumentNullException();
            lock (shape.GeoPointRemovingSyncRoot)
            {//パス、表示範囲は、非同期的にアクセスされる可能性がある。
                int endIndex = shape.Count;
                // Resumes exactly like the single-colour overload, from the recorded segment count
                // up to the last point.
                int startIndex = ((LastShapePainterState)state).NumOfPoints;
                DrawShape((LastShapePainterState)state, shape, canvas,
                          viewParameter, attrInfo, attrColorInfo, interpolator,
                          startIndex, endIndex - 1, 1f, new Vector3(0, 0, 0));
            }

            return state;
		}

		/// <summary>
		/// These drawing objects are reused by every draw call on this instance, so each path is
		/// rewound and each colour overwritten before use.
		/// </summary>
		Paint _Paint = new Paint();
        Path _Path = new Path();
        Android.Graphics.Color _Color = new Android.Graphics.Color();
		/// <summary>
		/// 単色の描画の処理です。
		/// </summary>
		/// <param name="state"></param>
		/// <param name="shape"></param>
		/// <param name="canvas"></param>
		/// <param name="viewParameter"></param>
		/// <param name="color"></param>
		/// <param name="penWidth"></param>
		/// <param name="startIndex"></param>
		/// <param name="endIndex"></param>
		/// <param name="alphaRatio"></param>
		/// <param name="offsetV"></param>
		private void DrawShape(LastShapePainterState state, Shape shape, Android.Graphics.Canvas canvas, ViewParameter viewParameter,
						Color color, double penWidth, int startIndex, int endIndex, float alphaRatio, Vector3 offsetV)
		{
			// In single-colour mode the stroke width is set once for all segments, unlike the
			// attribute mode, which sets it per point.
			float pwidth = (float)(penWidth * viewParameter.PixelPerMeter);
			/// ペンの設定
            _Paint.StrokeWidth = pwidth;
            _Paint.SetStyle(Android.Graphics.Paint.Style.FillAndStroke);
			/// 属性情報の取得
			NumericAttributeInfo widthInfo = shape.GetNumericAttributeInfo(m_WidthInfoName);
			NumericAttributeInfo rightWidthInfo = shape.GetNumericAttributeInfo(m_RightWidthInfoName);
			NumericAttributeInfo leftWidthInfo = shape.GetNumericAttributeInfo(m_LeftWidthInfoName);
			NumericAttributeInfo headingInfo = shape.GetNumericAttributeInfo(m_HeadingInfoName);
			NumericAttributeInfo isWorkingInfo = shape.GetNumericAttributeInfo(m_IsWorkingInfoName);
			/// 前処理
			/// 画面を出る地点は描画処理の対象外
			GeoPoint geoPoint, nextGeoPoint;
			// Points farther than the screen width divided by 1.2 from the view reference are
			// skipped; e.g. 1200 px at 10 px/m is 120 m wide, so the limit is 100 m.
			double displayingWidth = viewParameter.ScreenSize.Width / viewParameter.PixelPerMeter;
			double valid_distance = displayingWidth / 1.2;

			// The loop bound is exclusive of endIndex because each step also reads the following
			// point.
			for (int i = startIndex; i < endIndex; i++)
			{
				geoPoint = shape[i];
				nextGeoPoint = shape[i + 1];
				/// 画面外のポイントはスルー
				/// 画面を出る地点は描画処理の対象外


				Vector3 v = geoPoint.UtmPoint - viewParameter.RefUtmPoint;
				// Z is cleared so the distance test is horizontal only.
				v.Z = 0;
				// A skipped point still advances NumOfPoints so that the count keeps matching the
				// next point index for DrawUpdatedShape.
				if (valid_distance < v.L)
				{
					state.NumOfPoints++;
					continue;
				}

				/// ポイントの作業状態の取得
				bool isWorking = (isWorkingInfo != null) ? (shape.GetNumericAttributeValue(geoPoint, isWorkingInfo) != 0) : true;
				/// ペンの色の設定
				SetColor(color, isWorking, alphaRatio);
				/// ペンで点と点と結ぶ線を描く
				DrawPoint(state, shape, geoPoint, nextGeoPoint, canvas, viewParameter,
						  pwidth, widthInfo, rightWidthInfo, leftWidthInfo, headingInfo, isWorking, offsetV);
			}
		}
		/// <summary>
		/// 色とアルファ率を指定して、描画の属性を設定します。
		/// </summary>
		/// <param name="color"></param>
		/// <param name="isWorking"></param>
		/// <param name="alphaRatio"></param>
		private void SetColor(Color color, bool isWorking , float alphaRatio)
		{
			// Green is always copied directly; ColorMode decides whether red and blue are swapped
			// for the Bgr case.
			_Color.G = color.G;
            switch (ColorMode)
			{
				case ColorModeEnum.Rgb:
                    _Color.R = color.R;
                    _Color.B = color.B;
					break;
				case ColorModeEnum.Bgr:
					_Color.R = color.B;
					_Color.B = color.R;
					break;
			}
			// Alpha is scaled by alphaRatio, and idle points get half of it, e.g. A=160 and ratio
			// 1 gives 160 working and 80 idle.
			if(isWorking)
                _Color.A = (byte)(color.A * alphaRatio);
			else
                _Color.A = (byte)(color.A / 2f * alphaRatio);
            _Paint.Color = _Color;
		}
		/// <summary>
		/// 数値属性値の処理です。
		/// </summary>
		/// <param name="state"></param>
		/// <param name="shape"></param>
		/// <param name="canvas"></param>
		/// <param name="viewParameter"></param>
		/// <param name="attrInfo"></param>
		/// <param name="attrColorInfo"></param>
		/// <param name="interpolator"></param>
		/// <param name="startIndex"></param>
		/// <param name="endIndex"></param>
		/// <param name="alphaRatio"></param>
		/// <param name="offsetV"></param>
		private void DrawShape(LastShapePainterState state, Shape shape, Android.Graphics.Canvas canvas, ViewParameter viewParameter,
						NumericAttributeInfo attrInfo, NumericAttributeColorInfo attrColorInfo, IInterpolator interpolator, int startIndex, int endIndex, float alphaRatio,
						Vector3 offsetV)
		{
			NumericAttributeInfo widthInfo = shape.GetNumericAttributeInfo(m_WidthInfoName);
			NumericAttributeInfo rightWidthInfo = shape.GetNumericAttributeInfo(m_RightWidthInfoName);
			NumericAttributeInfo leftWidthInfo = shape.GetNumericAttributeInfo(m_LeftWidthInfoName);
			NumericAttributeInfo headingInfo = shape.GetNumericAttributeInfo(m_HeadingInfoName);
			NumericAttributeInfo isWorkingInfo = shape.GetNumericAttributeInfo(m_IsWorkingInfoName);
			// The attribute that drives colour is looked up by name on this shape; if the shape
			// does not carry it, nothing is drawn.
			NumericAttributeInfo shapeAttrInfo = shape.GetNumericAttributeInfo(attrInfo.Name);
			if (null == shapeAttrInfo)
				return;

			GeoPoint geoPoint, nextGeoPoint;
			double displayingWidth = viewParameter.ScreenSize.Width / viewParameter.PixelPerMeter;
			double valid_distance = displayingWidth / 1.2;

			for (int i = startIndex; i < endIndex; i++)
			{
				geoPoint = shape[i];
				nextGeoPoint = shape[i + 1];
				/// 画面外のポイントはスルー
				/// 画面を出る地点は描画処理の対象外
				Vector3 v = geoPoint.UtmPoint - viewParameter.RefUtmPoint;
				v.Z = 0;
				if (valid_distance < v.L)
				{
					state.NumOfPoints++;
					continue;
				}

				/// ペンの色の取得
				bool isWorking = (shape.GetNumericAttributeValue(geoPoint, isWorkingInfo) != 0);
				double penWidth = 0;
				AhsbColor penColor = AhsbColor.Zero;
				// GetPenParam fills both colour and pen width from the point's value and the
				// attribute's statistics, so each segment can differ in colour and stroke.
				attrColorInfo.GetPenParam(attrInfo.StatInfo, shape.GetNumericAttributeValue(geoPoint, shapeAttrInfo), ref penColor, ref penWidth);
				float pwidth = (float)(penWidth * viewParameter.PixelPerMeter);
				Color color = penColor.ToColor();
				/// ペンの色の設定
				SetColor(color, isWorking, alphaRatio);

				/// ペンの設定
				_Paint.StrokeWidth = pwidth;
				/// ペンで点と点と結ぶ線を描く
				DrawPoint(state, shape, geoPoint, nextGeoPoint, canvas, viewParameter,
						  pwidth, widthInfo, rightWidthInfo, leftWidthInfo, headingInfo, isWorking, offsetV);
			}
		}
		private void DrawPoint(LastShapePainterState state, Shape shape, GeoPoint geoPoint, GeoPoint nextGeoPoint, Android.Graphics.Canvas graphics, ViewParameter viewParameter,
						  float pwidth, NumericAttributeInfo widthInfo, NumericAttributeInfo rightWidthInfo, NumericAttributeInfo leftWidthInfo, NumericAttributeInfo headingInfo,
						  bool isWorking, Vector3 offsetV)
		{
			/// 属性項目が指定されていなくても、描けるようにします。
			double width = 0;
			double leftWidth = 0;
			double rightWidth = 0;
			double heading = 0;
			double nextHeading = 0;
			// Each width and the heading default to 0 when their attribute is absent; the next
			// heading is read so both ends of the quad follow their own point's heading.
			if(widthInfo != null)
				width = shape.GetNumericAttributeValue(geoPoint, widthInfo);
			if(rightWidthInfo != null)
				rightWidth = shape.GetNumericAttributeValue(geoPoint, rightWidthInfo);
			if(leftWidthInfo != null)
				leftWidth = shape.GetNumericAttributeValue(geoPoint, leftWidthInfo);
			if(headingInfo != null)
			{
				heading = shape.GetNumericAttributeValue(geoPoint, headingInfo);
				nextHeading = shape.GetNumericAttributeValue(nextGeoPoint, headingInfo);
			}
			/// 作業中
			if(!isWorking)
			{
				// An idle segment is forced to 1 m total, split 0.5 m to each side, whatever the
				// recorded widths were.
				width = 1;
				leftWidth = rightWidth = width / 2;
			}

			// Both ends are shifted by the offset rotated with their own heading before conversion
			// to screen pixels.
			PointF p1 = viewParameter.ToScreenPoint(geoPoint.UtmPoint + Matrix3.RotateAroundAxisZ(heading * Calc.DegreeToRadian) * offsetV);
			PointF p2 = viewParameter.ToScreenPoint(nextGeoPoint.UtmPoint + Matrix3.RotateAroundAxisZ(nextHeading * Calc.DegreeToRadian) * offsetV);

            try
            {
                // A ribbon needs a heading plus either both side widths or a total width;
                // otherwise the else branch draws a dot.
                if (headingInfo != null && rightWidthInfo != null && leftWidthInfo != null
                           || (widthInfo != null && headingInfo != null))
                {

                    // The rotation angle is the heading minus the combined view rotation, so the
                    // sideways vector stays perpendicular to travel on the rotated screen.
                    Matrix3 mat1 = Matrix3.RotateAroundAxisZ(-1.0 * (heading - (viewParameter.Direction + viewParameter.RefDirection)) * Calc.DegreeToRadian);

                    Vector3 ans1 = mat1 * new Vector3(1, 0, 0);
                    Vector3 uv1;
                    Vector3 uv2;

                    Matrix3 mat2 = Matrix3.RotateAroundAxisZ(-1.0 * (nextHeading - (viewParameter.Direction + viewParameter.RefDirection)) * Calc.DegreeToRadian);
                     
                    Vector3 ans2 = mat2 * new Vector3(1, 0, 0);
                    Vector3 uv3;
                    Vector3 uv4;

                    // Side widths take precedence over the total width when both are available.
                    if (headingInfo != null && rightWidthInfo != null && leftWidthInfo != null)
                    {
                        // Right width is later added along the sideways vector and left width
                        // subtracted, so the ribbon can be asymmetric; Math.Abs keeps a negative
                        // width from flipping the side.
                        uv1 = ans1 * Math.Abs(rightWidth) * viewParameter.PixelPerMeter;
                        uv2 = ans1 * Math.Abs(leftWidth) * viewParameter.PixelPerMeter;

                        uv3 = ans2 * Math.Abs(rightWidth) * viewParameter.PixelPerMeter;
                        uv4 = ans2 * Math.Abs(leftWidth) * viewParameter.PixelPerMeter;
                    }

                    else
                    {
                        // With only a total width, each side gets half, e.g. width 6 m at 10 px/m
                        // places each edge 30 px from the centre.
                        uv1 = ans1 * Math.Abs(width / 2) * viewParameter.PixelPerMeter;
                        uv2 = ans1 * Math.Abs(width / 2) * viewParameter.PixelPerMeter;

                        uv3 = ans2 * Math.Abs(width / 2) * viewParameter.PixelPerMeter;
                        uv4 = ans2 * Math.Abs(width / 2) * viewParameter.PixelPerMeter;
                    }

                    // Corners are ordered right-start, left-start, left-end, right-end so that the
                    // path traces the outline without crossing.
                    float p1_p1x = p1.X + (float)uv1.X;
                    float p1_p1y = p1.Y + (float)uv1.Y;
                    float p1_p2x = p1.X - (float)uv2.X;
                    float p1_p2y = p1.Y - (float)uv2.Y;


                    float p2_p1x = p2.X + (float)uv3.X;
                    float p2_p1y = p2.Y + (float)uv3.Y;
                    float p2_p2x = p2.X - (float)uv4.X;
                    float p2_p2y = p2.Y - (float)uv4.Y;
                    // A zero total width falls back to a dot of the pen diameter, and the state is
                    // still advanced.
                    if (width <= 0 && (leftWidth + rightWidth) <= 0)
                    {
                        _Paint.SetStyle(Android.Graphics.Paint.Style.Fill);
                        graphics.DrawCircle(p1.X, p1.Y, pwidth / 2f, _Paint);
                        state.NumOfPoints++;
                    }
                    else
                    {
                        // Fill, not FillAndStroke, so the ribbon edges are not thickened by the
                        // pen width.
                        _Paint.SetStyle(Android.Graphics.Paint.Style.Fill);
                        _Path.Rewind();
                        _Path.MoveTo(p1_p1x, p1_p1y);
                        _Path.LineTo(p1_p2x, p1_p2y);
                        _Path.LineTo(p2_p2x, p2_p2y);
                        _Path.LineTo(p2_p1x, p2_p1y);
                        _Path.Close();
                        graphics.DrawPath(_Path, _Paint);
                        // Only the two corners at the segment start are recorded into the state,
                        // each with the pen width.
                        state.AppendPointInfo(p1_p1x, p1_p1y, pwidth);
                        state.AppendPointInfo(p1_p2x, p1_p2y, pwidth);

                        state.NumOfPoints++;
                    }

                }
                else
                {

                    // Without a heading there is no sideways direction, so the segment start is
                    // drawn as a dot of the pen diameter and recorded.
                    _Paint.SetStyle(Android.Graphics.Paint.Style.Fill);
                    graphics.DrawCircle(p1.X, p1.Y, pwidth / 2f, _Paint);

                    state.AppendPointInfo(p1.X, p1.Y, pwidth);
                    state.NumOfPoints++;
                }
            }
			catch (OverflowException)
			{
			}
		}
        /// <summary>
        /// 単色で多角地帯を描画します。
        /// 未実装です。
        /// </summary>
        /// <param name="shape"></param>
        /// <param name="boundary"></param>
        /// <param name="canvas"></param>
        /// <param name="viewParameter"></param>
        /// <param name="color"></param>
        /// <param name="penWidth"></param>
        public override void FillShape(Shape shape, Polygon boundary, Canvas canvas, ViewParameter viewParameter, Color color, double penWidth)
        {

        }
        /// <summary>
        /// 数値属性階級色で多角地帯を描画します。
        /// 未実装です。
        /// </summary>
        /// <param name="shape"></param>
        /// <param name="boundary"></param>
        /// <param name="canvas"></param>
        /// <param name="viewParameter"></param>
        /// <param name="attrInfo"></param>
        /// <param name="attrColorInfo"></param>
        /// <param name="interpolator"></param>
        public override void FillShape(Shape shape, Polygon boundary, Canvas canvas, ViewParameter viewParameter, NumericAttributeInfo attrInfo, NumericAttributeColorInfo attrColorInfo, IInterpolator interpolator)
        {

        }
	}
}
