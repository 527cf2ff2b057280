/*
 * Runs the work report screen: a map of work tracks above a bottom sheet with daily, weekly and
 * monthly report views, summary totals, a period selector and a calendar export. Startup waits for
 * two independent events, the map becoming ready and the first day's records loading, and draws
 * only after both, whichever comes last. Every tab or period change goes through SwitchTab, which
 * recomputes FromDate and ToDate and loads matching records from the Firestore cache into
 * FilteredTaskRecordItemDocumentList. It then draws them at once for the daily tab, or shows
 * totals and a button that draws on demand. The report views read data through
 * IWorkReportDataSource and report taps through IWorkReportActionListener, both implemented here.
 */
using System;
using System.Collections;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using Connect.Manager.Client.Model;
using Plugin.InAppBilling;
using System.Collections.Generic;
using System.Linq;
using Aid.AgriBusConnect;
using System.Threading.Tasks;
using static Aid.AgriBusNavi.AgriBusNaviService;
using static Aid.AgriBusNavi.FirestoreService;
using static Aid.AgriBusNavi.WorkReportActivity;
using Google.Android.Material.BottomSheet;
using static Google.Android.Material.Tabs.TabLayout;
using Android.Icu.Util;
using Google.Android.Material.Button;
using Google.Android.Material.Tabs;

namespace Aid.AgriBusNavi
{

    [Activity(Label = "AgriBus-NAVI", Icon = "@mipmap/icon", LaunchMode = Android.Content.PM.LaunchMode.SingleTask, Theme = "@style/Aid.Theme.Home")]
    public partial class WorkReportActivity : AppCompatActivity, IOnMapReadyCallback, GoogleMap.IOnCameraMoveListener, IWorkReportDataSource, IWorkReportActionListener, WorkReportDatePickerDialog.IWorkReportDatePickerDialogListener
    {
        /// <summary>
        /// Log tag used by the calendar code.
        /// </summary>
        private static readonly string TAG = nameof(WorkReportActivity);
        /// <summary>
        /// Request code passed to RequestPermissions for the calendar permissions and checked in
        /// OnActivityResult.
        /// </summary>
        private static readonly int REQUEST_CALENDAR_PERMISSION = 1147;

        // Views

        private Google.Android.Material.Button.MaterialButton DisplayPeriodText { get; set; }
        private Google.Android.Material.Button.MaterialButton DisplayPeriodPrevButton { get; set; }
        private Google.Android.Material.Button.MaterialButton DisplayPeriodNextButton { get; set; }
        private TextView TotalDistanceText { get; set; }
        private TextView TotalWorkedAreaText { get; set; }
        private TextView TotalWorksText { get; set; }
        private TextView WorkTimeText { get; set; }
        private TextView AvgSpeedText { get; set; }
        
        private MapView MapView { get; set; }

        private WorkReportDailyView WorkReportDailyView { get; set; }
        private WorkReportWeeklyView WorkReportWeeklyView { get; set; }
        private WorkReportMonthlyView WorkReportMonthlyView { get; set; }

        private BottomSheetBehavior BottomSheetBehavior { get; set; }
        private GoogleMap GoogleMap { get; set; }

        //Data

        private List<TaskRecordItemDocuments> FilteredTaskRecordItemDocumentList;

        //UI UX
        private Button ShowWorkReportButton { get; set; }
        private View MapCoverView { get; set; }

        /// <summary>
        /// Bit flags, so the two startup steps can finish in either order; JustBegun is only the
        /// starting value.
        /// </summary>
        [Flags]
        private enum StartUpFlags {
            JustBegun = 1,
            LoadGoogleMap = 2,
            LoadInitialData = 4,
        }
        private StartUpFlags StartUpFinished { get; set; } = StartUpFlags.JustBegun;
        /// <summary>
        /// True once both the map flag and the initial data flag are set, regardless of their
        /// order.
        /// </summary>
        private bool HasFinishedStartUp
            => StartUpFinished.HasFlag(StartUpFlags.LoadGoogleMap) &&
            StartUpFinished.HasFlag(StartUpFlags.LoadInitialData);
        /// <summary>
        /// Raised by GetInitialTaskRecordItemDocuments and OnMapReady; each handler unsubscribes
        /// itself, so it runs once.
        /// </summary>
        private event EventHandler<EventArgs> OnFinishedInitialData;
        private event EventHandler<EventArgs> OnGoogleMapReady;

        private AgriBusNaviApplication NaviApplication { get; set; }


        private enum Tabs
        {
            Daily = 0,
            Weekly = 1,
            Monthly = 2,
        }
        private Tabs CurrentTab { get; set; }

        /// <summary>
        /// Start of the displayed period; the previous and next buttons shift it, and
        /// GetPeriodicalTaskRecordItemDocumentsFromDate normalises it per tab.
        /// </summary>
        private DateTime FromDate { get; set; }
        /// <summary>
        /// End of the displayed period, one minute before the midnight that closes it.
        /// </summary>
        private DateTime ToDate { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.workreport_activity);

            NaviApplication = (AgriBusNaviApplication)Application;


