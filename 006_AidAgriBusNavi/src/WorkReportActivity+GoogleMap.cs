/*
 * Draws work-record tracks on the Google map as coloured polylines and frames the camera around
 * them, as part of WorkReportActivity. DrawTaskRecordItems clears the previous lines, then on the
 * UI thread awaits each record's geo points and splits them into segments, storing each Polyline
 * with its work width in TaskRecordLines. OnCameraMove later rescales those widths whenever the
 * camera moves. A drawGeneration counter lets a newer draw abandon an older one that is still
 * awaiting points. MoveCameraToTaskRecordsBounding builds a bounding box off the UI thread from
 * each record's min and max corners and animates the camera to it, while MapCoverView serves as
 * the progress overlay during drawing.
 */
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Aid.AgriBusConnect;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Android.Views.ViewGroup;
using static Aid.AgriBusNavi.FirestoreService;
using static Aid.AgriBusNavi.WorkReportActivity;

namespace Aid.AgriBusNavi
{
	public partial class WorkReportActivity
	{
        /// <summary>
        /// Every polyline currently on the map, paired with the work width used to rescale it;
        /// ClearTaskRecordLine replaces it with a fresh list.
        /// </summary>
        private List<AidPolyline> TaskRecordLines = new List<AidPolyline>();
        /// <summary>
        /// Incremented by each DrawTaskRecordItems call; a draw whose captured value no longer
        /// matches stops after its next await.
        /// </summary>
        private int drawGeneration = 0;


        /// <summary>
        /// Keeps the work width beside each polyline so its on-screen width can be recomputed for a
        /// new zoom; point is the segment's last coordinate.
        /// </summary>
        struct AidPolyline
        {
            public float WorkWidth { get; set; }
            public LatLng point { get; set; }
            public Polyline TaskRecordLine { get; set; }
        }

        /// <summary>
        /// Runs on every camera move and recomputes each line's width from its work width, the
        /// current zoom, the camera target's latitude and the screen density, so line widths follow
        /// the zoom.
        /// </summary>
        public void OnCameraMove()
        {
            var displayMetrics = new DisplayMetrics();
            WindowManager.DefaultDisplay.GetRealMetrics(displayMetrics);

            for (var i = 0; i < TaskRecordLines.Count; i++)
            {
                TaskRecordLines[i].TaskRecordLine.Width = GoogleMapUtility.GetLineWidth(TaskRecordLines[i].WorkWidth, GoogleMap.CameraPosition.Zoom, GoogleMap.CameraPosition.Target.Latitude, displayMetrics.Density);
            }
        }

