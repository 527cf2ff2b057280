/*
 * Decides, before navigation starts, whether to offer resuming a previous task record and
 * reference line, to show an ads launch-count notice, or to return at once. OnCreate checks the
 * campaign controller's restart keys on a background task. If either key is set, the matching
 * cached Firestore documents are looked up, offered as checkboxes with a summary, and drawn on a
 * map whenever the camera settles. Pressing start first checks that each checked item lies near
 * the current position. Only when none is out of range does it write the chosen document ids to
 * the navigation service, clear the restart keys and finish with Ok.
 */
using System;
using System.Threading.Tasks;
using Aid.AgriBusConnect;
using Aid.GeoInfo;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Gms.Maps;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Firebase.Auth;
using Google.Android.Material.Button;
using Google.Android.Material.CheckBox;
using Google.Android.Material.TextField;
using Microsoft.Maui.Networking;
using System.Linq;
using System.Collections.Generic;

namespace Aid.AgriBusNavi
{
    [Activity(Label = "AgriBus-NAVI", Icon = "@mipmap/icon", LaunchMode = Android.Content.PM.LaunchMode.SingleTop, Theme = "@style/Aid.Theme.Home", HardwareAccelerated = true, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation)]
    public class BeforeStartNaviFormActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        /// <summary>
        /// Holds the creation bundle so the map controller can be built with it;
        /// OnSaveInstanceState clears it.
        /// </summary>
        private Bundle? SavedInstanceState { get; set; }

        private AgriBusNaviApplication NaviApplication { get; set; }

