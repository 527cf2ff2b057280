/*
 * Hosts a Google Maps view inside a dialog fragment and draws reference lines, their A and B
 * markers, offset guidance lines and a live work trace on it, along with a status panel for the
 * displayed line. The fragment forwards its lifecycle to MapView, and OnResume requests the map
 * through CustomMapReadyCallback. That callback raises MapReady only after the map has loaded,
 * which runs MapReadyCallback to load marker icons, draw DisplayedRefLine and move the camera.
 * DrawRefLine first clears the previous overlays, then picks a renderer by line type and records
 * every overlay in DrawRefLines and the marker fields so the next clear can remove it. Map work is
 * posted with RunOnUiThread, and UTM points reach the map through PointUtil conversions.
 */
using Aid.AgriBusConnect;
using Aid.AgriBusNavi;
using Aid.GeoInfo;
using Aid.Geometry;
using Aid.Utility;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Dialog;
using Google.Android.Material.TextField;
using Plugin.CurrentActivity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// Keeps the map handle, overlay handles and status views in fields so that later calls (clear,
    /// redraw, status update, camera moves) can reach what earlier calls created; UnsetTaskRecord
    /// and UnsetRefLine are virtual so a derived dialog can extend them.
    /// </summary>
    public class GuidanceBaseDialogFragment : DialogFragment
    {
        /// <summary>
        /// 参照ラインの描画長さ
        /// </summary>
        private const int DrawRefLinetWidth = 5;

        /// <summary>
        /// 参照ラインの全長
        /// </summary>
        private const int DrawRefLineLength = 100;

        /// <summary>
        /// 最大で何本、疑似参照線を即ダリブ
        /// </summary>
        private const int DrawRefLineMaxInterval = 0;

        /// <summary>
        /// 曲がりくねった直線における方向を判定するプロパティ名
        /// </summary>
        private string HeadingAttributeName { get; set; } = DefaultHeadingAttributeName;
        /// <summary>
        /// Name of the numeric attribute looked up on a curved line's shape; only when the shape
        /// carries it does DrawRefLineCurved add approach lines at both ends of each drawn copy.
        /// </summary>
        private const string DefaultHeadingAttributeName = "Heading";

        /// <summary>
        /// 曲がりくねった直線のアプローチラインの長さ
        /// </summary>
        private double ApproachLineLength { get; set; } = DefaultApproachLineLength;
        /// <summary>
        /// Length in metres of each approach line, applied in DrawApproachLine as the length of a Y
        /// unit vector rotated to the heading.
        /// </summary>
        private const double DefaultApproachLineLength = 15;

        /// <summary>
        /// 参照ポイントA Marker
        /// </summary>
        private Android.Gms.Maps.Model.Marker? RefPointAMarker;

        /// <summary>
        /// 参照ポイントB Marker
        /// </summary>
        private Android.Gms.Maps.Model.Marker? RefPointBMarker;

        /// <summary>
        /// ガイダンス線（青色）
        /// </summary>
        private Android.Graphics.Color LineColorBlue { get; set; } = Android.Graphics.Color.Argb(160, 50, 50, 255);

        /// <summary>
        /// ガイダンス線（赤色）
        /// </summary>
        private Android.Graphics.Color LineColorRed { get; set; } = Android.Graphics.Color.Argb(160, 255, 50, 50);

        /// <summary>
        /// ガイダンス線（白色）
        /// </summary>
        private Android.Graphics.Color LineColorWhite { get; set; } = Android.Graphics.Color.Argb(160, 255, 255, 255);

        /// <summary>
        /// ガイダンス線（黒色）
        /// </summary>
        private Android.Graphics.Color LineColorBlack { get; set; } = Android.Graphics.Color.Argb(160, 0, 0, 0);

        /// <summary>
        /// 参照ライン 点線の色
        /// </summary>
        private Android.Graphics.Color DottedLineColor { get; set; } = Android.Graphics.Color.Argb(230, 255, 0, 128);

        /// <summary>
        /// Read from the application singleton on every access rather than cached, so it is null
        /// whenever the application has no NaviFormActivity registered.
        /// </summary>
        public NaviFormActivity? NaviFormActivity { get => AgriBusNaviApplication.Instance.NaviFormActivity; }

        /// <summary>
        /// AgriBus-Navi サービス
        /// </summary>
        public AgriBusNaviService? NaviService { get; set; }

        /// <summary>
        /// Must be assigned by the code that builds the dialog's layout; the lifecycle forwards
        /// that use ?. do nothing while it is null, and no map is requested.
        /// </summary>
        public Android.Gms.Maps.MapView? MapView { get; set; }

        /// <summary>
        /// Created once in OnCreate and handed to GetMapAsync; it owns the GoogleMap handle, so the
        /// fragment sees the map only through it.
        /// </summary>
        private CustomMapReadyCallback? _CustomMapReadyCallback { get; set; }

        /// <summary>
        /// Null until OnMapReady has run; the drawing and camera calls reach it through ?., so
        /// before that point they add nothing to the map.
        /// </summary>
        private Android.Gms.Maps.GoogleMap? GoogleMap => _CustomMapReadyCallback?.Map;

        /// <summary>
        /// Padding in pixels around the bounds passed to NewLatLngBounds, reusing the value 100
        /// from DrawRefLineLength.
        /// </summary>
        private int BoundingBoxZoomPadding => DrawRefLineLength;

        /// <summary>
        /// Duration of the animated fit-to-bounds camera move, in milliseconds.
        /// </summary>
        private int ZoomDurationMs => 1000;

        /// <summary>
        /// Zoom used by the fragment's MoveCameraToPoint; the nested callback's own
        /// MoveCameraToPoint caps its zoom at the map's maximum instead.
        /// </summary>
        private int DefaultZoomLevel => 18;

        /// <summary>
        /// Set by whoever handles the dialog's neutral button; when true, OnDismiss skips restoring
        /// the activity's screen settings.
        /// </summary>
        public bool IsClickedNeutralButton { get; set; }

        /// <summary>
        /// Read once in MapReadyCallback; only a RefLineItem value has an effect there, becoming
        /// the displayed line and the camera target.
        /// </summary>
        public GeoInfoItem? GeoInfoItemMoveCameraOnStart { get; set; }

        public Android.Gms.Maps.Model.LatLng? LastKnownLocationOnStart { get; set; }

        public override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The cast requires the host activity's application to be an AgriBusNaviApplication;
            // the service reference taken here is used by every later camera, drawing and status
            // method.
            var application = (AgriBusNaviApplication)Activity.Application;

            NaviService = application.NaviService;

            // Initializes the Maps SDK with the fragment's context before any map object or
            // BitmapDescriptorFactory call is made.
            Android.Gms.Maps.MapsInitializer.Initialize(Context);

            _CustomMapReadyCallback = new CustomMapReadyCallback();
            // The handler is attached here, before OnResume first calls GetMapAsync, so the first
            // map-loaded event cannot be missed.
            _CustomMapReadyCallback.MapReady += MapReadyCallback;
        }

        public override void OnResume()
        {
            base.OnResume();
            // MapView expects its host to forward each lifecycle event; this and the forwards
            // below keep it in step with the fragment.
            MapView?.OnResume();

            // The map is requested only while no map handle is held, so coming back from the
            // background does not register the callback again.
            if (GoogleMap == null)
            {
                MapView?.GetMapAsync(_CustomMapReadyCallback);
            }
        }

        public override void OnPause()
        {
            // On the way down the map view is paused before the base call, the reverse of the
            // order used in OnResume; OnStop and OnDestroy follow the same order.
            MapView?.OnPause();
            base.OnPause();
        }

        public override void OnStop()
        {
            MapView?.OnStop();
            base.OnStop();
        }

        public override void OnDestroy()
        {
            MapView?.OnDestroy();
            base.OnDestroy();
        }

        /// <summary>
        /// 参照ラインガイドを閉じる際の処理
        /// </summary>
        /// <param name="dialog"></param>
        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);

            // After the base dismissal, restores the activity's screen settings unless the neutral
            // button closed the dialog, then advances the coach-mode walkthrough; nothing happens
            // when no NaviFormActivity is registered.
            if (NaviFormActivity != null)
            {
                if (!IsClickedNeutralButton)
                {
                    NaviFormActivity.ResumeScreenSettings();
                }

                // With no CoachModeView both comparisons see null, which equals neither 8 nor 9,
                // so no step is advanced; on step 8 or 9 the walkthrough moves forward by exactly
                // one step.
                if(this.NaviFormActivity.CoachModeView?.CurrentStep == 8 || this.NaviFormActivity.CoachModeView?.CurrentStep == 9) {
                    this.NaviFormActivity.CoachModeView?.Next();
                }
            }
        }

        public override void OnLowMemory()
        {
            MapView.OnLowMemory();
            base.OnLowMemory();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // The map view's own state is saved into the same bundle the fragment writes.
            MapView?.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Runs when CustomMapReadyCallback raises MapReady from OnMapLoaded, so GoogleMap is
        /// already set; it also reads NaviFormActivity and NaviService without null checks.
        /// </summary>
        private void MapReadyCallback(object? sender, EventArgs e)
        {
            // 画像リソースの読み込み
            var refPointABitmap = BitmapFactory.DecodeResource(NaviFormActivity.Resources, Resource.Drawable.refpointa_icon);
            // Both icons are decoded from drawables and scaled to 64×64 pixels without filtering;
            // they are assigned only here, so markers placed before the map has loaded have no
            // icon descriptor from this class.
            RefPointAIcon = Android.Gms.Maps.Model.BitmapDescriptorFactory.FromBitmap(Bitmap.CreateScaledBitmap(refPointABitmap, 64, 64, false));
            var refPointBBitmap = BitmapFactory.DecodeResource(NaviFormActivity.Resources, Resource.Drawable.refpointb_icon);
            RefPointBIcon = Android.Gms.Maps.Model.BitmapDescriptorFactory.FromBitmap(Bitmap.CreateScaledBitmap(refPointBBitmap, 64, 64, false));

            // ズーム設定取得
            if (NaviService.NaviSettings.CurrentGuidanceMode != default(AgriBusNaviFirestoreSettings.GuidanceModeEnum))
            {
                // Pinch zoom is turned off for any guidance mode other than the enum's default
                // value; nothing in this class turns it back on, so it stays off for this map.
                GoogleMap.UiSettings.ZoomGesturesEnabled = false;
            }

            GoogleMap.CameraIdle += (_sender, _e) =>
            {
            };

            // This runs before the start-item block below, so it draws the DisplayedRefLine that
            // was set before the map finished loading, using the stored colour style.
            if(this.ShowCurrentRefLine == true)
            {
                DrawRefLine(DisplayedRefLine, DisplayedRefLineColorStyle);
            }

            // When a start item was supplied and it is a reference line, it becomes
            // DisplayedRefLine and the camera fits its field or its own extent; items of other
            // types are ignored here.
            if (GeoInfoItemMoveCameraOnStart != null)
            {
                if (GeoInfoItemMoveCameraOnStart is RefLineItem)
                {
                    DisplayedRefLine = (RefLineItem)GeoInfoItemMoveCameraOnStart;
                    DisplayedRefLine.OverWriteExceptIdWith((RefLineItem)GeoInfoItemMoveCameraOnStart);
                    MoveCameraToRefLineBounding((RefLineItem)GeoInfoItemMoveCameraOnStart);
                }
            }
        }

        public void MoveCameraToTaskRecordBounding(TaskRecordItem taskRecord)
        {
            // Fits the camera to the field the task record belongs to when that field is found in
            // storage, otherwise to the record's own minimum and maximum UTM corners; a null
            // record does nothing.
            if (taskRecord == null)
            {
                return;
            }

            // A key that finds no stored field falls through to the record's own extent, so a
            // deleted field still leaves the camera a usable target.
            if (taskRecord.FieldItemKey != null && NaviService.StorageManager.FieldItemHandler.List.GetItem(taskRecord.FieldItemKey) != null)
            {
                FieldItem field = NaviService.StorageManager.FieldItemHandler.List.GetItem(taskRecord.FieldItemKey);
                MoveCameraToFieldBounding(field);
            }
            else
            {
                var latLngBoundsBuilder = new Android.Gms.Maps.Model.LatLngBounds.Builder();
                // Only these two converted corners are included, so the bounds are the smallest
                // latitude/longitude box that contains both; the builder takes the envelope, so
                // which corner comes first does not matter.
                var p1 = taskRecord.ShapeMinUtmPoint.ToLatLonPoint();
                var p2 = taskRecord.ShapeMaxUtmPoint.ToLatLonPoint();
                latLngBoundsBuilder.Include(new Android.Gms.Maps.Model.LatLng(p1.Lat, p1.Lon));
                latLngBoundsBuilder.Include(new Android.Gms.Maps.Model.LatLng(p2.Lat, p2.Lon));
                MoveCameraToBoundingBox(latLngBoundsBuilder.Build());
            }
        }

        public void MoveCameraToRefLineBounding(RefLineItem refLine)
        {
            // Same rule as for task records: the bounds of a stored field win over the line's own
            // minimum and maximum corners, and a null line does nothing.
            if (refLine == null)
            {
                return;
            }

            if (refLine.FieldItemKey != null && NaviService.StorageManager.FieldItemHandler.List.GetItem(refLine.FieldItemKey) != null)
            {
                FieldItem field = NaviService.StorageManager.FieldItemHandler.List.GetItem(refLine.FieldItemKey);
                MoveCameraToFieldBounding(field);
            }
            else
            {
                var latLngBoundsBuilder = new Android.Gms.Maps.Model.LatLngBounds.Builder();
                var p1 = refLine.ShapeMinUtmPoint.ToLatLonPoint();
                var p2 = refLine.ShapeMaxUtmPoint.ToLatLonPoint();
                latLngBoundsBuilder.Include(new Android.Gms.Maps.Model.LatLng(p1.Lat, p1.Lon));
                latLngBoundsBuilder.Include(new Android.Gms.Maps.Model.LatLng(p2.Lat, p2.Lon));
                MoveCameraToBoundingBox(latLngBoundsBuilder.Build());
            }
        }

        public void MoveCameraToFieldBounding(FieldItem field)
        {
            // Fits the camera to the field's minimum and maximum UTM corners converted to
            // latitude/longitude; a null field is ignored.
            if (field == null)
            {
                return;
            }

            var latLngBoundsBuilder = new Android.Gms.Maps.Model.LatLngBounds.Builder();
            var p1 = field.ShapeMinUtmPoint.ToLatLonPoint();
            var p2 = field.ShapeMaxUtmPoint.ToLatLonPoint();
            latLngBoundsBuilder.Include(new Android.Gms.Maps.Model.LatLng(p1.Lat, p1.Lon));
            latLngBoundsBuilder.Include(new Android.Gms.Maps.Model.LatLng(p2.Lat, p2.Lon));
            MoveCameraToBoundingBox(latLngBoundsBuilder.Build());
        }

        private void MoveCameraToBoundingBox(Android.Gms.Maps.Model.LatLngBounds bounds)
        {
            // Every fit-to-bounds move ends here; nothing happens while the fragment has no
            // activity, because Activity is null then.
            Activity?.RunOnUiThread(new Action(() =>
            {
                try
                {
                    // NewLatLngBounds with padding throws if the map view has not been laid out
                    // yet; that and any other exception is logged at debug level and the camera
                    // stays where it was.
                    GoogleMap?.AnimateCamera(Android.Gms.Maps.CameraUpdateFactory.NewLatLngBounds(bounds, BoundingBoxZoomPadding), ZoomDurationMs, null);
                }
                catch (Exception e)
                {
                    Log.Debug("MoveCameraToBoundingBox", e.Message);
                }
            }));
        }

        public void MoveCameraToPoint(Android.Gms.Maps.Model.LatLng point)
        {
            // Jumps without animation so the point is centred at zoom 18; like the bounds move, it
            // is skipped when the fragment has no activity.
            Activity?.RunOnUiThread(new Action(() =>
            {
                Android.Gms.Maps.Model.CameraPosition camPos = new Android.Gms.Maps.Model.CameraPosition.Builder()
                    .Target(point)
                    .Zoom(DefaultZoomLevel)
                    .Build();

                try
                {
                    GoogleMap?.MoveCamera(Android.Gms.Maps.CameraUpdateFactory.NewCameraPosition(camPos));
                }
                catch (Exception e)
                {
                    Log.Debug("MoveCameraToPoint", e.Message);
                }
            }));
        }

        private void MoveCameraToGnssPoint()
        {
            // Only a GNSS status above zero is treated as a position worth showing; otherwise the
            // camera is left alone.
            if (NaviService.CurrentGnssStatus.GnssStatus > 0)
            {
                var latLon = NaviService.CurrentGnssStatus.LatLonPoint;
                var gnssLatLng = new Android.Gms.Maps.Model.LatLng(latLon.Lat, latLon.Lon);
                MoveCameraToPoint(gnssLatLng);
            }
        }

        /// <summary>
        /// 現在表示中の参照ライン
        /// </summary>
        private List<Android.Gms.Maps.Model.Polyline>? DrawRefLines { get; set; }

        /// <summary>
        /// 参照ポイントAアイコン
        /// </summary>
        private Android.Gms.Maps.Model.BitmapDescriptor? RefPointAIcon { get; set; }

        /// <summary>
        /// 参照ポイントBアイコン
        /// </summary>
        private Android.Gms.Maps.Model.BitmapDescriptor? RefPointBIcon { get; set; }

        /// <summary>
        /// 現在表示されている参照ライン
        /// </summary>
        public RefLineItem DisplayedRefLine { get; set; }

        /// <summary>
        /// Read in MapReadyCallback; when false, the stored DisplayedRefLine is not drawn once the
        /// map loads.
        /// </summary>
        public bool ShowCurrentRefLine { get; set; } = true;

        /// <summary>
        /// Colour style for the initial draw in MapReadyCallback; later DrawRefLine calls take the
        /// style as an argument instead.
        /// </summary>
        public AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum DisplayedRefLineColorStyle { get; set; }

        /// <summary>
        /// 現在の参照ラインステータス
        /// </summary>
        public RelativeLayout? RefLineStatus { get; set; }

        /// <summary>
        /// 現在の参照ラインステータス
        /// </summary>
        public TextView? RefLineTitle { get; set; }
        /// <summary>
        /// 現在の参照ラインステータス
        /// </summary>
        public TextView? RefLineType { get; set; }
        /// <summary>
        /// 現在の参照ラインステータス
        /// </summary>
        public TextView? RefLineDirection { get; set; }
        /// <summary>
        /// 現在の参照ラインステータス
        /// </summary>
        public TextView? RefLineDirectionTitle { get; set; }
        /// <summary>
        /// 現在の参照ラインステータス
        /// </summary>
        public TextView? RefLineDirectionUnit { get; set; }
        /// <summary>
        /// 現在の参照ラインステータス
        /// </summary>
        public TextView? RefLineGuidanceIntervalTitle { get; set; }
        /// <summary>
        /// 現在の参照ラインステータス
        /// </summary>
        public TextView? RefLineGuidanceInterval { get; set; }
        /// <summary>
        /// 現在の参照ラインステータス
        /// </summary>
        public TextView? RefLineGuidanceIntervalUnit { get; set; }
        /// <summary>
        /// 現在の参照ラインステータス
        /// </summary>
        public TextView? RefLineLengthTitle { get; set; }
        /// <summary>
        /// 現在の参照ラインステータス
        /// </summary>
        public TextView? RefLineLength { get; set; }
        /// <summary>
        /// 現在の参照ラインステータス
        /// </summary>
        public TextView? RefLineLengthUnit { get; set; }
        /// <summary>
        /// 現在の参照ラインステータス
        /// </summary>
        public TextView? RefLineSlash1 { get; set; }
        /// <summary>
        /// 現在の参照ラインステータス
        /// </summary>
        public TextView? RefLineSlash2 { get; set; }
        /// <summary>
        /// 現在の参照ラインステータス
        /// </summary>
        public TextView? RefLineSlash3 { get; set; }
        /// <summary>
        /// 参照ライン未設定状態のテキスト
        /// </summary>
        public TextView? NotSetRefLine { get; set; }

        /// <summary>
        /// 参照ライン解除ボタン
        /// </summary>
        public Button? UnsetRefLineButton { get; set; }

        /// <summary>
        /// 参照ライン適用ボタン
        /// </summary>
        public Button? ApplyRefLineButton { get; set; }

        /// <summary>
        /// 参照ラインのステータスを指定のTextView要素に挿入する
        /// </summary>
        /// <param name="view"></param>
        public void InitRefLineStatusTextView(View view)
        {
            // Looks up the status panel and its text views in the given layout; an id absent from
            // that layout leaves the matching property null. NotSetRefLine, UnsetRefLineButton and
            // ApplyRefLineButton are not looked up here and must be assigned by the host before
            // UpdateCurrentRefLineStatus runs for a NaviFormActivity.
            this.RefLineStatus = view.FindViewById<RelativeLayout>(Resource.Id.RefLineStatus);
            this.RefLineTitle = view.FindViewById<TextView>(Resource.Id.RefLineTitle);
            this.RefLineType = view.FindViewById<TextView>(Resource.Id.RefLineType);
            this.RefLineDirection = view.FindViewById<TextView>(Resource.Id.RefLineDirection);
            this.RefLineDirectionTitle = view.FindViewById<TextView>(Resource.Id.RefLineDirectionTitle);
            this.RefLineDirectionUnit = view.FindViewById<TextView>(Resource.Id.RefLineDirectionUnit);
            this.RefLineGuidanceIntervalTitle = view.FindViewById<TextView>(Resource.Id.RefLineGuidanceIntervalTitle);
            this.RefLineGuidanceInterval = view.FindViewById<TextView>(Resource.Id.RefLineGuidanceInterval);
            this.RefLineGuidanceIntervalUnit = view.FindViewById<TextView>(Resource.Id.RefLineGuidanceIntervalUnit);
            this.RefLineLength = view.FindViewById<TextView>(Resource.Id.RefLineLength);
            this.RefLineLengthTitle = view.FindViewById<TextView>(Resource.Id.RefLineLengthTitle);
            this.RefLineLengthUnit = view.FindViewById<TextView>(Resource.Id.RefLineLengthUnit);
            this.RefLineSlash1 = view.FindViewById<TextView>(Resource.Id.RefLineSlash1);
            this.RefLineSlash2 = view.FindViewById<TextView>(Resource.Id.RefLineSlash2);
            this.RefLineSlash3 = view.FindViewById<TextView>(Resource.Id.RefLineSlash3);
        }

        /// <summary>
        /// 現在表示中の参照ラインを削除
        /// </summary>
        public void ClearRefLineAndABPoint()
        {
            // Removes every polyline in DrawRefLines and both A/B markers, then starts a fresh
            // empty list; this is also what creates the list the draw methods add to, so it must
            // run before any of them.
            Activity?.RunOnUiThread(new Action(() =>
            {
                if (DrawRefLines != null) 
                {
                    foreach (var drawRefLine in DrawRefLines)
                    {
                        // Entries can be null because AddPolyline is reached through GoogleMap?.,
                        // and ?.Remove skips those.
                        drawRefLine?.Remove();
                    }
                }

                DrawRefLines = new List<Android.Gms.Maps.Model.Polyline>();

                RefPointAMarker?.Remove();
                RefPointBMarker?.Remove();
            }));
        }

        /// <summary>
        /// 参照ラインを描画する
        /// </summary>
        /// <param name="refLine">参照ライン</param>
        public void DrawRefLine(RefLineItem refLine, AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum colorStyle)
        {
            // Clearing is posted before drawing, and RunOnUiThread keeps that order (both run at
            // once on the UI thread, or both are queued in turn), so the draw always starts with
            // an empty DrawRefLines. Passing null therefore just erases the current line.
            ClearRefLineAndABPoint();

            Activity?.RunOnUiThread(new Action(() =>
            {
                if (refLine == null)
                {
                    return;
                }

                // Straight and curved lines get guidance copies in the chosen colour style; robot
                // lines are drawn as one path and ignore colorStyle; any other type draws nothing.
                switch (refLine.RefLineType)
                {
                    case RefLineItem.RefLineTypeEnum.Straight:
                        DrawRefLineStraight(refLine, colorStyle);
                        break;
                    case RefLineItem.RefLineTypeEnum.Curved:
                        DrawRefLineCurved(refLine, colorStyle);
                        break;
                    case RefLineItem.RefLineTypeEnum.Robot:
                        DrawRefLinePath(refLine);
                        break;
                    default:
                        break;
                }
            }));
        }

        /// <summary>
        /// 参照ラインを描画する
        /// </summary>
        /// <param name="refLine">直線</param>
        private void DrawRefLineStraight(RefLineItem refLine, AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum colorStyle)
        {
            // Draws the A–B segment dashed at double width with A and B markers, then the guidance
            // lines: each is a 200 m segment centred on the trimmed reference point, shifted
            // sideways by a whole number of guidance intervals.
            if (!refLine.RefLineExists)
            {
                return;
            }

            var latLngList = new List<Android.Gms.Maps.Model.LatLng>();

            try
            {
                // RefPoint AB
                var refStartLatLng = PointUtil.ToLatLng(refLine.RefLineStart.Value.ToLatLonPoint());
                // Any exception while converting the endpoints or adding these overlays is logged
                // and ends the method before any guidance line is drawn.
                var refEndLatLng = PointUtil.ToLatLng(refLine.RefLineEnd.Value.ToLatLonPoint());

                latLngList.Clear();
                latLngList.Add(refStartLatLng);
                latLngList.Add(refEndLatLng);

                // A 10 px dash and 10 px gap at twice the base width set the reference segment
                // apart from the solid guidance lines.
                var pattern = new List<Android.Gms.Maps.Model.PatternItem>();
                pattern.Add(new Android.Gms.Maps.Model.Dash(10));
                pattern.Add(new Android.Gms.Maps.Model.Gap(10));

                DrawRefLines.Add(GoogleMap?.AddPolyline(new Android.Gms.Maps.Model.PolylineOptions()
                    .Add(latLngList.ToArray())
                    .InvokeColor((int)DottedLineColor)
                    .InvokeWidth(DrawRefLinetWidth * 2)
                    .InvokePattern(pattern)
                ));

                // Ref Point A
                RefPointAMarker = GoogleMap?.AddMarker(new Android.Gms.Maps.Model.MarkerOptions()
                                .SetPosition(refStartLatLng)
                                .SetIcon(RefPointAIcon)
                                .Anchor(0.5f, 0.5f)
                                );

                // Both markers use anchor (0.5, 0.5), which centres each icon on its point instead
                // of the default bottom-centre.
                RefPointBMarker = GoogleMap?.AddMarker(new Android.Gms.Maps.Model.MarkerOptions()
                                .SetPosition(refEndLatLng)
                                .SetIcon(RefPointBIcon)
                                .Anchor(0.5f, 0.5f)
                                );
            }
            catch (Exception e)
            {
                Log.Debug("DrawRefLineStraight", e.Message);
                return;
            }

            // 参照ポイントから左方向に何本ガイダンスラインを追加するか
            var minCountForDrawLeft = (int)(0f / refLine.GuidanceInterval * -1f);

            // 参照ポイントから右方向に何本ガイダンスラインを追加するか
            var minCountForDrawRight = (int)(0f / refLine.GuidanceInterval);

            // 直線について定規を右方向に動かす単位ベクトル
            var offsetVector = Matrix3.RotateAroundAxisZ(refLine.TrimmedRefDirection * Math.PI / 180) * Vector3.IdentityX * refLine.GuidanceInterval;

            // 引かれる疑似ラインの色
            var drawColor = LineColorRed;

            // For any nonzero GuidanceInterval both bounds computed above are 0 (zero divided by
            // the interval, negated or not), so the loop runs once with i = 0 and draws only the
            // line through the reference point. A wider range would draw i intervals to either
            // side.
            for (int i = minCountForDrawLeft; i <= minCountForDrawRight; i++)
            {
                // RedBlue and BlackWhite alternate by the parity of i: i = 0 and ±2 take the first
                // colour and ±1 the second, since in C# -1 % 2 is -1, which is not 0. An unlisted
                // style keeps the previous colour, which starts as red.
                switch (colorStyle)
                {
                    case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.Red:
                        drawColor = LineColorRed;
                        break;
                    case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.RedBlue:
                        if (i % 2 == 0)
                        {
                            drawColor = LineColorRed;
                        }
                        else
                        {
                            drawColor = LineColorBlue;
                        }
                        break;
                    case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.Black:
                        drawColor = LineColorBlack;
                        break;
                    case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.BlackWhite:
                        if (i % 2 == 0)
                        {
                            drawColor = LineColorBlack;
                        }
                        else
                        {
                            drawColor = LineColorWhite;
                        }
                        break;
                    default:
                        break;
                }

                // A missing trimmed reference point ends the whole method at once; the reference
                // segment and markers already drawn stay on the map.
                if (refLine.TrimmedRefPoint == null)
                {
                    return;
                }

                // 平行移動で左右に広げる
                var movedRefPoint = refLine.TrimmedRefPoint.Value + offsetVector * i + refLine.RefPointTrim;

                // RefPoint を通過して引く線は、目的方向に 100 ｍ、逆方向に 100 ｍ引く。直線の描画は粒度の細かさは関係ないので。
                var moveVectorLength = 100;

                // Both rotations turn the Y unit vector to the line's heading in degrees. The
                // reverse one adds 180°, so the two 100 m vectors point in opposite directions
                // along the line, and offsetVector applies the same rotation to the X unit vector.
                // Example: with an interval of 3 m and i = 2 the centre moves 6 m sideways before
                // the ±100 m ends are added.
                Matrix3 moveMatrix = Matrix3.RotateAroundAxisZ((refLine.TrimmedRefDirection) * Math.PI / 180.000);
                Matrix3 reverseMoveMatrix = Matrix3.RotateAroundAxisZ(((refLine.TrimmedRefDirection) + 180f) * Math.PI / 180.000);

                Vector3 moveVector = moveMatrix * Vector3.IdentityY * moveVectorLength;
                Vector3 reverseMoveVector = reverseMoveMatrix * Vector3.IdentityY * moveVectorLength;

                // movedRefPoint already includes RefPointTrim, so both ends inherit the trim.
                UtmPoint moveUtmPoint = movedRefPoint + moveVector;
                UtmPoint reverseMoveUtmPoint = movedRefPoint + reverseMoveVector;

                latLngList.Clear();
                latLngList.Add(PointUtil.ToLatLng(moveUtmPoint.ToLatLonPoint()));
                latLngList.Add(PointUtil.ToLatLng(reverseMoveUtmPoint.ToLatLonPoint()));

                // Guidance lines are solid at the base width, half the width of the dashed
                // reference segment.
                DrawRefLines.Add(GoogleMap?.AddPolyline(new Android.Gms.Maps.Model.PolylineOptions()
                    .Add(latLngList.ToArray())
                    .InvokeColor((int)drawColor)
                    .InvokeWidth(DrawRefLinetWidth)
                ));
            }
        }

        /// <summary>
        /// 参照ラインを描画する
        /// </summary>
        /// <param name="refLine">曲線</param>
        private void DrawRefLineCurved(RefLineItem refLine, AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum colorStyle)
        {
            // Draws the curve's shape dashed with A and B markers, then, for each offset step, an
            // optional pair of approach lines and a copy of the whole shape; it returns early when
            // the line does not exist or has no shape.
            if (!refLine.RefLineExists)
            {
                return;
            }

            if (refLine.Module?.Shape == null)
            {
                return;
            }

            var latLngList = new List<Android.Gms.Maps.Model.LatLng>();

            // 参照ライン図形を描画

            try
            {
                // RefPoint AB
                var refStartLatLng = PointUtil.ToLatLng(refLine.RefLineStart.Value.ToLatLonPoint());
                // As in the straight case, any exception while drawing the reference shape or
                // markers is logged and skips all guidance drawing.
                var refEndLatLng = PointUtil.ToLatLng(refLine.RefLineEnd.Value.ToLatLonPoint());

                latLngList.Clear();

                // Every shape point is converted in order, so the dashed line follows the stored
                // curve point by point.
                for (int i = 0; i < refLine.Module.Shape.Count; i++)
                {
                    var point = refLine.Module.Shape[i];
                    latLngList.Add(PointUtil.ToLatLng(point.UtmPoint.ToLatLonPoint()));
                }

                var pattern = new List<Android.Gms.Maps.Model.PatternItem>();
                pattern.Add(new Android.Gms.Maps.Model.Dash(10));
                pattern.Add(new Android.Gms.Maps.Model.Gap(10));

                DrawRefLines.Add(GoogleMap?.AddPolyline(new Android.Gms.Maps.Model.PolylineOptions()
                    .Add(latLngList.ToArray())
                    .InvokeColor((int)DottedLineColor)
                    .InvokeWidth(DrawRefLinetWidth * 2)
                    .InvokePattern(pattern)
                ));

                // Ref Point A
                RefPointAMarker = GoogleMap?.AddMarker(new Android.Gms.Maps.Model.MarkerOptions()
                                .SetPosition(refStartLatLng)
                                .SetIcon(RefPointAIcon)
                                .Anchor(0.5f, 0.5f)
                                );

                RefPointBMarker = GoogleMap?.AddMarker(new Android.Gms.Maps.Model.MarkerOptions()
                                .SetPosition(refEndLatLng)
                                .SetIcon(RefPointBIcon)
                                .Anchor(0.5f, 0.5f)
                                );
            }
            catch (Exception e)
            {
                Log.Debug("DrawRefLineCurved", e.Message);
                return;
            }

            // 参照ポイントから左方向に何本ガイダンスラインを追加するか
            var minCountForDrawLeft = (int)(0f / refLine.GuidanceInterval * -1f);

            // 参照ポイントから右方向に何本ガイダンスラインを追加するか
            var minCountForDrawRight = (int)(0f / refLine.GuidanceInterval);

            // 直線について定規を右方向に動かす単位ベクトル
            var offsetVector = Matrix3.RotateAroundAxisZ(refLine.TrimmedRefDirection * Math.PI / 180) * Vector3.IdentityX * refLine.GuidanceInterval;

            // 引かれる疑似ラインの色
            var drawColor = LineColorRed;

            // Same bounds and colour selection as the straight case: with a nonzero interval only
            // i = 0 is drawn.
            for (int i = minCountForDrawLeft; i <= minCountForDrawRight; i++)
            {
                switch (colorStyle)
                {
                    case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.Red:
                        drawColor = LineColorRed;
                        break;
                    case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.RedBlue:
                        if (i % 2 == 0)
                        {
                            drawColor = LineColorRed;
                        }
                        else
                        {
                            drawColor = LineColorBlue;
                        }
                        break;
                    case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.Black:
                        drawColor = LineColorBlack;
                        break;
                    case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.BlackWhite:
                        if (i % 2 == 0)
                        {
                            drawColor = LineColorBlack;
                        }
                        else
                        {
                            drawColor = LineColorWhite;
                        }
                        break;
                    default:
                        break;
                }

                // 図形の向きが 図形の始めから終わりに and　進路方向の向きに動かされる
                if (refLine.Module.Shape.GetNumericAttributeInfo(HeadingAttributeName) != null)
                {
                    // 楕円なら、アプローチラインを円の接線にあわせる。多角形のうち四角形以上の時、その片方に作る
                    var firstPoint = refLine.Module.Shape[0];
                    // The approach lines index the first and last shape points, so this branch
                    // needs a non-empty shape. The start heading gets 180° added so its line
                    // extends backwards from the first point, while the end heading is used as is
                    // so its line continues past the last point. The int cast truncates, e.g. 92.7
                    // becomes 92 and the start line is drawn at 272°.
                    var startHeading = ApproachLine.CalcHeadingApproachLineStart(refLine.Module.Shape, 5);

                    // A null heading from either helper leaves out that end's approach line; the
                    // shape copy below is still drawn.
                    if (startHeading != null)
                    {
                        DrawApproachLine(refLine, firstPoint.UtmPoint + offsetVector * i, (int)startHeading + 180, drawColor);
                    }

                    var lastPoint = refLine.Module.Shape[refLine.Module.Shape.Count - 1];
                    var lastHeading = ApproachLine.CalcHeadingApproachLineEnd(refLine.Module.Shape, 5);

                    if (lastHeading != null)
                    {
                        DrawApproachLine(refLine, lastPoint.UtmPoint + offsetVector * i, (int)lastHeading, drawColor);
                    }
                }

                // 図形を平行移動で左右に広げる
                if (refLine.Module != null)
                {
                    // Each copy is the whole shape moved by one vector, offsetVector × i, built
                    // from the single TrimmedRefDirection, so every point shifts by the same
                    // amount and direction.
                    latLngList.Clear();

                    for (int j = 0; j < refLine.Module.Shape.Count; j++)
                    {
                        UtmPoint utmPoint = refLine.Module.Shape[j].UtmPoint + offsetVector * i;

                        latLngList.Add(PointUtil.ToLatLng(utmPoint.ToLatLonPoint()));
                    }

                    DrawRefLines.Add(GoogleMap?.AddPolyline(new Android.Gms.Maps.Model.PolylineOptions()
                        .Add(latLngList.ToArray())
                        .InvokeColor((int)drawColor)
                        .InvokeWidth(DrawRefLinetWidth)
                    ));
                }
            }
        }

        /// <summary>
        /// Builds one segment from point + RefPointTrim to a spot ApproachLineLength (15 m) further
        /// along the heading in degrees, in the given colour at the guidance width; the polyline
        /// joins DrawRefLines so the next clear removes it.
        /// </summary>
        private void DrawApproachLine(RefLineItem refLine, UtmPoint point, float heading, Android.Graphics.Color color)
        {
            Vector3 moveVector = Matrix3.RotateAroundAxisZ((heading) * Math.PI / 180.000) * Vector3.IdentityY * ApproachLineLength;

            UtmPoint moveUtmPoint = point + refLine.RefPointTrim;

            UtmPoint startPoint = moveUtmPoint;
            UtmPoint endPoint = moveUtmPoint + moveVector;

            List<Android.Gms.Maps.Model.LatLng> latLngList = new List<Android.Gms.Maps.Model.LatLng>();

            latLngList.Add(PointUtil.ToLatLng(startPoint.ToLatLonPoint()));
            latLngList.Add(PointUtil.ToLatLng(endPoint.ToLatLonPoint()));

            DrawRefLines.Add(GoogleMap?.AddPolyline(new Android.Gms.Maps.Model.PolylineOptions()
                .Add(latLngList.ToArray())
                .InvokeColor((int)color)
                .InvokeWidth(DrawRefLinetWidth)
            ));
        }

        /// <summary>
        /// 参照ラインを描画する
        /// </summary>
        /// <param name="refLine">曲線</param>
        private void DrawRefLinePath(RefLineItem refLine)
        {
            // Robot lines: the shape is drawn as one polyline in the reference colour at the base
            // width, with A and B markers; no guidance copies or approach lines are added, and any
            // exception is only logged.
            if (!refLine.RefLineExists)
            {
                return;
            }

            if (refLine.Module?.Shape == null)
            {
                return;
            }

            var latLngList = new List<Android.Gms.Maps.Model.LatLng>();

            // 参照ライン図形を描画

            try
            {
                // RefPoint A - B
                var refStartLatLng = PointUtil.ToLatLng(refLine.RefLineStart.Value.ToLatLonPoint());
                var refEndLatLng = PointUtil.ToLatLng(refLine.RefLineEnd.Value.ToLatLonPoint());

                latLngList.Clear();

                for (int i = 0; i < refLine.Module.Shape.Count; i++)
                {
                    var point = refLine.Module.Shape[i];
                    latLngList.Add(PointUtil.ToLatLng(point.UtmPoint.ToLatLonPoint()));
                }

                // No dash pattern is set, so this reference path appears solid, unlike the dashed
                // reference lines of the other two types.
                DrawRefLines.Add(GoogleMap?.AddPolyline(new Android.Gms.Maps.Model.PolylineOptions()
                    .Add(latLngList.ToArray())
                    .InvokeColor((int)DottedLineColor)
                    .InvokeWidth(DrawRefLinetWidth)
                ));

                RefPointAMarker = GoogleMap?.AddMarker(new Android.Gms.Maps.Model.MarkerOptions()
                                .SetPosition(refStartLatLng)
                                .SetIcon(RefPointAIcon)
                                .Anchor(0.5f, 0.5f)
                                );

                RefPointBMarker = GoogleMap?.AddMarker(new Android.Gms.Maps.Model.MarkerOptions()
                                .SetPosition(refEndLatLng)
                                .SetIcon(RefPointBIcon)
                                .Anchor(0.5f, 0.5f)
                                );
            }
            catch (Exception e)
            {
                Log.Debug("DrawRefLinePath", e.Message);
            }
        }

        /// <summary>
        /// 記録中の作業記録を描き直す間隔 [ms]
        /// </summary>
        private const int CurrentTaskUpdateInterval = 1000;

        /// <summary>
        /// 記録中の作業記録を描き直すタイマー
        /// </summary>
        private System.Threading.Timer? CurrentTaskUpdateTimer { get; set; }

        /// <summary>
        /// 表示中の作業記録の軌跡
        /// </summary>
        private Android.Gms.Maps.Model.Polyline? DrawnTaskRecord { get; set; }

        /// <summary>
        /// 記録中の作業記録を表示し、記録が伸びる間は描き直し続ける
        /// </summary>
        public void DrawCurrentTaskRecord()
        {
            // Stops any earlier redraw timer first so that only one timer posts redraws, then fits
            // the camera once to the current record and starts a timer that fires immediately and
            // then every 1000 ms.
            DisableCurrentTaskUpdateTimer();
            MoveCameraToTaskRecordBounding(NaviService.CurrentTaskRecord);
            CurrentTaskUpdateTimer = new System.Threading.Timer(_ =>
            {
                // The timer callback runs on a thread-pool thread, so drawing is posted to the
                // activity's UI thread. CurrentTaskRecord is read fresh on each tick, so a record
                // that grows or is replaced shows up within a second. Ticks continue until
                // DisableCurrentTaskUpdateTimer is called.
                NaviFormActivity?.RunOnUiThread(() => DrawTaskRecord(NaviService?.CurrentTaskRecord));
            }, null, 0, CurrentTaskUpdateInterval);
        }

        /// <summary>
        /// 記録中の作業記録の描き直しを止める
        /// </summary>
        public void DisableCurrentTaskUpdateTimer()
        {
            // Disposing stops further ticks, and nulling the field lets DrawCurrentTaskRecord and
            // UnsetTaskRecord call this repeatedly without effect.
            CurrentTaskUpdateTimer?.Dispose();
            CurrentTaskUpdateTimer = null;
        }

        /// <summary>
        /// 作業記録の軌跡を地図に描く（前の軌跡は消す）
        /// </summary>
        private void DrawTaskRecord(TaskRecordItem? taskRecord)
        {
            // The previous trace is removed before the null checks, so a missing record, shape or
            // map leaves no trace at all rather than a stale one. The new trace uses the base
            // width and the polyline's default colour.
            DrawnTaskRecord?.Remove();
            DrawnTaskRecord = null;
            if (taskRecord?.Module?.Shape == null || GoogleMap == null)
            {
                return;
            }
            var latLngList = new List<Android.Gms.Maps.Model.LatLng>();
            for (int i = 0; i < taskRecord.Module.Shape.Count; i++)
            {
                latLngList.Add(PointUtil.ToLatLng(taskRecord.Module.Shape[i].UtmPoint.ToLatLonPoint()));
            }
            DrawnTaskRecord = GoogleMap.AddPolyline(new Android.Gms.Maps.Model.PolylineOptions()
                .Add(latLngList.ToArray())
                .InvokeWidth(DrawRefLinetWidth));
        }

        /// <summary>
        /// 表示中の作業記録を解除する
        /// </summary>
        public virtual void UnsetTaskRecord()
        {
            // The timer is stopped first so that it posts no new redraws once the trace has been
            // removed.
            DisableCurrentTaskUpdateTimer();
            DrawnTaskRecord?.Remove();
            DrawnTaskRecord = null;
        }

        /// <summary>
        /// 現在の参照ラインおよびAB線を解除する
        /// </summary>
        public virtual void UnsetRefLine()
        {
            // Order matters: UpdateCurrentRefLineStatus reads DisplayedRefLine, which must already
            // be null for the panel to switch to the not-set state.
            DisplayedRefLine = null;
            ClearRefLineAndABPoint();
            UpdateCurrentRefLineStatus();

            // A点B　をユーザーが付け直しできるようにする。
            switch (AgriBusNaviApplication.Instance.ScreenLayout)
            {
                // Only the two easy layouts restore the point buttons: A and AB become visible and
                // B is hidden, so a new line starts from point A again. Other layouts leave the
                // buttons as they are.
                case AgriBusNaviApplication.ScreenLayoutResource.ForEasy:
                case AgriBusNaviApplication.ScreenLayoutResource.ForEasyWithTips:
                    this.NaviFormActivity.RunOnUiThread(new Action(() =>
                    {
                        this.NaviFormActivity.GuidanceSetPointAButtonHandler.ImageButton.Visibility = ViewStates.Visible;
                        this.NaviFormActivity.GuidanceSetPointBButtonHandler.ImageButton.Visibility = ViewStates.Gone;
                        this.NaviFormActivity.GuidanceSetPointABButtonHandler.ImageButton.Visibility = ViewStates.Visible;
                    }));
                    break;
            }
        }

        /// <summary>
        /// 現在の参照ラインの状態を更新する
        /// </summary>
        public void UpdateCurrentRefLineStatus()
        {
            // Fills the status panel from DisplayedRefLine on the UI thread, or hides it when
            // there is none. The check below skips the update when the fragment is not added or is
            // detached, since GetString and the views need an attached fragment.
            Activity?.RunOnUiThread(new Action(() =>
            {
                if (!IsAdded || IsDetached)
                {
                    return;
                }

                if (DisplayedRefLine != null)
                {
                    RefLineStatus.Visibility = ViewStates.Visible;

                    if (Activity is NaviFormActivity)
                    {
                        NotSetRefLine.Visibility = ViewStates.Gone;
                        // The unset button shows only when the displayed line is the one the
                        // service currently applies (same ModuleKey); otherwise the apply button
                        // shows. With no current line the right side is null, which matches only a
                        // displayed line whose ModuleKey is also null.
                        UnsetRefLineButton.Visibility = DisplayedRefLine.ModuleKey == NaviService.CurrentRefLine?.ModuleKey ? ViewStates.Visible : ViewStates.Gone;
                        ApplyRefLineButton.Visibility = DisplayedRefLine.ModuleKey == NaviService.CurrentRefLine?.ModuleKey ? ViewStates.Gone : ViewStates.Visible;
                        // White text and the normal typeface are applied to the three value fields
                        // on every update, resetting any earlier styling.
                        var refLineTextColor = AndroidX.Core.Content.ContextCompat.GetColorStateList(Application.Context, Resource.Color.white);
                        RefLineTitle.Text = GetString(Resource.String.DOptGuidanceSettingCurrentRefLine);
                        RefLineTitle.Visibility = ViewStates.Gone;
                        RefLineDirection.SetTextColor(refLineTextColor);
                        RefLineDirection.SetTypeface(Android.Graphics.Typeface.Default, Android.Graphics.TypefaceStyle.Normal);
                        RefLineGuidanceInterval.SetTextColor(refLineTextColor);
                        RefLineGuidanceInterval.SetTypeface(Android.Graphics.Typeface.Default, Android.Graphics.TypefaceStyle.Normal);
                        RefLineLength.SetTextColor(refLineTextColor);
                        RefLineLength.SetTypeface(Android.Graphics.Typeface.Default, Android.Graphics.TypefaceStyle.Normal);
                    }

                    // The type text comes from the static lookup, so an unknown type shows as an
                    // empty string.
                    RefLineType.Text = GetRefLineTypeText(DisplayedRefLine.RefLineType);

                    // The direction comes from TrimmedRefDirection for the plane (utm) system and is
                    // computed for wgs84. Any other system leaves the previous text unchanged.
                    switch (NaviService.NaviSettings.BasicSettings.GeodeticSystem)
                    {
                        case AgriBusNaviFirestoreSettings.GeodeticSystemEnum.utm:
                            // Formatted with four decimals, e.g. 12.3 becomes "12.3000"; the wgs84
                            // case below uses the same format.
                            RefLineDirection.Text = string.Format("{0:0.0000}", DisplayedRefLine.TrimmedRefDirection);
                            break;
                        case AgriBusNaviFirestoreSettings.GeodeticSystemEnum.wgs84:
                            RefLineDirection.Text = string.Format("{0:0.0000}", DirectionUtility.CalDirectionWgs84(DisplayedRefLine));
                            break;
                        default:
                            break;
                    }

                    // Interval and length text come from NaviSettings, so formatting and units
                    // follow those settings; the interval fields are filled here but hidden just
                    // below.
                    RefLineGuidanceInterval.Text = NaviService.NaviSettings.GetWidthAndIntervalTextFrom(DisplayedRefLine.GuidanceInterval, false);
                    RefLineGuidanceIntervalUnit.Text = NaviService.NaviSettings.WidthAndIntervalUnitText;

                    RefLineLength.Text = NaviService.NaviSettings.GetDistanceValueTextFrom(DisplayedRefLine.Length);
                    RefLineLengthUnit.Text = NaviService.NaviSettings.GetDistanceUnitText(DisplayedRefLine.Length);

                    // The interval group and the third slash are hidden for every line type; the
                    // type then chooses between the direction group (straight) and the length
                    // group (curved and robot).
                    RefLineSlash3.Visibility = ViewStates.Gone;
                    RefLineGuidanceIntervalTitle.Visibility = ViewStates.Gone;
                    RefLineGuidanceInterval.Visibility = ViewStates.Gone;
                    RefLineGuidanceIntervalUnit.Visibility = ViewStates.Gone;

                    if (DisplayedRefLine.RefLineType == RefLineItem.RefLineTypeEnum.Straight)
                    {
                        RefLineSlash1.Visibility = ViewStates.Visible;
                        RefLineDirection.Visibility = ViewStates.Visible;
                        RefLineDirectionTitle.Visibility = ViewStates.Visible;
                        RefLineDirectionUnit.Visibility = ViewStates.Visible;
                        
                        RefLineSlash2.Visibility = ViewStates.Gone;
                        RefLineLength.Visibility = ViewStates.Gone;
                        RefLineLengthTitle.Visibility = ViewStates.Gone;
                        RefLineLengthUnit.Visibility = ViewStates.Gone;
                    }
                    else if (DisplayedRefLine.RefLineType == RefLineItem.RefLineTypeEnum.Curved)
                    {
                        RefLineSlash1.Visibility = ViewStates.Gone;
                        RefLineDirection.Visibility = ViewStates.Gone;
                        RefLineDirectionTitle.Visibility = ViewStates.Gone;
                        RefLineDirectionUnit.Visibility = ViewStates.Gone;
                        
                        RefLineSlash2.Visibility = ViewStates.Visible;
                        RefLineLength.Visibility = ViewStates.Visible;
                        RefLineLengthTitle.Visibility = ViewStates.Visible;
                        RefLineLengthUnit.Visibility = ViewStates.Visible;
                    }
                    else if (DisplayedRefLine.RefLineType == RefLineItem.RefLineTypeEnum.Robot)
                    {
                        RefLineSlash1.Visibility = ViewStates.Gone;
                        RefLineDirection.Visibility = ViewStates.Gone;
                        RefLineDirectionTitle.Visibility = ViewStates.Gone;
                        RefLineDirectionUnit.Visibility = ViewStates.Gone;
                        
                        RefLineSlash2.Visibility = ViewStates.Visible;
                        RefLineLength.Visibility = ViewStates.Visible;
                        RefLineLengthTitle.Visibility = ViewStates.Visible;
                        RefLineLengthUnit.Visibility = ViewStates.Visible;
                    }
                }
                else
                {
                    // With no displayed line the whole status panel is hidden; for a
                    // NaviFormActivity host the not-set text shows and both buttons are hidden.
                    RefLineStatus.Visibility = ViewStates.Gone;

                    if (Activity is NaviFormActivity)
                    {
                        NotSetRefLine.Visibility = ViewStates.Visible;
                        UnsetRefLineButton.Visibility = ViewStates.Gone;
                        ApplyRefLineButton.Visibility = ViewStates.Gone;
                    }
                }
            }));
        }

        /// <summary>
        /// 参照ラインの種類に応じて、表示テキストを取得
        /// </summary>
        /// <param name="refLineType"></param>
        /// <returns></returns>
        public static string GetRefLineTypeText(RefLineItem.RefLineTypeEnum refLineType)
        {
            // Maps a line type to its label: straight and curved come from string resources, robot
            // is the fixed text "Robot", and any other value gives an empty string.
            var refLineTypeText = string.Empty;

            switch (refLineType)
            {
                case RefLineItem.RefLineTypeEnum.Straight:
                    refLineTypeText = Android.App.Application.Context.GetString(Resource.String.DOptGuidanceSettingRefLineTypeStraight);
                    break;
                case RefLineItem.RefLineTypeEnum.Curved:
                    refLineTypeText = Android.App.Application.Context.GetString(Resource.String.DOptGuidanceSettingRefLineTypeCurved);
                    break;
                case RefLineItem.RefLineTypeEnum.Robot:
                    refLineTypeText = "Robot";
                    break;
                default:
                    break;
            }

            return refLineTypeText;
        }

        /// <summary>
        /// 参照ラインの種類に応じて、表示テキストを取得
        /// </summary>
        /// <param name="refLineType"></param>
        /// <returns></returns>
        public static string GetRefLineTypeText(Aid.AgriBusConnect.RefLineItemPropsDocument.RefLineTypeEnum refLineType)
        {
            // Same mapping for the connect library's document enum, so both line models show
            // identical labels.
            var refLineTypeText = string.Empty;

            switch (refLineType)
            {
                case Aid.AgriBusConnect.RefLineItemPropsDocument.RefLineTypeEnum.Straight:
                    refLineTypeText = Android.App.Application.Context.GetString(Resource.String.DOptGuidanceSettingRefLineTypeStraight);
                    break;
                case Aid.AgriBusConnect.RefLineItemPropsDocument.RefLineTypeEnum.Curved:
                    refLineTypeText = Android.App.Application.Context.GetString(Resource.String.DOptGuidanceSettingRefLineTypeCurved);
                    break;
                case Aid.AgriBusConnect.RefLineItemPropsDocument.RefLineTypeEnum.Robot:
                    refLineTypeText = "Robot";
                    break;
                default:
                    break;
            }

            return refLineTypeText;
        }

        /// <summary>
        /// Receives the map in OnMapReady and raises MapReady later, from OnMapLoaded, so listeners
        /// run only after the map has loaded; it also moves the camera once to the device's last
        /// known location when fine-location permission is granted.
        /// </summary>
        private class CustomMapReadyCallback : Java.Lang.Object, Android.Gms.Maps.IOnMapReadyCallback, Android.Gms.Maps.GoogleMap.IOnMapLoadedCallback
        {
            /// <summary>
            /// Set once for each distinct map instance and read by the fragment through its
            /// GoogleMap property.
            /// </summary>
            public Android.Gms.Maps.GoogleMap? Map { get; private set; }

            public event EventHandler<EventArgs>? MapReady;

            public void OnMapLoaded()
            {
                // The loaded callback is registered in OnMapReady, so this fires only after a map
                // has been received and configured.
                MapReady?.Invoke(this, new EventArgs());
            }

            public void OnMapReady(Android.Gms.Maps.GoogleMap map)
            {
                // A repeat delivery of the same map instance is ignored, so the settings, the
                // loaded callback and the location lookup are not applied twice.
                if (ReferenceEquals(map, Map))
                {
                    return;
                }

                Map = map;

                #region Google Map 設定

                // Google Map 描画タイプ（圃場描画用なので衛星画像 固定とする）
                Map.MapType = Android.Gms.Maps.GoogleMap.MapTypeSatellite;

                // Google Map コンパス表示設定
                Map.UiSettings.CompassEnabled = true;

                // Google Map ツールバー表示設定
                Map.UiSettings.MapToolbarEnabled = false;

                // Google Map 読み込み完了コールバック設定
                Map.SetOnMapLoadedCallback(this);

                // The permission check and location lookup run on a thread-pool task, off the UI
                // thread; without fine-location permission or a cached location the camera stays
                // at the map's default position.
                Task.Run(async () =>
                {
                    if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(AgriBusNaviApplication.Instance, Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted)
                    {
                        var nativeLocation = await Microsoft.Maui.Devices.Sensors.Geolocation.GetLastKnownLocationAsync();

                        if (nativeLocation != null)
                        {
                            // 現在地を取得
                            var location = new Android.Gms.Maps.Model.LatLng(nativeLocation.Latitude, nativeLocation.Longitude);

                            // This is the nested class's own MoveCameraToPoint, which posts back
                            // to the UI thread and uses zoom 18 capped at the map's maximum.
                            MoveCameraToPoint(location);
                        }
                    }
                });

                #endregion
            }

            public void MoveCameraToPoint(Android.Gms.Maps.Model.LatLng point, float zoom = 18)
            {
                // Posts through the application's NaviFormActivity rather than a fragment's
                // activity, so that activity must be registered when the location arrives.
                AgriBusNaviApplication.Instance.NaviFormActivity.RunOnUiThread(new Action(() =>
                {
                    // The zoom is capped at the map's maximum: with the default 18 and a map whose
                    // maximum is 17, 17 is used. Without a map the cap falls back to 18 and
                    // MoveCamera is skipped.
                    var maxZoom = Map?.MaxZoomLevel ?? 18;

                    Android.Gms.Maps.Model.CameraPosition camPos = new Android.Gms.Maps.Model.CameraPosition.Builder()
                        .Target(point)
                        .Zoom(Math.Min(zoom, maxZoom))
                        .Build();

                    try
                    {
                        Map?.MoveCamera(Android.Gms.Maps.CameraUpdateFactory.NewCameraPosition(camPos));
                    }
                    catch (Exception e)
                    {
                        Log.Debug("MoveCameraToPoint", e.Message);
                    }
                }));
            }
        }

        /// <summary>
        /// Converts between the geometry library's LatLonPoint and the Maps LatLng; only latitude
        /// and longitude carry over.
        /// </summary>
        public static class PointUtil
        {
            public static Android.Gms.Maps.Model.LatLng ToLatLng(LatLonPoint latLonPoint)
            {
                return new Android.Gms.Maps.Model.LatLng(latLonPoint.Lat, latLonPoint.Lon);
            }

            public static LatLonPoint ToLatLonPoint(Android.Gms.Maps.Model.LatLng latLng)
            {
                // The third LatLonPoint argument is fixed at 0, so whatever it held before a round
                // trip through LatLng is not kept.
                return new LatLonPoint(latLng.Latitude, latLng.Longitude, 0);
            }
        }
    }
}
