/*
 * Drives the guidance screen's 3D map. Each Render call copies the guidance module's mobile
 * status, aims the view at a point offset from the vehicle along its heading, picks the camera
 * direction from the settings and renders with plan-dependent symbol zoom and alpha. Assigning
 * MapViewBuffer hooks MapViewController_BackBufferPainted, which paints onto the navigator back
 * buffer in a fixed order: tracks added this session, past task documents, the document being
 * restarted, the reference line, then the field being registered, so later layers lie on top. Past
 * documents are drawn only from points that are already loaded.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Aid.AgriBusNavi.Guidance;
using Aid.GeoInfo.View;
using Aid.Geometry;
using System.Drawing;
using Vector3 = Aid.Geometry.Vector3;
using Aid.Utility;

namespace Aid.AgriBusNavi.Views
{
  /// <summary>
  /// 車両ガイダンス画面の地図表示を行うView
  /// </summary>
  public class GuidanceMapView : MapViewBase3D
  {
    /// <summary>
    /// 参照ラインのターゲットラインの描画色
    /// </summary>
    public Android.Graphics.Color TargetRefLineColor => RefLinePainter.TargetRefLineColor;

    /// <summary>
    /// MapViewBufferの設定時の追加処理
    /// </summary>
    public override MapViewBuffer3D MapViewBuffer
    {
      // Only the setter is overridden; the getter is the base one. The base setter runs first,
      // then the paint handler is subscribed. Each assignment adds another subscription without
      // removing earlier ones, so after two assignments the handler runs twice for every painted
      // buffer.
      set
      {
        base.MapViewBuffer = value;
        //ウィジェットの書き込みイベントを追加
        MapViewController.BackBufferPainted += MapViewController_BackBufferPainted;
      }
    }
    /// <summary>
    /// 参照ラインの描画オブジェクト
    /// </summary>
    public RefLinePainter RefLinePainter { get; } = new RefLinePainter();
    /// <summary>
    /// ポリラインの描画オブジェクト
    /// </summary>
    private PolylinePainter PolyLinePainter = new PolylinePainter();
    /// <summary>
    /// ポリゴンの描画オブジェクト
    /// </summary>
    private PolygonPainter PolygonPainter = new PolygonPainter();

    #region Constructor
    /// <summary>
    /// ガイダンス画面用のMapView
    /// </summary>
    /// <param name="context"></param>
    public GuidanceMapView(Context context) : base(context)
    { }
    /// <summary>
    /// ガイダンス画面用のMapView
    /// </summary>
    /// <param name="context"></param>
    /// <param name="attrs"></param>
    public GuidanceMapView(Context context, IAttributeSet attrs) :
      base(context, attrs)
    { }
    /// <summary>
    /// ガイダンス画面用のMapView
    /// </summary>
    /// <param name="handle"></param>
    /// <param name="transfer"></param>
    public GuidanceMapView(System.IntPtr handle, JniHandleOwnership transfer) :
      base(handle, transfer)
    { }
    #endregion

    #region Public Method
    /// <summary>
    /// 描画処理
    /// </summary>
    public override void Render()
    {
      // The view keeps its own mobile status, overwritten from the guidance module every frame;
      // the cast requires AutoDriveModule to be the guidance MobileModule.
      MobileStatus.OverwriteWith(((Aid.AgriBusNavi.Guidance.MobileModule)GuidanceController.AutoDriveModule).MobileStatus);
      // Offset from the position to the view target: the vector (0, 6, 0), 6 being the magnitude
      // of DefaultVehicleRearEnd, rotated about Z by the heading converted to radians. At heading
      // 0 the offset stays (0, 6, 0).
      Vector3 gpPos = Matrix3.RotateAroundAxisZ(MobileStatus.Heading * Calc.DegreeToRadian) *
          new Vector3(0, System.Math.Abs(VehicleGeometry.DefaultVehicleRearEnd), 0);

      // A position equal to UtmPoint.Zero, or all-zero coordinates with an empty zone string,
      // counts as no fix. The target then stays at Zero instead of becoming a point 6 m from the
      // origin in an empty zone.
      if (MobileStatus.Position == GeoInfo.UtmPoint.Zero ||
           (MobileStatus.Position.X == 0 &&
           MobileStatus.Position.Y == 0 &&
           MobileStatus.Position.Z == 0 &&
           string.IsNullOrEmpty(MobileStatus.Position.Zone.ZoneString)))
      {
        ViewParameter.TargetUtmPoint = GeoInfo.UtmPoint.Zero;
      }
      else
      {
        // The target keeps the vehicle's zone and gets Z = 0, so the view aims at ground level.
        ViewParameter.TargetUtmPoint = new GeoInfo.UtmPoint(MobileStatus.Position.X + gpPos.X, MobileStatus.Position.Y + gpPos.Y, 0, MobileStatus.Position.Zone);
      }

      // North-up fixes both the reference direction and the camera rotation at 0.
      if (NaviService.NaviSettings.BasicSettings.CameraDirectionSetting == (int)NaviFormActivity.CameraDirectionEnum.NorthUp)
      {
        ViewParameter.RefDirection = 0;
        ViewParameter.CameraRotation = 0;
      }
      else if (NaviService.NaviSettings.BasicSettings.CameraDirectionSetting == (int)NaviFormActivity.CameraDirectionEnum.RefLine
           && GuidanceController?.AutoDriveModule?.IsValidOffset == true)
      {// RefLineによる自動走行の有効中の場合は、RefLineの方位を合わせる
          // Example: ref line heading 30 with Quadrant 2 gives 210; any other quadrant gives 30.
          ViewParameter.RefDirection = (GuidanceController?.AutoDriveModule?.RefLineHeading ?? 0) + (GuidanceController?.AutoDriveModule?.Quadrant == 2 ? 180 : 0);
        ViewParameter.CameraRotation = 0;
      }
      else
      {
        // Heading-up mode: only RefDirection follows the vehicle. CameraRotation is not reset
        // here, so a rotation set earlier stays added on top of the heading.
        ViewParameter.RefDirection = MobileStatus.Heading;
      }

      // Free and Bronze plans always render the vehicle and specific-point symbols at zoom 1 and
      // alpha 255; other plans read zoom and alpha from the basic settings.
      if (NaviService?.AccountManager?.MyPlan == AgriBusConnect.PlanEnum.Free ||
         NaviService?.AccountManager?.MyPlan == AgriBusConnect.PlanEnum.Bronze)
      {
        Render(1.0f, 255, 1.0f, 255);
      }
      else
      {
        var vsRatio = NaviService?.NaviSettings?.BasicSettings.VehicleSymbolZoomRatio;
        float vehicleZoom = (float)vsRatio;
        // The ratio settings are cast to float and byte here, so the alpha ratios need to lie
        // within 0–255 to survive the byte cast unchanged.
        byte vehicleAlphaZoom = (byte)NaviService.NaviSettings.BasicSettings.VehicleSymbolAlphaRatio;

        vsRatio = NaviService?.NaviSettings?.BasicSettings.SpecificPointZoomRatio;
        float specificPointZoom = (float)vsRatio;
        byte specificPointAlphaZoom = (byte)NaviService.NaviSettings.BasicSettings.SpecificPointAlphaRatio;
        Render(vehicleZoom, vehicleAlphaZoom, specificPointZoom, specificPointAlphaZoom);
      }
    }
    #endregion       

    #region 初期化
    protected override void Initialize()
    {
      base.Initialize();
      // MapBitmapZoom becomes about 0.7072, that is 1 / 1.414.
      MapBitmapZoom = 1f / 1.414f;//MapBitmap拡大率

      //参照ラインの設定
      RefLinePainter.PolylinePainter.ColorMode = ShapePainter.ColorModeEnum.Specified;
      // The colour mode is switched to Specified before the paint colour ARGB(230, 128, 0, 255) is
      // assigned.
      RefLinePainter.RefLinePaint.Color = Android.Graphics.Color.Argb(230, 128, 0, 255);

      //探索モードは解除しておく
      IsInExplorerMode = false;
    }
    #endregion        

    #region BackBufferPaintedイベント
    void MapViewController_BackBufferPainted(object sender, GeoInfo.View.ModuleMapViewBufferEventArgs e)
    {
      // Nothing is painted unless the event carries a navigator buffer with both a bitmap and a
      // canvas; every draw method below uses that canvas without checking it again.
      if (e.NavigatorMapBuffer == null ||
        e.NavigatorMapBuffer.Bitmap == null ||
        e.NavigatorMapBuffer.Canvas == null)
      {
        return;
      }

      // Numeric attribute info of the live track, looked up by
      // TrackPointsNumericAttributeInfoName. It is null when any link in the chain is missing, and
      // DrawTrack then falls back to a single colour.
      var currentInfoTrayAttrInfo = GuidanceController?.TaskRecorderModule?.TrackModule?.Shape?.GetNumericAttributeInfo(TrackPointsNumericAttributeInfoName);

      //作業紹地
      foreach (var it in new System.Collections.Generic.List<TaskRecordItem>(NaviService.AddedTaskRecords))
      {
        // The loop runs over a copy of AddedTaskRecords, so records added while painting do not
        // break the enumeration. Each record is drawn at alpha ratio 1 with the default track
        // colour.
        DrawTrack(e, it.Module, currentInfoTrayAttrInfo, 1, default);
      }

      // Past documents are skipped when the list is null or empty or when the setting hides past
      // work. Translucent mode draws them at alpha ratio 0.25.
      if (NaviService.Past48RootTaskDocuments?.Count > 0 &&
        NaviService.NaviSettings.BasicSettings.HiddenPastWorkTrack == false)
      {
        foreach (var trackDoc in NaviService.Past48RootTaskDocuments)
        {
          DrawTaskRecordDocument(trackDoc, e, NaviService.NaviSettings.BasicSettings.TranslucentPastWorkTrack == true ? 0.25f : 1.0f);
        }
      }

      if (NaviService.RestartingRootTaskDocument != null)
      {
        // In translucent mode the document being restarted is drawn at 0.50, so it stands out from
        // other past tracks at 0.25; both are drawn at 1.0 otherwise.
        DrawTaskRecordDocument(NaviService.RestartingRootTaskDocument, e, NaviService.NaviSettings.BasicSettings.TranslucentPastWorkTrack == true ? 0.50f : 1.0f);
      }

      var refLine = GuidanceController?.AutoDriveModule?.RefLine;
      if (refLine != null)
      {
        // The reference line is drawn after all tracks, so it lies on top of them.
        DrawRefline(refLine, e);
      }

      var fieldItem = NaviService?.FieldRegistrationModeFieldItem;
      if (fieldItem != null)
      {
        // The field being registered is painted last, on top of everything else.
        DrawField(fieldItem, e);
      }
    }

    /// <summary>
    /// Used as a concurrent set of documents whose point fetch is still running; the bool value is
    /// never read.
    /// </summary>
    System.Collections.Concurrent.ConcurrentDictionary<FirestoreService.TaskRecordItemDocuments, bool> WaitingGeoPointsFromServer { get; } = new System.Collections.Concurrent.ConcurrentDictionary<FirestoreService.TaskRecordItemDocuments, bool>();

    private async void DrawTaskRecordDocument(FirestoreService.TaskRecordItemDocuments taskRecordItemDocuments, ModuleMapViewBufferEventArgs e, float alphaRatio)
    {
      // Only one server fetch runs at a time for each document. A later call for a document still
      // being fetched returns at once without drawing, so its track can be missing for a frame;
      // the other documents are drawn.
      if (!WaitingGeoPointsFromServer.TryAdd(taskRecordItemDocuments, true))
      {
        return;
      }

      // Runs as async void from the paint handler, which does not wait for it; everything before
      // the first incomplete await executes inside the handler.
      var gis = new System.Collections.Generic.List<TrackPointsPainter.GeoPointWithInfo>();
      var geoPointsTask = taskRecordItemDocuments.GeoPoints();
      // Points already loaded are drawn before this event handler returns. Points fetched from the
      // server arrive after the back buffer has been flipped, so they are drawn from the next paint.
      var isLoaded = geoPointsTask.IsCompleted;
      var doc1s = await geoPointsTask;
      // async void: any exception is not seen by the caller.
      WaitingGeoPointsFromServer.TryRemove(taskRecordItemDocuments, out _);
      if (!isLoaded)
      {
        return;
      }

      // The result is a sequence of point groups, flattened in order into one list. Each point's
      // lat, lon and Z become a UTM point, and any non-zero IsWorking counts as working, so 2
      // gives true.
      foreach (var geopoints in doc1s)
      {
        foreach (var tpitem in geopoints)
        {
          TrackPointsPainter.GeoPointWithInfo tmp = new TrackPointsPainter.GeoPointWithInfo
          {
            UtmPoint = new GeoInfo.LatLonPoint(tpitem.Lat, tpitem.Lon, tpitem.Z).ToUtmPoint(),
            Heading = tpitem.Heading,
            Index = tpitem.Index,
            IsWorking = !(tpitem.IsWorking == 0),
            Width = tpitem.WorkWidth,
            SectionStatusList0 = tpitem.SectionStatusList0,
            SectionStatusList1 = tpitem.SectionStatusList1,
            SectionStatusList2 = tpitem.SectionStatusList2,
            SectionStatusList3 = tpitem.SectionStatusList3,
          };

          gis.Add(tmp);
        }
      }
      // The whole flattened list is drawn in one call with the alpha ratio chosen by the caller.
      DrawTrackByGeoPointList(e, gis, alphaRatio);
    }

    private void DrawRefline(RefLineItem refLine, ModuleMapViewBufferEventArgs e)
    {
      // A missing side error is drawn as 0.
      RefLinePainter.SideError = NaviService.SideError.HasValue ? NaviService.SideError.Value : 0;
      RefLinePainter.SpecificPoint = SpecificPointPyramid.Position;
      RefLinePainter.SpecificPoint = VehicleGeometry.Position;

      // When RefLineExists is false, the guidance module's current vehicle position is passed to
      // the painter; when it is true, the position argument is null.
      if (refLine.RefLineExists == false)
      {
        RefLinePainter.DrawRefLines(e.NavigatorMapBuffer.Canvas, e.NavigatorMapBuffer.ViewParameter, refLine,
          ((Aid.AgriBusNavi.Guidance.MobileModule)NaviService.GuidanceController.AutoDriveModule).MobileStatus.Position,
          NaviService.NaviSettings.BasicSettings.GuidanceLineColorStyle);
      }
      else
      {
        RefLinePainter.DrawRefLines(e.NavigatorMapBuffer.Canvas, e.NavigatorMapBuffer.ViewParameter, refLine, null,
          NaviService.NaviSettings.BasicSettings.GuidanceLineColorStyle);
      }
    }

    private void DrawField(FieldItem fieldItem, ModuleMapViewBufferEventArgs e)
    {
      // Only fields with a loaded module are outlined: dark blue at alpha 160, width 1.0, zero
      // offset.
      if (fieldItem.Module != null)
      {
        PolyLinePainter.DrawShape(fieldItem.Module.Shape,
          e.NavigatorMapBuffer.Canvas, e.NavigatorMapBuffer.ViewParameter,
          System.Drawing.Color.FromArgb(160, System.Drawing.Color.DarkBlue), 1.0, new Vector3(0, 0, 0));
      }
    }

    private void DrawTrack(ModuleMapViewBufferEventArgs e, GeoInfo.GeoInfoModule gimod, GeoInfo.NumericAttributeInfo currentInfoTrayAttrInfo, float alphaRatio, System.Nullable<System.Drawing.Color> color = null)
    {
      if (gimod == null)
      {
        return;
      }
      // The overlapped-sections flag is refreshed from the current implement setting before every
      // draw, so a settings change applies on the next paint.
      MapViewBuffer.MapViewController.TrackPointsPainter.ShowOverlappedSections = NaviService.NaviSettings.CurrentImplementSetting.ShowOverlappedSections;
      // Without both the attribute info and the colour table, the track is drawn in one colour:
      // the given colour or, when it is null, the base TrackColor. Otherwise points are coloured
      // by the numeric attribute. Both paths pass the auto-drive module's implement offset.
      if (currentInfoTrayAttrInfo == null || TrackPointsNumericAttributeColorInfo == null)
      {
        MapViewBuffer.MapViewController.TrackPointsPainter.DrawShape(gimod.Shape,
        e.NavigatorMapBuffer.Canvas, e.NavigatorMapBuffer.ViewParameter,
        color ?? base.TrackColor, 1.0, alphaRatio, GuidanceController.AutoDriveModule.ImplmentOffset);
      }
      else
      {
        MapViewBuffer.MapViewController.TrackPointsPainter.DrawShape(gimod.Shape,
        e.NavigatorMapBuffer.Canvas, e.NavigatorMapBuffer.ViewParameter,
        currentInfoTrayAttrInfo, base.TrackPointsNumericAttributeColorInfo,
        null, alphaRatio, GuidanceController.AutoDriveModule.ImplmentOffset);
      }
    }

    private void DrawTrackByGeoPointList(ModuleMapViewBufferEventArgs e, System.Collections.Generic.List<TrackPointsPainter.GeoPointWithInfo> geoInfoList, float alphaRatio)
    {
      MapViewBuffer.MapViewController.TrackPointsPainter.ShowOverlappedSections = NaviService.NaviSettings.CurrentImplementSetting.ShowOverlappedSections;
      // Points are drawn at scale 1 with the caller's alpha ratio and the implement offset.
      MapViewBuffer.MapViewController.TrackPointsPainter.DrawTrackByGeoPointList(geoInfoList, e.NavigatorMapBuffer.Canvas, e.NavigatorMapBuffer.ViewParameter, 1, alphaRatio, GuidanceController.AutoDriveModule.ImplmentOffset);
    }
    #endregion
  }
}