        /// <summary>
        /// The progress view and the start button are shown alternately by
        /// ChangeStartButtonVisibility.
        /// </summary>
        public View StartNaviFormButtonProgress { get; set; }
        public MaterialButton StartNaviFormButton { get; set; }
        private MaterialCheckBox RestartTaskRecordChkbox { get; set; }
        private MaterialCheckBox RestartRefLineChkbox { get; set; }
        /// <summary>
        /// Each document stays null until SetRestartingTaskContent finds a cached match. A null
        /// document disables its checkbox and skips drawing, the range check and the id assignment.
        /// </summary>
        private FirestoreService.TaskRecordItemDocuments? RestartingTaskRecordDocument { get; set; } = null;
        private FirestoreService.RefLineItemDocuments? RestartingRefLineDocument { get; set; } = null;
        /// <summary>
        /// Public and static, so the ref line model built in SetRestartingTaskAndRefLine stays set
        /// after this activity finishes.
        /// </summary>
        public static RefLineItem? RestartingRefLineOldModel { get; set; } = null;
        private MapView MapView { get; set; }
        private GoogleMapController? GoogleMapController { get; set; }

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_before_start_navi_form);

            SavedInstanceState = savedInstanceState;
            NaviApplication = (AgriBusNaviApplication)Application;

            StartNaviFormButtonProgress = FindViewById(Resource.Id.StartNaviFormButtonProgress);
            StartNaviFormButton = FindViewById<MaterialButton>(Resource.Id.StartNaviFormButton);
            // The range check runs first. When an item is out of range, the screen stays open with
            // that checkbox unchecked, so a second press skips its check and goes on to save and
            // finish.
            StartNaviFormButton.Click += async (sender, e) =>
            {
                bool isOutOfRange = await OutOfRangeAndNoticeAsync();
                if (!isOutOfRange)
                {
                    await SetRestartingTaskAndRefLine();
                    GoBackToHomeActivity();
                }
            };

            FindViewById(Resource.Id.GoToRegisterPageLink).Click += (sender, e) =>
            {
                // FirstUser differs from the Ok result used by GoBackToHomeActivity, which lets
                // the caller tell the register path apart from a normal start.
                SetResult(Result.FirstUser);
                Finish();
            };

            RestartTaskRecordChkbox = FindViewById<MaterialCheckBox>(Resource.Id.RestartTaskRecordChkbox);
            RestartRefLineChkbox = FindViewById<MaterialCheckBox>(Resource.Id.RestartRefLineChkbox);
            MapView = FindViewById<MapView>(Resource.Id.BeforeStartNaviFormActivity_MainMapView);
            // The controller is created with the creation bundle. Its events are subscribed here
            // and removed again in OnDestroy.
            GoogleMapController = new GoogleMapController(this, SavedInstanceState, MapView);
            GoogleMapController.MapReady += OnMapReady;
            GoogleMapController.MapFinish += OnMapFinish;
            // The remote config flag is read here, before the background task starts, and captured
            // for the branch below.
            bool ad_enabled = NaviApplication.RemoteConfig.GetBoolean(RemoteConfigSettings.ConfigKeys.ads_interstitial_ad_enabled);

            // Runs on a thread-pool thread, so every branch posts its view changes through
            // RunOnUiThread.
            Task.Run(async () =>
            {
                // The restart keys take priority: if either is non-empty, the restart form is
                // shown whatever the plan, ad or network state.
                if (string.IsNullOrEmpty(NaviApplication.CampaignController.RestartingTaskRecordKey) == false || string.IsNullOrEmpty(NaviApplication.CampaignController.RestartingRefLineKey) == false)
                {
                    SetRestartingTaskContent();
                }
                else if (NaviApplication.NaviService.AccountManager.MyPlan == PlanEnum.None & ad_enabled && Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    SetAdsNoticeContent();
                }
                else
                {
                    GoBackToHomeActivity();
                }

            });
        }


        /// <summary>
        /// show = true hides the progress view and reveals the button; false does the reverse, as
        /// GoBackToHomeActivity does just before finishing.
        /// </summary>
        private void ChangeStartButtonVisibility(bool show)
        {
            RunOnUiThread(() =>
            {
                StartNaviFormButtonProgress.Visibility = show ? ViewStates.Invisible : ViewStates.Visible;
                StartNaviFormButton.Visibility = show ? ViewStates.Visible : ViewStates.Invisible;
            });
        }

        protected override void OnStart()
        {
            base.OnStart();
        }
        protected override void OnRestart()
        {
            base.OnRestart();
        }
        protected override void OnResume()
        {
            base.OnResume();
            // MapView needs the host's lifecycle calls forwarded to it, so resume, pause, stop,
            // destroy and low-memory are passed on here.
            GoogleMapController?.MapView.OnResume();
        }
        protected override void OnPause()
        {
            GoogleMapController?.MapView.OnPause();
            base.OnPause();
        }
        protected override void OnStop()
        {
            GoogleMapController?.MapView.OnStop();
            base.OnStop();
        }
        protected override void OnDestroy()
        {
            // Handlers are detached before the map view is destroyed, so the controller and map no
            // longer call back into this activity.
            if (GoogleMapController != null)
            {
                GoogleMapController.MapReady -= OnMapReady;
                GoogleMapController.MapFinish -= OnMapFinish;
                if (GoogleMapController.GoogleMap != null)
                {
                    GoogleMapController.GoogleMap.CameraIdle -= CameraIdle;
                }
                if (GoogleMapController.MapView != null)
                {
                    GoogleMapController.MapView.OnDestroy();
                }
            }
            base.OnDestroy();
        }
        public override void OnLowMemory()
        {
            GoogleMapController?.MapView.OnLowMemory();
            base.OnLowMemory();
        }
        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Only OnCreate reads the stored bundle, when building the map controller; it is
            // dropped here.
            SavedInstanceState = null;
            base.OnSaveInstanceState(outState);
        }

        private void SetAdsNoticeContent()
        {
            // Three is the launch allowance: a LaunchCountWithoutAds of 1 shows 2, and a count of
            // 5 gives -2, which is displayed as "0".
            int adRemain = 3 - NaviApplication.CampaignController.LaunchCountWithoutAds;
            RunOnUiThread(() =>
            {
                FindViewById(Resource.Id.BeforeStartNaviFormActivity_AdsMessageWrapper).Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.BeforeStartNaviFormActivity_AdsLaunchCount)?.SetText(adRemain < 0 ? "0" : adRemain.ToString(), TextView.BufferType.Normal);
                // The button is always revealed. With no Internet and adRemain at 0 or below, for
                // example a count of 3, it is also disabled and given the disabled tint.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet || adRemain > 0)
                {
                    ChangeStartButtonVisibility(true);
                }
                else
                {
                    ChangeStartButtonVisibility(true);

                    StartNaviFormButton.Enabled = false;
                    StartNaviFormButton.BackgroundTintList = GetColorStateList(Resource.Color.disable_text_enabled_false);
                }

            });
        }

        private void SetRestartingTaskContent()
        {
            // FirstOrDefault yields null when the key is empty or no cached document has that id.
            // The lookups use only the cached lists, with no fetch.
            RestartingTaskRecordDocument = NaviApplication.NaviService.FirestoreService.CachedTaskRecordItemDocuments.Where(item => item.PropsDocumentId == NaviApplication.CampaignController.RestartingTaskRecordKey).FirstOrDefault();
            RestartingRefLineDocument = NaviApplication.NaviService.FirestoreService.CachedRefLineItemDocuments.Where(item => item.PropsDocumentId == NaviApplication.CampaignController.RestartingRefLineKey).FirstOrDefault();
            RunOnUiThread(() =>
            {
                FindViewById<TextView>(Resource.Id.BeforeStartNaviFormActivity_Description).Text = GetString(Resource.String.new_task_record_restart_recommend_description);
                MapView.Visibility = ViewStates.Visible;
                View restartTaskLinearLayout = FindViewById(Resource.Id.RestartTaskRecordFormLinear);
                View restartRefLineLinearLayout = FindViewById(Resource.Id.RestartRefLineFormLinear);
                restartTaskLinearLayout.Visibility = ViewStates.Visible;
                restartRefLineLinearLayout.Visibility = ViewStates.Visible;
                // A missing document leaves its row visible but with a disabled, unchecked
                // checkbox, and no handlers are attached.
                if (RestartingTaskRecordDocument == null)
                {
                    RestartTaskRecordChkbox.Enabled = false;
                    RestartTaskRecordChkbox.Checked = false;
                }
                else
                {
                    // Tapping the row toggles the checkbox, and the checkbox change draws or
                    // clears the task record layer. This method runs once per OnCreate, so each
                    // handler is added once.
                    restartTaskLinearLayout.Click += (sender, e) =>
                    {
                        RestartTaskRecordChkbox.Checked = !RestartTaskRecordChkbox.Checked;
                    };
                    RestartTaskRecordChkbox.CheckedChange += (sender, e) =>
                    {
                        if (RestartTaskRecordChkbox.Checked)
                        {
                            DrawRestartingTaskRecord();
                        }
                        else
                        {
                            GoogleMapController?.ClearAllTaskRecord();
                        }
                    };
                }
                if (RestartingRefLineDocument == null)
                {
                    RestartRefLineChkbox.Enabled = false;
                    RestartRefLineChkbox.Checked = false;
                }
                else
                {
                    // This mirrors the task record wiring, toggling and drawing or clearing the
                    // ref line layer instead.
                    restartRefLineLinearLayout.Click += (sender, e) =>
                    {
                        RestartRefLineChkbox.Checked = !RestartRefLineChkbox.Checked;
                    };
                    RestartRefLineChkbox.CheckedChange += (sender, e) =>
                    {
                        if (RestartRefLineChkbox.Checked)
                        {
                            DrawRestartingRefLine();
                        }
                        else
                        {
                            GoogleMapController?.ClearAllRefLine();
                        }
                    };
                }
                // The summary is filled in and the start button revealed only after both rows are
                // configured.
                SetRestartingTaskSummary();
                ChangeStartButtonVisibility(true);
            });
        }

        private void OnMapReady(object? sender, EventArgs e)
        {
            // CameraIdle is subscribed only here, once the controller's GoogleMap exists.
            GoogleMapController.GoogleMap.CameraIdle += CameraIdle;
            // The camera is fitted to the task record's bounding box if there is one, otherwise to
            // the ref line's; with neither, it stays where it is.
            RunOnUiThread(new System.Action(async () =>
            {
                if (RestartingTaskRecordDocument != null)
                {
                    await GoogleMapController.MoveCameraToBoundingBox(RestartingTaskRecordDocument,null);
                }
                else if (RestartingRefLineDocument != null)
                {
                    await GoogleMapController?.MoveCameraToBoundingBox(null, RestartingRefLineDocument);
                }
            }));
        }

        private void OnMapFinish(object? sender, EventArgs e)
        {
        }

        /// <summary>
        /// Every time the camera settles, both layers are redrawn whatever the checkbox state; each
        /// draw method returns early when its document is null.
        /// </summary>
        private void CameraIdle(object? sender, EventArgs e)
        {
            RunOnUiThread(new System.Action(() =>
            {
                DrawRestartingTaskRecord();
                DrawRestartingRefLine();
            }));
        }

        private async void DrawRestartingTaskRecord()
        {
            if (RestartingTaskRecordDocument is null) return;
            // GeoPoints yields a list of point lists, and each inner list is drawn as a separate
            // task record track.
            foreach (var geoPointList in await RestartingTaskRecordDocument.GeoPoints())
            {
                GoogleMapController?.DrawTaskRecordItemByGeoPoints(geoPointList);
            }
        }

        private async void DrawRestartingRefLine()
        {
            if (RestartingRefLineDocument is null) return;
            List<GeoPointForRefLineItem>? geoPoints = await RestartingRefLineDocument.GeoPoints();
            // The ref line is drawn in one call from its props together with its points.
            GoogleMapController?.DrawRefLineItemByGeoPoints(RestartingRefLineDocument.Props,geoPoints);
        }
        /// <summary>
        /// Returns true when any checked item lies beyond its distance from the current position.
        /// For each such item it reddens the label, unchecks the box (which clears that map layer
        /// through the CheckedChange handler) and shows one warning dialog. With no map controller,
        /// it returns false and skips the checks.
        /// </summary>
        private async Task<bool> OutOfRangeAndNoticeAsync()
        {
            if (GoogleMapController is null) return false;
            bool needToNoticeTR = false;
            bool needToNoticeRF = false;
            if (RestartTaskRecordChkbox.Checked && RestartingTaskRecordDocument != null)
            {
                bool isOutOfRange = !await GoogleMapController?.NearByFromHereAsync(RestartingTaskRecordDocument, null, 1000);
                if (isOutOfRange)
                {
                    FindViewById<TextView>(Resource.Id.TaskRecordTextView)
                        .SetTextColor(Color.Red);
                    RestartTaskRecordChkbox.Checked = false;
                    needToNoticeTR = true;
                }
            }
            if (RestartRefLineChkbox.Checked && RestartingRefLineDocument != null)
            {
                bool isOutOfRange = !await GoogleMapController?.NearByFromHereAsync(null, RestartingRefLineDocument, 10000);
                if (isOutOfRange)
                {
                    FindViewById<TextView>(Resource.Id.RefLineTextView)
                        .SetTextColor(Color.Red);
                    RestartRefLineChkbox.Checked = false;
                    needToNoticeRF = true;
                }
            }
            if (needToNoticeTR | needToNoticeRF)
            {
                // One dialog is shown even when both items are out of range.
                ShowAlartDialog(string.Empty, this.GetString(Resource.String.warn_launch_place_is_out_of_range));
            }
            return needToNoticeTR | needToNoticeRF;
        }
        /// <summary>
        /// Called from inside SetRestartingTaskContent's UI-thread block, so it sets views
        /// directly. Each missing document collapses its detail rows and keeps only a "no task
        /// here" line.
        /// </summary>
        private void SetRestartingTaskSummary()
        {
            TextView RestartingTaskRecordEndDateTextView = FindViewById<TextView>(Resource.Id.RestartingTaskRecordEndDateTextView);
            TextView RestartingTaskRecordWorkedAreaTextView = FindViewById<TextView>(Resource.Id.RestartingTaskRecordWorkedAreaTextView);
            TextView RestartingTaskRecordDistanceTextView = FindViewById<TextView>(Resource.Id.RestartingTaskRecordDistanceTextView);
            TextView RestartingTaskRecordNoticeTextView = FindViewById<TextView>(Resource.Id.RestartingTaskRecordNoticeTextView);
            TextView RestartingRefLineNameTextView = FindViewById<TextView>(Resource.Id.RestartingRefLineNameTextView);
            TextView RestartingRefLineRefLineTypeTextView = FindViewById<TextView>(Resource.Id.RestartingRefLineRefLineTypeTextView);
            TextView RestartingRefLineRefDirectionTextView = FindViewById<TextView>(Resource.Id.RestartingRefLineRefDirectionTextView);
            TextView RestartingRefLineNoticeTextView = FindViewById<TextView>(Resource.Id.RestartingRefLineNoticeTextView);


            if (RestartingTaskRecordDocument != null)
            {
                double area = RestartingTaskRecordDocument.WorkedArea;
                double distance = RestartingTaskRecordDocument.Distance;
                RestartingTaskRecordEndDateTextView.Text = GetString(Resource.String.finished_month) + " : " + RestartingTaskRecordDocument.EndDatetime.ToString();
                // Area and distance text go through NaviSettings, so they follow the user's unit
                // settings.
                RestartingTaskRecordWorkedAreaTextView.Text = GetString(Resource.String.TaskAreaView_AreaTitle) + " : " + NaviApplication.NaviService.NaviSettings.GetAreaTextFrom(area);
                RestartingTaskRecordDistanceTextView.Text = GetString(Resource.String.task_distance) + " : " + NaviApplication.NaviService.NaviSettings.GetDistanceTextFrom(distance);
                RestartingTaskRecordNoticeTextView.Visibility = ViewStates.Gone;
            }
            else
            {
                RestartingTaskRecordEndDateTextView.Text = GetString(Resource.String.no_task_on_current_location);
                RestartingTaskRecordWorkedAreaTextView.Visibility = ViewStates.Gone;
                RestartingTaskRecordDistanceTextView.Visibility = ViewStates.Gone;
                RestartingTaskRecordNoticeTextView.Visibility = ViewStates.Gone;
            }
            if (RestartingRefLineDocument != null)
            {
                RestartingRefLineNameTextView.Text = GetString(Resource.String.last_line_number) + " : " + RestartingRefLineDocument.Props.Name;
                RestartingRefLineRefLineTypeTextView.Text = GetString(Resource.String.ref_line_theory_type) + "/" + GetString(Resource.String.ref_line_run_type) + " : " + TaskRecordRecyclerAdapter.GetRefLineTypeText(RestartingRefLineDocument.Props.RefLineType);
                // Only Straight and Guidance lines set a direction text; any other type, or any
                // other geodetic system, leaves that view's layout text in place.
                if (RestartingRefLineDocument.Props.RefLineType == RefLineItemPropsDocument.RefLineTypeEnum.Straight)
                {
                    switch (NaviApplication.NaviService.NaviSettings.BasicSettings.GeodeticSystem)
                    {
                        case AgriBusNaviFirestoreSettings.GeodeticSystemEnum.utm:
                            // UTM shows the trimmed direction as-is with three decimals, so
                            // 45.12345 becomes "45.123" followed by the degree symbol.
                            RestartingRefLineRefDirectionTextView.Text = GetString(Resource.String.ref_direction) + " : " + string.Format("{0:0.000}", RestartingRefLineDocument.Props.TrimmedRefDirection) + GetString(Resource.String.degree_symbol);
                            break;
                        case AgriBusNaviFirestoreSettings.GeodeticSystemEnum.wgs84:
                            // WGS84 converts the trimmed direction using the shape's minimum UTM
                            // point as its reference. Missing coordinates fall back to 0 and a
                            // missing zone to an empty zone name.
                            var firstPoint = new UtmPoint(RestartingRefLineDocument.Props.ShapeMinUtmPoint?.X ?? 0, RestartingRefLineDocument.Props.ShapeMinUtmPoint?.Y ?? 0, RestartingRefLineDocument.Props.ShapeMinUtmPoint?.Z ?? 0, new UtmZone(RestartingRefLineDocument.Props.ShapeMinUtmPoint?.UtmZone ?? string.Empty));
                            RestartingRefLineRefDirectionTextView.Text = GetString(Resource.String.ref_direction) + " : " + string.Format("{0:0.000}", Aid.Utility.DirectionUtility.CalDirectionWgs84((float)RestartingRefLineDocument.Props.TrimmedRefDirection, firstPoint)) + GetString(Resource.String.degree_symbol);
                            break;
                    }
                }
                else if (RestartingRefLineDocument.Props.RefLineType == RefLineItemPropsDocument.RefLineTypeEnum.Guidance)
                {
                    // Guidance lines show the spacing taken from Props.Length, formatted as a
                    // value plus a unit by the distance settings.
                    RestartingRefLineRefDirectionTextView.Text = GetString(Resource.String.guidance_space) + " : " + NaviApplication.NaviService.NaviSettings.GetDistanceValueTextFrom(RestartingRefLineDocument.Props.Length) + NaviApplication.NaviService.NaviSettings.GetDistanceUnitText(RestartingRefLineDocument.Props.Length);
                }
                RestartingRefLineNoticeTextView.Visibility = ViewStates.Gone;
            }
            else
            {
                RestartingRefLineNameTextView.Text = GetString(Resource.String.no_task_on_current_location);
                RestartingRefLineRefLineTypeTextView.Visibility = ViewStates.Gone;
                RestartingRefLineRefDirectionTextView.Visibility = ViewStates.Gone;
                RestartingRefLineNoticeTextView.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Publishes the user's choices to the navigation service, then clears both restart keys so
        /// the offer is not repeated on the next launch.
        /// </summary>
        private async Task SetRestartingTaskAndRefLine()
        {

            if (RestartingTaskRecordDocument != null)
            {
                // An unchecked box stores an empty id, which records that the user declined to
                // resume the task group.
                NaviApplication.NaviService.RestartingTaskGroupDocumentId = RestartTaskRecordChkbox.Checked ? RestartingTaskRecordDocument.PropsDocumentId : string.Empty;
            }
    
            if (RestartingRefLineDocument != null)
            {
                // A null result or an empty shape counts as a failed load: the row says the file
                // can't be loaded, the box is unchecked, and no ref line id is written.
                var geoInfoModule = await AgriBusNaviFirestoreUtility.ConvertToGeoInfoModuleFromRefLinteItemDocuments(RestartingRefLineDocument);
                if (geoInfoModule == null || geoInfoModule.Shape.Count == 0)
                {
                    TextView RestartingRefLineNameTextView = FindViewById<TextView>(Resource.Id.RestartingRefLineNameTextView);
                    TextView RestartingRefLineRefLineTypeTextView = FindViewById<TextView>(Resource.Id.RestartingRefLineRefLineTypeTextView);
                    TextView RestartingRefLineRefDirectionTextView = FindViewById<TextView>(Resource.Id.RestartingRefLineRefDirectionTextView);
                    TextView RestartingRefLineNoticeTextView = FindViewById<TextView>(Resource.Id.RestartingRefLineNoticeTextView);
                    RestartingRefLineNameTextView.Text = this.GetString(Resource.String.cant_load_refline_file);
                    RestartingRefLineRefLineTypeTextView.Visibility = ViewStates.Gone;
                    RestartingRefLineRefDirectionTextView.Visibility = ViewStates.Gone;
                    RestartingRefLineNoticeTextView.Visibility = ViewStates.Gone;
                    RestartRefLineChkbox.Checked = false;
                }
                else
                {
                    // The model is built from the converted shape and the stored props whenever
                    // the load succeeds, even if the box is unchecked; only the id below depends
                    // on the checkbox.
                    RestartingRefLineOldModel = new RefLineItem(geoInfoModule, NaviApplication.NaviService.ConnectSession.CurrentUsername, RestartingRefLineDocument.Props.SessionId, RestartingRefLineDocument.PropsDocumentId, (float)RestartingRefLineDocument.Props.GuidanceInterval, false)
                    {
                        RefLineStartIndex = RestartingRefLineDocument.Props.RefLineStartIndex,
                        RefLineEndIndex = RestartingRefLineDocument.Props.RefLineEndIndex,
                        RefLineType = (RefLineItem.RefLineTypeEnum)(int)RestartingRefLineDocument.Props.RefLineType,
                        RefDirection = (float)RestartingRefLineDocument.Props.RefDirection,
                        RefDirectionTrim = (float)RestartingRefLineDocument.Props.RefDirectionTrim,
                        RefPointTrim = RestartingRefLineDocument.Props.RefPointTrim,
                        GuidanceInterval = (float)RestartingRefLineDocument.Props.GuidanceInterval,
                    };
                    NaviApplication.NaviService.RestartingRefLineDocumentId = RestartRefLineChkbox.Checked ? RestartingRefLineDocument.PropsDocumentId : string.Empty;
                }
            }

            // The keys are cleared even after a failed ref line load, because this runs on every
            // path through the method.
            NaviApplication.CampaignController.SetRestartingTaskRecordKey(string.Empty);
            NaviApplication.CampaignController.SetRestartingRefLineKey(string.Empty);

        }

        public void GoBackToHomeActivity()
        {
            // Showing the progress view first means the button can't be pressed again while the
            // activity finishes.
            ChangeStartButtonVisibility(false);
            SetResult(Result.Ok);
            Finish();
        }

        /// <summary>
        /// An empty title is left out. The OK button only dismisses the dialog, and the dialog is
        /// shown on the UI thread so callers on any thread can use this method.
        /// </summary>
        public void ShowAlartDialog(string title, string message)
        {
            AndroidX.AppCompat.App.AlertDialog.Builder dialogBuilder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
            if (title != string.Empty)
            {
                dialogBuilder.SetTitle(title);
            }
            dialogBuilder.SetMessage(message);
            dialogBuilder.SetPositiveButton(global::Android.Resource.String.Ok, (sender, e) => { });
            RunOnUiThread(() =>
            {
                dialogBuilder.Create().Show();
            });
        }

    }
}
