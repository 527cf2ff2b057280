using System;
using System.Drawing;
using System.Linq;
using Aid.Geometry;
using Android.Graphics;
using Aid.Utility;
using Aid.GeoInfo;

namespace AidGeoInfoView.FieldImage
{
    /// <summary>
    /// ほ場画像詳細計算に使用する定数
    /// 外部から参照・設定を行わないため 値の変更を行った場合は十分注意しなければならない
    /// </summary>
    public class FieldImageConst
    {
        /// <summary>
        /// Private constructor: the class only holds static values and is never instantiated.
        /// </summary>
        private FieldImageConst() { }

        /// <summary>
        /// ほ場画像サイズ
        /// </summary>
        public static double FIELD_IMAGE_SIZE = 400.0;
        /// <summary>
        /// ほ場画像PNG出力時の画像ピクセル数
        /// </summary>
        public static int FIELD_PNG_PIXEL = 800;
    }

    /// <summary>
    /// A field image whose bitmap is placed on the map so that UtmPoint is its centre and Size
    /// gives its extent in world coordinates.
    /// </summary>
    public class FieldImage
    {
        #region プロパティ

        /// <summary>
        /// ほ場画像の基本点
        /// </summary>
        public UtmPoint UtmPoint { get; set; }

        /// <summary>
        /// ほ場イメージのビットマップ
        /// </summary>
        public Android.Graphics.Bitmap Bitmap { get; set; }

        /// <summary>
        /// ほ場画像のサイズ
        /// </summary>
        public FieldImageSize Size { get; set; }

        #endregion

        #region 関連メソッド

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FieldImage()
        {
            // Size stays null here, so PtInField must not be called until Size is set.
            UtmPoint = new UtmPoint();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="utmPoint">ほ場画像の中心点</param>
        /// <param name="bitmap">ほ場画像ビットマップ</param>
        public FieldImage(UtmPoint utmPoint, Android.Graphics.Bitmap bitmap)
        {
            UtmPoint = utmPoint;
            Bitmap = bitmap;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="utmPoint">ほ場画像の中心点</param>
        /// <param name="bitmap">ほ場画像ビットマップ</param>
        /// <param name="size">ほ場画像のサイズ</param>
        public FieldImage(UtmPoint utmPoint, Android.Graphics.Bitmap bitmap, FieldImageSize size)
        {
            UtmPoint = utmPoint;
            Bitmap = bitmap;
            Size = size;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="utmPoint">ほ場画像の中心点</param>
        /// <param name="bitmap">ほ場画像ビットマップ</param>
        /// <param name="width">ほ場画像の幅</param>
        /// <param name="height">ほ場画像の高さ</param>
        public FieldImage(UtmPoint utmPoint, Android.Graphics.Bitmap bitmap, double width, double height)
        {
            UtmPoint = utmPoint;
            Bitmap = bitmap;
            Size = new FieldImageSize(width, height);
        }

        #endregion

        #region 地理情報系メソッド

        /// <summary>
        /// 画像がポイントを包摂しているかを判定する
        /// </summary>
        /// <param name="point">ポイント</param>
        /// <returns>画像がポイントを包摂している場合は True</returns>
        public bool PtInField(UtmPoint point)
        {
            // The rectangle is centred on UtmPoint. For example, centre (1000, 2000) with size 400
            // x 400 spans X 800..1200 and Y 1800..2200.
            RectF fieldImageRect = new RectF(
                (float)(UtmPoint.X - (Size.Width / 2.0)),
                (float)(UtmPoint.Y - (Size.Height / 2.0)),
                (float)(UtmPoint.X + (Size.Width / 2.0)),
                (float)(UtmPoint.Y + (Size.Height / 2.0)));
            // Coordinates are narrowed to float for RectF, so very large UTM values lose precision
            // at the edges. RectF.Contains includes the left and top edges and excludes the right
            // and bottom ones.
            return fieldImageRect.Contains((float)point.X, (float)point.Y);
        }

        #endregion

        #endregion

    }

    /// <summary>
    /// 平面直角座標でのサイズ
    /// </summary>
    public class FieldImageSize
    {
        #region プロパティ

        /// <summary>
        /// 幅（X方向）
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// 高さ（Y方向）
        /// </summary>
        public double Height { get; set; }

        #endregion

        #region 関連メソッド

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FieldImageSize()
        {
            // Zero size means PtInField matches nothing, because the rectangle is empty.
            Width = Height = 0;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="width">ほ場画像のワールド座標系での幅。X方向</param>
        /// <param name="height">ほ場画像のワールド座標系での高さ。Y方向</param>
        public FieldImageSize(double width, double height)
        {
            Width = width;
            Height = height;
        }

        #endregion

        #endregion
    }
}