            var rootView = FindViewById(Resource.Id.bottomSheetLayout);
            BottomSheetBehavior = BottomSheetBehavior.From(rootView);
            // Peek height of 416 pixels, animated; the sheet can't be hidden.
            BottomSheetBehavior.SetPeekHeight(416, true);
            BottomSheetBehavior.Hideable = false;


            var ToolbarView = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            ToolbarView.SetContentInsetsAbsolute(0, 0);
            SetSupportActionBar(ToolbarView);
            SupportActionBar.SetDisplayShowTitleEnabled(false);
            SupportActionBar.SetDisplayShowHomeEnabled(false);

            CurrentTab = Tabs.Daily;

            DisplayPeriodText = FindViewById<Google.Android.Material.Button.MaterialButton>(Resource.Id.displayPeriodText);
            DisplayPeriodPrevButton = FindViewById<Google.Android.Material.Button.MaterialButton>(Resource.Id.displayPeriodPrevButton);
            DisplayPeriodNextButton = FindViewById<Google.Android.Material.Button.MaterialButton>(Resource.Id.displayPeriodNextButton);
            TotalDistanceText = FindViewById<TextView>(Resource.Id.totalDistanceText);
            TotalWorkedAreaText = FindViewById<TextView>(Resource.Id.totalWorkedAreaText);

            TotalWorksText = FindViewById<TextView>(Resource.Id.totalWorksText);
            WorkTimeText = FindViewById<TextView>(Resource.Id.workTimeText);
            AvgSpeedText = FindViewById<TextView>(Resource.Id.avgSpeedText);

            MapCoverView = FindViewById<View>(Resource.Id.mapCoverView);

            MapView = FindViewById<MapView>(Resource.Id.mapview);
            // MapView needs the activity lifecycle forwarded, starting here; GetMapAsync calls
            // OnMapReady once the map exists.
            MapView.OnCreate(savedInstanceState);
            MapView.GetMapAsync(this);

            WorkReportDailyView = FindViewById<WorkReportDailyView>(Resource.Id.workReportDailyView);
            // Each report view pulls its data from this activity and sends taps back to it.
            WorkReportDailyView.DataSource = this;
            WorkReportDailyView.ActionListsner = this;

            WorkReportWeeklyView = FindViewById<WorkReportWeeklyView>(Resource.Id.workReportWeeklyView);
            WorkReportWeeklyView.DataSource = this;
            WorkReportWeeklyView.ActionListsner = this;

            WorkReportMonthlyView = FindViewById<WorkReportMonthlyView>(Resource.Id.workReportMonthlyView);
            WorkReportMonthlyView.DataSource = this;
            WorkReportMonthlyView.ActionListsner = this;

            MapsInitializer.Initialize(this);

            MapCoverView.Visibility = ViewStates.Invisible;

            ShowWorkReportButton = FindViewById<Button>(Resource.Id.showWorkReportButton);
            ShowWorkReportButton.Visibility = ViewStates.Invisible;
            // Draws the weekly or monthly records that SwitchTab loaded without drawing, then
            // hides the button again.
            ShowWorkReportButton.Click += delegate
            {
                DrawWorkReportItems();
                ShowWorkReportButton.Visibility = ViewStates.Invisible;
            };

            //日付選択
            DisplayPeriodText.Click += delegate
            {

                // The dialog opens on the current FromDate and tab; OnPositiveButtonClicked
                // receives the user's choice.
                var newFragment = new WorkReportDatePickerDialog();
                newFragment.Listener = this;

                var arguments = new Bundle();
                arguments.PutLong(WorkReportDatePickerDialog.KEY_DATE, FromDate.Ticks);
                arguments.PutInt(WorkReportDatePickerDialog.KEY_TAB, (int)CurrentTab);
                newFragment.Arguments = arguments;
                newFragment.Show(SupportFragmentManager, "DatePicker");
            };

            // Moves one period back: a day, a week or a calendar month. SwitchTab then reloads,
            // and for months it snaps FromDate to the first of the month.
            DisplayPeriodPrevButton.Click += delegate
            {
                switch (CurrentTab)
                {
                    case Tabs.Daily:
                        FromDate = FromDate.AddDays(-1);
                        break;
                    case Tabs.Weekly:
                        FromDate = FromDate.AddDays(-7);
                        break;
                    case Tabs.Monthly:
                        FromDate = FromDate.AddMonths(-1);
                        break;
                }
                SwitchTab(CurrentTab);
            };

            // Moves one period forward, in the same way as the previous button.
            DisplayPeriodNextButton.Click += delegate
            {
                switch (CurrentTab)
                {
                    case Tabs.Daily:
                        FromDate = FromDate.AddDays(1);
                        break;
                    case Tabs.Weekly:
                        FromDate = FromDate.AddDays(7);
                        break;
                    case Tabs.Monthly:
                        FromDate = FromDate.AddMonths(1);
                        break;
                }
                SwitchTab(CurrentTab);
            };


            //User info
            //----------
            SetUserInfo();
            //----------

            FindViewById(Resource.Id.shareCalendarButton).Click += (s, e) => ExportToCalendar();

            // Wires the startup events and starts loading the initial records.
            InitialSettings();

