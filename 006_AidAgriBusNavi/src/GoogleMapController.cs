/*
 * Drives an Android Google Maps view for a field-navigation screen: it tracks the device location,
 * moves the camera, and draws field polygons, work-record polylines, reference guidance lines with
 * A/B markers, and a location-accuracy circle. The constructor starts the MapView lifecycle and
 * registers this object as the map-ready callback, so GoogleMap stays null until OnMapReady runs.
 * Drawing and camera calls are posted to the UI thread through Activity.RunOnUiThread, while
 * location lookups run on background tasks and store their results in CurrentLocation,
 * LastKnownLocation and LocationUpdatedTime. Drawn overlays are kept in DrawingTaskRecords,
 * DrawingRefLines, MarkerA, MarkerB and DisplayedFields so that later calls can remove or skip
 * them. Map-loaded, camera-animation-cancel and camera-animation-finish callbacks are re-raised as
 * the MapReady, MapCancel and MapFinish events.
 */
using Aid.AgriBusConnect;
using Aid.Geometry;
using Aid.GeoInfo;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.Content;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Networking;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using BitmapFactory = Android.Graphics.BitmapFactory;
using Location = Microsoft.Maui.Devices.Sensors.Location;
using Math = System.Math;
using Polyline = Android.Gms.Maps.Model.Polyline;
using GlobalConstants = Aid.Utility.Calc;

namespace Aid.AgriBusNavi;

