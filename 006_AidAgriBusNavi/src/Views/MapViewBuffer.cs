/*
 * Manages off-screen map buffers and draws guidance reference lines onto an Android canvas.
 * MapViewBuffer2D and MapViewBuffer3D each own a ModuleMapViewBufferController and, in Initialize,
 * try square bitmap sizes that halve until allocation succeeds; the 3D buffer also sizes two
 * TiledGeometry objects to match and frees everything in Release. RefLinePainter takes a
 * RefLineItem and a ViewParameter and picks straight, curved-parallel or path drawing by line
 * type, then draws the A/B point bitmaps. Its paint, rectangles and dash-interval array are reused
 * between calls. TargetRefLineColor records the colour of the guidance line judged to be near
 * SpecificPoint.
 */
using Android.Util;
using Android.Graphics;
using Android.App;
using Aid.GeoInfo;
using Aid.GeoInfo.View;
using Aid.AgriBusNavi.Sync;
using Aid.AgriBusNavi.Guidance;
using SD = System.Drawing;
using Aid.Geometry;
using System;

namespace Aid.AgriBusNavi.Views
{
    /// <summary>
    /// Square map buffer whose painters use a single constant colour per shape. Initialize must
    /// succeed before IsInitialized turns true.
    /// </summary>
    public class MapViewBuffer2D
    {
        public const string Tag = "MapViewBuffer2D";
        public const int MinMapBitmapSize = 128;

        public bool IsInitialized { get; set; } = false;

        public ModuleMapViewBufferController MapViewController { get; private set; }

        private Activity Activity { get; set; }

        public MapViewBuffer2D(int mapBitmapSize, SD.Color groundColor, Activity activity)
        {
            Activity = activity;
            MapViewController = new ModuleMapViewBufferController();
            // Red and blue are passed in swapped order, so groundColor's blue becomes the
            // controller's red channel and its red becomes the blue channel.
            MapViewController.BaseColor = SD.Color.FromArgb(groundColor.A, groundColor.B, groundColor.G, groundColor.R);
            // Constant colour mode here contrasts with the per-vertex mode set up by
            // MapViewBuffer3D.
            MapViewController.PointsPainter.ColorMode = ShapePainter.ColorModeEnum.Constant;
            MapViewController.PolygonPainter.ColorMode = ShapePainter.ColorModeEnum.Constant;
            MapViewController.PolylinePainter.ColorMode = ShapePainter.ColorModeEnum.Constant;
            MapViewController.TrackPointsPainter.ColorMode = ShapePainter.ColorModeEnum.Constant;
            MapBitmapSize = mapBitmapSize;
        }

        /// <summary>
        /// Requested edge length in pixels. Initialize lowers it in place to the size that could
        /// actually be allocated.
        /// </summary>
        public int MapBitmapSize { get; set; }

        public void Initialize()
        {
            bool success = false;
            // Sizes are tried only while they stay above MinMapBitmapSize, so 128 itself is never
            // tried. For example, 1000 tries 1000, 500 and 250, then stops at 125. A start of 128
            // or less makes no attempt at all.
            for (; MinMapBitmapSize < MapBitmapSize; MapBitmapSize /= 2)
            {
                try
                {
                    this.MapViewController.ResetBitmapSize(new SD.Size(MapBitmapSize, MapBitmapSize));
                    success = true;
                    break;
                }
                catch
                {
                    // Any exception from the resize is taken as an allocation failure, and the
                    // loop moves on to half the size.
                    continue;
                }
            }
            // When every size fails, the error is logged and OutOfMemoryException is thrown.
            // MapViewBuffer2D then stays uninitialized, and MapBitmapSize keeps the last halved
            // value.
            if (!success)
            {
                Log.Error(Tag, "Can not reserve memory for bitmap and texture.");
                throw new OutOfMemoryException();
            }
            IsInitialized = true;
        }

    }
    /// <summary>
    /// Variant of the buffer that uses per-vertex colouring and keeps two TiledGeometry objects
    /// sized like the bitmap. Release disposes the controller, so the shown code does not reuse the
    /// instance afterwards.
    /// </summary>
    public class MapViewBuffer3D
    {
        public const string Tag = "MapViewBuffer3D";
        public const int MinMapBitmapSize = 128;
        public bool IsInitialized { get; set; } = false;