            // Basic and Light plans get a warning dialog each time this screen is created.
            var plan = NaviApplication.NaviService.AccountManager.MyPlan;
            switch (plan)
            {
                case AgriBusConnect.PlanEnum.Basic:
                case AgriBusConnect.PlanEnum.Light:
                    ShowStandardPlanDialog();
                    break;
            }


        }

        /// <summary>
        /// Shows only the selected report view, then loads that period's records on a worker
        /// thread. Daily records are drawn right away, while weekly and monthly ones only update
        /// the totals and clear the map, leaving ShowWorkReportButton to draw them.
        /// </summary>
        private void SwitchTab(Tabs tab)
        {
            CurrentTab = tab;

            ColorStateList CheckedColor = ContextCompat.GetColorStateList(this, Resource.Color.agri_navi_dark_blue);
            ColorStateList defaultColor = ContextCompat.GetColorStateList(this, Resource.Color.agri_navi_orange);

            // Stays hidden until a weekly or monthly load finds records.
            ShowWorkReportButton.Visibility = ViewStates.Invisible;

            WorkReportDailyView.Visibility = CurrentTab == Tabs.Daily ? ViewStates.Visible : ViewStates.Gone;
            WorkReportWeeklyView.Visibility = CurrentTab == Tabs.Weekly ? ViewStates.Visible : ViewStates.Gone;
            WorkReportMonthlyView.Visibility = CurrentTab == Tabs.Monthly ? ViewStates.Visible : ViewStates.Gone;

            switch (CurrentTab)
            {
                case Tabs.Daily:
                    WorkReportDailyView.Invalidate();
                    break;
                case Tabs.Weekly:
                    WorkReportWeeklyView.Invalidate();
                    break;
                case Tabs.Monthly:
                    WorkReportMonthlyView.Invalidate();
                    break;
            }


            Task.Run(async () =>
            {
                // This call also overwrites FromDate and ToDate for the tab.
                FilteredTaskRecordItemDocumentList = await GetPeriodicalTaskRecordItemDocumentsFromDate(tab, FromDate);
                // Empty results still continue below, so the totals reset to zeros and the map is
                // cleared.
                if (FilteredTaskRecordItemDocumentList.Count == 0)
                {
                    ShowSnackMessage(GetString(Resource.String.workreport_no_worked_in_period));
                }

                // CurrentTab is read again after the await, so a tab chosen in the meantime
                // decides what is shown.
                switch (CurrentTab)
                {
                    case Tabs.Daily:
                        DrawWorkReportItems();
                        break;
                    case Tabs.Weekly:
                    case Tabs.Monthly:
                        RunOnUiThread(() =>
                        {
                            SetSummuryInfo(FilteredTaskRecordItemDocumentList);
                            RemoveProgressIndicator();
                            ClearTaskRecordLine();
                            if (FilteredTaskRecordItemDocumentList.Count > 0)
                            {
                                ShowWorkReportButton.Visibility = ViewStates.Visible;
                            }
                        });
                        break;
                }
            });


        }
        /// <summary>
        /// Sets FromDate and ToDate as a side effect and asks the Firestore service to load and
        /// cache that range. It then filters the cache by each record's EndDatetime, inclusive at
        /// both ends, and returns null when the cache is null.
        /// </summary>
        private async Task<List<TaskRecordItemDocuments>> GetPeriodicalTaskRecordItemDocumentsFromDate(Tabs tab, DateTime fromDate, bool fromCache = false)
        {
            // Used only by the monthly case.
            var firstDayOfMonth = new DateTime(fromDate.Year, fromDate.Month, 1);
            var lastDayOfMonth = new DateTime(fromDate.Year, fromDate.Month, 1).AddMonths(1).AddDays(-1);

            switch (tab)
            {
                case Tabs.Daily:
                    FromDate = fromDate;
                    // With fromDate at midnight, the day runs to 23:59: one day later minus a
                    // minute.
                    ToDate = fromDate.AddDays(1).AddMinutes(-1);
                    break;
                case Tabs.Weekly:
                    FromDate = fromDate;
                    // Ends one minute before the midnight after the seventh day, so records
                    // ending during that last day stay inside the week.
                    ToDate = fromDate.AddDays(7).AddMinutes(-1);
                    break;
                case Tabs.Monthly:
                    // The monthly case ignores the day, so any date in a 30-day month gives day 1
                    // at 00:00 through day 30 at 23:59.
                    FromDate = firstDayOfMonth;
                    ToDate = lastDayOfMonth.AddDays(1).AddMinutes(-1);
                    break;
            }


            //サービスから取得
            await NaviApplication.NaviService.FirestoreService.LoadAndCachePeriodicalTaskRecordGroup(FromDate, ToDate, "v1", fromCache);

            // Filtering on end time includes a record that started before FromDate but finished
            // inside the range.
            var targetItems = NaviApplication.NaviService.FirestoreService.CachedTaskRecordItemDocuments
                    ?.Where((item) => item.EndDatetime >= FromDate && item.EndDatetime <= ToDate).ToList();

            Android.Util.Log.Debug("____GetPeriodicalTaskRecordItemDocumentsFromDate", targetItems?.Count.ToString() ?? "targetItems is null");

            return targetItems;
        }
        private void InitialSettings()
        {
            // Both handlers are subscribed before the load starts, so the completion event can't
            // be raised before a handler is attached.
            OnFinishedInitialData += AfterFinishedLoadInitialData;
            OnGoogleMapReady += AfterLoadGoogleMap;

            Task.Run(async () =>
            {
                await GetInitialTaskRecordItemDocuments();
            });
        }