public class GoogleMapController : Java.Lang.Object, IOnMapReadyCallback,
    GoogleMap.IOnMapLoadedCallback, GoogleMap.ICancelableCallback
{
    /// <summary>
    /// Stroke width in pixels for every reference-line polyline and for the dashed A–B line.
    /// </summary>
    private const int DrawRefLineWidth = 5;
    /// <summary>
    /// Distance in UTM metres that DrawRefLineStraight extends on each side of the trimmed
    /// reference point, so a straight reference line spans 200 m in total.
    /// </summary>
    private const int DrawRefLineLength = 100;
    private const int DrawRefLineMaxInterval = 0; // m
    private const string DefaultHeadingAttributeName = "Heading";
    private const double DefaultApproachLineLength = 15; // m

    private AgriBusNaviApplication NaviApplication { get; set; }

    private Android.App.Activity Activity { get; set; }

    public MapView MapView { get; set; }

    public GoogleMap GoogleMap { get; set; }

    /// <summary>
    /// Written only by GetLocationAsync and stays null until the first successful fix;
    /// MoveCameraToCurrentPosition and NearByFromHereAsync read it.
    /// </summary>
    public Location CurrentLocation { get; set; }

    /// <summary>
    /// Time of the last location query that completed, used by GetLocationAsync as a 5-second
    /// cache; it starts at DateTime.MinValue, so the first call always queries.
    /// </summary>
    private DateTime LocationUpdatedTime { get; set; }

    /// <summary>
    /// Static, so it is shared by every instance; GetLastKnownLocationAsync writes it, and
    /// GetLocationAsync also writes it when there is no internet access.
    /// </summary>
    public static Location LastKnownLocation { get; set; }

    private string HeadingAttributeName { get; set; } = DefaultHeadingAttributeName;

    private double ApproachLineLength { get; set; }= DefaultApproachLineLength;

    /// <summary>
    /// Holds the marker from the most recent DrawABPoints call; ClearAllRefLine removes it.
    /// </summary>
    private Marker MarkerA { get; set; }

    private Marker MarkerB { get; set; }

    /// <summary>
    /// Translucent line colours with alpha 160 of 255, about 63% opaque; GetLineColor chooses among
    /// them.
    /// </summary>
    private Android.Graphics.Color LineColorBlue { get; set; } = Android.Graphics.Color.Argb(160, 50, 50, 255);

    private Android.Graphics.Color LineColorRed { get; set; } = Android.Graphics.Color.Argb(160, 255, 50, 50);

    private Android.Graphics.Color LineColorWhite { get; set; } = Android.Graphics.Color.Argb(160, 255, 255, 255);

    private Android.Graphics.Color LineColorBlack { get; set; } = Android.Graphics.Color.Argb(160, 0, 0, 0);

    /// <summary>
    /// Colour of the dashed line that DrawABPoints draws between the A and B points.
    /// </summary>
    private Android.Graphics.Color DottedLineColor { get; set; } = Android.Graphics.Color.Argb(230, 255, 0, 128);

    /// <summary>
    /// Document ids of field polygons already added by DrawAroundFields, so later calls do not draw
    /// the same field twice.
    /// </summary>
    private List<String> DisplayedFields { get; set; } = new();

    /// <summary>
    /// Padding in pixels used by the LatLngBounds overload of MoveCameraToBoundingBox; the item and
    /// document overloads pass 10 instead.
    /// </summary>
    private int BoundingBoxZoomPadding => 100;

    private int ZoomDurationMs => 1000;

    public event EventHandler<EventArgs> MapReady;
    
    public event EventHandler<EventArgs> MapCancel;
    
    public event EventHandler<EventArgs> MapFinish;

    /// <summary>
    /// The steps run in order: the Maps SDK is initialised, the MapView gets OnCreate, and then the
    /// map is requested. The first location fetch is fire-and-forget, so CurrentLocation can still
    /// be null when the constructor returns.
    /// </summary>
    public GoogleMapController(Android.App.Activity activity, Bundle savedInstanceState, MapView mapView)
    {
        this.Activity = activity;
        NaviApplication = (AgriBusNaviApplication)(this.Activity.Application);
        
        // Initialising the SDK here lets the factory classes be used before the map instance
        // arrives.
        MapsInitializer.Initialize(activity);

        MapView = mapView;
        // When mapView is null, the null-conditional calls skip map setup, so OnMapReady never
        // runs and GoogleMap stays null.
        MapView?.OnCreate(savedInstanceState);
        MapView?.GetMapAsync(this);
        
        // Not awaited; GetLocationAsync catches its own query errors, so this task's only effect
        // is to fill CurrentLocation.
        Task.Run(async () =>
        {
            await this.GetLocationAsync();
        });
    }
    
    /// <summary>
    /// The map calls this after tiles have loaded; it is registered with SetOnMapLoadedCallback in
    /// OnMapReady.
    /// </summary>
    public void OnMapLoaded()
    {
        this.MapReady?.Invoke(this, new EventArgs());
    }
    
    /// <summary>
    /// Raised only for camera animations that pass this object as the callback, which are the
    /// GeoInfoItem and document overloads of MoveCameraToBoundingBox.
    /// </summary>
    public void OnCancel()
    {
        this.MapCancel?.Invoke(this, new EventArgs());
    }

    public void OnFinish()
    {
        this.MapFinish?.Invoke(this, new EventArgs());
    }
    
    /// <summary>
    /// Stores the map, switches to satellite imagery with zoom buttons and all gestures enabled and
    /// the toolbar hidden, then centres the view on the OS last-known position if one exists.
    /// </summary>
    public void OnMapReady(GoogleMap googleMap)
    {
        GoogleMap = googleMap;
        GoogleMap.MapType = GoogleMap.MapTypeSatellite;
        GoogleMap.UiSettings.ZoomControlsEnabled = true;
        GoogleMap.UiSettings.SetAllGesturesEnabled(true);
        GoogleMap.UiSettings.MapToolbarEnabled = false;
        GoogleMap.SetOnMapLoadedCallback(this);

        // MoveCameraToPoint posts its own work to the UI thread, so it can be called from this
        // background task.
        Task.Run(async () =>
        {
            await GetLastKnownLocationAsync();
            if (LastKnownLocation != null)
            {
                var latLng = new LatLng(LastKnownLocation.Latitude, LastKnownLocation.Longitude);
                MoveCameraToPoint(latLng);
            }
        });
    }

    #region location

    /// <summary>
    /// Does nothing without fine-location permission. Unless withOutCache is true, it returns early
    /// when the last query finished less than 5 s ago. For example, a query at t = 0 s means a call
    /// at t = 3 s returns at once, and a call at t = 6 s queries again. A live query asks for
    /// medium accuracy with a 5-second timeout.
    /// </summary>
    public async Task GetLocationAsync(bool withOutCache = false)
    {
        if (ContextCompat.CheckSelfPermission(Activity, Android.Manifest.Permission.AccessFineLocation) ==
            Android.Content.PM.Permission.Granted)
        {
            if ((LocationUpdatedTime > DateTime.Now.AddSeconds(-5)) && !withOutCache)
            {
                return;
            }
            try
            {
                // With no internet access, the static LastKnownLocation is also refreshed before
                // the live query runs.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    LastKnownLocation = await Geolocation.GetLastKnownLocationAsync();
                }
                var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(5));

                // The result can be null, and null is stored as is; the timestamp is still set, so
                // calls within the next 5 s return early and keep that null.
                var location = await Geolocation.GetLocationAsync(request);
                CurrentLocation = location;
                LocationUpdatedTime = DateTime.Now;
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, leaving CurrentLocation and
                // LocationUpdatedTime as they were.
                Android.Util.Log.Info("Geolocation", "Grr Error: " + ex.Message);
            }
        }
    }
        
    /// <summary>
    /// Uses the application instance instead of an Activity, so it can run before any controller
    /// exists. It returns null without permission; otherwise it returns the OS cached location,
    /// which may itself be null, and stores it in LastKnownLocation.
    /// </summary>
    public static async Task<Location> GetLastKnownLocationAsync()
    {
        if (ContextCompat.CheckSelfPermission(AgriBusNaviApplication.Instance,
                Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted)
        {
            LastKnownLocation = await Geolocation.GetLastKnownLocationAsync();
            return LastKnownLocation;
        }
        else
        {
            return null;
        }
    }

    #endregion

    #region google map 制御

    /// <summary>
    /// Animates over ZoomDurationMs with 100 px padding and no callback, so MapCancel and MapFinish
    /// are not raised; errors from the map are logged and ignored.
    /// </summary>
    public void MoveCameraToBoundingBox(LatLngBounds bounds)
    {
        Activity?.RunOnUiThread(() =>
        {
            try
            {
                GoogleMap?.AnimateCamera(CameraUpdateFactory.NewLatLngBounds(bounds, this.BoundingBoxZoomPadding), this.ZoomDurationMs, null);
            }
            catch (Exception ex)
            {
                Android.Util.Log.Debug(nameof(this.MoveCameraToBoundingBox), ex.Message);
            }
        });
    }

    /// <summary>
    /// Converts the item's UTM extent corners to latitude and longitude and frames them with 10 px
    /// padding. Because this object is passed as the callback, MapCancel or MapFinish fires when
    /// the animation ends.
    /// </summary>
    public async Task MoveCameraToBoundingBox(GeoInfoItem item)
    {
        var boundsBuilder = new LatLngBounds.Builder();
        Double minLat = item.ShapeMinUtmPoint.ToLatLonPoint().Lat;
        Double minLon = item.ShapeMinUtmPoint.ToLatLonPoint().Lon;
        Double maxLat = item.ShapeMaxUtmPoint.ToLatLonPoint().Lat;
        Double maxLon = item.ShapeMaxUtmPoint.ToLatLonPoint().Lon;
        // An exact zero in any coordinate is treated as an unknown extent, and the camera goes to
        // the current position instead.
        if ((minLat != 0) && (minLon != 0) && (maxLat != 0) && (maxLon != 0))
        {
            boundsBuilder.Include(new LatLng(minLat, minLon));
            boundsBuilder.Include(new LatLng(maxLat, maxLon));

            Activity.RunOnUiThread(() =>
                {
                    try
                    {
                        GoogleMap?.AnimateCamera(CameraUpdateFactory.NewLatLngBounds(boundsBuilder.Build(), 10),
                            this.ZoomDurationMs, this);
                    }
                    catch (Exception ex)
                    {
                        Android.Util.Log.Debug(nameof(MoveCameraToBoundingBox), ex.Message);
                    }
                }
            );
        }
        else
        {
            await MoveCameraToCurrentPosition();
        }
    }

    /// <summary>
    /// Uses tdoc's extents when it is given, otherwise rdoc.Props. A missing min or max point
    /// becomes 0, which sends the camera to the current position. When both arguments are null it
    /// returns without moving.
    /// </summary>
    public async Task MoveCameraToBoundingBox(FirestoreService.TaskRecordItemDocuments tdoc = null, FirestoreService.RefLineItemDocuments rdoc = null)
    {
        if (tdoc == null && rdoc == null)
        {
            return;
        }
        var boundsBuilder = new LatLngBounds.Builder();

        Double minLat = tdoc != null ? tdoc.ShapeMinUtmPoint?.ToLatLonPoint().Lat ?? 0 : rdoc.Props.ShapeMinUtmPoint?.ToLatLonPoint().Lat ?? 0;
        Double minLon = tdoc != null ? tdoc.ShapeMinUtmPoint?.ToLatLonPoint().Lon ?? 0 : rdoc.Props.ShapeMinUtmPoint?.ToLatLonPoint().Lon ?? 0;
        Double maxLat = tdoc != null ? tdoc.ShapeMaxUtmPoint?.ToLatLonPoint().Lat ?? 0 : rdoc.Props.ShapeMaxUtmPoint?.ToLatLonPoint().Lat ?? 0;
        Double maxLon = tdoc != null ? tdoc.ShapeMaxUtmPoint?.ToLatLonPoint().Lon ?? 0 : rdoc.Props.ShapeMaxUtmPoint?.ToLatLonPoint().Lon ?? 0;
        if ((minLat != 0) && (minLon != 0) && (maxLat != 0) && (maxLon != 0))
        {
            boundsBuilder.Include(new LatLng(minLat, minLon));
            boundsBuilder.Include(new LatLng(maxLat, maxLon));
            Activity.RunOnUiThread(() =>
                {
                    try
                    {
                        GoogleMap?.AnimateCamera(CameraUpdateFactory.NewLatLngBounds(boundsBuilder.Build(), 10), this.ZoomDurationMs, this);
                    }
                    catch (Exception ex)
                    {
                        Android.Util.Log.Debug(nameof(MoveCameraToBoundingBox), ex.Message);
                    }
                }
            );
        }
        else
        {
            await MoveCameraToCurrentPosition();
        }
    }

    /// <summary>
    /// Refreshes the location (subject to the 5-second cache) and jumps to it without animation; if
    /// no fix is available the camera stays where it is.
    /// </summary>
    public async Task MoveCameraToCurrentPosition()
    {
        await GetLocationAsync();
        if (CurrentLocation != null)
        {
            var latLng = new LatLng(CurrentLocation.Latitude, CurrentLocation.Longitude);
            MoveCameraToPoint(latLng);
        }
    }

    /// <summary>
    /// Moves instantly, with the zoom clamped to the map's maximum. For example, zoom 21 with a
    /// maximum of 20 gives 20. When GoogleMap is null, 18 is used for the clamp and MoveCamera is
    /// skipped.
    /// </summary>
    public void MoveCameraToPoint(LatLng point, float zoom = 18f)
    {
        Activity?.RunOnUiThread(() =>
        {
            float maxZoom = GoogleMap?.MaxZoomLevel ?? 18f;
            var pos = new CameraPosition.Builder().Target(point).Zoom(Math.Min(zoom, maxZoom)).Build();
            try
            {
                GoogleMap?.MoveCamera(CameraUpdateFactory.NewCameraPosition(pos));
            }
            catch (Exception ex)
            {
                Android.Util.Log.Debug(nameof(this.MoveCameraToPoint), ex.Message);
            }
        });
    }

    /// <summary>
    /// Holds the accuracy overlay that DrawCircle draws; only one of AcuCircle and FixMarker is
    /// drawn per call.
    /// </summary>
    private Circle AcuCircle { get; set; }

    private Marker FixMarker { get; set; }

    /// <summary>
    /// Removes the previous circle and marker, then draws a green marker when radius_m is below
    /// 0.1, or else a filled, strokeless circle of radius_m metres. For example, 0.05 gives the
    /// marker and 2.5 gives a 2.5 m circle. The fill colour is read before posting and falls back
    /// to Aqua when the Activity or its resources are null.
    /// </summary>
    public void DrawCircle(LatLng point, Double radius_m)
    {
        Android.Graphics.Color fillColor = Activity?.Resources?.GetColor(Resource.Color.yellow, Activity.Theme)
                                     ?? Android.Graphics.Color.Aqua;

        Activity?.RunOnUiThread(() =>
            {
                AcuCircle?.Remove();
                FixMarker?.Remove();

                if (radius_m < 0.1)
                {
                    var icon = BitmapDescriptorFactory.DefaultMarker(BitmapDescriptorFactory.HueGreen);
                    FixMarker = GoogleMap?.AddMarker(new MarkerOptions().SetPosition(point).SetIcon(icon));
                }
                else
                {
                    var option = new CircleOptions();
                    option.InvokeCenter(point);
                    option.InvokeFillColor((int)fillColor);
                    option.InvokeStrokeWidth(0);
                    option.InvokeRadius(radius_m);
                    AcuCircle = GoogleMap?.AddCircle(option);
                }
            }
        );
    }

    /// <summary>
    /// Removes only the circle; a FixMarker drawn by DrawCircle stays on the map.
    /// </summary>
    public void RemoveCircle()
    {
        Activity?.RunOnUiThread(() => { AcuCircle?.Remove(); });
    }

    /// <summary>
    /// Draws cached fields whose UTM bounding box lies completely within 300 m of the point on both
    /// axes. For example, with point X = 1000, a field spanning X 800–1200 passes (800 &gt; 700 and
    /// 1200 &lt; 1300), but one reaching X 1400 does not. A field with a null extent fails the
    /// comparison, because a lifted comparison with null is false.
    /// </summary>
    public async void DrawAroundFields(LatLonPoint point)
    {
        if (NaviApplication.NaviService.FirestoreService.CachedFieldItemDocuments.Count == 0)
        {
            return;
        }

        var utmPoint = point.ToUtmPoint();
        var items = NaviApplication.NaviService?.FirestoreService?.CachedFieldItemDocuments
            ?.ToList()
            ?.Where(item => utmPoint.X + 300 > item.Props.ShapeMaxUtmPoint?.X)
            .Where(item => utmPoint.X - 300 < item.Props.ShapeMinUtmPoint?.X)
            .Where(item => utmPoint.Y + 300 > item.Props.ShapeMaxUtmPoint?.Y)
            .Where(item => utmPoint.Y - 300 < item.Props.ShapeMinUtmPoint?.Y)
            .ToList();

        foreach (var f in items)
        {
            // Fields already drawn by an earlier call are skipped.
            if (this.DisplayedFields.Contains(f.PropsDocumentId))
            {
                continue;
            }

            var points = new List<LatLng>();
            // Outlines are fetched one field at a time; a field whose outline is null is not
            // recorded, so a later call tries it again.
            var geoPoints = await f.GeoPoints();

            if (geoPoints != null)
            {
                geoPoints.ForEach(geoPoint =>
                {
                    points.Add(new LatLng(geoPoint.Lat, geoPoint.Lon));
                });

                Activity?.RunOnUiThread(() =>
                {
                    // 図形ポリゴンを描く。
                    var polygonOptions = new PolygonOptions();
                    polygonOptions.Add(points.ToArray<LatLng>());
                    polygonOptions.InvokeFillColor(Android.Graphics.Color.ParseColor("#e090d890"));
                    polygonOptions.InvokeStrokeColor(Android.Graphics.Color.ParseColor("#c0609060"));
                    polygonOptions.InvokeStrokeWidth(3f);
                    
                    // The id is recorded only when the map accepted the polygon, so fields that
                    // could not be drawn remain candidates.
                    if (GoogleMap?.AddPolygon(polygonOptions) != null)
                    {
                        this.DisplayedFields.Add(f.PropsDocumentId);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Splits the track into polyline segments and draws each in a colour picked by the sample's
    /// Index modulo the four-colour array. The width comes from the work width scaled for zoom,
    /// latitude and screen density. A segment is closed when the work width changes between
    /// consecutive samples, when Index changes, or at the last sample. A sample with zero latitude
    /// or longitude adds no vertex and leaves the index unchanged, but its width still counts in
    /// the change test.
    /// </summary>
    public void DrawTaskRecordItemByGeoPoints(List<GeoPointForTaskRecordItem> geoPointsList)
    {
        if (GoogleMap is null)
        {
            return;
        }

        // Screen density is read here and passed to GetLineWidth so the line width can account for
        // the display.
        var metrix = new Android.Util.DisplayMetrics();
        this.Activity.WindowManager.DefaultDisplay.GetRealMetrics(metrix);

        Activity.RunOnUiThread(() =>
            {
                var convertIndex = -1;
                var convertIndexBefore = -1;
                var colorArray = new Android.Graphics.Color[]
                {
                    this.Activity.Resources.GetColor(Resource.Color.yellow, this.Activity.Theme),
                    this.Activity.Resources.GetColor(Resource.Color.green, this.Activity.Theme),
                    this.Activity.Resources.GetColor(Resource.Color.blue, this.Activity.Theme),
                    this.Activity.Resources.GetColor(Resource.Color.red, this.Activity.Theme)
                };

                var points = new List<LatLng>();
                var latlon = new LatLng(0.0d, 0.0d);

                for (Int32 i = 0; i < geoPointsList.Count; i++)
                {
                    if (geoPointsList[i].Lat != 0 && geoPointsList[i].Lon != 0)
                    {
                        latlon = new LatLng(geoPointsList[i].Lat, geoPointsList[i].Lon);
                        convertIndexBefore = convertIndex;
                        // Colour comes from the index before the current sample. For example, with
                        // Index values 0, 0, 1, at the third sample the segment so far is drawn in
                        // yellow (0 % 4) and a new segment starts there.
                        convertIndex = (int)geoPointsList[i].Index;
                        var heading = geoPointsList[i].Heading;

                        points.Add(latlon);
                    }

                    if (points.Count > 1)
                    {
                        // Two or more collected vertices imply at least two processed samples, so
                        // index i - 1 exists here.
                        var isWorkingBefore = geoPointsList[i - 1].IsWorking != 0;
                        var isWorking = geoPointsList[i].IsWorking != 0;
                        // Samples that are not working get width 1, so switching work on or off
                        // also closes a segment.
                        var workWidthBefore = isWorkingBefore ? geoPointsList[i - 1].WorkWidth : 1;
                        var workWidth = isWorking ? geoPointsList[i].WorkWidth : 1;
                        if ((workWidth != workWidthBefore) || (i == geoPointsList.Count - 1) ||
                            (convertIndex != convertIndexBefore))
                        {
                            // The width belongs to the segment that just ended, so it uses the
                            // previous sample's work width.
                            var width = GoogleMapUtility.GetLineWidth((float)workWidthBefore,
                                this.GoogleMap.CameraPosition.Zoom, latlon.Latitude, metrix.Density);
                            var line = GoogleMap?.AddPolyline(new PolylineOptions()
                                .Add(points.ToArray())
                                .Visible(true)
                                .InvokeColor((int)colorArray[convertIndexBefore % colorArray.Length])
                                .InvokeWidth(width)
                                );
                            // Kept so ClearAllTaskRecord can remove the segment later.
                            this.DrawingTaskRecords.Add(line);

                            points.Clear();
                            // The closing vertex also starts the next segment, so consecutive
                            // segments join without a gap.
                            points.Add(latlon);
                        }
                    }
                }
            }
        );
    }

    /// <summary>
    /// Removes the work-record polylines on the UI thread and empties the list, leaving reference
    /// lines and markers in place.
    /// </summary>
    public void ClearAllTaskRecord()
    {
        Activity.RunOnUiThread(() =>
        {
            foreach (Polyline line in this.DrawingTaskRecords)
            {
                line?.Remove();
            }

            this.DrawingTaskRecords.Clear();
        });
    }

    private List<Polyline> DrawingTaskRecords = new();

    /// <summary>
    /// Returns silently when the stored start or end index is not below the point count. Otherwise
    /// it draws the dashed A–B line with markers, then the line for the reference type. The colour
    /// style is read from settings on every call, and a type not listed in the switch gets only the
    /// A–B drawing.
    /// </summary>
    public void DrawRefLineItemByGeoPoints(RefLineItemPropsDocument props, List<GeoPointForRefLineItem> geoPoints)
    {
        var guidanceLineColorStyle = NaviApplication.NaviService.NaviSettings.BasicSettings.GuidanceLineColorStyle;

        //*** 基準線座標点数と基準線始終始終点　インデックスの整合性確認
        var startIndex = props.RefLineStartIndex;
        var endIndex = props.RefLineEndIndex;
        if ((geoPoints.Count() <= startIndex) || (geoPoints.Count() <= endIndex))
        {
            return;
        }

        var markerAPoint = geoPoints[startIndex];
        var markerBPoint = geoPoints[endIndex];

        this.Activity.RunOnUiThread(() =>
        {
            DrawABPoints(markerAPoint, markerBPoint);
            switch (props.RefLineType)
            {
                case RefLineItemPropsDocument.RefLineTypeEnum.Straight:
                    DrawRefLineStraight(guidanceLineColorStyle, props, geoPoints);
                    break;
                case RefLineItemPropsDocument.RefLineTypeEnum.Curved:
                    DrawRefLineCurve(guidanceLineColorStyle, props, geoPoints);
                    break;
                case RefLineItemPropsDocument.RefLineTypeEnum.Robot:
                    DrawRefLinePath(guidanceLineColorStyle, props, geoPoints);
                    break;
            }
        });
    }

    /// <summary>
    /// Ignores the shape points except the start one. It shifts that point by RefPointTrim in UTM,
    /// then rotates the unit Y vector by TrimmedRefDirection degrees and by that plus 180. It
    /// scales both by DrawRefLineLength, which puts the endpoints 100 m either side of the trimmed
    /// point, 200 m apart.
    /// </summary>
    private void DrawRefLineStraight(AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum guidanceLineColorStyle,
        RefLineItemPropsDocument props,
        List<GeoPointForRefLineItem> geoPoints)
    {
        //*** 直線分は2点のみ
        var lineColor = GetLineColor(guidanceLineColorStyle);

        //*** 基準線トリム値の緯度経度算出
        var geoPointStart = geoPoints[props.RefLineStartIndex];
        var latLonPoint = new LatLonPoint(geoPointStart.Lat, geoPointStart.Lon, geoPointStart.Z);
        // The zone comes from the start point, so the offsets are applied in a zone that suits
        // this location before converting back to latitude and longitude.
        var utmZone = new UtmZone(geoPointStart.Lat, geoPointStart.Lon);

        var utmPoint = latLonPoint.ToUtmPoint(utmZone) +
                       props.RefPointTrim;
        var rotateMatrix = Matrix3.RotateAroundAxisZ(props.TrimmedRefDirection * GlobalConstants.DegreeToRadian);
        var rotateMatrixReverse =
            Matrix3.RotateAroundAxisZ((props.TrimmedRefDirection + 180) * GlobalConstants.DegreeToRadian);
        var aroundPoint = rotateMatrix * Vector3.IdentityY * DrawRefLineLength;
        var aroundPointReverse = rotateMatrixReverse * Vector3.IdentityY * DrawRefLineLength;
        var aroundPointTotal = utmPoint + aroundPoint;
        var aroundPointReverseTotal = utmPoint + aroundPointReverse;

        //*** 基準線座標
        var lat_lons = new List<LatLng>();
        lat_lons.Add(ToLatLng(aroundPointTotal.ToLatLonPoint()));
        lat_lons.Add(ToLatLng(aroundPointReverseTotal.ToLatLonPoint()));

        //*** 基準線 引く
        var drawRefLine = GoogleMap.AddPolyline(new PolylineOptions()
            .Add(lat_lons.ToArray())
            .InvokeColor((int)lineColor)
            .InvokeWidth(DrawRefLineWidth));

        DrawingRefLines.Add(drawRefLine);
    }

    /// <summary>
    /// Drops the Z value; ToLatLonPoint below sets Z to 0, so converting there and back does not
    /// keep height.
    /// </summary>
    public static LatLng ToLatLng(LatLonPoint latLonPoint)
    {
        return new LatLng(latLonPoint.Lat, latLonPoint.Lon);
    }

    public static LatLonPoint ToLatLonPoint(LatLng latLng)
    {
        return new LatLonPoint(latLng.Latitude, latLng.Longitude, 0);
    }

    /// <summary>
    /// Nested copies of the same two conversions, callable without naming the controller's own
    /// static methods.
    /// </summary>
    public static class PointUtil
    {
        public static LatLng ToLatLng(LatLonPoint latLonPoint)
        {
            return new LatLng(latLonPoint.Lat, latLonPoint.Lon);
        }

        public static LatLonPoint ToLatLonPoint(LatLng latLng)
        {
            return new LatLonPoint(latLng.Latitude, latLng.Longitude, 0);
        }
    }

    /// <summary>
    /// Draws every shape point as one polyline, with no trim or direction applied.
    /// </summary>
    private void DrawRefLineCurve(AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum guidanceLineColorStyle,
        RefLineItemPropsDocument props,
        List<GeoPointForRefLineItem> geoPoints)
    {
        var lineColor = GetLineColor(guidanceLineColorStyle);

        //*** 基準線座標
        var lat_lons = new List<LatLng>();
        geoPoints.ForEach(geoPoint => { lat_lons.Add(new LatLng(geoPoint.Lat, geoPoint.Lon)); });

        //*** 基準線 引く
        var drawRefLine = GoogleMap.AddPolyline(new PolylineOptions()
            .Add(lat_lons.ToArray())
            .InvokeColor((int)lineColor)
            .InvokeWidth(DrawRefLineWidth));

        DrawingRefLines.Add(drawRefLine);
    }

    /// <summary>
    /// Scales both marker bitmaps to 64×64 px and anchors them at their centre so the icon sits on
    /// the point. The dashed line uses 10 px dashes and gaps and is added to DrawingRefLines so
    /// ClearAllRefLine removes it along with the markers.
    /// </summary>
    private void DrawABPoints(GeoPointForRefLineItem markerAPoint, GeoPointForRefLineItem markerBPoint)
    {
        var markerA = BitmapFactory.DecodeResource(Activity.Resources, Resource.Drawable.markerA);
        var markerB = BitmapFactory.DecodeResource(Activity.Resources, Resource.Drawable.markerB);
        var markerADescriptor = BitmapDescriptorFactory.FromBitmap(
            Bitmap.CreateScaledBitmap(markerA, 64, 64, false));
        var markerBDescriptor = BitmapDescriptorFactory.FromBitmap(
            Bitmap.CreateScaledBitmap(markerB, 64, 64, false));
        var latlon = new List<LatLng>();
        latlon.Add(new LatLng(markerAPoint.Lat, markerAPoint.Lon));
        latlon.Add(new LatLng(markerBPoint.Lat, markerBPoint.Lon));

        var patterns = new List<PatternItem>();
        patterns.Add(new Dash(10));
        patterns.Add(new Gap(10));

        var lines = GoogleMap.AddPolyline(new PolylineOptions()
            .Add(latlon.ToArray())
            .InvokeColor((int)DottedLineColor)
            .InvokeWidth(DrawRefLineWidth)
            .InvokePattern(patterns));

        DrawingRefLines.Add(lines);

        MarkerA = GoogleMap.AddMarker(new MarkerOptions()
            .SetPosition(new LatLng(markerAPoint.Lat, markerAPoint.Lon))
            .SetIcon(markerADescriptor)
            .Anchor(0.5f, 0.5f));

        MarkerB = GoogleMap.AddMarker(new MarkerOptions()
            .SetPosition(new LatLng(markerBPoint.Lat, markerBPoint.Lon))
            .SetIcon(markerBDescriptor)
            .Anchor(0.5f, 0.5f));
    }

    /// <summary>
    /// Same drawing as the curved type: all shape points joined as one polyline.
    /// </summary>
    private void DrawRefLinePath(AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum guidanceLineColorStyle,
        RefLineItemPropsDocument props,
        List<GeoPointForRefLineItem> geoPoints)
    {
        var lineColor = GetLineColor(guidanceLineColorStyle);

        //*** 基準線 引く
        var lat_lons = new List<LatLng>();
        geoPoints.ForEach(geoPoint => { lat_lons.Add(new LatLng(geoPoint.Lat, geoPoint.Lon)); });

        var drawRefLine = GoogleMap.AddPolyline(new PolylineOptions()
            .Add(lat_lons.ToArray())
            .InvokeColor((int)lineColor)
            .InvokeWidth(DrawRefLineWidth));

        DrawingRefLines.Add(drawRefLine);
    }

    /// <summary>
    /// Red and RedBlue give red; Black and BlackWhite give black; any other style gives red. For
    /// the two-colour styles, only the first colour is used here.
    /// </summary>
    private Android.Graphics.Color GetLineColor(
        AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum guidanceLineColorStyle)
    {
        switch (guidanceLineColorStyle)
        {
            case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.Red:
                return LineColorRed;
            case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.RedBlue:
                return LineColorRed;
            case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.Black:
                return LineColorBlack;
            case AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.BlackWhite:
                return LineColorBlack;
            default:
                return LineColorRed;
        }
    }

    /// <summary>
    /// Removes the reference polylines and dashed lines, then the latest A and B markers, all on
    /// the UI thread.
    /// </summary>
    public void ClearAllRefLine()
    {
        Activity.RunOnUiThread(() =>
        {
            foreach (Polyline line in this.DrawingRefLines)
            {
                line?.Remove();
            }

            DrawingRefLines.Clear();
            MarkerA?.Remove();
            MarkerB?.Remove();
        });
    }

    private List<Polyline> DrawingRefLines = new();

    /// <summary>
    /// Returns true when the current position lies strictly inside the document's UTM bounding box
    /// grown by distance metres on every side. For example, with X from 500000 to 500400 and
    /// distance 1000, X must lie between 499000 and 501400, and Y is checked the same way. It
    /// returns false when there is no document or no location fix.
    /// </summary>
    public async Task<bool> NearByFromHereAsync(FirestoreService.TaskRecordItemDocuments tdoc = null,
        FirestoreService.RefLineItemDocuments rdoc = null, int distance = 1000)
    {
        if (tdoc == null && rdoc == null)
        {
            return false;
        }

        UtmPoint maxPoint;
        UtmPoint minPoint;

        if (tdoc != null)
        {
            maxPoint = new UtmPoint(tdoc.ShapeMaxUtmPoint?.X ?? 0.0, tdoc.ShapeMaxUtmPoint?.Y ?? 0.0,
                tdoc.ShapeMaxUtmPoint?.Z ?? 0.0, new UtmZone(tdoc.ShapeMaxUtmPoint?.UtmZone ?? string.Empty));
            minPoint = new UtmPoint(tdoc.ShapeMinUtmPoint?.X ?? 0.0, tdoc.ShapeMinUtmPoint?.Y ?? 0.0,
                tdoc.ShapeMinUtmPoint?.Z ?? 0.0, new UtmZone(tdoc.ShapeMinUtmPoint?.UtmZone ?? string.Empty));
        }
        else if (rdoc != null)
        {
            maxPoint = new UtmPoint(rdoc.Props.ShapeMaxUtmPoint?.X ?? 0.0, rdoc.Props.ShapeMaxUtmPoint?.Y ?? 0.0,
                rdoc.Props.ShapeMaxUtmPoint?.Z ?? 0.0, new UtmZone(rdoc.Props.ShapeMaxUtmPoint?.UtmZone ?? string.Empty));
            minPoint = new UtmPoint(rdoc.Props.ShapeMinUtmPoint?.X ?? 0.0, rdoc.Props.ShapeMinUtmPoint?.Y ?? 0.0,
                rdoc.Props.ShapeMinUtmPoint?.Z ?? 0.0, new UtmZone(rdoc.Props.ShapeMinUtmPoint?.UtmZone ?? string.Empty));
        }
        else
        {
            return false;
        }

        //*** Current Point
        await GetLocationAsync();
        if (CurrentLocation == null)
        {
            return false;
        }

        // The current position's UTM zone becomes the reference that both box corners are compared
        // in.
        var current = new LatLonPoint(CurrentLocation.Latitude, CurrentLocation.Longitude, 0).ToUtmPoint();
        Android.Util.Log.Debug("____" + nameof(NearByFromHereAsync),
            "current.X " + current.X +
            " : current.Y " + current.Y +
            " : max.X " + maxPoint.X +
            " : max.Y" + maxPoint.Y +
            " : min.X " + minPoint.X +
            " : min.Y" + minPoint.Y);

        // Coordinates from different UTM zones cannot be compared directly, so each corner is
        // re-expressed in the current zone first.
        if (maxPoint.Zone != current.Zone)
        {
            maxPoint = maxPoint.ChangeZone(current.Zone);
        }

        if (minPoint.Zone != current.Zone)
        {
            minPoint = minPoint.ChangeZone(current.Zone);
        }

        maxPoint.X += distance;
        maxPoint.Y += distance;
        minPoint.X -= distance;
        minPoint.Y -= distance;

        // The comparisons are strict, so a position exactly on the grown edge counts as not near.
        if ((minPoint.X < current.X && current.X < maxPoint.X) &&
            (minPoint.Y < current.Y && current.Y < maxPoint.Y))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    #endregion
}
