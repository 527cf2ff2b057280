/*
 * Draws a family of parallel guide lines on an Android canvas, spaced Interval metres apart and
 * running at Direction, with one of them passing through RefPoint. Draw converts world points to
 * screen coordinates through the ViewParameter and turns the heading difference into a screen
 * angle folded into [-90°, 90°]. It then takes one of two mirrored branches: lines steeper than
 * 45° are stepped along the top edge, and the rest along the left edge. Each line is coloured by
 * ColorStyle and its index, and is widened when it passes within half an interval of
 * SpecificPoint. That line's colour is left in TargetRefLineColor for callers to read after
 * drawing.
 */
using System;
using Android.Graphics;
using Aid.GeoInfo;
using Aid.GeoInfo.View;
using Microsoft.AppCenter.Crashes;

namespace Aid.AgriBusNavi.Guidance
{
    /// <summary>
    /// Settings are set through properties before calling Draw; Draw reads them and writes only
    /// TargetRefLineColor.
    /// </summary>
    public class StraightTrackingRefLines
    {
        /// <summary>
        /// ガイドラインの表示有無
        /// </summary>
        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// ガイドラインインターバル[m] (ユーザー設定)
        /// </summary>
        public double Interval { get; set; } = DefaultInterval;

        /// <summary>
        /// The channel order is Argb(alpha, red, green, blue), so the property named Red holds a
        /// red-dominant colour. The on-screen colours follow these values.
        /// </summary>
        public Color LineColorRed { get; set; } = Color.Argb(160, 255, 50, 50);

        /// <summary>
        /// The red and green channels are 50, so this "Blue" property holds a blue-dominant colour.
        /// </summary>
        public Color LineColorBlue { get; set; } = Color.Argb(160, 50, 50, 255);

        public Color LineColorBlack { get; set; } = Color.Argb(160, 0, 0, 0);

        public Color LineColorWhite { get; set; } = Color.Argb(160, 255, 255, 255);

        /// <summary>
        /// ペンサイズ[m] 最小１ｐｘ (ユーザー設定)
        /// </summary>
        public float PenSize { get; set; } = DefaultPenSize;

        /// <summary>
        /// Spacing in metres; Draw multiplies it by the view's PixelPerMeter to get the spacing on
        /// screen.
        /// </summary>
        public const double DefaultInterval = 10.0;

        /// <summary>
        /// Width in metres; Draw converts it to pixels and raises it to at least 1 px.
        /// </summary>
        public const float DefaultPenSize = 0.15f;

        /// <summary>
        /// Width in pixels for the reference line, used as is with no metre-to-pixel scaling.
        /// </summary>
        public int RefLinePenWidth { get; set; } = DefaulRefLinetPenWidth;

        /// <summary>
        /// Written only by Draw, for the guide line near SpecificPoint, as the opaque Color.Red,
        /// Blue, Black or White matching that line rather than its translucent stroke. Draw never
        /// resets it, so it keeps the last match until another line is found near.
        /// </summary>
        public Color TargetRefLineColor { get; private set; } = Color.Transparent;

        public const int DefaulRefLinetPenWidth = 3;
        public const float MinStrokeWidth = 1.0f;

        public StraightTrackingRefLines() : this(DefaultInterval)
        {
        }

        public StraightTrackingRefLines(double interval)
        {
            Interval = interval;
        }

        /// <summary>
        /// When true, Draw also paints the line through RefPoint in LineColorRed at
        /// RefLinePenWidth, on top of the guide lines.
        /// </summary>
        public bool DrawRefLine { get; set; }

        /// <summary>
        /// World point the family is anchored to; guide line index 0 passes through it.
        /// </summary>
        public UtmPoint RefPoint { get; set; }

        /// <summary>
        /// Heading in degrees; Draw subtracts param.Direction + param.RefDirection so the lines
        /// turn with the view.
        /// </summary>
        public double Direction { get; set; }

        /// <summary>
        /// Multiplier on the stroke width of the line near SpecificPoint.
        /// </summary>
        public float NearLineScale { get; set; }

        /// <summary>
        /// A value with no case in Draw leaves the paint at LineColorRed and the target colour
        /// Transparent.
        /// </summary>
        public AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum ColorStyle { get; set; }

        public float SideError { get; set; }

        public UtmPoint SpecificPoint { get; set; }