        private void AfterFinishedLoadInitialData(object sender, EventArgs e)
        {
            // Unsubscribed first, so a second raise does nothing here.
            OnFinishedInitialData -= AfterFinishedLoadInitialData;

            // Draws only if the map has also reported ready; otherwise AfterLoadGoogleMap draws
            // when it arrives.
            StartUpFinished |= StartUpFlags.LoadInitialData;
            if (HasFinishedStartUp)
            {
                DrawWorkReportItems();
            }
            
        }
        private void AfterLoadGoogleMap(object sender, EventArgs e)
        {
            OnGoogleMapReady -= AfterLoadGoogleMap;

            // Mirror of AfterFinishedLoadInitialData; whichever handler runs second triggers the
            // draw.
            StartUpFinished |= StartUpFlags.LoadGoogleMap;

            if(HasFinishedStartUp)
            {
                DrawWorkReportItems();
            }

        }

        /// <summary>
        /// All three steps run on the UI thread from the same list: totals, camera framing and
        /// track drawing.
        /// </summary>
        private void DrawWorkReportItems()
        {
            RunOnUiThread(() => {
                SetSummuryInfo(FilteredTaskRecordItemDocumentList);
                MoveCameraToTaskRecordsBounding(FilteredTaskRecordItemDocumentList);
                DrawTaskRecordItems(FilteredTaskRecordItemDocumentList);

            });
        }

        /// <summary>
        /// Loads the day of the most recent cached record by start time, or yesterday when the
        /// cache holds none. It then raises OnFinishedInitialData even when no records were found,
        /// so startup can still complete.
        /// </summary>
        private async Task GetInitialTaskRecordItemDocuments()
        {
            FilteredTaskRecordItemDocumentList = new List<TaskRecordItemDocuments>();

            TaskRecordItemDocuments latestWorkedItem = NaviApplication.NaviService.FirestoreService.CachedTaskRecordItemDocuments
                .OrderByDescending((documents) => documents.StartDatetime).FirstOrDefault();
            // Midnight at the start of yesterday.
            DateTime yesterday = new DateTime(DateTime.Today.AddDays(-1).Year, DateTime.Today.AddDays(-1).Month, DateTime.Today.AddDays(-1).Day);
            // The time of day is dropped, so the daily range starts at midnight.
            DateTime fromDate = latestWorkedItem == null ? yesterday : new DateTime(latestWorkedItem.StartDatetime.Year, latestWorkedItem.StartDatetime.Month, latestWorkedItem.StartDatetime.Day);

            //最新の情報がとれなければ、昨日の情報を取ってくる
            FilteredTaskRecordItemDocumentList = await GetPeriodicalTaskRecordItemDocumentsFromDate(Tabs.Daily, fromDate: fromDate);
            if (FilteredTaskRecordItemDocumentList.Count == 0)
            {
                ShowSnackMessage(GetString(Resource.String.workreport_no_worked_in_period));
            }

            OnFinishedInitialData?.Invoke(this, new EventArgs());
        }

        //ユーザー情報
        private ImageView StandardBudge { get; set; }
        private ImageView UserIcon { get; set; }
        private TextView UserNickName { get; set; }



        /// <summary>
        /// MapView requires these lifecycle calls: resume after the base call, and pause, stop and
        /// destroy before it.
        /// </summary>
        protected override void OnResume() {
            base.OnResume();
            MapView.OnResume();
        }

        protected override void OnPause() {
            MapView.OnPause();
            base.OnPause();
        }

        protected override void OnStop() {
            MapView.OnStop();
            base.OnStop();
        }

        public override void OnLowMemory() {			
            MapView.OnLowMemory();
            base.OnLowMemory();
        }

        protected override void OnDestroy() {
            MapView.OnDestroy();
            base.OnDestroy();
        }

        protected override void OnSaveInstanceState(Bundle outState) {
            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Any menu item, including the toolbar home button, closes the screen.
        /// </summary>
        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            Finish();
            return base.OnOptionsItemSelected(item);
        }

        private struct MileageData
        {
            public DateTime Date { get; set; }
            public double Mileage { get; set; }
        }
        private struct WorkedAreaData
        {
            public DateTime Date { get; set; }
            public double WorkedArea { get; set; }
        }



