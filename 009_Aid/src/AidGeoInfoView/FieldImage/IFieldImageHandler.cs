using System.Collections.Generic;
using Aid.GeoInfo;

namespace AidGeoInfoView.FieldImage
{
    /// <summary>
    /// FieldImageを扱うためのインターフェースです。
    /// </summary>
    public interface IFieldImageHandler
    {
        /// <summary>
        /// 現在保持しているFieldImageの一覧を返却します。
        /// 返却されるリストは、Clone()して取得して下さい。
        /// </summary>
        List<UtmPoint> AllPoints
        {
            // Callers are expected to work on a copy, not the handler's own list.
            get;
        }
        /// <summary>
        /// 引数位置付近のFieldImageを取得します。
        /// ヒットしなかったら　<c>null</c>　を返却します。
        /// </summary>
        FieldImage FieldImageAt(UtmPoint point);

        /// <summary>
        /// 新規フィールドイメージを追加して下さい。
        /// 写真情報以外を空にして返却します。
        /// </summary>
        /// <param name="point">追加する座標</param>
        void NewPoint(UtmPoint point);

        /// <summary>
        /// このハンドラでの、パーソナライズ用のAlpha値を設定又は取得します。
        /// </summary>
        int Alpha
        {
            get;
        }

        /// <summary>
        /// 最初のロケーションを取得します。
        /// 存在しなかったら <c>new UtmPoint(double.MinValue, double.MinValue, 0)</c>
        /// を返却します。
        /// </summary>
        UtmPoint FirstLocation
        {
            // With no images, this returns new UtmPoint(double.MinValue, double.MinValue, 0)
            // instead of null; check for that value.
            get;
        }

        /// <summary>
        /// このハンドラでのパーソナライズのアンチエイリアス情報を設定又は取得します。
        /// </summary>
        bool AntiAilias
        {
            get;
        }
    }
}