        public TiledGeometry[] TiledGeometries { get; set; }

        public ModuleMapViewBufferController MapViewController { get; private set; }

        private Activity Activity { get; set; }

        public MapViewBuffer3D(int mapBitmapSize, SD.Color groundColor, Activity activity)
        {
            Activity = activity;
            MapViewController = new ModuleMapViewBufferController();
            MapViewController.BaseColor = SD.Color.FromArgb(groundColor.A, groundColor.B, groundColor.G, groundColor.R);
            MapViewController.PointsPainter.ColorMode = ShapePainter.ColorModeEnum.Vertex;
            MapViewController.PolygonPainter.ColorMode = ShapePainter.ColorModeEnum.Vertex;
            MapViewController.PolylinePainter.ColorMode = ShapePainter.ColorModeEnum.Vertex;
            MapViewController.TrackPointsPainter.ColorMode = ShapePainter.ColorModeEnum.Vertex;

            // Both tiled geometries start with the ground colour and are sized only later, in
            // Initialize.
            TiledGeometries = new TiledGeometry[2];
            this.TiledGeometries[0] = new TiledGeometry(groundColor);
            this.TiledGeometries[1] = new TiledGeometry(groundColor);
            MapBitmapSize = mapBitmapSize;
        }

        public int MapBitmapSize { get; set; }

        public void Initialize()
        {
            bool success = false;
            // Halving works as in MapViewBuffer2D: each size above 128 is tried in turn, and 128
            // or less means no attempt.
            for (; MinMapBitmapSize < MapBitmapSize; MapBitmapSize /= 2)
            {
                try
                {
                    this.MapViewController.ResetBitmapSize(new SD.Size(MapBitmapSize, MapBitmapSize));
                    // The controller and both geometries have to take the same size in one
                    // attempt. If either Reset throws, all three are retried at half the size,
                    // even though the controller may already have been resized.
                    this.TiledGeometries[0].Reset(MapBitmapSize, MapBitmapSize);
                    this.TiledGeometries[1].Reset(MapBitmapSize, MapBitmapSize);
                    success = true;
                    break;
                }
                catch
                {
                    continue;
                }
            }
            if (!success)
            {
                Log.Error(Tag, "Can not reserve memory for bitmap and texture.");
                throw new OutOfMemoryException();
            }
            IsInitialized = true;
        }
        /// <summary>
        /// Releases both tiled geometries, then disposes the controller.
        /// </summary>
        public void Release()
        {
            foreach (var tiledGeometry in TiledGeometries)
            {
                tiledGeometry.Release();
            }
            MapViewController.Dispose();
        }
    }
    /// <summary>
    /// Draws guidance lines for a RefLineItem in screen space. Widths in metres are converted with
    /// viewParam.PixelPerMeter and then clamped to pixel minimums.
    /// </summary>
    public class RefLinePainter
    {
        public const float DefaultRefLineSize = 0.5f;
        public const float DefaultLinePenSize = 0.15f;
        public const double DefaultMinStartAndEndPointSize = 24;
        public const double DefaultDPRatio = 1.0;
        /// <summary>
        /// Scales the 24-pixel minimum marker size by the shared DPRatio. A DPRatio of 2 gives 48
        /// pixels.
        /// </summary>
        public static double MinStartAndEndPointSize
        {
            get
            {
                return DPRatio * DefaultMinStartAndEndPointSize;
            }
        }
        /// <summary>
        /// Static, so one change affects marker sizing for every painter.
        /// </summary>
        public static double DPRatio { get; set; } = DefaultDPRatio;
        public const double MinRefLineSize = 5;
        public const double MinLineSize = 2;
        public const double StartAndEndPointSize = 4;
        public const float DefaultNearLineScale = 3;
        public const string DefaultHeadingAttributeName = "Heading";
        public const double DefaultApproachLineLength = 30;

        public Bitmap RefPointAOnMap { get; set; }
        public Bitmap RefPointBOnMap { get; set; }

        public float SideError { get; set; }

        public UtmPoint SpecificPoint { get; set; }