        /// <summary>
        /// Sets satellite imagery with zoom controls and all gestures on. The camera listener makes
        /// OnCameraMove rescale track widths, and raising OnGoogleMapReady completes the map half
        /// of startup.
        /// </summary>
        public void OnMapReady(GoogleMap googleMap) {
            GoogleMap = googleMap;

            GoogleMap.MapType = GoogleMap.MapTypeSatellite;
            GoogleMap.UiSettings.ZoomControlsEnabled = true;
            GoogleMap.UiSettings.SetAllGesturesEnabled(true);
            GoogleMap.UiSettings.MapToolbarEnabled = false;
            GoogleMap.SetOnCameraMoveListener(this);

            OnGoogleMapReady?.Invoke(this, new EventArgs());
        }
        /// <summary>
        /// Uses the icon and nickname cached on HomeActivity when present, and fetches them only
        /// for a signed-in user when missing. The standard badge shows when the plan is unknown or
        /// is neither Basic nor Light.
        /// </summary>
        private void SetUserInfo()
        {
            StandardBudge = FindViewById<ImageView>(Resource.Id.standardBudge);
            UserIcon = FindViewById<ImageView>(Resource.Id.userIcon);

            UserNickName = FindViewById<TextView>(Resource.Id.userNickName);
           
            if (NaviApplication.HomeActivity.UserIconBitmap != null)
            {
                UserIcon.SetImageBitmap(NaviApplication.HomeActivity.UserIconBitmap);
            }

            if (NaviApplication.HomeActivity.NickName != null)
            {
                UserNickName.Text = NaviApplication.HomeActivity.NickName;
            }

            if (NaviApplication.NaviService?.ConnectSession?.IsSignedIn == true)
            {
                // ユーザーアイコン取得
                if (NaviApplication.HomeActivity.UserIconBitmap == null)
                {
                    var icon = NaviApplication.NaviService.AccountManager.UserInfo.Icon;
                    // A common icon needs no download; a custom icon is fetched only when a URL
                    // exists.
                    if (icon != UserInfo.IconEnum.CommonIcon)
                    {
                        if (NaviApplication.NaviService.AccountManager.UserInfo?.IconUrl != null)
                        {
                            SetDownloadIconAsync();
                        }
                    }
                }

                if (NaviApplication.HomeActivity.NickName == null)
                {
                    SetUserTextAsync();
                }

            }
            var plan = NaviApplication.NaviService?.AccountManager?.MyPlan;
            if (plan == null || (plan != PlanEnum.Basic && plan != PlanEnum.Light))
            {
                StandardBudge.Visibility = ViewStates.Visible;
            }

        }


        // 画像ダウンロード
        private void SetDownloadIconAsync()
        {
            //UIスレッドで処理する.
            this.RunOnUiThread(async () =>
            {
                await SetDownloadIconAsync(NaviApplication.NaviService.AccountManager.UserInfo.IconUrl);
            });
        }

        /// <summary>
        /// Starts the download from a worker thread.
        /// </summary>
        private Task SetDownloadIconAsync(string iconUrl)
        {
            return Task.Run(() =>
            {
                SetDownloadIcon(iconUrl);
            });
        }

        private void SetDownloadIcon(string iconUrl)
        {
            //ダウンロード処理
            DownloadTask downloadTask = new DownloadTask();
            downloadTask.Execute(iconUrl);
            // The result is stored on HomeActivity, where SetUserInfo looks first, and the icon
            // view is updated only for a non-null bitmap.
            downloadTask.DownloadDone += (s, e) =>
            {
                //セットされたBitmap画像を取得
                NaviApplication.HomeActivity.UserIconBitmap = downloadTask.Result;

                if (NaviApplication.HomeActivity.UserIconBitmap != null)
                {
                    //UserIconを置き換え
                    UserIcon.SetImageBitmap(NaviApplication.HomeActivity.UserIconBitmap);
                }

            };
        }

        // ユーザー名取得
        private void SetUserTextAsync()
        {
            //UIスレッドで処理する.
            this.RunOnUiThread(async () =>
            {
                // The lookup runs on a worker thread and the await resumes on the UI thread, so
                // the text view can be set here; a null nickname keeps the existing text.
                var userAndTokenInfo = await GetUserAndTokenInfoAsync();
                NaviApplication.HomeActivity.NickName = userAndTokenInfo?.Nickname;
                NaviApplication.HomeActivity.UserEmail = userAndTokenInfo?.Email;
                UserNickName.Text = NaviApplication.HomeActivity.NickName ?? UserNickName.Text;

            });
        }
        private Task<UserAndTokenInfo> GetUserAndTokenInfoAsync()
        {
            return Task.Run(() =>
            {
                return NaviApplication.NaviService.ConnectSession.GetUserAndTokenInfo();
            });
        }

