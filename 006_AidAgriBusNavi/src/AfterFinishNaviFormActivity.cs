/*
 * Shows the outcome of a finished guidance run: the task record and reference lines created since
 * guidance started are loaded, drawn on a map and summed up as distance, worked area, overlapped
 * area and ref line count. The user can also choose whether the task record and the ref line
 * alignment resume next time, and can change the record's operation type. OnCreate wires the views
 * and starts ReloadItems. ReloadItems loads data on a pool thread under a static semaphore, then
 * draws the map, enables the checkboxes and fills the summary on the UI thread. BatchCommitEnded
 * reloads the first time it fires; after that it only shows a reload button. The close button,
 * back and the home item store the resume choices through SaveSuspendStatus and then finish with
 * Result.Ok.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Google.Android.Material.CheckBox;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;

using AppModel = Connect.Navi.Client.Model;

using Aid.AgriBusConnect;
using Connect.Navi.Client.Model;
using Aid.GeoInfo;
using Android.Graphics;

namespace Aid.AgriBusNavi
{
    [Activity(Label = "AgriBus-NAVI", Icon = "@mipmap/icon", LaunchMode = LaunchMode.SingleTask, Theme = "@style/Aid.Theme.Home", HardwareAccelerated = true, ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden)]
    public class AfterFinishNaviFormActivity : AppCompatActivity
    {
        /// <summary>
        /// Set by GetPeriodicalTaskRecordsFromDate to the first cached task record that lies wholly
        /// between guidance start and now. While it is null, the map stays hidden, the resume-task
        /// checkbox is disabled and the summary is not filled.
        /// </summary>
        FirestoreService.TaskRecordItemDocuments TaskRecordItemDocument;
        /// <summary>
        /// Reference lines updated since guidance start, replaced on every reload; null until the
        /// first load has run.
        /// </summary>
        List<FirestoreService.RefLineItemDocuments> RefLineItemDocumentList;

        /// <summary>
        /// Static, so all instances of this activity share its single slot; it keeps the loads of
        /// overlapping ReloadItems calls (button, batch-commit event) from running at once.
        /// </summary>
        static SemaphoreSlim TokenSemaphoreSlim = new SemaphoreSlim(1, 1);


        #region プロパティ
        private AgriBusNaviApplication NaviApplication
        {
            get;
            set;
        }
        public MaterialCheckBox SuspendTaskRecord
        {
            get;
            set;
        }
        public MaterialCheckBox SuspendRefLine
        {
            get;
            set;
        }
        public View SuspendTaskRecordText
        {
            get;
            set;
        }
        public View SuspendRefLineText
        {
            get;
            set;
        }
        public Button OperationChangeBtn
        {
            get;
            set;
        }
        private Button ReloadBtn
        {
            get;
            set;
        }
        private Android.Gms.Maps.MapView MapView
        {
            get;
            set;
        }
        private GoogleMapController GoogleMapController
        {
            get;
            set;
        }
        private LatLngBounds TaskRecordItemsBounds
        {
            get;
            set;
        }
        /// <summary>
        /// CrownShift is the value the plowing menu item sets, shown with the generic
        /// ChangeOperation label; RetrieveInfo overwrites it from the saved bundle.
        /// </summary>
        private AppModel.RemoteTaskRecordItem.OperationTypeEnum OperationType
        {
            get;
            set;
        } = AppModel.RemoteTaskRecordItem.OperationTypeEnum.CrownShift;

        #endregion プロパティ


        #region O/Rイベントハンドラ
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.after_finish_navi_form);


            // connect session
            this.NaviApplication = AgriBusNaviApplication.Instance;
            // The application keeps a reference to this screen; OnDestroy sets it back to null.
            this.NaviApplication.AfterFinishNaviFormActivity = this;
            // Subscribes only when the whole chain exists, and OnDestroy repeats the same check
            // before unsubscribing.
            if (this.NaviApplication.NaviService?.StorageManager?.TaskRecordItemHandler != null)
            {
                this.NaviApplication.NaviService.StorageManager.TaskRecordItemHandler.BatchCommitEnded += OnBatchCommitEnded;
            }


            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            if (toolbar != null)
            {
                toolbar.SetContentInsetsAbsolute(0, 0);
            }
            if (toolbar != null)
            {
                toolbar.SetPadding(0, 0, 24, 0);
            }
            SetSupportActionBar(toolbar);

            SupportActionBar?.SetDisplayShowTitleEnabled(false);
            SupportActionBar?.SetDisplayShowHomeEnabled(false);


            this.MapView = FindViewById<Android.Gms.Maps.MapView>(Resource.Id.mapView);
            if (this.MapView != null)
            {
                // Stays hidden until ShowTaskRecordAndRefLineOnMapView has a task record to draw.
                this.MapView.Visibility = ViewStates.Invisible;
            }

            // The controller's MapView receives the lifecycle calls forwarded from OnResume,
            // OnPause, OnStop, OnDestroy and OnLowMemory.
            this.GoogleMapController = new GoogleMapController(this, savedInstanceState, this.MapView);
            this.GoogleMapController.MapReady += OnMapReady;
            this.GoogleMapController.MapFinish += OnMapFinish;

            this.OperationChangeBtn = FindViewById<Button>(Resource.Id.OperationChange);
            OperationChangeBtn.Click += (sender, e) =>
            {
                MakePopUpMenu(OperationChangeBtn);
            };

            this.SuspendTaskRecordText = FindViewById(Resource.Id.suspend_work);
            // Tapping the label toggles its checkbox. SuspendTaskRecord is assigned a few lines
            // below, but the handler only runs on a click after OnCreate has returned, so the
            // field is set by then.
            this.SuspendTaskRecordText.Click += (sender, e) =>
            {
                this.SuspendTaskRecord.Checked = !this.SuspendTaskRecord.Checked;
            };

            this.SuspendRefLineText = FindViewById(Resource.Id.continue_reposition);
            this.SuspendRefLineText.Click += (sender, e) =>
            {
                this.SuspendRefLine.Checked = !this.SuspendRefLine.Checked;
            };

            // 現在作業を終了し、同条件の作業を再び開始する
            this.SuspendTaskRecord = FindViewById<MaterialCheckBox>(Resource.Id.suspendTaskRecord);
            // 誘導参照線の位置合わせを行う
            this.SuspendRefLine = FindViewById<MaterialCheckBox>(Resource.Id.suspendRefLine);

            // 閉じる
            FindViewById(Resource.Id.positive_button).Click += (sender, e) =>
            {
                // The resume choices are stored before Finish so they reach NaviService and
                // CampaignController before this screen goes away.
                this.SaveSuspendStatus();
                this.GoBackToHomeActivity();
            };


            // ReloadBtn is looked up just after this call. The reload's UI step is posted to the
            // UI thread, which is busy in OnCreate until it returns, so ReloadBtn is set before
            // that step uses it.
            this.ReloadItems();
            this.ReloadBtn = FindViewById<Button>(Resource.Id.reloadButton);
            this.ReloadBtn.Click += (sender, e) =>
            {
                this.ReloadItems();
            };

            // 画面復元
            RetrieveInfo(savedInstanceState);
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

            // The Maps MapView needs each lifecycle call forwarded to it to work correctly.
            this.GoogleMapController?.MapView.OnResume();
        }
        protected override void OnPause()
        {
            this.GoogleMapController?.MapView.OnPause();

            base.OnPause();
        }
        protected override void OnStop()
        {
            this.GoogleMapController?.MapView.OnStop();

            base.OnStop();
        }
        protected override void OnDestroy()
        {
            // The handler chain may have been null when OnCreate ran, so it is checked first.
            var taskRecordItemHandler = this.NaviApplication?.NaviService?.StorageManager?.TaskRecordItemHandler;
            if (taskRecordItemHandler != null)
            {
                taskRecordItemHandler.BatchCommitEnded -= OnBatchCommitEnded;
            }

            // Detaches the map handlers so the controller and map hold no callbacks into the
            // destroyed activity.
            if (this.GoogleMapController != null)
            {
                this.GoogleMapController.MapReady -= OnMapReady;
                this.GoogleMapController.MapFinish -= OnMapFinish;

                if (this.GoogleMapController.GoogleMap != null)
                {
                    this.GoogleMapController.GoogleMap.CameraIdle -= CameraIdle;
                }
            }

            this.GoogleMapController?.MapView.OnDestroy();

            // Cleared after the unsubscriptions above so the application no longer points at the
            // destroyed screen.
            NaviApplication.AfterFinishNaviFormActivity = null;
            base.OnDestroy();
        }
        /// <summary>
        /// 108 is the request code StartWorkReportActivity uses. Whatever result the work report
        /// returns, this screen closes with Result.Ok and does not call SaveSuspendStatus.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // start workreport
            if (requestCode == 108)
            {
                this.GoBackToHomeActivity();
            }
        }
        public override void OnLowMemory()
        {
            this.GoogleMapController?.MapView.OnLowMemory();

            base.OnLowMemory();
        }
        protected override void OnSaveInstanceState(Bundle outState)
        {
            this.PreservateInfo(outState);
            base.OnSaveInstanceState(outState);
        }

        public override void OnBackPressed()
        {
            // Stores the resume choices before closing, as the close button does.
            SaveSuspendStatus();
            GoBackToHomeActivity();

            base.OnBackPressed();
        }
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            base.OnCreateOptionsMenu(menu);

            return true;
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The home item stores the choices and closes the same way as the close button.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                this.SaveSuspendStatus();
                this.GoBackToHomeActivity();
            }
            return base.OnOptionsItemSelected(item);
        }
        #endregion O/Rイベントハンドラ


        #region 自作関数    
        private void OnMapReady(object sender, EventArgs e)
        {
            // Subscribed here and not in OnCreate because the controller's GoogleMap is only used
            // after MapReady has fired.
            this.GoogleMapController.GoogleMap.CameraIdle += CameraIdle;

            // WithComplete直後、WorkReport Serviceから各々のLocationItemListをチェックできるまでの遅延処理
            this.RunOnUiThread(() =>
            {
                // The bounds exist only if a reload has already found a task record; otherwise the
                // camera stays where it is until a later call moves it.
                if (this.TaskRecordItemsBounds != null)
                {
                    this.GoogleMapController.MoveCameraToBoundingBox(this.TaskRecordItemsBounds);
                }
            });
        }
        private void OnMapFinish(object sender, EventArgs e) { }
        /// <summary>
        /// Every time the camera stops moving, the task record and ref lines are fetched and
        /// redrawn.
        /// </summary>
        private void CameraIdle(object sender, EventArgs e)
        {
            this.RunOnUiThread(() =>
            {
                ShowTaskRecordAndRefLineOnMapView();
            });
        }

        /// <summary>
        /// The first batch commit reloads on its own. Later commits only reveal the reload button
        /// and leave reloading to the user.
        /// </summary>
        private bool Reloaded
        {
            get;
            set;
        } = false;
        private void OnBatchCommitEnded(object sender, EventArgs e)
        {
            if (Reloaded == false)
            {
                ReloadItems();
                Reloaded = true;
            }
            else
            {
                ReloadBtn.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Planにより、CheckBoxの有効/無効/非表示を設定する
        /// </summary>
        private void SetCheckBoxAvailability()
        {
            // ZERO plans disable both checkboxes and their labels and show the plan error. SIGMA
            // and OMEGA plans, trial or not, enable each pair only when its data exists and hide
            // the error. Any other plan value leaves the controls as they are.
            var PlanErrorText = FindViewById<TextView>(Resource.Id.plan_error);

            switch (this.NaviApplication.NaviService.AccountManager.MyPlan)
            {
                case PlanEnum.ZERO:
                case PlanEnum.ZERO_TRIAL:
                    this.SuspendTaskRecord.Enabled = false;
                    this.SuspendTaskRecordText.Enabled = false;
                    this.SuspendRefLine.Enabled = false;
                    this.SuspendRefLineText.Enabled = false;
                    PlanErrorText.Visibility = ViewStates.Visible;
                    return;
                case PlanEnum.SIGMA:
                case PlanEnum.SIGMA_TRIAL:
                case PlanEnum.OMEGA:
                case PlanEnum.OMEGA_TRIAL:
                    this.SuspendTaskRecord.Enabled = this.TaskRecordItemDocument != null;
                    this.SuspendTaskRecordText.Enabled = this.TaskRecordItemDocument != null;
                    this.SuspendRefLine.Enabled = this.NaviApplication.NaviService.CurrentRefLine != null;
                    this.SuspendRefLineText.Enabled = this.NaviApplication.NaviService.CurrentRefLine != null;
                    PlanErrorText.Visibility = ViewStates.Gone;
                    break;
            }
        }

        public void ReloadItems()
        {
            // The loads run on a pool thread. The semaphore makes a second reload wait until the
            // first has finished loading.
            Task.Run(async () =>
            {
                await TokenSemaphoreSlim.WaitAsync();
                try
                {
                    // Ref lines come from documents already in the cache; only the task records
                    // are loaded from Firestore here.
                    GetPeriodicalRefLineFromDate();
                    await GetPeriodicalTaskRecordsFromDate();
                }
                finally
                {
                    // Released even if either load throws, so later reloads do not wait forever.
                    TokenSemaphoreSlim?.Release();
                }
                // The UI step runs after the semaphore is released. The summary is filled and the
                // reload button hidden only when a task record was found; otherwise the button
                // keeps its current visibility.
                RunOnUiThread(() =>
                {
                    ShowTaskRecordAndRefLineOnMapView();
                    SetCheckBoxAvailability();
                    if (TaskRecordItemDocument != null)
                    {
                        SetSummuryInfo();
                        ReloadBtn.Visibility = ViewStates.Gone;
                    }
                });
            });
        }
        private void SaveSuspendStatus()
        {
            // The document id goes both to NaviService and to CampaignController, which receives
            // an empty string when the id is null.
            if (this.SuspendTaskRecord.Checked && this.TaskRecordItemDocument != null)
            {
                var TaskRecord = this.TaskRecordItemDocument;
                this.NaviApplication.NaviService.RestartingTaskGroupDocumentId = TaskRecord?.PropsDocumentId;
                this.NaviApplication.CampaignController.SetRestartingTaskRecordKey(TaskRecord?.PropsDocumentId ?? string.Empty);
            }
            // 位置合わせ再開の処理を記録
            if (this.SuspendRefLine.Checked && this.RefLineItemDocumentList.Count > 0)
            {
                // CreatedAt で最も新しいRefLineBasePropsDocumentを取得
                var refLine = this.RefLineItemDocumentList.OrderByDescending(item => item.Props.CreatedAt).FirstOrDefault();

                this.NaviApplication.NaviService.RestartingRefLineDocumentId = refLine?.PropsDocumentId;
                this.NaviApplication.CampaignController.SetRestartingRefLineKey(refLine?.PropsDocumentId ?? string.Empty);
            }
        }
        public void StartWorkReportActivity()
        {
            // work report画面
            var intent = new Intent(this, typeof(WorkReportActivity));
            // The request code must match the 108 checked in OnActivityResult.
            StartActivityForResult(intent, 108);
        }
        private void GoBackToHomeActivity()
        {
            this.SetResult(Result.Ok);
            this.Finish();
        }

        /// <summary>
        /// WorkReportを更新する
        /// </summary>
        private void SetSummuryInfo()
        {
            var WorkedKmTitle = FindViewById<TextView>(Resource.Id.WorkedKmTitle);
            // continue_reposition is also the label that toggles SuspendRefLine. With 2 or more
            // ref lines its text becomes RLLabel followed by Plural; with 0 or 1 the layout text
            // stays.
            var RefLineCount = FindViewById<TextView>(Resource.Id.continue_reposition);
            var RefLineCountNum = FindViewById<TextView>(Resource.Id.RefLineCountNum);
            var WorkedKm = FindViewById<TextView>(Resource.Id.WorkedKm);
            var WorkedArea = FindViewById<TextView>(Resource.Id.WorkedAreaNum);
            var OverrapedArea = FindViewById<TextView>(Resource.Id.OverrapedAreaNum);

            RefLineCountNum.Text = this.RefLineItemDocumentList.Count.ToString();
            if (this.RefLineItemDocumentList.Count > 1)
            {
                RefLineCount.Text = GetString(Resource.String.RLLabel) + GetString(Resource.String.Plural);
            };

            WorkedKmTitle.Text = GetString(Resource.String.WorkReportTitle_Work);
            if (this.TaskRecordItemDocument == null)
            {
                // With no task record, zeros are shown in the unit from the settings: "0m" and
                // "0ha" for Metric, otherwise "0mi" and "0ac".
                WorkedKm.Text = this.NaviApplication.NaviService.NaviSettings.BasicSettings.Unit == AgriBusNaviFirestoreSettings.UnitEnum.Metric ? "0m" : "0mi";
                WorkedArea.Text = this.NaviApplication.NaviService.NaviSettings.BasicSettings.Unit == AgriBusNaviFirestoreSettings.UnitEnum.Metric ? "0ha" : "0ac";
                OverrapedArea.Text = this.NaviApplication.NaviService.NaviSettings.BasicSettings.Unit == AgriBusNaviFirestoreSettings.UnitEnum.Metric ? "0ha" : "0ac";
            }
            else
            {
                // WorkedKm
                var distanceMetre = this.TaskRecordItemDocument.Distance;
                // The distance in metres is converted and formatted to text by the navigation
                // settings.
                WorkedKm.Text = this.NaviApplication.NaviService.NaviSettings.GetDistanceTextFrom(distanceMetre);

                // WorkedArea
                var workedAreaM2 = this.TaskRecordItemDocument.WorkedArea;
                var workedAreaNum = this.NaviApplication.NaviService.NaviSettings.GetAreaValueFrom(workedAreaM2);
                // The area is stored in square metres and converted to the unit from the settings.
                // "N2" keeps two decimals with group separators in the current culture, e.g.
                // 12345.678 gives "12,345.68" in English.
                WorkedArea.Text = workedAreaNum.ToString("N2") + this.NaviApplication.NaviService.NaviSettings.AreaUnitText;

                // OverrapedArea
                var overrappedAreaM2 = this.TaskRecordItemDocument.OverlappedArea;
                var overrappedAreaNum = this.NaviApplication.NaviService.NaviSettings.GetAreaValueFrom(overrappedAreaM2);
                OverrapedArea.Text = overrappedAreaNum.ToString("N2") + this.NaviApplication.NaviService.NaviSettings.AreaUnitText;
            }

            // Showing the operation-change button also depends on the network and sign-in state.
            this.SetBtnVisibility();
        }

        private void SetBtnVisibility()
        {
            if (this.OperationChangeBtn != null)
            {
                // The button shows only when online and signed in, because changing the operation
                // writes to Firestore.
                if (this.NaviApplication.NaviService.ConnectSession.NetworkStatus == NetworkStatusEnum.Online && this.NaviApplication.NaviService.ConnectSession.IsSignedIn == true)
                {
                    this.OperationChangeBtn.Visibility = ViewStates.Visible;
                }
                else
                {
                    this.OperationChangeBtn.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// アラートダイアログの表示
        /// </summary>
        /// <param name="title">ダイアログタイトル</param>
        /// <param name="message">メッセージ</param>
        public void ShowAlartDialog(string title, string message)
        {
            var dialogBuilder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
            // A title equal to string.Empty leaves the dialog without a title.
            if (title != string.Empty)
            {
                dialogBuilder.SetTitle(title);
            }
            dialogBuilder.SetMessage(message);
            dialogBuilder.SetPositiveButton(global::Android.Resource.String.Ok, (sender, e) =>
            {

            });

            // The builder is made on the calling thread, but Show runs on the UI thread, so a
            // background thread may call this method.
            this.RunOnUiThread(() =>
            {
                dialogBuilder.Create().Show();
            });
        }

        private async Task GetPeriodicalTaskRecordsFromDate()
        {
            // The window runs from the start of guidance to now, in local time.
            var fromDate = this.NaviApplication.NaviService.GuidanceStartedTime;
            var toDate = DateTime.Now;
            await this.NaviApplication.NaviService.FirestoreService.LoadAndCachePeriodicalTaskRecordGroup(fromDate, toDate, "v1", true);

            // Takes the first cached record whose start and end both fall inside the window. For
            // example, with guidance at 9:00 and now 11:00, a 9:05–10:40 record matches and an
            // 8:50–10:00 record does not.
            this.TaskRecordItemDocument = this.NaviApplication.NaviService.FirestoreService.CachedTaskRecordItemDocuments.Where(documents => documents.StartDatetime >= fromDate).Where(documents => documents.EndDatetime <= toDate).FirstOrDefault();
        }

        private void GetPeriodicalRefLineFromDate()
        {
            var fromDate = this.NaviApplication.NaviService.GuidanceStartedTime;
            var toDate = DateTime.Now;

            // Only a lower bound on UpdatedAt is applied; ref lines updated later than toDate
            // still pass.
            this.RefLineItemDocumentList = this.NaviApplication.NaviService.FirestoreService.CachedRefLineItemDocuments.Where(documents => documents.Props.UpdatedAt >= fromDate).ToList();
        }

        private async void ShowTaskRecordAndRefLineOnMapView()
        {
            if (this.TaskRecordItemDocument != null)
            {
                // The map bounds come from the record's minimum and maximum UTM points, converted
                // to latitude/longitude and used as the south-west and north-east corners.
                this.MapView.Visibility = ViewStates.Visible;

                LatLngBounds.Builder builder;
                builder = new LatLngBounds.Builder();
                var utmSouthWest = this.TaskRecordItemDocument.ShapeMinUtmPoint.ToLatLonPoint();
                var utmNorthEast = this.TaskRecordItemDocument.ShapeMaxUtmPoint.ToLatLonPoint();
                builder.Include(new LatLng(utmSouthWest.Lat, utmSouthWest.Lon));
                builder.Include(new LatLng(utmNorthEast.Lat, utmNorthEast.Lon));
                this.TaskRecordItemsBounds = builder.Build();

                // GeoPointsのリクエストスタック
                Task.Run(async () =>
                {
                    var geoPointListList = await this.TaskRecordItemDocument.GeoPoints();

                    this.RunOnUiThread(new Action(() =>
                    {
                        // Only the task records are cleared here; the ref lines are cleared where
                        // they are drawn.
                        GoogleMapController?.ClearAllTaskRecord();

                        foreach (var geoPointList in geoPointListList)
                        {
                            GoogleMapController?.DrawTaskRecordItemByGeoPoints(geoPointList);
                        }
                    }));
                });
            }

            // All ref lines are cleared and then redrawn in list order, each one's points awaited
            // before the next is drawn.
            GoogleMapController?.ClearAllRefLine();
            if (this.RefLineItemDocumentList?.Count > 0)
            {
                foreach (var refline in this.RefLineItemDocumentList)
                {
                    var geoPoints = await refline.GeoPoints();
                    GoogleMapController?.DrawRefLineItemByGeoPoints(refline.Props, geoPoints);
                }
            }
        }

        private void MakePopUpMenu(View anchor)
        {
            AndroidX.AppCompat.Widget.PopupMenu popup = new AndroidX.AppCompat.Widget.PopupMenu(this, anchor);
            popup.MenuInflater.Inflate(Resource.Menu.change_workspeed_menu, popup.Menu);
            popup.MenuItemClick += async (sender, e) =>
            {

                // An unknown item id leaves OperationType unchanged and shows the ChangeOperation
                // label.
                string Operation = this.GetString(Resource.String.ChangeOperation);

                switch (e.Item.ItemId)
                {
                    case Resource.Id.operation_plowing:
                        this.OperationType = AppModel.RemoteTaskRecordItem.OperationTypeEnum.CrownShift;
                        Operation = this.GetString(Resource.String.ChangeOperation);
                        break;
                    case Resource.Id.operation_seeding:
                        this.OperationType = AppModel.RemoteTaskRecordItem.OperationTypeEnum.Seeding;
                        Operation = this.GetString(Resource.String.OperationSeeding);
                        break;
                    case Resource.Id.operation_chemical:
                        this.OperationType = AppModel.RemoteTaskRecordItem.OperationTypeEnum.SprayChemicals;
                        Operation = this.GetString(Resource.String.OperationSprayChemicals);
                        break;
                    case Resource.Id.operation_harvesting:
                        this.OperationType = AppModel.RemoteTaskRecordItem.OperationTypeEnum.Harvest;
                        Operation = this.GetString(Resource.String.OperationHarvest);
                        break;
                    case Resource.Id.operation_fertilizer:
                        this.OperationType = AppModel.RemoteTaskRecordItem.OperationTypeEnum.Fertilize;
                        Operation = this.GetString(Resource.String.OperationFertilize);
                        break;
                    case Resource.Id.operation_irrigation:
                        this.OperationType = AppModel.RemoteTaskRecordItem.OperationTypeEnum.Irrigation;
                        Operation = this.GetString(Resource.String.OperationIrrigation);
                        break;
                    case Resource.Id.operation_other:
                        this.OperationType = AppModel.RemoteTaskRecordItem.OperationTypeEnum.Other;
                        Operation = this.GetString(Resource.String.OperationOther);
                        break;
                    default:
                        break;
                }

                FindViewById<TextView>(Resource.Id.operation).Text = Operation;
                // Reloads the task record for the current window before writing, so the update
                // goes to the latest matching record.
                await GetPeriodicalTaskRecordsFromDate();
                this.UpdateOperationType(OperationType);
            };
            popup.Show();
        }
        private void UpdateOperationType(AppModel.RemoteTaskRecordItem.OperationTypeEnum operationType)
        {
            // Only props whose type differs are written, so choosing the type already stored
            // writes nothing. Each write sets operation_type as an int together with updated_at
            // set to now.
            if (this.TaskRecordItemDocument != null)
            {
                this.TaskRecordItemDocument.PropsList.ForEach(props =>
                {
                    if (props.OperationType != operationType)
                    {
                        var doc = props.GetDocumentReference("v1");
                        var newValue = new Dictionary<string, Java.Lang.Object>
                        {
                            { "operation_type", (int)operationType },
                            { "updated_at", FirestoreUtility.GetJavaDate(DateTime.Now) },
                        };
                        this.NaviApplication.NaviService.FirestoreService.UpdateDocument(doc, newValue, true);
                    }
                });
            }
        }

        /// <summary>
        /// OperationTypeを保存する
        /// </summary>
        /// <param name="outState">アプリ状態オブジェクト</param>
        private void PreservateInfo(Bundle outState)
        {
            // Stored as an int under "operationtype", the key RetrieveInfo reads.
            outState.PutInt("operationtype", (int)this.OperationType);
        }

        /// <summary>
        /// アプリ状態を復活させる
        /// </summary>
        /// <param name="savedInstanceState">アプリ状態オブジェクト</param>
        private void RetrieveInfo(Bundle savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                // 種別の取得
                this.OperationType = (AppModel.RemoteTaskRecordItem.OperationTypeEnum)System.Enum.ToObject(typeof(AppModel.RemoteTaskRecordItem.OperationTypeEnum), savedInstanceState.GetInt("operationtype"));

                string OptString = string.Empty;
                switch (this.OperationType)
                {
                    case AppModel.RemoteTaskRecordItem.OperationTypeEnum.CrownShift:
                        OptString = this.GetString(Resource.String.ChangeOperation);
                        break;
                    case AppModel.RemoteTaskRecordItem.OperationTypeEnum.Seeding:
                        OptString = this.GetString(Resource.String.OperationSeeding);
                        break;
                    case AppModel.RemoteTaskRecordItem.OperationTypeEnum.SprayChemicals:
                        OptString = this.GetString(Resource.String.OperationSprayChemicals);
                        break;
                    case AppModel.RemoteTaskRecordItem.OperationTypeEnum.Harvest:
                        OptString = this.GetString(Resource.String.OperationHarvest);
                        break;
                    case AppModel.RemoteTaskRecordItem.OperationTypeEnum.Fertilize:
                        OptString = this.GetString(Resource.String.OperationFertilize);
                        break;
                    case AppModel.RemoteTaskRecordItem.OperationTypeEnum.Irrigation:
                        OptString = this.GetString(Resource.String.OperationIrrigation);
                        break;
                    case AppModel.RemoteTaskRecordItem.OperationTypeEnum.Other:
                        OptString = this.GetString(Resource.String.OperationOther);
                        break;
                    default:
                        break;
                }
                // The label is set even when OptString is still empty.
                this.FindViewById<TextView>(Resource.Id.operation).Text = OptString;

            }
        }
        #endregion 自作関数
    }
}