        /// <summary>
        /// Length in map units that curved lines and approach lines are extended by at each end. It
        /// is multiplied into UTM-space vectors.
        /// </summary>
        public double ApproachLineLength { get; set; } = 30.0;

        public string HeadingAttributeName { get; set; } = DefaultHeadingAttributeName;

        /// <summary>
        /// Set by straight drawing from the tracking lines. Curved drawing resets it to Transparent
        /// and sets it when a line lies near SpecificPoint. The value of the last near line drawn
        /// wins.
        /// </summary>
        public Color TargetRefLineColor { get; private set; }

        public PolylinePainter PolylinePainter { get; } = new PolylinePainter();

        /// <summary>
        /// Reused helper for straight tracking lines. Curved and path drawing also read its PenSize
        /// and line colours, so their widths follow whatever PenSize it last held.
        /// </summary>
        private StraightTrackingRefLines _StraightTrackingRefLines = new StraightTrackingRefLines();

        /// <summary>
        /// Dash on/off lengths, overwritten before each dashed draw so both match the current
        /// stroke width.
        /// </summary>
        private float[] _PathEffectIntervals = { 1, 1 };

        public Paint RefLinePaint { get; } = new Paint();

        /// <summary>
        /// Line widths in metres, converted to pixels at draw time.
        /// </summary>
        private float RefLineSize = DefaultRefLineSize;
        private float LinePenSize = DefaultLinePenSize;

        public float NearLineScale { get; set; } = DefaultNearLineScale;

        /// <summary>
        /// Source and destination rectangles reused for every marker bitmap draw instead of being
        /// allocated per call.
        /// </summary>
        private Rect _RefPointSourceRect = new Rect();
        private RectF _RefPointDrawRect = new RectF();

        public RefLinePainter()
        {
            RefLinePaint.SetStyle(Paint.Style.Stroke);
            // Stroke-only paint with alpha 230 for the dashed reference line.
            RefLinePaint.Color = Color.Argb(230, 255, 0, 128);
        }

        /// <summary>
        /// Entry point for one reference line. It does nothing when the item or its module is null,
        /// and otherwise dispatches on RefLineType. Types outside the three cases draw no line, but
        /// still get markers when visible.
        /// </summary>
        public void DrawRefLines(
            Canvas canvas,
            ViewParameter viewParam,
            RefLineItem refLine,
            UtmPoint? appendingPoint,
            AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum colorStyle)
        {
            if (refLine != null && refLine.Module != null)
            {
                // The screen transform has to be refreshed before any ToScreenPoint call below.
                viewParam.UpdateTransMatrixToGetScreenPoint();
                var refLineShape = refLine.Module.Shape;
                // Clipping only decides whether the dashed reference line and the A/B markers are
                // drawn. Straight tracking lines and curved parallel lines are drawn regardless.
                bool drawRefLine = viewParam.CheckClipping(refLineShape);
                // An empty shape skips line drawing but still allows the markers.
                if (0 < refLineShape.Count)
                {
                    switch (refLine.RefLineType)
                    {
                        case RefLineItem.RefLineTypeEnum.Straight:
                            DrawStraightRefLines(canvas, viewParam, refLine, appendingPoint, colorStyle, drawRefLine);
                            break;

                        case RefLineItem.RefLineTypeEnum.Curved:
                            DrawMultiPointParallelRefLines(canvas, viewParam, refLine, appendingPoint, refLineShape, colorStyle, drawRefLine);
                            break;

                        case RefLineItem.RefLineTypeEnum.Robot:
                            DrawPathRefLines(canvas, viewParam, refLine, appendingPoint, refLineShape, drawRefLine);
                            break;
                        default:
                            break;
                    }
                }
                if (drawRefLine)
                {
                    DrawStartAndEndPoint(canvas, viewParam, refLine);
                }
            }
        }