        public void DrawTaskRecordItems(List<TaskRecordItemDocuments> taskRecordItemDocuments, bool onlyClear = false, List<TaskRecordItemDocuments> targetItems = null)
        {
            // A new generation is claimed before any await, so an earlier draw still in progress
            // sees the mismatch and returns.
            drawGeneration++;
            var generation = drawGeneration;

            // Hides any overlay left behind by a superseded draw.
            RemoveProgressIndicator();

            //ポリライン削除
            ClearTaskRecordLine();


            // Clearing happens before these checks, so onlyClear, a missing map or an empty list
            // each leave the map with no tracks.
            if (onlyClear) { return; }
            if (GoogleMap == null) { return; }
            if (taskRecordItemDocuments.Count() == 0) { return; }

            //ポリゴンプログレス表示
            ShowProgressIndicator();

            // The lambda is async, so each await on GeoPoints yields, and other draws or clears
            // can run between records.
            RunOnUiThread(async () =>
            {
                var progress = 0;

                //DisplayMetrics
                var displayMetrics = new DisplayMetrics();
                WindowManager.DefaultDisplay.GetRealMetrics(displayMetrics);

                // Densityのみドキュメントを取得して設定する
                var density = displayMetrics.Density;

                // Segment colours cycle through these four by point Index.
                Color[] colors = {
                    Resources.GetColor(Resource.Color.orangeBright, Theme),
                    Resources.GetColor(Resource.Color.blueBright, Theme),
                    Resources.GetColor(Resource.Color.greenBright, Theme),
                    Resources.GetColor(Resource.Color.yellowBright, Theme)
                };


                //作業軌跡描画処理
                foreach (var taskRecordItem in taskRecordItemDocuments)
                {
                    progress++;

                    var geoPointLists = await taskRecordItem.GeoPoints();
                    // A newer DrawTaskRecordItems call has started; stopping here keeps two sets
                    // of lines from being mixed.
                    if (generation != drawGeneration) { return; }

                    // Declared per record, so these carry across that record's point lists; after
                    // the assignment below, preIndex always holds the previous point's Index.
                    int preIndex = -1;
                    int nowIndex = -1;

                    geoPointLists.ForEach(geoPoints =>
                    {
                        var points = new System.Collections.Generic.List<LatLng>();
                        for (int i = 0; i < geoPoints.Count; i++)
                        {
                            var geoPoint = geoPoints[i];
                            points.Add(new LatLng(geoPoint.Lat, geoPoint.Lon));


                            preIndex = nowIndex;
                            nowIndex = (int)geoPoint.Index;

                            // The first point of each list only starts a segment, because a line
                            // needs at least two points.
                            if (points.Count > 1)
                            {
                                // A zero width is treated as 1 for both the previous and the
                                // current point, so zero-width data still draws a visible line.
                                var preWorkWidth = (i == 0 || geoPoints[i-1].WorkWidth == 0.0f) ? 1.0f : (float)geoPoints[i-1].WorkWidth;
                                var nowWorkWidth = geoPoint.WorkWidth == 0.0f ? 1.0f : (float)geoPoint.WorkWidth;

                                // The segment ends at this point when the width changes, the list
                                // ends, or the Index differs from the previous point's. Example:
                                // widths 2, 2, 3 with equal Index give, at i = 2, a line over
                                // points 0 to 2 drawn with width 2, and point 2 then starts the
                                // next segment.
                                if (preWorkWidth != nowWorkWidth || i == geoPoints.Count - 1 || nowIndex != preIndex)
                                {
                                    var aidLine = new AidPolyline();
                                    aidLine.WorkWidth = preWorkWidth;
                                    aidLine.point = new LatLng(geoPoint.Lat, geoPoint.Lon);
                                    // The colour uses the previous point's Index modulo 4, so
                                    // Index 5 picks the second colour.
                                    aidLine.TaskRecordLine = GoogleMap.AddPolyline(
                                    (
                                        new PolylineOptions()
                                        .Add(points.ToArray())
                                        .Visible(true)
                                        .Geodesic(false)
                                        .InvokeColor((int)colors[preIndex % colors.Length])
                                        .InvokeWidth(GoogleMapUtility.GetLineWidth(aidLine.WorkWidth, GoogleMap.CameraPosition.Zoom, aidLine.point.Latitude, density))
                                    ));
                                    TaskRecordLines.Add(aidLine);

                                    // Restarting from the current point keeps consecutive segments
                                    // joined without a gap.
                                    points.Clear();
                                    points.Add(new LatLng(geoPoint.Lat, geoPoint.Lon));

                                }

                            }
                        }

                    });

                }

                // Reached only when the loop finishes; a superseded draw returns earlier and
                // leaves the overlay to the newer call.
                RemoveProgressIndicator();
                WorkReportDailyView.Invalidate();
            });
        }