        /// <summary>
        /// Fills the summary panel. The period shows one date for the daily tab and "from ~ to"
        /// otherwise; an empty list shows zeros in the user's unit system.
        /// </summary>
        private void SetSummuryInfo(List<TaskRecordItemDocuments> taskRecordItemDocuments)
        {

            DisplayPeriodText.Text = CurrentTab != Tabs.Daily ? $"{FromDate.ToShortDateString()} ~ {ToDate.ToShortDateString()}" : $"{FromDate.ToShortDateString()}";
            TotalWorksText.Text = taskRecordItemDocuments?.Count().ToString() ?? "";

            if (taskRecordItemDocuments.Count == 0)
            {
                // The Metric setting chooses between metres and miles, and between hectares and
                // acres.
                TotalDistanceText.Text = NaviApplication.NaviService.NaviSettings.BasicSettings.Unit == AgriBusNaviFirestoreSettings.UnitEnum.Metric ? "0m" : "0mi";
                TotalWorkedAreaText.Text = NaviApplication.NaviService.NaviSettings.BasicSettings.Unit == AgriBusNaviFirestoreSettings.UnitEnum.Metric ? "0ha" : "0ac";

                WorkTimeText.Text = "0h 0min";
                AvgSpeedText.Text = "0km/h";
                return;
            }

            // Distance is summed raw and formatted once by the settings, while area is converted
            // per record and then summed.
            double totalDistance = taskRecordItemDocuments.Select((TaskRecordItemDocuments item) => item.Distance).Sum();
            TotalDistanceText.Text = NaviApplication.NaviService.NaviSettings.GetDistanceTextFrom(totalDistance);

            double totalWorkedArea = taskRecordItemDocuments.Select((TaskRecordItemDocuments item) => NaviApplication.NaviService.NaviSettings.GetAreaValueFrom(item.WorkedArea)).Sum();
            TotalWorkedAreaText.Text = $"{totalWorkedArea.ToString("N2")}{NaviApplication.NaviService.NaviSettings.AreaUnitText}";

            // Each record's duration is truncated to whole minutes before summing, so 150 minutes
            // shows as "2h 30min".
            int allMinutes = taskRecordItemDocuments.Select((TaskRecordItemDocuments item) => (int)(item.EndDatetime - (item.StartDatetime)).TotalMinutes).Sum();
            WorkTimeText.Text = $"{allMinutes / 60}h {allMinutes % 60}min";


            // Unweighted mean of per-record speeds, with Distance taken as metres: 10000 m in 1 h
            // and 2000 m in 1 h give 10 and 2 km/h, shown as 6.00km/h.
            double avgSpeed = taskRecordItemDocuments.Select((TaskRecordItemDocuments item) => item.Distance / 1000.0 / (item.EndDatetime - item.StartDatetime).TotalHours).Average();
            AvgSpeedText.Text = $"{avgSpeed.ToString("F2")}km/h";

        }