        /// <summary>
        /// Draws parallel tracking lines once the AB line has an end. It then overlays the dashed
        /// A-to-end line, using appendingPoint as a provisional end while no end exists yet.
        /// </summary>
        private void DrawStraightRefLines(
            Canvas canvas,
            ViewParameter viewParam,
            RefLineItem refLine,
            UtmPoint? appendingPoint,
            AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum colorStyle,
            bool drawRefLine)
        {
            // Returning here leaves TargetRefLineColor unchanged from the previous call.
            if (refLine.TrimmedRefPoint == null)
            {
                return;
            }
            UtmPoint endPoint;
            // Tracking lines and the target colour are updated only when a real end index exists.
            // A line still being recorded draws just the dashed segment to appendingPoint.
            if (refLine.RefLineEndIndex != null)
            {
                endPoint = refLine.RefLineEnd.Value;
                _StraightTrackingRefLines.PenSize = LinePenSize;
                _StraightTrackingRefLines.Interval = refLine.GuidanceInterval;
                _StraightTrackingRefLines.RefPoint = refLine.TrimmedRefPoint.Value;
                _StraightTrackingRefLines.Direction = refLine.TrimmedRefDirection;
                _StraightTrackingRefLines.ColorStyle = colorStyle;
                _StraightTrackingRefLines.SideError = this.SideError;
                _StraightTrackingRefLines.SpecificPoint = this.SpecificPoint;
                _StraightTrackingRefLines.NearLineScale = this.NearLineScale;
                _StraightTrackingRefLines.Draw(canvas, viewParam);
                TargetRefLineColor = _StraightTrackingRefLines.TargetRefLineColor;
            }
            else if (appendingPoint != null)
            {
                endPoint = appendingPoint.Value;
            }
            else
            {
                return;
            }
            if (drawRefLine)
            {
                var s = viewParam.ToScreenPoint(refLine.RefLineStart.Value);
                var e = viewParam.ToScreenPoint(endPoint);
                // Width is max(5, ppm × 0.5). At 20 px/m this gives 10 px, while at 4 px/m the raw
                // 2 px is clamped up to 5 px.
                var refLineSize = (float)System.Math.Max(MinRefLineSize, viewParam.PixelPerMeter * RefLineSize);
                // Dashes and gaps use the same length as the stroke width.
                _PathEffectIntervals[0] = refLineSize;
                _PathEffectIntervals[1] = refLineSize;
                using (var pathEffect = new DashPathEffect(_PathEffectIntervals, 0))
                {
                    RefLinePaint.SetPathEffect(pathEffect);
                    RefLinePaint.StrokeWidth = refLineSize;
                    canvas.DrawLine(s.X, s.Y, e.X, e.Y, RefLinePaint);
                }
            }
        }

