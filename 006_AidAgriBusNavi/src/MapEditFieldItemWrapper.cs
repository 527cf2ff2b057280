/*
 * Wraps one field document for display on a Google map, keeping its outline as LatLng points and
 * drawing it as a filled polygon with a name marker at the centre of its stored UTM bounds. The
 * constructor and SetFieldItem both refill MapPoints asynchronously from the document's geo
 * points. DrawAnnotation loads those points on a background task and then adds the polygon and
 * marker on the UI thread. The Polygon and FieldNameMarker properties hold only the most recent
 * drawing, so RemoveAnnotation must run before a new draw or earlier shapes stay on the map.
 */
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Aid.AgriBusConnect;
using static Aid.AgriBusNavi.FirestoreService;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Aid.AgriBusNavi
{
    public class MapEditFieldItemWrapper
    {
        /// <summary>
        /// Android ParseColor reads eight-digit hex as #AARRGGBB, so both defaults are partly
        /// transparent.
        /// </summary>
        public const string DefaultPolygonColor = "#e090d890";
        private const string DefaultStorokeColor = "#c0609060";

        public FieldItemDocuments FieldItemDocuments { get; private set; }

        public List<LatLng> MapPoints { get; } = new List<LatLng>();

        public Polygon Polygon { get; protected set; }

        /// <summary>
        /// Read at draw time, so a change shows only after the next RedrawAnnotation.
        /// </summary>
        public string PolygonColor { get; set; } = DefaultPolygonColor;

        private string StrokeColor { get; set; } = DefaultStorokeColor;

        public Marker FieldNameMarker { get; set; }

        public const string MarkerTagFieldName = "FieldName";


        public MapEditFieldItemWrapper(FieldItemDocuments fieldItemDocuments)
        {
            // A document without Props is rejected because the centre marker and BoundingBox both
            // read Props.
            if (fieldItemDocuments.Props == null)
            {
                throw new ArgumentNullException();
            }
            this.FieldItemDocuments = fieldItemDocuments;
            // RefreshPoints is not awaited, so MapPoints may still be empty when the constructor
            // returns.
            RefreshPoints();
        }

        public void SetFieldItem(FieldItemDocuments fieldItem)
        {
            this.FieldItemDocuments = fieldItem;
            RefreshPoints();
        }

        public void RedrawAnnotation(GoogleMap map)
        {
            // Removing first keeps only one polygon and marker per field on the map.
            RemoveAnnotation(map);
            DrawAnnotation(map);
        }

        public void RemoveAnnotation(GoogleMap map)
        {
            Polygon?.Remove();
            FieldNameMarker?.Remove();
        }

        public async void DrawAnnotation(GoogleMap? map)
        {
            if (map == null)
            {
                return;
            }

            // The task is discarded, so this method returns before anything is drawn.
            _ = Task.Run(async () =>
            {
                var points = new List<LatLng>();
                var geoPoints = await FieldItemDocuments.GeoPoints();
                if (geoPoints != null)
                {
                    // Map objects are created inside RunOnUiThread, and the points list is built
                    // there too.
                    AgriBusNaviApplication.Instance.HomeActivity.RunOnUiThread(() =>
                    {
                        geoPoints.ForEach(point =>
                        {
                            points.Add(new LatLng(point.Lat, point.Lon));
                        });

                        this.Polygon = map.AddPolygon(new PolygonOptions()
                            .Add(points.ToArray())
                            .InvokeFillColor(Color.ParseColor(PolygonColor))
                            .InvokeStrokeColor(Color.ParseColor(StrokeColor))
                            .InvokeStrokeWidth(3));

                        // The marker sits at the centre of the UTM bounding box, not at the
                        // centroid of the outline.
                        var markerPoint = GetCenterLatLng(FieldItemDocuments.Props!);
                        FieldNameMarker = map.AddMarker(new MarkerOptions().SetPosition(markerPoint)
                            .SetTitle(FieldItemDocuments.Props!.Name));
                        // The marker's Tag holds MarkerTagFieldName, so code that reads the tag
                        // can identify a field-name marker.
                        FieldNameMarker.Tag = new Java.Lang.String(MarkerTagFieldName);
                    });
                }
            });
        }

        private LatLng GetCenterLatLng(FieldItemPropsDocument props)
        {
            var minUtm = new Aid.GeoInfo.UtmPoint(props.ShapeMinUtmPoint?.X ?? 0, props.ShapeMinUtmPoint?.Y ?? 0, props.ShapeMinUtmPoint?.Z ?? 0, new Aid.GeoInfo.UtmZone(props.ShapeMinUtmPoint?.UtmZone ?? string.Empty));
            var maxUtm = new Aid.GeoInfo.UtmPoint(props.ShapeMaxUtmPoint?.X ?? 0, props.ShapeMaxUtmPoint?.Y ?? 0, props.ShapeMaxUtmPoint?.Z ?? 0, new Aid.GeoInfo.UtmZone(props.ShapeMaxUtmPoint?.UtmZone ?? string.Empty));
            var min = PointUtil.ToLatLng(minUtm.ToLatLonPoint());
            var max = PointUtil.ToLatLng(maxUtm.ToLatLonPoint());
            // Midpoint of the corners, e.g. latitudes 35.0 and 35.2 give 35.1, and longitudes
            // 139.0 and 139.4 give 139.2.
            return new LatLng(min.Latitude + (max.Latitude - min.Latitude) / 2, min.Longitude + (max.Longitude - min.Longitude) / 2);
        }

        private async void RefreshPoints()
        {
            // The list is cleared first, so a document without Geo or GeoPointsBytes leaves
            // MapPoints empty.
            MapPoints.Clear();
            if (FieldItemDocuments.Geo != null && FieldItemDocuments.Geo.GeoPointsBytes != null)
            {
                // Points are added after this await completes, so readers may see a partly filled
                // list.
                var points = await FieldItemDocuments.GeoPoints();
                points.ForEach(point =>
                {
                    MapPoints.Add(new LatLng(point.Lat, point.Lon));
                });
            }
        }

        public LatLngBounds BoundingBox
        {
            get
            {
                // A missing corner falls back to zero coordinates and an empty zone name.
                var minUtm = new Aid.GeoInfo.UtmPoint(FieldItemDocuments.Props.ShapeMinUtmPoint?.X ?? 0, FieldItemDocuments.Props.ShapeMinUtmPoint?.Y ?? 0, FieldItemDocuments.Props.ShapeMinUtmPoint?.Z ?? 0, new Aid.GeoInfo.UtmZone(FieldItemDocuments.Props.ShapeMinUtmPoint?.UtmZone ?? string.Empty));
                var maxUtm = new Aid.GeoInfo.UtmPoint(FieldItemDocuments.Props.ShapeMaxUtmPoint?.X ?? 0, FieldItemDocuments.Props.ShapeMaxUtmPoint?.Y ?? 0, FieldItemDocuments.Props.ShapeMaxUtmPoint?.Z ?? 0, new Aid.GeoInfo.UtmZone(FieldItemDocuments.Props.ShapeMaxUtmPoint?.UtmZone ?? string.Empty));
                // The builder widens the bounds to cover both converted corners, giving a box
                // suitable for camera fitting.
                var capsBuilder = new LatLngBounds.Builder();
                capsBuilder.Include(PointUtil.ToLatLng(minUtm.ToLatLonPoint()));
                capsBuilder.Include(PointUtil.ToLatLng(maxUtm.ToLatLonPoint()));
                return capsBuilder.Build();
            }
        }

        public static class PointUtil
        {
            public static LatLng ToLatLng(Aid.GeoInfo.LatLonPoint latLonPoint)
            {
                return new LatLng(latLonPoint.Lat, latLonPoint.Lon);
            }
            public static Aid.GeoInfo.LatLonPoint ToLatLonPoint(LatLng latLng)
            {
                // The third LatLonPoint argument is always passed as 0.
                return new Aid.GeoInfo.LatLonPoint(latLng.Latitude, latLng.Longitude,0);
            }
        }
    }
}