        /// <summary>
        /// The snackbar is anchored to the support map view and raised to Z 200 to draw above the
        /// map; failures are reported to App Center instead of thrown.
        /// </summary>
        private void ShowSnackMessage(String msg)
        {
            try
            {
                var snackbar = Google.Android.Material.Snackbar.Snackbar.Make(FindViewById(Resource.Id.supportmapview), msg, Google.Android.Material.Snackbar.Snackbar.LengthLong);
                snackbar.View.SetZ(200);
                snackbar.Show();
            }
            catch(Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// The OK button only closes the dialog; showing it is posted to the UI thread.
        /// </summary>
        public void ShowStandardPlanDialog()
        {
            var dialogBuilder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
            dialogBuilder.SetMessage(GetString(Resource.String.basic_plan_warning));
            dialogBuilder.SetPositiveButton(Android.Resource.String.Ok, (sender, e) => { });
            RunOnUiThread(() => dialogBuilder.Create().Show());
        }


        // Calendar連携
        private void ExportToCalendar()
        {
            // Both permissions are needed. If either is missing, both are requested and the export
            // stops; OnActivityResult re-runs it for this request code with an Ok result.
            string[] perms =  {
                Android.Manifest.Permission.ReadCalendar,
                Android.Manifest.Permission.WriteCalendar
            };

            foreach (var targetPerm in perms)
            {
                if (ContextCompat.CheckSelfPermission(this, targetPerm) != Android.Content.PM.Permission.Granted)
                {
                    RequestPermissions(perms, REQUEST_CALENDAR_PERMISSION);
                    return;
                }
            }


            // The column order must match the index constants below; the display name appears
            // twice, at positions 1 and 5.
            string[] CALENDAR_PROJECTION =  {
                    Android.Provider.BaseColumns.Id,                               // 0
                    Android.Provider.CalendarContract.Calendars.InterfaceConsts.CalendarDisplayName,  // 1
                    Android.Provider.CalendarContract.Calendars.InterfaceConsts.AccountName,       // 2
                    Android.Provider.CalendarContract.Calendars.InterfaceConsts.AccountType,            // 3
                    Android.Provider.CalendarContract.Calendars.InterfaceConsts.CalendarColor,       // 4
                    Android.Provider.CalendarContract.Calendars.InterfaceConsts.CalendarDisplayName,
                    Android.Provider.CalendarContract.Calendars.InterfaceConsts.CalendarAccessLevel,
                    Android.Provider.CalendarContract.Calendars.InterfaceConsts.CalendarTimeZone,
                    Android.Provider.CalendarContract.Calendars.InterfaceConsts.Visible,
                    Android.Provider.CalendarContract.Calendars.InterfaceConsts.SyncEvents,
                    Android.Provider.CalendarContract.Calendars.InterfaceConsts.OwnerAccount,
                };

            // Positions into CALENDAR_PROJECTION.
            int CALENDAR_PROJECTION_IDX_ID = 0;                // カレンダーID
            int CALENDAR_PROJECTION_IDX_NAME = 1;              // カレンダー名
            int CALENDAR_PROJECTION_IDX_ACCOUNT_NAME = 2;      // アカウント名
            int CALENDAR_PROJECTION_IDX_ACCOUNT_TYPE = 3;      // アカウント種類
            int CALENDAR_PROJECTION_IDX_CALENDAR_COLOR = 4;
            int CALENDAR_PROJECTION_IDX_CALENDAR_DISPLAY_NAME = 5;
            int CALENDAR_PROJECTION_IDX_CALENDAR_ACCESS_LEVEL = 6;
            int CALENDAR_PROJECTION_IDX_CALENDAR_TIME_ZONE = 7;
            int CALENDAR_PROJECTION_IDX_VISIBLE = 8;
            int CALENDAR_PROJECTION_IDX_SYNC_EVENTS = 9;
            int CALENDAR_PROJECTION_IDX_OWNER_ACCOUNT = 10;
            try
            {

                // The query and cursor walk run on a worker thread; only the snackbar and the
                // dialog go back to the UI thread.
                Task.Run(() =>
                {
                    // 指定したURIが示すカレンダーの情報を取得
                    var uri = Android.Provider.CalendarContract.Calendars.ContentUri;
                    // 500 is CalendarContract's contributor access level, so owner and contributor
                    // calendars pass and lower levels don't.
                    var selection = "calendar_access_level >= 500"; // カレンダーの権限が読み込み専用以上のモノを取得する
                    var cur = ContentResolver.Query(uri, CALENDAR_PROJECTION, selection, null, null);

                    // No matching calendars: tell the user and stop.
                    if(cur.Count == 0)
                    {
                        RunOnUiThread(() =>
                        {
                            ShowSnackMessage(GetString(Resource.String.workreport_share_calender_not_found));
                        });
                        return;
                    }

                    // Maps each display name, made unique, to an (id, time zone) tuple for
                    // SelectCalendar.
                    Hashtable calendars = new  Hashtable();
                    // 取得したカレンダーの情報を１つずつ取り出す
                    while (cur.MoveToNext())
                    {
                        var calendarID = cur.GetLong(CALENDAR_PROJECTION_IDX_ID);      // カレンダーID
                        var displayName = cur.GetString(CALENDAR_PROJECTION_IDX_NAME);      // カレンダー名
                        var accountName = cur.GetString(CALENDAR_PROJECTION_IDX_ACCOUNT_NAME);      // アカウント名
                        var accountType = cur.GetString(CALENDAR_PROJECTION_IDX_ACCOUNT_TYPE);      // アカウント種類
                        var calendarColor = cur.GetInt(CALENDAR_PROJECTION_IDX_CALENDAR_COLOR);   // カレンダーの色
                        var calendarDisplayName = cur.GetString(CALENDAR_PROJECTION_IDX_CALENDAR_DISPLAY_NAME);
                        var calendarAccessLevel = cur.GetInt(CALENDAR_PROJECTION_IDX_CALENDAR_ACCESS_LEVEL);
                        var calendarTimeZone = cur.GetString(CALENDAR_PROJECTION_IDX_CALENDAR_TIME_ZONE);
                        var visible = cur.GetInt(CALENDAR_PROJECTION_IDX_VISIBLE);
                        var syncEvents = cur.GetInt(CALENDAR_PROJECTION_IDX_SYNC_EVENTS);
                        var ownerAccount = cur.GetString(CALENDAR_PROJECTION_IDX_OWNER_ACCOUNT);
                        
                        // The table is keyed by display name; a repeated name gets the calendar id
                        // appended so that each calendar keeps its own entry.
                        var calendarKey = calendars.ContainsKey(displayName) ? $"{displayName} ({calendarID})" : displayName;
                        // Stored as a boxed value tuple; SelectCalendar unboxes it with the same
                        // (long, string) type.
                        calendars[calendarKey] = (calendarID, calendarTimeZone);
                        Android.Util.Log.Debug(
                                WorkReportActivity.TAG,
                                $"id: {calendarID} name:{displayName} accountName:{accountName} accountType:{accountType} calendarColor:{calendarColor} calendarDisplayName:{calendarDisplayName} calendarAccessLevel:{calendarAccessLevel} calendarTimeZone:{calendarTimeZone} visible:{visible} syncEvents:{syncEvents} ownerAccount:{ownerAccount}"
                            );
                    }

                    RunOnUiThread(() =>
                    {
                        SelectCalendar(calendars);
                    });

                });
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error(TAG, ex.ToString());
            }
        }

        /// <summary>
        /// Lists the calendar names in a single-choice dialog. OK with a selection passes that
        /// calendar's id and time zone to PerformCalendarExport; OK without one does nothing.
        /// </summary>
        private void SelectCalendar(Hashtable calendars)
        {
            var names = calendars.Keys;
            
            // The keys are copied once, so the index the dialog returns maps back to the same key
            // whatever order the Hashtable yields.
            var namesArray = new string[names.Count];
            names.CopyTo(namesArray, 0);

            // Stays -1 until the user picks an item; both button handlers capture it.
            var which = -1;


            new AndroidX.AppCompat.App.AlertDialog.Builder(this)
                .SetTitle(Resource.String.workreport_share_calender_select_title)
                .SetSingleChoiceItems(namesArray, -1, (sender, e) => which = e.Which)
                .SetPositiveButton(Android.Resource.String.Ok, (sender, e) => 
                {
                    if (which < 0) { return; }
                    var targetName = namesArray[which];
                    var calendarInfo = ((long, string))calendars[targetName];
                    var calendarId = calendarInfo.Item1;
                    var timeZone = calendarInfo.Item2;

                    Android.Util.Log.Debug(TAG, $"{targetName} is {calendarId}, {timeZone}");
                    PerformCalendarExport(calendarId, timeZone);
                    

                })
                .SetNegativeButton(Android.Resource.String.Cancel, (sender, e) => { })
                .Show();
        }

        /// <summary>
        /// Works on a worker thread over the shown period. It returns early when no records are
        /// loaded, reads the last line of each event description in the chosen calendar that starts
        /// between FromDate and ToDate, then shows the success message.
        /// </summary>
        private void PerformCalendarExport(long calendarId, string timeZone)
        {

            Task.Run(() =>
            {
                var cr = ContentResolver;

                var calendar = Android.Icu.Util.Calendar.Instance;

                if (FilteredTaskRecordItemDocumentList.Count == 0)
                {
                    return;
                }
                // ICU Calendar months are zero-based, hence Month - 1; the fields are read in the
                // Calendar instance's default time zone.
                calendar.Set(FromDate.Year, FromDate.Month - 1, FromDate.Day, FromDate.Hour, FromDate.Minute);
                var startMillis = calendar.TimeInMillis;

                calendar.Set(ToDate.Year, ToDate.Month - 1, ToDate.Day, ToDate.Hour, ToDate.Minute);
                var endMillis = calendar.TimeInMillis;
                

                
                var projection = new string[] { "description" };

                var uri = Android.Provider.CalendarContract.Events.ContentUri;
                // Selects events in the chosen calendar whose start lies between the two
                // millisecond values, inclusive.
                var selection = $"({"calendar_id"} = {calendarId}) AND ({"dtstart"} BETWEEN {startMillis} AND {endMillis})";

                var cur = cr.Query(uri, projection, selection, null, null);


                var descriptions = new List<string>();
                while (cur.MoveToNext())
                {
                    // A null description becomes an empty array and is skipped.
                    var descriptionLines = cur.GetString(0)?.Split("\n") ?? Array.Empty<string>();

                    if (descriptionLines.Length == 0) { continue; }
                    //末尾に記載があるなら取得
                    descriptions.Add(descriptionLines[descriptionLines.Length - 1]);
                }

                // Reached only after the cursor has been fully read.
                RunOnUiThread(() => ShowSnackMessage(GetString(Resource.String.workreport_share_calender_succeeded)));
            });
        }


        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == REQUEST_CALENDAR_PERMISSION && resultCode == Android.App.Result.Ok)
            {
                ExportToCalendar();
            }
        }



