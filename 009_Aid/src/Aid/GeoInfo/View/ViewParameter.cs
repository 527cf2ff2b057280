/*
 * Maps between UTM coordinates and screen pixels for one view: RefUtmPoint lands on
 * RefScreenPoint, PixelPerMeter sets the scale, and Direction plus RefDirection sets the rotation.
 * Every setter that changes the mapping marks both cached matrices stale. ToScreenPoint and
 * ToUtmPoint rebuild their matrix lazily before converting. UpdateRenderingArea converts the four
 * screen corners to UTM, and CheckClipping tests a shape's bounds against that polygon, so it sees
 * only the view as of the last UpdateRenderingArea call. OverWriteWith copies the mapping state
 * from another instance.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;
using Aid.Geometry;
using Aid.Utility;
using Aid.GeoInfo;


namespace Aid.GeoInfo.View
{
    /// <summary>
    /// View描画設定クラス
    /// </summary>
	public class ViewParameter
	{
        /// <summary>
		/// 最大のレンダリングタイルのサイズ[piexel]
		/// </summary>
		public const int MaxPaintTileSize = 40;
		/// <summary>
		/// 最小のレンダリングタイルのサイズ[piexel]
		/// </summary>
		public const int MinPaintTileSize = 1;
        /// <summary>
        /// デフォルトのレンダリングタイルのサイズ[piexel]
        /// </summary>
        private const int DefaultPaintTileSize = 4;
        /// <summary>
        /// デフォルトの拡大率[pixel/meter]
        /// </summary>
        private const double DefaultPixelPerMeter = 10;
        /// <summary>
        /// デフォルトの最小拡大率[pixel/meter]
        /// </summary>
        private const double DefaultMinPixelPerMeter = 0.00001;
        /// <summary>
        /// デフォルトの最大拡大率[pixel/meter]
        /// </summary>
        private const double DefaultMaxPixelPerMeter = 100;
      

        //##################################################
        UtmPoint m_RefUtmPoint = UtmPoint.Zero;
		/// <summary>
		/// スクリーン座標に対応する地理的な座標値を設定又は取得します。
		/// </summary>
		public UtmPoint RefUtmPoint
		{
			get { return m_RefUtmPoint; }
			set
			{
				// Both flags are set because each of the two conversion matrices depends on the
				// view state.
				m_RefUtmPoint = value;
				m_MustUpdateTransMatrixToGetScreenPoint = true;
				m_MustUpdateTransMatrixToGetUtmPoint = true;
			}
		}
        //##################################################
        int m_PaintTileSize = DefaultPaintTileSize;
		/// <summary>
        /// パフォーマンスに影響するレンダリングタイルのサイズを設定又は取得します。
        /// 1から40の範囲の値を設定して下さい。
        /// 値が範囲外の場合、強制的に代入可能な値に修正されます。
		/// </summary>
		public int PaintTileSize
		{
			get { return m_PaintTileSize; }
			// Out-of-range values are clamped to the MinPaintTileSize to MaxPaintTileSize range
			// rather than rejected.
			set { m_PaintTileSize = Utility.Calc.TrimValue(value, MinPaintTileSize, MaxPaintTileSize); }
		}
		//##################################################
		/// <summary>
		/// スクリーン座標系
		/// </summary>
		PointF m_RefScreenPoint;
		/// <summary>
		/// 現在の基準点のスクリーン座標を設定又は取得します。
		/// </summary>
		public PointF RefScreenPoint
		{
			get { return m_RefScreenPoint; }
			set
			{
				m_RefScreenPoint = value;
				m_MustUpdateTransMatrixToGetScreenPoint = true;
				m_MustUpdateTransMatrixToGetUtmPoint = true;
			}
		}
		//##################################################
		double m_RefDirection;
		/// <summary>
		/// 基準点座標を中心とした画面定点に対する方位を設定又は取得します。
		/// </summary>
		public double RefDirection
		{
			get { return m_RefDirection; }
			set
			{
				m_RefDirection = value;
				m_MustUpdateTransMatrixToGetScreenPoint = true;
				m_MustUpdateTransMatrixToGetUtmPoint = true;
			}
		}
		//##################################################
		Size m_ScreenSize;
		/// <summary>
		/// 描画領域の画面座標の大きさを設定又は取得します。
		/// </summary>
		public Size ScreenSize
		{
			get { return m_ScreenSize; }
			set
			{
				m_ScreenSize = value;
				m_MustUpdateTransMatrixToGetScreenPoint = true;
				m_MustUpdateTransMatrixToGetUtmPoint = true;
			}
		}
		//##################################################
		/// <summary>
		/// 実際の描画範囲を取得します。
		/// </summary>
		public Polygon RenderingArea { get; private set; }
		//##################################################
		double m_Direction;
		/// <summary>
		/// 画面に対する描画範囲の方位を設定又は取得します。
		/// </summary>
		public double Direction
		{
			get { return m_Direction; }
			set
			{
				m_Direction = value;
				m_MustUpdateTransMatrixToGetScreenPoint = true;
				m_MustUpdateTransMatrixToGetUtmPoint = true;
			}
		}
		//##################################################
		double m_PixelPerMeter = DefaultPixelPerMeter;
		double m_MinPixelPerMeter = DefaultMinPixelPerMeter;
		double m_MaxPixelPerMeter = DefaultMaxPixelPerMeter;
		/// <summary>
		/// 縮尺を設定又は取得します。
        /// 代入された値が、最大値と最小値の範囲外だった時、
        /// 自動で値を受け入れ可能な値に正規化されます。
		/// </summary>
		public double PixelPerMeter
		{
			get { return m_PixelPerMeter; }
			set
			{
				// The scale is clamped into the current range, e.g. setting 500 with the default
				// range 0.00001 to 100 stores 100.
				m_PixelPerMeter = Aid.Utility.Calc.TrimValue(value, m_MinPixelPerMeter, m_MaxPixelPerMeter);
				m_MustUpdateTransMatrixToGetScreenPoint = true;
				m_MustUpdateTransMatrixToGetUtmPoint = true;
			}
		}
		/// <summary>
		/// 縮尺の最小値を設定又は取得します。
        /// 代入された値が、最大値と最小値の範囲外だった時、
        /// 自動で値を受け入れ可能な値に正規化されます。
		/// </summary>
		public double MinPixelPerMeter
		{
            get { return m_MinPixelPerMeter; }
			set
			{
                // The minimum cannot go below the default floor, and the maximum is raised to
                // match it if needed, so min never exceeds max; e.g. setting 200 with the default
                // maximum 100 makes both 200.
                m_MinPixelPerMeter = System.Math.Max(value, DefaultMinPixelPerMeter);
                m_MaxPixelPerMeter = System.Math.Max(m_MinPixelPerMeter, m_MaxPixelPerMeter);
                // Keeps the current scale, clamped into the new range.
                m_PixelPerMeter = Aid.Utility.Calc.TrimValue(m_PixelPerMeter, m_MinPixelPerMeter, m_MaxPixelPerMeter);
				m_MustUpdateTransMatrixToGetScreenPoint = true;
				m_MustUpdateTransMatrixToGetUtmPoint = true;
			}
		}
		/// <summary>
		/// 縮尺の最大値を設定又は取得します。
        /// 代入された値が、最大値と最小値の範囲外だった時、
        /// 自動で値を受け入れ可能な値に正規化されます。
		/// </summary>
		public double MaxPixelPerMeter
		{
			get { return m_MaxPixelPerMeter; }
			set
			{
                // The maximum cannot go above the default ceiling, and the minimum is lowered to
                // match it if needed, so min never exceeds max.
                m_MaxPixelPerMeter = System.Math.Min(value, DefaultMaxPixelPerMeter);
                m_MinPixelPerMeter = System.Math.Min(m_MinPixelPerMeter, m_MaxPixelPerMeter);
                // Keeps the current scale, clamped into the new range.
                m_PixelPerMeter = Aid.Utility.Calc.TrimValue(m_PixelPerMeter, m_MinPixelPerMeter, m_MaxPixelPerMeter);
				m_MustUpdateTransMatrixToGetScreenPoint = true;
				m_MustUpdateTransMatrixToGetUtmPoint = true;
			}
		}
		//##################################################
		/// <summary>
		/// UTM座標->スクリーン座標 に変換する行列
		/// </summary>
		Matrix3 m_TransMatrixToGetScreenPoint = Matrix3.Identity;
		/// <summary>
		/// スクリーン座標->UTM座標 に変換する行列
		/// </summary>
		Matrix3 m_TransMatrixToGetUtmPoint = Matrix3.Identity;
		/// <summary>
		/// Both flags start true so that the constructor builds the matrices from the initial scale
		/// and rotation.
		/// </summary>
		bool m_MustUpdateTransMatrixToGetScreenPoint = true;
		bool m_MustUpdateTransMatrixToGetUtmPoint = true;
		//##################################################
		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		public ViewParameter()
		{
			// The rendering area always holds exactly four corner points, which
			// UpdateRenderingArea overwrites in place.
			RenderingArea = new Polygon();
			for(int i = 0; i < 4; i++)
				RenderingArea.Add(RenderingArea.CreateNewPoint());

			// The screen-matrix update returns early when its flag is clear, whereas the
			// UTM-matrix update always rebuilds and relies on its caller to check the flag.
			UpdateTransMatrixToGetScreenPoint();
			UpdateTransMatrixToGetUtmPoint();
		}
		/// <summary>
		/// UTM座標からスクリーン座標に変換する行列を更新します。
		/// </summary>
        public void UpdateTransMatrixToGetScreenPoint()
        {
            if (!m_MustUpdateTransMatrixToGetScreenPoint)
                return;
            // Scales by PixelPerMeter with Y negated because screen Y grows downward, after
            // rotating by minus the view angle; e.g. with no rotation and 10 px/m, a point 5 m
            // east and 3 m north of the reference becomes (50, -30) before the screen offset is
            // added.
            m_TransMatrixToGetScreenPoint =
                new Matrix3(m_PixelPerMeter, 0, 0,
                            0, -m_PixelPerMeter, 0,
                            0, 0, -m_PixelPerMeter)
                            *
                Matrix3.RotateAroundAxisZ(-1.0 * (m_Direction + m_RefDirection) * Calc.DegreeToRadian);
            m_MustUpdateTransMatrixToGetScreenPoint = false;
        }
		/// <summary>
		/// スクリーン座標からUTM座標に変換する行列を定義します。
		/// </summary>
		void UpdateTransMatrixToGetUtmPoint()
		{
			// Inverse of the screen matrix: the scale is undone first, then the rotation is
			// applied with the opposite sign.
			m_TransMatrixToGetUtmPoint =
				Matrix3.RotateAroundAxisZ((+1.0 * (m_Direction + m_RefDirection)) * Calc.DegreeToRadian)
				*
				new Matrix3(1.0 / m_PixelPerMeter, 0, 0,
							0, -1.0 / m_PixelPerMeter, 0,
							0, 0, -1.0 / m_PixelPerMeter);
			m_MustUpdateTransMatrixToGetUtmPoint = false;
		}
		/// <summary>
		/// UTM座標からスクリーン座標に座標変換を行います。
		/// </summary>
		/// <param name="utmPoint"></param>
		/// <returns></returns>
		public PointF ToScreenPoint(UtmPoint utmPoint)
		{
			UpdateTransMatrixToGetScreenPoint();

			// Coordinates are taken relative to the reference point first so the matrix only
			// scales and rotates, and the screen reference is added afterwards.
			Vector3 v = utmPoint - m_RefUtmPoint;
			v = m_TransMatrixToGetScreenPoint * v;

			return new PointF((float)v.X + m_RefScreenPoint.X, (float)v.Y + m_RefScreenPoint.Y);
		}
		/// <summary>
		/// UTM座標からスクリーン座標に座標変換を行います。
		/// </summary>
		/// <param name="utmPoint"></param>
		/// <returns></returns>
		public Vector3 ToVectorScreenPoint(UtmPoint utmPoint)
		{
			UpdateTransMatrixToGetScreenPoint();

			Vector3 v = utmPoint - m_RefUtmPoint;
			v = m_TransMatrixToGetScreenPoint * v;
			return v;
		}
		/// <summary>
		/// スクリーン座標からUTM座標に座標変換を行います。
		/// </summary>
		/// <param name="screenPoint"></param>
		/// <returns></returns>
		public UtmPoint ToUtmPoint(PointF screenPoint)
		{
			// Unlike ToScreenPoint, the staleness check sits here because
			// UpdateTransMatrixToGetUtmPoint does not test its own flag.
			if(m_MustUpdateTransMatrixToGetUtmPoint)
				UpdateTransMatrixToGetUtmPoint();

			// Input Z is 0, so the Z scaling in the matrix has no effect on the result.
			Vector3 v = new Vector3(screenPoint.X - m_RefScreenPoint.X, screenPoint.Y - m_RefScreenPoint.Y, 0.0);

		

			v = m_TransMatrixToGetUtmPoint * v;
			return m_RefUtmPoint + v;
		}

		#region CheckClipping
		/// <summary>
		/// 表示範囲の領域を更新します。
		/// </summary>
		public void UpdateRenderingArea()
		{
			// The polygon's reference is moved to the view reference before its corners are
			// recomputed.
			RenderingArea.RefPoint.UtmPoint = RefUtmPoint;

			// スクリーン座標 -> レンダリング領域 の相対座標に変換 
			Vector3 a = new Vector3(-RefScreenPoint.X, RefScreenPoint.Y, 0) / PixelPerMeter;
			// Each corner is expressed in meters relative to the reference with Y flipped; e.g. an
			// 800x600 screen with the reference at (400,300) and 10 px/m gives a=(-40,30),
			// b=(40,30), c=(-40,-30), d=(40,-30).
			Vector3 b = new Vector3(-RefScreenPoint.X + ScreenSize.Width, RefScreenPoint.Y, 0) / PixelPerMeter;
			Vector3 c = new Vector3(-RefScreenPoint.X, RefScreenPoint.Y - ScreenSize.Height, 0) / PixelPerMeter;
			Vector3 d = new Vector3(-RefScreenPoint.X + ScreenSize.Width, RefScreenPoint.Y - ScreenSize.Height, 0) / PixelPerMeter;


			// クリッピングレンダリング領域 の 相対座標 -> UTM座標（絶対座標）に変換
			RenderingArea[0].UtmPoint = RefUtmPoint + Matrix3.RotateAroundAxisZ((Direction + RefDirection) * Calc.DegreeToRadian) * a;
			RenderingArea[1].UtmPoint = RefUtmPoint + Matrix3.RotateAroundAxisZ((Direction + RefDirection) * Calc.DegreeToRadian) * b;
			RenderingArea[2].UtmPoint = RefUtmPoint + Matrix3.RotateAroundAxisZ((Direction + RefDirection) * Calc.DegreeToRadian) * d;
			RenderingArea[3].UtmPoint = RefUtmPoint + Matrix3.RotateAroundAxisZ((Direction + RefDirection) * Calc.DegreeToRadian) * c;

			RenderingArea.Update();
		}

		/// <summary>
		/// オブジェクトのRectangleが描画範囲に含まれているかを調べます。
		/// 含まれている時、真を返します。
		/// </summary>
		/// <param name="shape">対象のShape</param>
		/// <returns>含まれている時、真を返します</returns>
		public bool CheckClipping(Shape shape)
		{
			if(shape == null)
				return false;
			// Only the axis-aligned bounds are compared, so a rotated view is tested against the
			// box enclosing its rotated corners.
			Vector3 tl_vector = shape.MinUtmPoint - RenderingArea.MinUtmPoint;
			Vector3 br_vector = shape.MaxUtmPoint - RenderingArea.MinUtmPoint;
			Vector3 tl_vector2 = shape.MinUtmPoint - RenderingArea.MaxUtmPoint;
			Vector3 br_vector2 = shape.MaxUtmPoint - RenderingArea.MaxUtmPoint;
			// The shape is rejected only when it lies wholly left of, right of, below or above the
			// area bounds; touching or partial overlap returns true, and a null shape returns
			// false.
			if((tl_vector.X < 0 && br_vector.X < 0) || (0 < tl_vector2.X && 0 < br_vector2.X) || (tl_vector.Y < 0 && br_vector.Y < 0) || (0 < tl_vector2.Y && 0 < br_vector2.Y))
				return false;
			return true;
		}

		#endregion


        /// <summary>
        /// 保持している値を、引数のパラメータで上書きします。
        /// </summary>
        public void OverWriteWith(ViewParameter param)
        {
			// Fields are copied directly, bypassing the setters, so no clamping occurs and the
			// cached matrices and stale flags are taken over as they are; RenderingArea is not
			// copied.
			m_RefUtmPoint = param.m_RefUtmPoint;
			m_PaintTileSize = param.m_PaintTileSize;
			m_RefScreenPoint = param.m_RefScreenPoint;
			m_RefDirection = param.m_RefDirection;
			m_ScreenSize = param.m_ScreenSize;
			m_Direction = param.m_Direction;
			m_MinPixelPerMeter = param.m_MinPixelPerMeter;
			m_MaxPixelPerMeter = param.m_MaxPixelPerMeter;
			m_PixelPerMeter = param.m_PixelPerMeter;
			m_TransMatrixToGetScreenPoint = param.m_TransMatrixToGetScreenPoint;
			m_TransMatrixToGetUtmPoint = param.m_TransMatrixToGetUtmPoint;
			m_MustUpdateTransMatrixToGetScreenPoint = param.m_MustUpdateTransMatrixToGetScreenPoint;
			m_MustUpdateTransMatrixToGetUtmPoint = param.m_MustUpdateTransMatrixToGetUtmPoint;
        }
    }

}
