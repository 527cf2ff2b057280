/*
 * Accumulates the screen bounding box of drawn points, each enlarged by half the pen width, plus a
 * point count that painters use to resume incremental drawing. AppendPointInfo grows the box but
 * does not touch NumOfPoints; the caller raises the count after each append, and a count of zero
 * is what makes the next append set the box instead of growing it.
 */
using Android.Graphics;

namespace Aid.GeoInfo.View
{
    #region using

    using System;
    using System.Linq;

    #endregion

    public class LastShapePainterState : ILastShapePainterState
    {
        #region 定数

        public const int DefaultNumOfPoints = 0;

        #endregion

        public int NumOfPoints { get; set; }

        public PointF MinPoint { get; private set; }

        public PointF MaxPoint { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="numOfPoints"></param>
        public LastShapePainterState(int numOfPoints)
        {
            NumOfPoints = numOfPoints;
            // This PointF is the Android graphics class; AppendPointInfo changes its X and Y in
            // place.
            MinPoint = new PointF();
            MaxPoint = new PointF();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LastShapePainterState()
        {
            NumOfPoints = DefaultNumOfPoints;
            MinPoint = new PointF();
            MaxPoint = new PointF();
        }

        /// <summary>
        /// ポイントを追加する
        /// </summary>
        /// <param name="point">追加する画面上の位置</param>
        /// <param name="penWidth">ペンの太さ</param>
        public void AppendPointInfo(PointF point, float penWidth)
        {
            AppendPointInfo(point.X, point.Y, penWidth);
        }

        /// <summary>
        /// ポイントを追加する
        /// </summary>
        /// <param name="x">画面上のX座標</param>
        /// <param name="y">画面上のY座標</param>
        /// <param name="penWidth">ペンの太さ</param>
        public void AppendPointInfo(float x, float y, float penWidth)
        {
            float minX = x - penWidth / 2;
            float minY = y - penWidth / 2;
            float maxX = x + penWidth / 2;
            float maxY = y + penWidth / 2;

            // Example: a first point at (10, 20) with pen width 4 sets Min (8, 18) and Max (12,
            // 22); a later point at (30, 5) grows them to (8, 3) and (32, 22).
            if (NumOfPoints == 0)
            {
                MinPoint.X = minX;
                MinPoint.Y = minY;

                MaxPoint.X = maxX;
                MaxPoint.Y = maxY;
            }
            else
            {
                MinPoint.X = System.Math.Min(minX, MinPoint.X);
                MinPoint.Y = System.Math.Min(minY, MinPoint.Y);

                MaxPoint.X = System.Math.Max(maxX, MaxPoint.X);
                MaxPoint.Y = System.Math.Max(maxY, MaxPoint.Y);
            }

        }
    }
}
