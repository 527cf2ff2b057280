/*
 * Shows the account's task records and reference lines as a list next to a satellite map, and
 * draws whichever entry is tapped. The list is filled in pages: one preload when the view is
 * created, and another load each time the list is scrolled to its bottom. Each load runs both
 * Firestore loads in the background, then hands the service's cached results to the adapter on the
 * UI thread. A tapped task record becomes polylines split by work width and segment index, and
 * their widths are recomputed on every camera move. A tapped reference line becomes a straight,
 * curved or path line, plus a dashed A–B link with two markers. Drawn objects are kept in fields
 * so the next selection can remove them, and map and view changes are posted to the UI thread
 * because loads and point fetches finish asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using AndroidX.Fragment.App;
using Android.OS;
using Android.Views;
using Application = Android.App.Application;
using AndroidX.Core.Content;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Graphics;
using Android.Widget;
using Android.Content;
using Android.Util;
using Android.Database;
using Android.Graphics.Drawables;

using Google.Android.Material.Button;
using Google.Android.Material.Dialog;

using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.ApplicationModel;

using Aid.Geometry;
using Aid.GeoInfo;
using Aid.AgriBusConnect;

using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Polyline = Android.Gms.Maps.Model.Polyline;

using static AndroidX.Core.App.ActivityCompat;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// A DialogFragment that also receives the map-ready callback and camera-move events for its
    /// own MapView. While it is alive, it registers itself on HomeActivity, so the public methods
    /// here (RefreshViews, UpdateMigrationStatusBarText, HideMapView, GetLocationAsync) can be
    /// reached through that reference.
    /// </summary>
    public class TaskRecordFragment : DialogFragment, IOnMapReadyCallback, GoogleMap.IOnCameraMoveListener
    {
        /// <summary>
        /// Taken from the application in OnCreate. It gives access to the Firestore loads and
        /// caches, the account plan, the settings and toast display, so it must be set before any
        /// other member runs.
        /// </summary>
        private AgriBusNaviService NaviService;
        private AgriBusNaviApplication NaviApplication { get; set; }
        private HomeActivity HomeActivity { get; set; }
        private TaskRecordRecyclerAdapter Adapter { get; set; }
        private MaterialButton SwitchViewBtn { get; set; }
        private IMenu OverFlowMenu { get; set; }
        private MapView MapView { get; set; }
        private GoogleMap GoogleMap { get; set; }
        private RecyclerView TaskRecordFragmentRecycleLayout { get; set; }
        /// <summary>
        /// Pairs a drawn task record polyline with the work width it stands for, so OnCameraMove
        /// can recompute the on-screen width from that same work width at each new zoom. Because
        /// this is a struct, list entries are copies; only the Polyline reference inside points at
        /// the map object.
        /// </summary>
        private struct AidPolyline
        {
            public float WorkWidth { get; set; }
            public LatLng point { get; set; }
            public Polyline TaskRecordLine { get; set; }
        }
        /// <summary>
        /// Task record polylines currently on the map. ClearDrawingTaskRecordItems removes each
        /// from the map and swaps in a fresh list.
        /// </summary>
        private List<AidPolyline> TaskRecordPolylines = new List<AidPolyline>();
        /// <summary>
        /// Reference line polylines currently on the map, including the dashed A–B links. They are
        /// cleared together with the two markers.
        /// </summary>
        private List<Polyline> RefLinePolylines = new List<Polyline>();
        private View StartUpStatusBarRL { get; set; }
        private TextView StartUpStatusBar { get; set; }
        private View EmptyState { get; set; }
        private TextView EmptyStateText { get; set; }
        private MaterialButton EmptyStateBtn { get; set; }
        /// <summary>
        /// Line colours use alpha 160, about 63% opaque, so the satellite imagery shows through.
        /// </summary>
        private Color TaskLineColor { get; set; } = Color.Argb(160, 255, 255, 192);
        /// <summary>
        /// Dashed A–B link colour; it uses alpha 230, so it stays more opaque than the guide lines.
        /// </summary>
        private Color DottedLineColor { get; set; } = Color.Argb(230, 255, 0, 128);
        private Color LineColorBlue { get; set; } = Color.Argb(160, 50, 50, 255);
        private Color LineColorRed { get; set; } = Color.Argb(160, 255, 50, 50);
        private Color LineColorWhite { get; set; } = Color.Argb(160, 255, 255, 255);
        private Color LineColorBlack { get; set; } = Color.Argb(160, 0, 0, 0);
        /// <summary>
        /// Last fix from GetLocationAsync. It stays null until the first successful fix, and that
        /// null-to-value change is what raises LocationReady.
        /// </summary>
        private Location CurrentLocation { get; set; }
        /// <summary>
        /// Built once in OnCreate and reused for every A and B marker.
        /// </summary>
        private BitmapDescriptor RefLineMarkerAIcon;
        private BitmapDescriptor RefLineMarkerBIcon;
        /// <summary>
        /// Only the most recent A and B markers are held. ClearDrawingRefLineItems removes them
        /// from the map.
        /// </summary>
        private Marker RefLineMarkerA;
        private Marker RefLineMarkerB;
        /// <summary>
        /// Entry last tapped in the list. It decides what is drawn and what the map-view button
        /// opens.
        /// </summary>
        private IGeoItemDocuments CurrentItem { get; set; }

        /// <summary>
        /// Connects the fragment to the application, its service and HomeActivity before any view
        /// exists. It also initialises the Maps SDK, which BitmapDescriptorFactory needs, and
        /// prepares the two marker icons.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Both casts throw InvalidCastException if the fragment is hosted by another
            // application or activity type.
            this.NaviApplication = (AgriBusNaviApplication)(this.Activity.Application);
            this.NaviService = this.NaviApplication.NaviService;
            this.HomeActivity = (HomeActivity)base.Activity;
            this.HomeActivity.TaskRecordFragment = this;

            MapsInitializer.Initialize(this.Context);

            // 表示用のBitmapを作成
            Bitmap RefLineMarkerABitmap = BitmapFactory.DecodeResource(this.Resources, Resource.Drawable.ic_refline_a_marker);
            // The decoded drawable is scaled to a fixed 64 by 64 pixels without filtering, and
            // that bitmap becomes the marker icon.
            this.RefLineMarkerAIcon = BitmapDescriptorFactory.FromBitmap(Bitmap.CreateScaledBitmap(RefLineMarkerABitmap, 64, 64, false));
            Bitmap RefLineMarkerBBitmap = BitmapFactory.DecodeResource(this.Resources, Resource.Drawable.ic_refline_b_marker);
            this.RefLineMarkerBIcon = BitmapDescriptorFactory.FromBitmap(Bitmap.CreateScaledBitmap(RefLineMarkerBBitmap, 64, 64, false));
        }

        /// <summary>
        /// Inflates the layout and connects the toolbar, list adapter, map view, map-view button,
        /// loading bar and empty-state button. The map object itself is requested later, in
        /// OnViewCreated.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_task_record, container, false);

            // ActionBarの設定
            var toolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.task_record_toolbar);
            toolbar.SetContentInsetsAbsolute(0, 0);
            // Makes this fragment's toolbar the activity's action bar. The up arrow it enables
            // arrives in OnOptionsItemSelected as Android.Resource.Id.Home.
            this.HomeActivity.SetSupportActionBar(toolbar);
            this.HomeActivity.SupportActionBar?.SetDisplayShowTitleEnabled(false);
            this.HomeActivity.SupportActionBar?.SetDisplayShowHomeEnabled(true);
            this.HomeActivity.SupportActionBar?.SetDisplayHomeAsUpEnabled(true);
            // Without this, OnCreateOptionsMenu is not called and the overflow menu never appears.
            base.HasOptionsMenu = true;

            // リサイクラービューを作成
            this.Adapter = new TaskRecordRecyclerAdapter();
            // When the shown item itself is deleted, the adapter's clicked position is reset to -1
            // (nothing selected) before the menu and empty state are refreshed.
            this.Adapter.DeleteCurrentItem += (sender, e) =>
            {
                this.Adapter.ClickedPosition = -1;
                UpdateOverFlowMenu();
                UpdateEmptyStateView();
            };
            this.Adapter.DeleteItem += (sender, e) =>
            {
                UpdateOverFlowMenu();
                UpdateEmptyStateView();
            };
            // A tap stores the item and then draws it by type. Items of any other type are stored
            // but draw nothing.
            this.Adapter.Click += (sender, e) =>
            {
                this.CurrentItem = e.Item;
                switch (this.CurrentItem)
                {
                    case FirestoreService.TaskRecordItemDocuments taskRecordItemDocuments: ShowTaskRecord(taskRecordItemDocuments); break;
                    case FirestoreService.RefLineItemDocuments refLineItemDocuments: ShowRefLine(refLineItemDocuments); break;
                }
            };
            this.TaskRecordFragmentRecycleLayout = view.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.task_record_recycle_view);
            this.TaskRecordFragmentRecycleLayout.SetLayoutManager(new LinearLayoutManager(Activity));
            this.TaskRecordFragmentRecycleLayout.NestedScrollingEnabled = false;
            this.TaskRecordFragmentRecycleLayout.SetAdapter(this.Adapter);
            // Every scroll event calls LoadDataOnBottom, which itself checks whether the bottom
            // was reached and whether a load is already running.
            this.TaskRecordFragmentRecycleLayout.ScrollChange += (sender, e) => LoadDataOnBottom();

            // 地図ビューを作成
            this.MapView = view.FindViewById<MapView>(Resource.Id.task_record_map);
            // MapView needs the fragment's lifecycle calls forwarded to it. This OnCreate is
            // matched by the OnStart, OnResume, OnPause, OnStop and OnDestroy overrides below.
            this.MapView.OnCreate(savedInstanceState);
            this.SwitchViewBtn = view.FindViewById<MaterialButton>(Resource.Id.btn_map_view);
            // Acts only when the current item is a task record. It opens that record's web portal
            // page, built from its session id and props document id, in the system-preferred
            // browser.
            this.SwitchViewBtn.Click += (sender, e) =>
            {
                switch (this.CurrentItem)
                {
                    case FirestoreService.TaskRecordItemDocuments taskRecordItemDocuments:
                        Browser.OpenAsync("https://portal.example" + "/tasks/direct/" + taskRecordItemDocuments.SessionId + "-" + taskRecordItemDocuments.PropsDocumentId, BrowserLaunchMode.SystemPreferred);
                        break;
                }
            };

            // ロード中表示
            this.StartUpStatusBarRL = view.FindViewById(Resource.Id.start_up_status_bar_rl);
            this.StartUpStatusBar = view.FindViewById<TextView>(Resource.Id.start_up_status_bar);

            // 空の状態表示
            this.EmptyState = view.FindViewById(Resource.Id.task_record_empty_state_view);
            this.EmptyStateText = view.FindViewById<TextView>(Resource.Id.empty_state_fragment);
            this.EmptyStateBtn = view.FindViewById<MaterialButton>(Resource.Id.empty_state_btn);
            // This button is visible only for free and visitor plans (see UpdateEmptyStateView).
            // It opens AccountFragment with displayonstart set to 1.
            this.EmptyStateBtn.Click += (sender, e) =>
            {
                Bundle extras = new Bundle();
                extras.PutInt("displayonstart", 1);
                this.HomeActivity?.StartFragment(new AccountFragment(), extras);
            };
            return view;
        }
        /// <summary>
        /// Prevents overlapping loads. It is set when a bottom load starts and cleared only in the
        /// UI-thread callback, after both loads finish and the adapter is updated.
        /// </summary>
        private bool nowLoading = false;
        /// <summary>
        /// Loads the next page of task records and reference lines once the list is at its bottom;
        /// preload is passed through to both Firestore loads. A list that is empty or shorter than
        /// the screen counts as being at the bottom: range and offset are both 0, and 0 &gt;= -1.
        /// That is why the startup call from OnViewCreated always loads.
        /// </summary>
        private void LoadDataOnBottom(bool preload = false)
        {
            // スクロールされた高さを取得
            int scrolledHeight = this.TaskRecordFragmentRecycleLayout.ComputeVerticalScrollOffset();
            // 一番下までスクロールしたか判定
            int range = this.TaskRecordFragmentRecycleLayout.ComputeVerticalScrollRange() - this.TaskRecordFragmentRecycleLayout.ComputeVerticalScrollExtent();
            // Allows one pixel of slack. With a scroll range of 1200 and an extent of 800, range
            // is 400, so any offset of 399 or more triggers a load.
            if (scrolledHeight >= range - 1)
            {
                // nowLoadingを見てFirebaseからのデータロード中は追加ロードを行わない
                // このロードが無いと、一番下までスクロールするたびにデータロードが行われ、レコードが大量発生してしまう
                if (this.nowLoading)
                {
                    return;
                }
                this.nowLoading = true;

                // A missing connection only shows a toast; the loads below still run.
                if(!NetworkUtility.CheckInternetIsAvailable())
                {
                    this.NaviService.ShowToastMsg(GetString(Resource.String.network_is_not_available));
                }

                // ロード中表示ON
                // 処理に16ms以上かかると、UI描画と競合し、UIの応答がなくなるので注意
                this.Activity?.RunOnUiThread(() =>
                {
                    // Posted to the UI thread because this method is also reached from scroll
                    // callbacks, and the bar must show before the background load starts.
                    this.StartUpStatusBar.Text = this.Context.GetString(Resource.String.migration_status_text_retrieving_from_cloud);
                    this.StartUpStatusBarRL.Visibility = ViewStates.Visible;
                });

                // タスク記録と基準線のロード
                Task.Run(async () =>
                {
                    // Both loads run concurrently, each limited to DrawRefLineLength (100) items;
                    // only the task record load also takes the account plan. This body runs on a
                    // thread-pool thread, so all view updates below are posted back to the UI
                    // thread.
                    await Task.WhenAll( new List<Task>()
                    {
                        this.NaviService.FirestoreService.LoadTaskRecordItemDocuments(
                                            preload: preload, 
                                            plan: this.NaviService.AccountManager.MyPlan, 
                                            version: "v1",
                                            limit: DrawRefLineLength),
                        this.NaviService.FirestoreService.LoadRefLineItemDocuments(
                                            preload: preload,
                                            version: "v1",
                                            limit: DrawRefLineLength) 
                    });

                    // 表示の更新
                    this.Activity?.RunOnUiThread(() =>
                    {
                        // The adapter receives the service's whole cached lists, not just the new
                        // page, and the whole list is then redrawn.
                        this.Adapter.Set(
                            this.NaviService.FirestoreService.CachedTaskRecordItemDocuments, 
                            this.NaviService.FirestoreService.CachedRefLineItemDocuments);
                        this.Adapter.NotifyDataSetChanged();
                        
                        // ロード中表示を消す
                        this.StartUpStatusBarRL.Visibility = ViewStates.Gone;
                        // 空表示
                        UpdateEmptyStateView();
                        // 再ロードを許可
                        this.nowLoading = false;
                    });
                });
            }
        }
        /// <summary>
        /// Requests the map (OnMapReady arrives later), refreshes the empty state, and registers
        /// the handler that centres the camera on the first fix. It then starts the startup preload
        /// and asks for location.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            this.MapView.GetMapAsync(this);
            RetrieveInfo(savedInstanceState);
            // The handler reads CurrentLocation, which GetLocationAsync sets before raising the
            // event, and moves the camera there at zoom 18.
            this.LocationReady += (sender, e) =>
            {
                LatLng location = new LatLng(this.CurrentLocation.Latitude, this.CurrentLocation.Longitude);
                MoveCameraToPoint(location);
            };
            // 起動時のキャッシュからの表示
            LoadDataOnBottom(preload: true);
            // ローディングが終わってからでないと、位置情報取得の許可表示になる場合あり
            this.Activity?.RunOnUiThread(async () => { await GetLocationAsync(); });
        }
        /// <summary>
        /// These overrides forward each lifecycle step to the MapView so the map starts, pauses and
        /// stops with the fragment.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            this.MapView.OnStart();
        }
        public override void OnResume()
        {
            base.OnResume();
            this.MapView.OnResume();
        }
        public override void OnPause()
        {
            base.OnPause();
            this.MapView.OnPause();
        }
        public override void OnStop()
        {
            base.OnStop();
            this.MapView.OnStop();
        }
        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }
        /// <summary>
        /// Clears HomeActivity's reference to this fragment, then runs the base teardown and
        /// destroys the MapView.
        /// </summary>
        public override void OnDestroy()
        {
            ((HomeActivity)base.Activity).TaskRecordFragment = null;
            base.OnDestroy();
            this.MapView.OnDestroy();
        }
        /// <summary>
        /// Keeps the menu so UpdateOverFlowMenu can adjust it later, for example after an item is
        /// deleted.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            inflater.Inflate(Resource.Menu.task_record_menu, menu);
            this.OverFlowMenu = menu;
            UpdateOverFlowMenu();
        }
        /// <summary>
        /// Handled items still fall through to the base implementation, whose result is returned.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    this.HomeActivity?.StartFragment(new HomeFragment(), null);
                    break;
                case Resource.Id.work_report:
                    this.HomeActivity.StartWorkReportActivity();
                    break;
                case Resource.Id.select_all:
                    this.Adapter.SelectAll();
                    break;
                case Resource.Id.clear_selection:
                    this.Adapter.ClearSelection();
                    break;
                case Resource.Id.delete_selection_items:
                    this.Adapter.DeleteSelectionItems();
                    break;
                case Resource.Id.export_task_record:
                    this.Adapter.ExportTaskRecord();
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }
        public override void OnSaveInstanceState(Bundle outState)
        {
            PreservateInfo(outState);
            base.OnSaveInstanceState(outState);
        }
        private void PreservateInfo(Bundle outState)
        {
        }
        /// <summary>
        /// Ignores the saved state and only refreshes the empty-state view.
        /// </summary>
        private void RetrieveInfo(Bundle savedInstanceState)
        {
            RefreshViews();
        }
        /// <summary>
        /// Public entry point to recompute the empty-state view; the work itself is posted to the
        /// UI thread.
        /// </summary>
        public void RefreshViews()
        {
            UpdateEmptyStateView();
        }

        /// <summary>
        /// Sets the loading bar text from any thread. With no text, the default migration message
        /// is used. A positive processed count appends a counter, so 3 and 10 give the message
        /// followed by (3 / 10); with a processed count of 0, no counter is shown.
        /// </summary>
        public void UpdateMigrationStatusBarText(int processedItemCount = 0, int targetItemCount = 0, string text = null)
        {
            string displayText;
            if (string.IsNullOrEmpty(text))
            {
                displayText = GetString(Resource.String.migration_status_text_migrate);
            }
            else
            {
                displayText = text;
            }
            if (processedItemCount > 0)
            {
                displayText += " (" + processedItemCount + " / " + targetItemCount + ")";
            }
            this.HomeActivity.RunOnUiThread(() =>
            {
                this.StartUpStatusBar.Text = displayText;
            });
        }

        /// <summary>
        /// Shows the map-view button and removes both earlier task record and reference line
        /// drawings. It then starts the camera move to the record's bounds and awaits the record's
        /// point lists, drawing each list as its own run of polylines. A null result draws nothing.
        /// </summary>
        private async void ShowTaskRecord(FirestoreService.TaskRecordItemDocuments taskRecordItemDocuments)
        {
            this.HomeActivity.RunOnUiThread(() =>
            {
                this.SwitchViewBtn.Visibility = ViewStates.Visible;
            });
            ClearDrawingTaskRecordItems();
            ClearDrawingRefLineItems();

            MoveCameraToItemBounding(taskRecordItemDocuments);

            // 対象のポイントデータ
            (await taskRecordItemDocuments.GeoPoints())?.ForEach(geoPoints => DrawTaskRecordItem(geoPoints));
        }

        /// <summary>
        /// Hides the map-view button and removes only earlier reference line drawings, so a task
        /// record already on the map stays visible under the new line. Drawing starts after the
        /// points arrive.
        /// </summary>
        private async void ShowRefLine(FirestoreService.RefLineItemDocuments refLineItemDocuments)
        {
            this.HomeActivity.RunOnUiThread(() =>
            {
                this.SwitchViewBtn.Visibility = ViewStates.Gone;
            });
            ClearDrawingRefLineItems();

            MoveCameraToItemBounding(refLineItemDocuments);

            // ここから作図
            var geoPoints = await refLineItemDocuments.GeoPoints();
            DrawRefLineItem(refLineItemDocuments.Props, geoPoints);
        }

        /// <summary>
        /// Does nothing before the menu exists. When automatic driving is off, the export item is
        /// hidden; otherwise the item is left as the menu resource inflated it.
        /// </summary>
        private void UpdateOverFlowMenu()
        {
            if (this.OverFlowMenu == null)
            {
                return;
            }

            if (!this.NaviService.NaviSettings.BasicSettings.AutoDriveEnabled)
            {
                this.OverFlowMenu.FindItem(Resource.Id.export_task_record).SetVisible(false);
            }
        }

        /// <summary>
        /// Posted to the UI thread so load callbacks can call it. Any list entry hides the empty
        /// state. With no entries, free and visitor plans see the free-plan message and the account
        /// button, and every other plan sees the empty-record message without the button.
        /// </summary>
        private void UpdateEmptyStateView()
        {
            this.HomeActivity?.RunOnUiThread(() =>
            {
                if (this.Adapter.TaskAndRefList.Count > 0)
                {
                    this.EmptyState.Visibility = ViewStates.Gone;
                    return;
                }
                switch (this.NaviService.AccountManager.MyPlan)
                {
                    case PlanEnum.Free:
                    case PlanEnum.Visitor:
                        this.EmptyState.Visibility = ViewStates.Visible;
                        this.EmptyStateText.Text = GetString(Resource.String.empty_state_free_plan);
                        this.EmptyStateBtn.Visibility = ViewStates.Visible;
                        break;
                    default:
                        this.EmptyState.Visibility = ViewStates.Visible;
                        this.EmptyStateText.Text = GetString(Resource.String.empty_state_task_record);
                        this.EmptyStateBtn.Visibility = ViewStates.Gone;
                        break;
                }
            });
        }

        /// <summary>
        /// Raised only when a fix arrives while CurrentLocation was still null, that is, on the
        /// first successful fix. Later calls update CurrentLocation without raising it.
        /// </summary>
        public event EventHandler<EventArgs> LocationReady;
        /// <summary>
        /// Returns at once if the fragment is detached or fine location permission is not granted;
        /// it does not request permission. Any exception from the location request is only logged
        /// and leaves CurrentLocation unchanged.
        /// </summary>
        public async Task GetLocationAsync()
        {
            if (this.Activity == null)
            {
                return;
            }
            if (ContextCompat.CheckSelfPermission(this.Activity, Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted)
            {
                try
                {
                    var LastLocation = this.CurrentLocation;
                    var request = new GeolocationRequest();
                    this.CurrentLocation = await Geolocation.GetLocationAsync(request);
                    // Comparing against the value captured before the request keeps a second call,
                    // from OnViewCreated or OnMapReady, from moving the camera again.
                    if (LastLocation == null && this.CurrentLocation != null)
                    {
                        this.LocationReady?.Invoke(this, new EventArgs());
                    }
                }
                catch (FeatureNotSupportedException fnsEx)
                {
                    Log.Info("TaskRecordFragment Geolocation", "Not Supported " + fnsEx.Message);
                }
                catch (FeatureNotEnabledException fneEx)
                {
                    Log.Info("TaskRecordFragment Geolocation", "Not Enabled: " + fneEx.Message);
                }
                catch (PermissionException pEx)
                {
                    Log.Info("TaskRecordFragment Geolocation", "No Permission: " + pEx.Message);
                }
                catch (Exception ex)
                {
                    Log.Info("TaskRecordFragment Geolocation", "Grr Error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Stores the map and switches it to satellite, with zoom controls, all gestures enabled
        /// and no map toolbar. It registers this fragment for camera moves, then asks for location
        /// again now that the map exists.
        /// </summary>
        public void OnMapReady(GoogleMap googleMap)
        {
            this.GoogleMap = googleMap;
            this.GoogleMap.MapType = GoogleMap.MapTypeSatellite;
            this.GoogleMap.UiSettings.ZoomControlsEnabled = true;
            this.GoogleMap.UiSettings.SetAllGesturesEnabled(true);
            this.GoogleMap.UiSettings.MapToolbarEnabled = false;
            this.GoogleMap.SetOnCameraMoveListener(this);
            // マップをロード中に位置情報取得が開始するとマップの表示位置がニュートラルになるので、ローディング中には取得しない
            this.Activity?.RunOnUiThread(async () => { await GetLocationAsync(); });
        }

        /// <summary>
        /// Recomputes every task record line width from the line's stored work width, the current
        /// zoom and the camera target's latitude, scaled by screen density, so widths follow the
        /// zoom. Reference lines keep their fixed width.
        /// </summary>
        public void OnCameraMove()
        {
            var density = this.Context.Resources.DisplayMetrics.Density;
            for (int i = 0; i < this.TaskRecordPolylines.Count; i++)
            {
                this.TaskRecordPolylines[i].TaskRecordLine.Width = GoogleMapUtility.GetLineWidth(
                    workWidth: this.TaskRecordPolylines[i].WorkWidth,
                    zoom: this.GoogleMap.CameraPosition.Zoom,
                    latitude: this.GoogleMap.CameraPosition.Target.Latitude,
                    density: density);
            }
        }

        /// <summary>
        /// Animates to the point at zoom 18 over 1000 ms. If the map is not ready yet, the
        /// null-conditional call does nothing; other exceptions are logged.
        /// </summary>
        private void MoveCameraToPoint(LatLng point)
        {
            this.Activity?.RunOnUiThread(() =>
            {
                // マーカー移動のアニメーション表示時間
                int duration = 1000;
                // マーカー移動のズーム率
                int zoom = 18;


                CameraPosition cameraPosition = new CameraPosition.Builder()
                                                        .Target(point)
                                                        .Zoom(zoom)
                                                        .Build();
                try
                {
                    this.GoogleMap?.AnimateCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition), duration, null);
                }
                catch(Exception e)
                {
                    Android.Util.Log.Debug("MoveCameraToPoint", e.Message);
                }
            });
        }

        /// <summary>
        /// Invisible rather than Gone, so the map keeps its space in the layout.
        /// </summary>
        public void HideMapView()
        {
            this.MapView.Visibility = ViewStates.Invisible;
        }

        ////////////////////////////////////////////////////////////////
        // 描画アイテムまでカメラ移動
        ////////////////////////////////////////////////////////////////
        private void MoveCameraToItemBounding(IGeoItemDocuments geoItemDocuments)
        {
            // Does nothing for a null item, or when GetBounds finds no usable extent; otherwise it
            // frames the item's bounding box.
            if (geoItemDocuments == null)
            {
                return;
            }
            // 画面内に表示する対象のBounding領域を生成
            var bounds = GetBounds(geoItemDocuments);
            if (bounds != null)
            {
                MoveCameraToBoundingBox(bounds.Build());
            }
        }

        /// <summary>
        /// Converts the item's stored UTM minimum and maximum corners to latitude and longitude and
        /// returns a builder holding both corners. A missing corner becomes 0, and any coordinate
        /// equal to 0 makes the result null. Items without a shape extent, other item types, and
        /// items lying exactly on the equator or prime meridian therefore get no camera move.
        /// </summary>
        private LatLngBounds.Builder GetBounds(IGeoItemDocuments geoItemDocuments)
        {
            LatLngBounds.Builder bounds = new LatLngBounds.Builder();
            double minLat = 0;
            double minLon = 0;
            double maxLat = 0;
            double maxLon = 0;
            switch (geoItemDocuments)
            {
                case FirestoreService.TaskRecordItemDocuments taskRecordItemDocuments:
                    minLat = taskRecordItemDocuments.ShapeMinUtmPoint?.ToLatLonPoint().Lat ?? 0;
                    minLon = taskRecordItemDocuments.ShapeMinUtmPoint?.ToLatLonPoint().Lon ?? 0;
                    maxLat = taskRecordItemDocuments.ShapeMaxUtmPoint?.ToLatLonPoint().Lat ?? 0;
                    maxLon = taskRecordItemDocuments.ShapeMaxUtmPoint?.ToLatLonPoint().Lon ?? 0;
                    break;
                case FirestoreService.RefLineItemDocuments refLineItemDocuments:
                    var props = refLineItemDocuments.Props;
                    minLat = props.ShapeMinUtmPoint?.ToLatLonPoint().Lat ?? 0;
                    minLon = props.ShapeMinUtmPoint?.ToLatLonPoint().Lon ?? 0;
                    maxLat = props.ShapeMaxUtmPoint?.ToLatLonPoint().Lat ?? 0;
                    maxLon = props.ShapeMaxUtmPoint?.ToLatLonPoint().Lon ?? 0;
                    break;
            }
            if (minLat == 0 || minLon == 0 || maxLat == 0 || maxLon == 0)
            {
                return null;
            }
            else
            {
                bounds.Include(new LatLng(minLat, minLon));
                bounds.Include(new LatLng(maxLat, maxLon));
            }
            return bounds;
        }

        /// <summary>
        /// Fits the bounds with 100 pixels of padding (DrawRefLineLength reused) over 1000 ms. This
        /// call is not null-conditional, so before OnMapReady the exception is caught and only
        /// logged.
        /// </summary>
        private void MoveCameraToBoundingBox(LatLngBounds bounds)
        {
            int boundingBoxZoomPadding = DrawRefLineLength;
            int zoomDurationMs = 1000;
            this.Activity?.RunOnUiThread(() =>
            {
                try
                {
                    this.GoogleMap.AnimateCamera(CameraUpdateFactory.NewLatLngBounds(bounds, boundingBoxZoomPadding), zoomDurationMs, null);
                }
                catch (Exception e)
                {
                    Android.Util.Log.Debug("MoveCameraToBoundingBox", e.Message);
                }
            });
        }

        ////////////////////////////////////////////////////////////////
        // 作図処理
        ////////////////////////////////////////////////////////////////
        private void DrawTaskRecordItem(List<GeoPointForTaskRecordItem> geoPoints)
        {
            // Splits one point list into polylines. Points are collected until the work width
            // changes between neighbours, the segment index changes, or the last point is reached.
            // The collected points then become one polyline, and collection restarts from the
            // current point so consecutive pieces join. A point that is not working counts as
            // width 1.
            float preWorkWidth;
            float nowWorkWidth;
            var points = new List<LatLng>();
            var preIndex = -1;
            var nowIndex = -1;
            // Four theme colours cycled by segment index: a run with index 5 uses entry 5 % 4 = 1.
            Color[] colors = new Color[] 
            { 
                this.Resources.GetColor(Resource.Color.erasor_line_color_1, this.Activity.Theme),
                this.Resources.GetColor(Resource.Color.erasor_line_color_4, this.Activity.Theme),
                this.Resources.GetColor(Resource.Color.erasor_line_color_2, this.Activity.Theme),
                this.Resources.GetColor(Resource.Color.erasor_line_color_3, this.Activity.Theme)
            };

            // Runs on the UI thread because it adds polylines to the map; the density scales the
            // line width to the screen.
            this.Activity?.RunOnUiThread(() =>
            {
                // UI表示の解像度依存での、作図する線幅を決定するための拡縮率
                float? density = this.Context?.Resources?.DisplayMetrics?.Density;

                for (int i = 0; i < geoPoints.Count; i++)
                {
                    var geoPoint = geoPoints[i];
                    points.Add(new LatLng(geoPoint.Lat, geoPoint.Lon));
                    // On the first point, preIndex becomes -1 and nowIndex the point's index. From
                    // then on, preIndex is always the previous point's index.
                    preIndex = nowIndex;
                    nowIndex = (int)geoPoint.Index;

                    // The first point only starts the list, since there is no previous point to
                    // compare it with.
                    if (points.Count <= 1)
                    {
                        continue;
                    }
                    bool preHasWork = geoPoints[i - 1].IsWorking != 0;
                    bool nowHasWork = geoPoints[i].IsWorking != 0;
                    // Each piece takes the previous point's width, so the step where the width
                    // changes still belongs to the old width.
                    preWorkWidth = preHasWork ? (float)geoPoints[i - 1].WorkWidth : 1;
                    nowWorkWidth = nowHasWork ? (float)geoPoints[i].WorkWidth : 1;
                    // ワーク幅、もしくはインデックスの変化でポリラインを分ける
                    if (preWorkWidth != nowWorkWidth || i == geoPoints.Count() - 1 || nowIndex != preIndex)
                    {
                        var taskRecordPolyline = new AidPolyline();
                        // Stored so OnCameraMove can later recompute the width from the same work
                        // width.
                        taskRecordPolyline.WorkWidth = preWorkWidth;
                        taskRecordPolyline.point = new LatLng(geoPoint.Lat, geoPoint.Lon);
                        taskRecordPolyline.TaskRecordLine = this.GoogleMap.AddPolyline(
                                                            new PolylineOptions()
                                                            .Add(points.ToArray())
                                                            .Visible(true)
                                                            .Geodesic(false)
                                                            .InvokeColor((int)colors[preIndex % colors.Length])
                                                            .InvokeWidth(
                                                                GoogleMapUtility.GetLineWidth(
                                                                    workWidth: preWorkWidth,
                                                                    zoom: this.GoogleMap.CameraPosition.Zoom,
                                                                    latitude: geoPoint.Lat,
                                                                    density: (float)density))
                                                            );
                        this.TaskRecordPolylines.Add(taskRecordPolyline);
                        points.Clear();
                        points.Add(new LatLng(geoPoint.Lat, geoPoint.Lon));
                    }
                }
            });
        }

        /// <summary>
        /// Fixed width in pixels for reference, path and dashed A–B lines; these are not rescaled
        /// on camera moves.
        /// </summary>
        private const int DrawRefLineWidth = 5;
        /// <summary>
        /// Used three ways: as the per-call item limit for both Firestore loads, as the padding in
        /// pixels when fitting bounds, and as the distance drawn ahead of and behind the start of a
        /// straight reference line.
        /// </summary>
        private const int DrawRefLineLength = 100;

        /// <summary>
        /// Reads the colour style from settings and picks the A and B points by the start and end
        /// indices. It returns without drawing if either index is past the end of the list. Drawing
        /// is posted to the UI thread and chosen by line type; any other type draws nothing.
        /// </summary>
        private void DrawRefLineItem(RefLineItemPropsDocument props, List<GeoPointForRefLineItem> geoPoints)
        {
            AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum guidanceLineColorStyle = this.NaviService.NaviSettings.BasicSettings.GuidanceLineColorStyle;

            int markerAIndex = props.RefLineStartIndex;
            int markerBIndex = props.RefLineEndIndex;
            if (geoPoints.Count() <= markerAIndex || geoPoints.Count() <= markerBIndex)
            {
                return;
            }
            GeoPointForRefLineItem markerAPoint = geoPoints[markerAIndex];
            GeoPointForRefLineItem markerBPoint = geoPoints[markerBIndex];
            this.Activity.RunOnUiThread(() =>
            {
                switch (props.RefLineType)
                {
                    case RefLineItemPropsDocument.RefLineTypeEnum.Straight:
                        DrawRefLineStraight(guidanceLineColorStyle, props, geoPoints, markerAPoint, markerBPoint);
                        break;
                    case RefLineItemPropsDocument.RefLineTypeEnum.Curved:
                        DrawRefLineCurve(guidanceLineColorStyle, props, geoPoints, markerAPoint, markerBPoint);
                        break;
                    case RefLineItemPropsDocument.RefLineTypeEnum.Robot:
                        DrawRefLinePath(guidanceLineColorStyle, props, geoPoints, markerAPoint, markerBPoint);
                        break;
                }
            });
        }

        /// <summary>
        /// Draws the A–B link and markers, then a single straight guide line through the trimmed
        /// start point, running DrawRefLineLength in each direction along the trimmed reference
        /// direction, so 200 in all.
        /// </summary>
        private void DrawRefLineStraight(AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum guidanceLineColorStyle, RefLineItemPropsDocument props, List<GeoPointForRefLineItem> geoPoints, GeoPointForRefLineItem markerAPoint, GeoPointForRefLineItem markerBPoint)
        {
            DrawABPoints(markerAPoint, markerBPoint);
            Color refLineColor = GetLineColor(guidanceLineColorStyle);
            List<LatLng> drawGuidanceLinePoints = new List<LatLng>();
            // 基準線のライン生成
            GeoPointForRefLineItem refPoint = geoPoints[props.RefLineStartIndex];
            LatLonPoint latLonRefPoint = new LatLonPoint(refPoint.Lat, refPoint.Lon, refPoint.Z);
            // The zone comes from the start point, so both ends are projected in that zone and
            // converted back from it.
            UtmZone utmZone = new UtmZone(refPoint.Lat, refPoint.Lon);
            UtmPoint utmRefPoint = latLonRefPoint.ToUtmPoint(utmZone);
            // RefPointTrim shifts the start point in UTM space before the line is laid out.
            UtmPoint guidanceStartPoint = utmRefPoint + props.RefPointTrim;
            // The direction is in degrees and converted to radians. Rotating the unit Y axis by it
            // gives the forward direction, and adding 180 degrees gives the opposite one.
            Matrix3 forwardRotationMatrix = Matrix3.RotateAroundAxisZ(props.TrimmedRefDirection * (Math.PI / 180.0));
            Matrix3 backwardRotationMatrix = Matrix3.RotateAroundAxisZ((props.TrimmedRefDirection + 180.0) * (Math.PI / 180.0));
            Vector3 forwardDistance = forwardRotationMatrix * Vector3.IdentityY * DrawRefLineLength;
            Vector3 backwardDistance = backwardRotationMatrix * Vector3.IdentityY * DrawRefLineLength;
            // At a direction of 0, the forward point is 100 north of the trimmed start in UTM
            // coordinates and the backward point is 100 south.
            UtmPoint guidanceForwardPoint = guidanceStartPoint + forwardDistance;
            UtmPoint guidanceBackwardPoint = guidanceStartPoint + backwardDistance;
            drawGuidanceLinePoints.Add(TaskRecordFragment.ToLatLng(guidanceForwardPoint.ToLatLonPoint()));
            drawGuidanceLinePoints.Add(TaskRecordFragment.ToLatLng(guidanceBackwardPoint.ToLatLonPoint()));
            Polyline refLinePolyline = this.GoogleMap.AddPolyline(new PolylineOptions()
                .Add(drawGuidanceLinePoints.ToArray())
                .InvokeColor((int)refLineColor)
                .InvokeWidth(DrawRefLineWidth));
            this.RefLinePolylines.Add(refLinePolyline);
        }

        public static LatLng ToLatLng(LatLonPoint latLonPoint)
        {
            return new LatLng(latLonPoint.Lat, latLonPoint.Lon);
        }

        /// <summary>
        /// Altitude is set to 0 because LatLng carries none.
        /// </summary>
        public static GeoInfo.LatLonPoint ToLatLonPoint(LatLng latLng)
        {
            return new GeoInfo.LatLonPoint(latLng.Latitude, latLng.Longitude, 0);
        }

        /// <summary>
        /// Draws the A–B link and markers, then joins every stored point, in order, into one
        /// fixed-width polyline in the colour-style colour.
        /// </summary>
        private void DrawRefLineCurve(AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum guidanceLineColorStyle, RefLineItemPropsDocument props, List<GeoPointForRefLineItem> geoPoints, GeoPointForRefLineItem markerAPoint, GeoPointForRefLineItem markerBPoint)
        {
            DrawABPoints(markerAPoint, markerBPoint);
            // 基準線の色の設定
            Color refLineColor = GetLineColor(guidanceLineColorStyle);
            // 基準線の各点を生成
            List<LatLng> drawGuidanceLinePoints = new List<LatLng>();
            geoPoints.ForEach((geoPoint) =>
            {
                drawGuidanceLinePoints.Add(new LatLng(geoPoint.Lat, geoPoint.Lon));
            });
            // ここから作図
            Polyline refLinePolyline = this.GoogleMap.AddPolyline(new PolylineOptions()
                .Add(drawGuidanceLinePoints.ToArray())
                .InvokeColor((int)refLineColor)
                .InvokeWidth(DrawRefLineWidth));
            this.RefLinePolylines.Add(refLinePolyline);
        }

        /// <summary>
        /// Links A and B with a dashed line of 10-pixel dashes and gaps in DottedLineColor, and
        /// adds both markers centred on their points. The marker fields are overwritten, so the
        /// next clear removes only these two markers.
        /// </summary>
        private void DrawABPoints(GeoPointForRefLineItem markerAPoint, GeoPointForRefLineItem markerBPoint)
        {
            // AとBの点
            List<LatLng> points = new List<LatLng>();
            points.Add(new LatLng(markerAPoint.Lat, markerAPoint.Lon));
            points.Add(new LatLng(markerBPoint.Lat, markerBPoint.Lon));
            // 点線で作図
            List<PatternItem> pathPatternItems = new List<PatternItem>();
            pathPatternItems.Add(new Dash(10));
            pathPatternItems.Add(new Gap(10));
            // ABの点を点線で結ぶ
            Polyline abPolyline = this.GoogleMap.AddPolyline(new PolylineOptions()
                .Add(points.ToArray())
                .InvokeColor((int)DottedLineColor)
                .InvokeWidth(DrawRefLineWidth)
                .InvokePattern(pathPatternItems)
                );
            // Added to the reference line list so the next clear removes the dashed link too.
            this.RefLinePolylines.Add(abPolyline);
            // 地図にマーカー設定(表示サイズ固定)
            this.RefLineMarkerA = this.GoogleMap.AddMarker(new MarkerOptions()
                .SetPosition(new LatLng(markerAPoint.Lat, markerAPoint.Lon))
                .SetIcon(this.RefLineMarkerAIcon)
                .Anchor(0.5f, 0.5f));
            this.RefLineMarkerB = this.GoogleMap.AddMarker(new MarkerOptions()
                .SetPosition(new LatLng(markerBPoint.Lat, markerBPoint.Lon))
                .SetIcon(this.RefLineMarkerBIcon)
                .Anchor(0.5f, 0.5f));

        }

        /// <summary>
        /// Same drawing as the curved case: the A–B link and markers, then every stored point
        /// joined in order into one fixed-width polyline.
        /// </summary>
        private void DrawRefLinePath(AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum guidanceLineColorStyle, RefLineItemPropsDocument props, List<GeoPointForRefLineItem> geoPoints, GeoPointForRefLineItem markerAPoint, GeoPointForRefLineItem markerBPoint)
        {
            DrawABPoints(markerAPoint, markerBPoint);
            // パスの色の設定
            Color lineColor = GetLineColor(guidanceLineColorStyle);
            // 基準線の各点を生成
            List<LatLng> points = new List<LatLng>();
            geoPoints.ForEach((geoPoint) =>
            {
                points.Add(new LatLng(geoPoint.Lat, geoPoint.Lon));
            });
            // ここから作図
            Polyline polyline = this.GoogleMap.AddPolyline(new PolylineOptions()
                .Add(points.ToArray())
                .InvokeColor((int)lineColor)
                .InvokeWidth(DrawRefLineWidth));
            this.RefLinePolylines.Add(polyline);
        }

        /// <summary>
        /// Maps the colour style to one line colour: both red styles give red, both black styles
        /// give black, and any other style gives red.
        /// </summary>
        private Color GetLineColor(AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum guidanceLineColorStyle)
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
        /// Posted to the UI thread; removes each polyline from the map, then replaces the list with
        /// an empty one.
        /// </summary>
        private void ClearDrawingTaskRecordItems()
        {
            this.Activity?.RunOnUiThread(() =>
            {
                this.TaskRecordPolylines.ForEach(item =>
                {
                    item.TaskRecordLine.Remove();
                });
                this.TaskRecordPolylines = new List<AidPolyline>();
            });
        }

        /// <summary>
        /// Posted to the UI thread; removes every reference polyline and both markers from the map,
        /// then replaces the polyline list with an empty one.
        /// </summary>
        private void ClearDrawingRefLineItems()
        {
            this.Activity?.RunOnUiThread(() =>
            {
                this.RefLinePolylines.ForEach(item =>
                {
                    item.Remove();
                });
                this.RefLineMarkerA?.Remove();
                this.RefLineMarkerB?.Remove();
                this.RefLinePolylines = new List<Polyline>();
            });
        }
    }
}