        /// <summary>
        /// Frames and draws only the tapped record, then collapses the sheet so the map is visible.
        /// </summary>
        public void OnTapTaskRecordItem(TaskRecordItemDocuments taskRecordItem)
        {
            var targetItems = new List<TaskRecordItemDocuments>();
            targetItems.Add(taskRecordItem);
            MoveCameraToTaskRecordsBounding(targetItems);
            DrawTaskRecordItems(targetItems, false, targetItems);

            BottomSheetBehavior.State = BottomSheetBehavior.StateCollapsed;
        }

        /// <summary>
        /// Same as OnTapTaskRecordItem, for a group of records.
        /// </summary>
        public void OnTapTaskRecordItems(List<TaskRecordItemDocuments> taskRecordItems)
        {
            MoveCameraToTaskRecordsBounding(taskRecordItems);
            DrawTaskRecordItems(taskRecordItems, false, taskRecordItems);

            BottomSheetBehavior.State = BottomSheetBehavior.StateCollapsed;
        }

        /// <summary>
        /// Returns the field name for a key, or null when the key is null or no item is found.
        /// </summary>
        public string FieldName(string fieldKey)
        {
            return fieldKey == null ? null : ((GeoInfoItem)AgriBusNaviService.Instance.StorageManager.FieldItemHandler.List.GetItem(fieldKey))?.Name;
        }

        /// <summary>
        /// The report views use FromDate as their current date.
        /// </summary>
        DateTime IWorkReportDataSource.CurrentDate => FromDate;
        /// <summary>
        /// Takes the tab and dates from the dialog; SwitchTab then recomputes ToDate from FromDate
        /// and the tab, so the dialog's end date is replaced.
        /// </summary>
        public void OnPositiveButtonClicked(WorkReportDatePickerDialog dialog)
        {
            CurrentTab = (Tabs)dialog.Tab();
            FromDate = dialog.FromDate();
            ToDate = dialog.ToDate();

            SwitchTab(CurrentTab);

        }

        public void OnNegativeButtonClicked(WorkReportDatePickerDialog dialog)
        {

        }

        /// <summary>
        /// The report views read the same list the map draws from.
        /// </summary>
        List<TaskRecordItemDocuments> IWorkReportDataSource.TaskRecordItemDocuments => FilteredTaskRecordItemDocumentList;
    }
}