        public void Draw(Canvas canvas, ViewParameter param)
        {
            // Both arguments are required; a null one throws before any drawing happens.
            if(canvas == null)
            {
                throw new ArgumentNullException("g");
            }
            if(param == null)
            {
                throw new ArgumentNullException(nameof(param));
            }

            if(!IsVisible)
            {
                // 非表示の場合は何もしない
                return;
            }

            //　画面座標系への変換
            var pb  = param.ToScreenPoint(RefPoint);
            // Screen height and width bound the loops and give each line's top-to-bottom or
            // left-to-right displacement.
            var h   = (double)param.ScreenSize.Height;
            var w   = (double)param.ScreenSize.Width;

            var ptSpecific = param.ToScreenPoint(SpecificPoint);
            // Perpendicular spacing in pixels; half of it is the radius within which a line counts
            // as near SpecificPoint.
            double cntInterval = Interval * param.PixelPerMeter;

            // NaN無限大チェック
            if (!(float.IsFinite(pb.X) && float.IsFinite(pb.Y)))
            {
                // A RefPoint that projects to NaN or infinity would spoil every intercept, so
                // nothing is drawn.
                return;
            }

            // 基準線の方向(車体が回転しても常に上が進行方向) [°]
            var dr = -1 * (Direction - (param.Direction + param.RefDirection)) % 180;
            // NaN無限大チェック
            if(!double.IsFinite(dr))
            {
                return;
            }

            // C# % keeps the dividend's sign, so dr lies in (-180, 180); lines at dr and dr ± 180
            // look the same, so it is folded into [-90, 90]. For example, 120 becomes -60 and -135
            // becomes 45.
            dr = Math.Abs(dr) > 90 ? dr - (180 * Math.Sign(dr)) : dr;

            // 基準線の方向[rad]
            var rad = dr * (2 * Math.PI / 360);
            // |tan| < 1 means |dr| < 45°, so every line crosses the top and bottom edges and is
            // stepped along y = 0; otherwise the else branch steps along x = 0.
            if(Math.Abs(Math.Tan(rad)) < 1)
            {
                // 上辺または下辺からはみ出すガイドライン

                // 「基準点」を通る「方向」に伸びる直線の上辺から下辺までのX方向の変位を求める
                var tl = -1 * h * Math.Tan(rad);
                // 「基準点」を通る「方向」に伸びる直線と「画面上辺」(y=0)の交わる「X座標」を求める
                var bl = pb.X + (pb.Y * Math.Tan(rad));
                // cos(90 - dr) equals sin(dr), so this is Interval·(cos² + sin²)/cos = Interval /
                // cos(rad): the horizontal gap between lines whose perpendicular gap is Interval.
                // For dr = 30° and 10 m it is about 11.55 m.
                var cntIntervalTmp = Interval * Math.Cos(rad) + Interval * Math.Tan(rad) * Math.Cos(((90 - dr) * 2 * Math.PI) / 360);
                cntIntervalTmp *= param.PixelPerMeter;

                double pbxn;    // 基準線から最初に描くガイドラインまでの本数
                double r;       // drawする範囲の右端
                // With tl > 0 the line moves right going down, so its top end is the leftmost
                // point. The first index puts the bottom end in [0, spacing), since earlier lines
                // lie wholly left of the screen. The loop runs while the top end is at most w.
                if (tl > 0)
                {
                    pbxn = -1 * Math.Floor((bl + tl) / cntIntervalTmp);
                    r = w;
                }
                else
                {
                    // With tl <= 0 the top end is rightmost, so it is placed in [0, spacing) and
                    // the loop runs while the bottom end bbxn + tl is at most w. Example: bl = 25
                    // and spacing 10 give pbxn = -2, a first top x of 5, and index -2.
                    pbxn = -1 * Math.Floor(bl / cntIntervalTmp);
                    r = w - tl;
                }
                // Counts lines from the reference line (0) and drives colour alternation; for
                // negative odd values C# % gives -1, which still takes the odd branch.
                var cnt     = (long) pbxn;                                  // ガイドラインの番号
                // 最初にdrawするガイドラインとy=0の交点
                var bbxn    = bl + cntIntervalTmp * pbxn;

                using (var p = new Paint())
                {
                    p.SetStyle(Paint.Style.Stroke);
                    p.Color = this.LineColorRed;
                    if(cntIntervalTmp > 1)
                    {
                        p.StrokeWidth   = (float) Math.Max(this.PenSize * param.PixelPerMeter, 1.0);
                        // Tracks the opaque colour for TargetRefLineColor and keeps its earlier
                        // value under a ColorStyle with no case.
                        var refLinePen  = Color.Transparent;

                        for(; bbxn <= r; bbxn += cntIntervalTmp, cnt++)
                        {
                                switch(this.ColorStyle)
                                {
                                    case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.Red:
                                        p.Color = this.LineColorRed;
                                        refLinePen = Color.Red;
                                        break;

                                    case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.RedBlue:
                                        if (cnt % 2 == 0)
                                        {
                                            p.Color = this.LineColorRed;
                                            refLinePen = Color.Red;
                                        }
                                        else
                                        {
                                            p.Color = this.LineColorBlue;
                                            refLinePen = Color.Blue;
                                        }
                                        break;

                                    case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.Black:
                                        p.Color = this.LineColorBlack;
                                        refLinePen = Color.Black;
                                        break;

                                    case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.BlackWhite:
                                        if (cnt % 2 == 0)
                                        {
                                            p.Color = this.LineColorBlack;
                                            refLinePen = Color.Black;
                                        }
                                        else
                                        {
                                            p.Color = this.LineColorWhite;
                                            refLinePen = Color.White;
                                        }
                                        break;

                                    default:
                                        break;
                                }

                                // Tests the edge-to-edge segment against SpecificPoint; if several
                                // lines qualify, the last one in the loop sets TargetRefLineColor.
                                if (IsNearLine((float)bbxn, (float)0, (float)(bbxn + tl), (float)h, (float)ptSpecific.X, (float)ptSpecific.Y, (float)(cntInterval / 2.0)))
                                {
                                    p.StrokeWidth = (float)Math.Max(this.PenSize * param.PixelPerMeter, 1.0) * NearLineScale;
                                    this.TargetRefLineColor = refLinePen;
                                }
                                else
                                {
                                    // Width is reset on every line because the near case changes
                                    // it on the shared Paint.
                                    p.StrokeWidth = (float)Math.Max(this.PenSize * param.PixelPerMeter, 1.0);
                                }

                                // Lines with both ends left of 0 or both right of w are not drawn;
                                // an OverflowException is reported to App Center Crashes and the
                                // loop continues with the next line.
                                try
                                {
                                    // 不正座標は描かない：フリーズ回避
                                    if (!(bbxn < 0 && bbxn + tl < 0))
                                    {
                                        if (!(w < bbxn && w < bbxn + tl))
                                        {
                                            canvas.DrawLine((float)bbxn, 0, (float)(bbxn + tl), (float)h, p);
                                        }
                                    }
                                }
                                catch (OverflowException ex)
                                {
                            Crashes.TrackError(ex);
                                }
                        }
                    }


                    // The reference line is index 0 at intercept bl and always uses LineColorRed,
                    // whatever ColorStyle is; it is drawn even when the guide lines were skipped.
                    if (DrawRefLine && double.IsFinite(bl))
                    {
                        p.StrokeWidth   = this.RefLinePenWidth;
                        p.Color         = this.LineColorRed;

                        try
                        {
                            // 不正座標は描かない：フリーズ回避
                            if (!(bl < 0 && bl + tl < 0))
                            {
                                if (!(w < bl && w < bl + tl))
                                {
                                    // 基準線
                                    canvas.DrawLine((float)bl, 0, (float)(bl + tl), (float)h, p);
                                }
                            }
                        }
                        catch (OverflowException ex)
                        {
                            Crashes.TrackError(ex);
                        }
                    }
                }

            }
            else
            {
                // 左辺または右辺からはみ出すガイドライン
                dr = dr - (90 * Math.Sign(dr));
                // Rotating by 90° brings dr into [-45, 45] from horizontal, so 60 gives -30 and 90
                // gives 0, a horizontal line; the steps mirror the top-edge branch with x and y
                // swapped.
                rad = (dr * 2 * Math.PI) / 360;

                // 「基準点」を通る「方向」に伸びる直線の左辺から右辺までのY方向の変位を求める
                var h1 = w * Math.Tan(rad);

                // 「基準点」を通る「方向」に伸びる直線と「画面左辺」(x=0)の交わる「Y座標」を求める
                var h2 = pb.Y - (pb.X * Math.Tan(rad));

                // Same Interval / cos(rad) identity, here giving the vertical gap at x = 0.
                var i = Interval * Math.Cos(rad) + Interval * Math.Tan(rad) * Math.Cos(((90 - dr) * 2 * Math.PI) / 360);
                i = i * param.PixelPerMeter;

                // 基準線から最初に描くガイドラインまでの本数
                double pbyn;
                // drawする範囲の下端
                double r;
                // With h1 > 0 the right end is lower, so it is placed in [0, spacing) and the loop
                // stops once the left end passes h; with h1 <= 0 the roles swap and the bound
                // becomes h - h1.
                if (h1 > 0)
                {
                    pbyn = -1 * Math.Floor((h2 + h1) / i);
                    r = h;
                }
                else
                {
                    pbyn = -1 * Math.Floor(h2 / i);
                    r = h - h1;
                }

                // ガイドラインの番号
                var cnt = (long) pbyn;

                // 最初にdrawするガイドラインとx=0の交点
                var bbyn = h2 + (i * pbyn);

                using (var p = new Paint())
                {
                    p.SetStyle(Paint.Style.Stroke);

                    p.Color = this.LineColorRed;
                    if (i > 1)
                    {
                        p.StrokeWidth   = (float) Math.Max(this.PenSize * param.PixelPerMeter, 1.0);
                        var refLinePen  = Color.Transparent;

                        for(; bbyn <= r; bbyn += i, cnt++)
                        {
                                switch(this.ColorStyle)
                                {
                                    case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.Red:
                                        p.Color = this.LineColorRed;
                                        refLinePen = Color.Red;
                                        break;

                                    case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.RedBlue:
                                        if (cnt % 2 == 0)
                                        {
                                            p.Color = this.LineColorRed;
                                            refLinePen = Color.Red;
                                        }
                                        else
                                        {
                                            p.Color = this.LineColorBlue;
                                            refLinePen = Color.Blue;
                                        }
                                        break;

                                    case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.Black:
                                        p.Color = this.LineColorBlack;
                                        refLinePen = Color.Black;
                                        break;

                                    case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.BlackWhite:
                                        if (cnt % 2 == 0)
                                        {
                                            p.Color = this.LineColorBlack;
                                            refLinePen = Color.Black;
                                        }
                                        else
                                        {
                                            p.Color = this.LineColorWhite;
                                            refLinePen = Color.White;
                                        }
                                        break;

                                    default:
                                        break;
                                }

                                if (IsNearLine((float)0, (float)bbyn, (float)w, (float)(bbyn + h1), (float)ptSpecific.X, (float)ptSpecific.Y, (float)(cntInterval / 2.0)))
                                {
                                    p.StrokeWidth = (float)Math.Max(this.PenSize * param.PixelPerMeter, 1.0) * NearLineScale;
                                    this.TargetRefLineColor = refLinePen;
                                }
                                else
                                {
                                    p.StrokeWidth = (float)Math.Max(this.PenSize * param.PixelPerMeter, 1.0);
                                }

                                // Same off-screen test along y: both ends above 0 or both below h
                                // skip the line.
                                try
                                {
                                    // 不正座標は描かない：フリーズ回避
                                    if (!(bbyn < 0 && bbyn + h1 < 0))
                                    {
                                        if (!(h < bbyn && h < bbyn + h1))
                                        {
                                            canvas.DrawLine(0, (float)bbyn, (float)w, (float)(bbyn + h1), p);
                                        }
                                    }
                                }
                                catch (OverflowException ex)
                                {
                                    Crashes.TrackError(ex);
                                }
                        }
                    }

                    // Reference line through RefPoint, anchored at its left-edge intercept h2.
                    if (DrawRefLine && double.IsFinite(h2))
                    {
                        p.StrokeWidth   = this.RefLinePenWidth;
                        p.Color         = this.LineColorRed;
                        try
                        {
                            // 不正座標は描かない：フリーズ回避
                            if (!(h2 < 0 && h2 + h1 < 0))
                            {
                                if (!(h < h2 && h < h2 + h1))
                                {
                                    canvas.DrawLine(0, (float)h2, (float)w, (float)(h2 + h1), p);
                                }
                            }
                        }
                        catch (OverflowException ex)
                        {
                            Crashes.TrackError(ex);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Returns true when the foot of the perpendicular from (tx, ty) lies inside the segment's
        /// bounding box and within radius, so a point beyond an end returns false even when close.
        /// Example: segment (0,0)-(0,100), point (3,50) and radius 5 give a foot at (0,50),
        /// distance 3, and true.
        /// </summary>
        private bool IsNearLine(float x1, float y1, float x2, float y2, float tx, float ty, float radius)
        {
            // 直線の式 ax + by + c = 0 を求める
            float a = y2 - y1;
            float b = x1 - x2;
            float c = x2 * y1 - x1 * y2;

            // 垂線の式 dx + ey + f = 0 を求める
            float d = b;
            float e = -a;
            float f = -b * tx + a * ty;

            // 直線と垂線の交点を求める
            float hx = (b * f - e * c) / (a * e - d * b);
            // The denominator a·e − d·b equals −(a² + b²); for a zero-length segment every term is
            // 0, the results are NaN, and the range checks return false.
            float hy = (d * c - a * f) / (a * e - d * b);

            // 交点から対象点までの差分
            float nx = hx - tx;
            float ny = hy - ty;

            // 交点が線分上にあり、距離がradius以内か
            return hx >= Math.Min(x1, x2) && hx <= Math.Max(x1, x2) && hy >= Math.Min(y1, y2) && hy <= Math.Max(y1, y2) && (Math.Sqrt(nx * nx + ny * ny) <= radius);
        }
    }
}