        /// <summary>
        /// タスク履歴の軌跡データを地図の表示範囲を合わせる
        /// </summary>
        /// <param name="taskRecordItemDocuments">The task record item documents.</param>
        private void MoveCameraToTaskRecordsBounding(List<TaskRecordItemDocuments> taskRecordItemDocuments)
        {

            //データが0件だったらそのまま処理終了
            if(taskRecordItemDocuments.Count == 0)
            {
                // With no records the camera stays where it is.
                ShowSnackMessage(GetString(Resource.String.workreport_no_worked_in_period));
                return;
            }

            // The bounds need a coordinate conversion for every record, so they are computed on a
            // worker thread, and only the camera move returns to the UI thread.
            Task.Run(() =>
            {
                var bounds = GetBoundsFromGeoInfoItems(taskRecordItemDocuments);

                RunOnUiThread((() =>
                {
                    //座標が0のときは圏外のため座標変換しない
                    if (bounds != null)
                    {
                        MoveCameraToBoundingBox(bounds.Build());
                    }
                    else
                    {
                        ShowSnackMessage(GetString(Resource.String.workreport_no_gps));
                    }
                }));
            });
        }
        private LatLngBounds.Builder GetBoundsFromGeoInfoItems(List<TaskRecordItemDocuments> taskRecordItemDocuments)
        {
            LatLngBounds.Builder builder = new LatLngBounds.Builder();

            // Latitude and longitude are minimised and maximised separately: the lower-left corner
            // comes from the smallest converted min points, the upper-right from the largest
            // converted max points.
            var minLat = taskRecordItemDocuments.Min((item) => item.ShapeMinUtmPoint.ToLatLonPoint().Lat);
            var minLon = taskRecordItemDocuments.Min((item) => item.ShapeMinUtmPoint.ToLatLonPoint().Lon);
            var maxLat = taskRecordItemDocuments.Max((item) => item.ShapeMaxUtmPoint.ToLatLonPoint().Lat);
            var maxLon = taskRecordItemDocuments.Max((item) => item.ShapeMaxUtmPoint.ToLatLonPoint().Lon);

            // Any coordinate exactly 0 counts as a record without a GPS fix, so null is returned
            // and the caller shows the no-GPS message.
            if (minLat != 0 && minLon != 0 && maxLat != 0 && maxLon != 0)
            {
                builder.Include(new LatLng(minLat, minLon));
                builder.Include(new LatLng(maxLat, maxLon));
            }
            else
            {
                return null;
            }
            return builder;
        }
        private void MoveCameraToBoundingBox(LatLngBounds bounds)
        {
            // The padding is in pixels around the box, and the animation lasts one second.
            var boundingBoxZoomPadding = 10;
            var zoomDurationMs = 1000;

            // UIスレッドから
            RunOnUiThread(() =>
            {
                // Any exception from AnimateCamera is logged at debug level, and the camera stays
                // put.
                try
                {
                    GoogleMap.AnimateCamera(CameraUpdateFactory.NewLatLngBounds(bounds, boundingBoxZoomPadding), zoomDurationMs, null);
                }
                catch (Exception ex)
                {
                    Android.Util.Log.Debug("MoveCameraToBoundingBox", ex.Message);
                }
            });
        }

        /// <summary>
        /// Sets the visibility directly, so it must be called on the UI thread.
        /// </summary>
        private void ShowProgressIndicator()
        {
            //プログレス画面の表示
            MapCoverView.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Posts the change, so it may be called from any thread.
        /// </summary>
        private void RemoveProgressIndicator()
        {
            RunOnUiThread(() =>
            {
                //プログレス画面を隠す
                MapCoverView.Visibility = ViewStates.Invisible;
            });
        }
        /// <summary>
        /// The removal is posted to the UI thread and runs at once when already on it; the list is
        /// then replaced, not cleared.
        /// </summary>
        private void ClearTaskRecordLine()
        {
            RunOnUiThread(() =>
            {
                //ポリライン削除
                if (TaskRecordLines != null)
                {
                    foreach (var taskRecordLine in TaskRecordLines)
                    {
                        taskRecordLine.TaskRecordLine.Remove();
                    }
                }

                //ポリラインリスト初期化
                TaskRecordLines = new List<AidPolyline>();
            });

        }

    }
}