        /// <summary>
        /// Draws offset copies of a multi-point reference shape, one per guidance interval across
        /// the visible area. It then overlays the original shape as a dashed line when drawRefLine
        /// is set.
        /// </summary>
        private void DrawMultiPointParallelRefLines(
            Canvas canvas,
            ViewParameter viewParam,
            RefLineItem refLine,
            UtmPoint? appendingPoint,
            Aid.GeoInfo.Shape refLineShape,
            AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum colorStyle,
            bool drawRefLine)
        {
            // 平行線タイプのガイダンスライン
            TargetRefLineColor = Color.Transparent;
            if (refLine.RefLineStart == null)
            {
                return;
            }

            if (refLine.RefLineExists)
            {
                // The direction is in degrees. The rotated Y axis runs along the line (dy) and the
                // rotated X axis runs across it (dx).
                var ang = Matrix3.RotateAroundAxisZ(refLine.TrimmedRefDirection * Math.PI / 180.0);
                var dy = ang * Vector3.IdentityY;
                var v = dy * refLine.Length;

                var append = dy * this.ApproachLineLength;

                var dx = ang * Vector3.IdentityX;

                var sp = refLine.TrimmedRefPoint.Value;
                var ep = sp + v;

                // Both ends are pushed outward by ApproachLineLength so that the visibility test
                // below covers the approach zones.
                sp = sp - append;
                ep = ep + append;

                // 作図対象外とする線の左右限界
                // 作図範囲の左右
                var ctr = ((Shape)viewParam.RenderingArea).CenterUtmPoint;

                // Screen position of SpecificPoint, used to decide which lines count as near.
                var screenPoint = viewParam.ToScreenPoint(this.SpecificPoint);

                var s0 = ctr - sp;
                var e0 = ctr - ep;
                // The XY cross product with dx gives the signed distance along the line direction
                // from each extended end to the view centre.
                var dShp = Vector3.OuterProductXY(dx, s0).Z / dx.L;
                var dEep = Vector3.OuterProductXY(dx, e0).Z / dx.L;
                var sqrt2H = Math.Sqrt(2) / 2;
                // Distance from the centre to the minimum corner times √2/2. For a square view
                // with a half side of 50 this is 70.7 × 0.707 ≈ 50, which is the half width.
                var r = (((Shape)viewParam.RenderingArea).MinUtmPoint - ctr).L * sqrt2H;
                var diff = Math.Abs(dShp) - r;
                var diffe = Math.Abs(dEep) - r;

                // Parallel lines are drawn only if the view centre lies between the two extended
                // ends along the line, or if either end lies within r of the centre.
                if (dShp * dEep < 0 || diff < 0 || diffe < 0)
                {
                    // 始点・終点が画面内部に存在する場合は、画面端で切断する
                    var innerP = Vector3.InnerProductXY(dx, s0);
                    // The range of line indices covers the centre's cross offset ± r, widened by
                    // the side offsets. With innerP 12, r 50, zero offsets and a 10 m interval, i
                    // = floor(−3.8) = −4 and j = ceil(6.2) = 7, so k runs from −4 to 6 (right is
                    // exclusive).
                    var i = Math.Floor((innerP - r - refLine.MaxSideOffset) / refLine.GuidanceInterval);
                    var j = Math.Ceiling((innerP + r + refLine.MinSideOffset) / refLine.GuidanceInterval);
                    var left = (long)i;
                    var right = (long)j;
                    // Sideways shift of one guidance interval. Index k moves the shape by k × dY.
                    var dY = Matrix3.RotateAroundAxisZ(refLine.TrimmedRefDirection * Math.PI / 180.0) * Vector3.IdentityX * refLine.GuidanceInterval;

                    var module = refLine.Module;
                    int screenPointCount = 0;
                    SD.PointF[] screenPoints = null;
                    using (var ppnt = new Paint())
                    {
                        ppnt.SetStyle(Paint.Style.Stroke);
                        ppnt.StrokeWidth = (float)System.Math.Max(MinLineSize, _StraightTrackingRefLines.PenSize * viewParam.PixelPerMeter);
                        var shape = module.Shape;

                        // Approach lines are drawn only when the shape carries the heading
                        // attribute.
                        var attribute = shape.GetNumericAttributeInfo(this.HeadingAttributeName);
                        for (var k = left; k < right; k++)
                        {
                            // localColor keeps the logical colour for TargetRefLineColor, while
                            // ppnt gets the actual line colour. A style outside these cases keeps
                            // the previous ppnt colour and leaves localColor transparent.
                            var localColor = Color.Transparent;
                            bool localApproachDrawFlag = false;
                            switch (colorStyle)
                            {
                                case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.Red:
                                    ppnt.Color = _StraightTrackingRefLines.LineColorRed;
                                    localColor = Color.Red;
                                    break;
                                case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.RedBlue:
                                    // Because C# remainders keep the sign, k = 0 and other even k
                                    // are red, while odd k, including negative ones such as −3,
                                    // are blue.
                                    if (k % 2 == 0)
                                    {
                                        ppnt.Color = _StraightTrackingRefLines.LineColorRed;
                                        localColor = Color.Red;
                                    }
                                    else
                                    {
                                        ppnt.Color = _StraightTrackingRefLines.LineColorBlue;
                                        localColor = Color.Blue;
                                    }
                                    break;
                                case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.Black:
                                    ppnt.Color = _StraightTrackingRefLines.LineColorBlack;
                                    localColor = Color.Black;
                                    break;
                                case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.BlackWhite:
                                    if (k % 2 == 0)
                                    {
                                        ppnt.Color = _StraightTrackingRefLines.LineColorBlack;
                                        localColor = Color.Black;
                                    }
                                    else
                                    {
                                        ppnt.Color = _StraightTrackingRefLines.LineColorWhite;
                                        localColor = Color.White;
                                    }
                                    break;
                            }

                            // --- ▼（暫定仕様）始点、終点の進入角アタリ線。ABラインに依存してすべて描画 ▼ ---
                            if (attribute != null)
                            {
                                // --- 始点の進入角アタリ線 ---
                                var staPoint = shape[0];
                                // The start approach line is drawn at heading + 180 so that it
                                // points back from the first point. Both approach lines are
                                // shifted by dY × k onto this parallel line.
                                var appendStaHeading = ApproachLine.CalcHeadingApproachLineStart(shape, 5);
                                if (appendStaHeading != null)
                                {
                                    if (DrawApproachLine(canvas, viewParam, refLine, ppnt, staPoint.UtmPoint + dY * k, (int)appendStaHeading.Value + 180))
                                    {
                                        // A SpecificPoint near either approach line makes this
                                        // parallel line count as near, even if no segment is
                                        // close.
                                        localApproachDrawFlag = true;
                                    }
                                }
                                // --- 始点の進入角アタリ線 ---
                                // --- 終点の進入角アタリ線 ---
                                var endPoint = shape[shape.Count - 1];
                                var appendEndHeading = ApproachLine.CalcHeadingApproachLineEnd(refLine.Module.Shape, 5);
                                if (appendEndHeading != null)
                                {
                                    if (DrawApproachLine(canvas, viewParam, refLine, ppnt, endPoint.UtmPoint + dY * k, (int)appendEndHeading.Value))
                                    {
                                        localApproachDrawFlag = true;
                                    }
                                }
                                // --- 終点の進入角アタリ線 ---
                            }


                            // One interval in pixels; half of it is the nearness radius. With 5 m
                            // at 10 px/m the radius is 25 px.
                            double nearLineInterval = refLine.GuidanceInterval * viewParam.PixelPerMeter;
                            if (module != null)
                            {
                                // screenPoints is filled anew for every k. Only the
                                // first screenPointCount entries belong to the current line.
                                screenPointCount = this.PolylinePainter.RenderPointsToPointF(
                                    module.Shape,
                                    viewParam,
                                    out screenPoints,
                                    refLine.RefPointTrim + dY * k);
                            }
                            // The first near segment widens the pen by NearLineScale, records the
                            // colour, redraws the approach lines thick, and breaks. The widened
                            // width then applies to the whole path drawn below. When
                            // localApproachDrawFlag is set, the first segment qualifies at once.
                            for (var l = 0; l < screenPointCount - 1; l++)
                            {
                                var screenP0 = screenPoints[l];
                                var screenP1 = screenPoints[l + 1];

                                if (localApproachDrawFlag || IsNearLine(screenP0.X, screenP0.Y, screenP1.X, screenP1.Y, screenPoint.X, screenPoint.Y, (float)nearLineInterval / 2))
                                {
                                    ppnt.StrokeWidth = (float)System.Math.Max(MinLineSize, _StraightTrackingRefLines.PenSize * viewParam.PixelPerMeter) * NearLineScale;
                                    TargetRefLineColor = localColor;
                                    // --- ▼（暫定仕様）始点、終点の進入角アタリ線。ABラインに依存してすべて描画 ▼ ---
                                    if (attribute != null)
                                    {
                                        // --- 始点の進入角アタリ線 ---
                                        var staPoint = shape[0];
                                        var appendStaHeading = ApproachLine.CalcHeadingApproachLineStart(shape, 5);
                                        if (appendStaHeading != null)
                                        {
                                            DrawApproachLine(canvas, viewParam, refLine, ppnt, staPoint.UtmPoint + dY * k, (int)appendStaHeading.Value + 180);
                                        }
                                        // --- 始点の進入角アタリ線 ---
                                        // --- 終点の進入角アタリ線 ---
                                        var endPoint = shape[shape.Count - 1];
                                        var appendEndHeading = ApproachLine.CalcHeadingApproachLineEnd(refLine.Module.Shape, 5);
                                        if (appendEndHeading != null)
                                        {
                                            DrawApproachLine(canvas, viewParam, refLine, ppnt, endPoint.UtmPoint + dY * k, (int)appendEndHeading.Value);
                                        }
                                        // --- 終点の進入角アタリ線 ---
                                    }
                                    break;
                                }
                                ppnt.StrokeWidth = (float)System.Math.Max(MinLineSize, _StraightTrackingRefLines.PenSize * viewParam.PixelPerMeter);
                            }
                            // screenPoints may be longer than this line's points, so only
                            // screenPointCount of them are passed.
                            using (var path = this.PolylinePainter.CreateLinePath(screenPoints, screenPointCount, false))
                            {
                                canvas.DrawPath(path, ppnt);
                            }
                            // Restores the normal width so that the next k starts thin.
                            ppnt.StrokeWidth = (float)System.Math.Max(MinLineSize, _StraightTrackingRefLines.PenSize * viewParam.PixelPerMeter);
                        }
                    }
                }
            }

            if (drawRefLine)
            {
                var refLineSize = (float)System.Math.Max(MinRefLineSize, viewParam.PixelPerMeter * RefLineSize);

                _PathEffectIntervals[0] = refLineSize;
                _PathEffectIntervals[1] = refLineSize;

                using (var pathEffect = new DashPathEffect(_PathEffectIntervals, 0))
                {
                    RefLinePaint.SetPathEffect(pathEffect);
                    RefLinePaint.StrokeWidth = refLineSize;

                    // ガイダンスラインの描画
                    var module = refLine.Module;
                    SD.PointF[] screenPoints = null;
                    int screenPointCount = 0;
                    if (module != null)
                    {
                        // No offset is passed here, so the dashed overlay follows the shape as
                        // stored, not shifted by RefPointTrim.
                        screenPointCount = this.PolylinePainter.RenderPointsToPointF(
                            module.Shape,
                            viewParam,
                            out screenPoints);
                    }
                    if (0 < screenPointCount && screenPoints != null)
                    {
                        try
                        {
                            using (var path = this.PolylinePainter.CreateLinePath(screenPoints, screenPointCount, false))
                            {
                                canvas.DrawPath(path, RefLinePaint);
                            }
                        }
                        catch (OverflowException ex)
                        {
                            // An OverflowException while building the path is reported to App
                            // Center Crashes, and the overlay is skipped for this frame.
                            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws a segment of ApproachLineLength from point + RefPointTrim along the heading in
        /// degrees. It returns whether SpecificPoint lies within half a guidance interval of that
        /// segment on screen.
        /// </summary>
        private bool DrawApproachLine(Canvas canvas, ViewParameter viewParam, RefLineItem refLine, Paint paint, UtmPoint point, float heading)
        {
            var v = Matrix3.RotateAroundAxisZ(heading * Math.PI / 180.0) * Vector3.IdentityY * this.ApproachLineLength;

            var sp = point + refLine.RefPointTrim;
            var ep = sp + v;

            var ssp = viewParam.ToScreenPoint(sp);
            var esp = viewParam.ToScreenPoint(ep);

            var spt = viewParam.ToScreenPoint(this.SpecificPoint);

            var nearLineInterval = refLine.GuidanceInterval * viewParam.PixelPerMeter;

            canvas.DrawLine(ssp.X, ssp.Y, esp.X, esp.Y, paint);

            return IsNearLine(ssp.X, ssp.Y, esp.X, esp.Y, spt.X, spt.Y, (float)nearLineInterval / 2);
        }
        /// <summary>
        /// Builds the line m·x + n·y + u = 0 through both points and intersects it with the
        /// perpendicular through (tx, ty). True only if that foot lies within the segment's
        /// bounding box and within radius. For (0,0)–(10,0) and t = (5,3), the foot is (5,0) and
        /// the distance is 3. A zero-length segment gives 0/0 = NaN, so every comparison fails and
        /// the result is false.
        /// </summary>
        private bool IsNearLine(float x1, float y1, float x2, float y2, float tx, float ty, float radius)
        {
            var m = y2 - y1;
            var n = x1 - x2;
            var u = x2 * y1 - x1 * y2;
            var p = n;
            var q = -m;
            var r = -n * tx + m * ty;
            var ox = (n * r - q * u) / (m * q - p * n);
            var oy = (p * u - m * r) / (m * q - p * n);
            var dx = ox - tx;
            var dy = oy - ty;

            return (Math.Min(x1, x2) <= ox && ox <= Math.Max(x1, x2)) && (Math.Min(y1, y2) <= oy && oy <= Math.Max(y1, y2)) && Math.Sqrt(dx * dx + dy * dy) <= radius;
        }
        /// <summary>
        /// Draws a loaded path shape, shifted by RefPointTrim, as one solid blue line. It runs its
        /// own clipping check and leaves TargetRefLineColor untouched.
        /// </summary>
        private void DrawPathRefLines(
            Canvas canvas,
            ViewParameter viewParam,
            RefLineItem refLine,
            UtmPoint? appendingPoint,
            Aid.GeoInfo.Shape refLineShape,
            bool drawRefLine)
        {
            if (refLine.ItemStatus != ItemStatusEnum.Load ||
                refLine.Module == null || refLine.Module.Shape == null ||
                refLine.RefLineStart == null)
            {
                return;
            }
            var shape = refLine.Module.Shape;

            if (!viewParam.CheckClipping(shape))
            {
                return;
            }

            if (refLine.RefLineExists)
            {
                var module = refLine.Module;
                SD.PointF[] screenPoints = null;
                int screenPointCount = 0;
                if (module != null)
                {
                    screenPointCount = this.PolylinePainter.RenderPointsToPointF(
                        module.Shape,
                        viewParam,
                        out screenPoints,
                        refLine.RefPointTrim);
                }
                using (var ppnt = new Paint())
                {
                    ppnt.SetStyle(Paint.Style.Stroke);
                    // Path lines have a 4-pixel minimum width instead of MinLineSize.
                    ppnt.StrokeWidth = (float)System.Math.Max(4.0, _StraightTrackingRefLines.PenSize * viewParam.PixelPerMeter);
                    ppnt.Color = _StraightTrackingRefLines.LineColorBlue;
                    using (var path = this.PolylinePainter.CreateLinePath(screenPoints, screenPointCount, false))
                    {
                        canvas.DrawPath(path, ppnt);
                    }
                }
            }
        }

        private void DrawStartAndEndPoint(Canvas canvas, ViewParameter viewParam, RefLineItem refLine)
        {
            // Marker edge is max(MinStartAndEndPointSize, ppm × 4). With DPRatio 1, 10 px/m gives
            // 40 px, while 3 px/m is clamped to 24 px.
            var refPointSize = System.Math.Max(MinStartAndEndPointSize, viewParam.PixelPerMeter * StartAndEndPointSize);
            if (this.RefPointAOnMap != null)
            {
                if (refLine.RefLineStart != null)
                {
                    var sp = viewParam.ToScreenPoint(refLine.RefLineStart.Value);
                    // The whole bitmap is scaled into a square centred on the screen point.
                    _RefPointSourceRect.Left = 0;
                    _RefPointSourceRect.Top = 0;
                    _RefPointSourceRect.Right = RefPointAOnMap.Width;
                    _RefPointSourceRect.Bottom = RefPointAOnMap.Height;

                    _RefPointDrawRect.Left = (float)(sp.X - refPointSize / 2f);
                    _RefPointDrawRect.Top = (float)(sp.Y - refPointSize / 2f);
                    _RefPointDrawRect.Right = (float)(sp.X + refPointSize / 2f);
                    _RefPointDrawRect.Bottom = (float)(sp.Y + refPointSize / 2f);
                    canvas.DrawBitmap(this.RefPointAOnMap, _RefPointSourceRect, _RefPointDrawRect, null);

                }
            }
            if (this.RefPointBOnMap != null)
            {
                if (refLine.RefLineEnd != null)
                {
                    var sp = viewParam.ToScreenPoint(refLine.RefLineEnd.Value);
                    // The shared rectangles are overwritten for marker B after marker A has
                    // already been drawn.
                    _RefPointSourceRect.Left = 0;
                    _RefPointSourceRect.Top = 0;
                    _RefPointSourceRect.Right = RefPointBOnMap.Width;
                    _RefPointSourceRect.Bottom = RefPointBOnMap.Height;

                    _RefPointDrawRect.Left = (float)(sp.X - refPointSize / 2f);
                    _RefPointDrawRect.Top = (float)(sp.Y - refPointSize / 2f);
                    _RefPointDrawRect.Right = (float)(sp.X + refPointSize / 2f);
                    _RefPointDrawRect.Bottom = (float)(sp.Y + refPointSize / 2f);
                    canvas.DrawBitmap(this.RefPointBOnMap, _RefPointSourceRect, _RefPointDrawRect, null);
                }
            }
        }
    }
}
