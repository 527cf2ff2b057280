/*
 * Shows the stored task records as a selectable list beside a map, with an optional detail map
 * that replays one record, and lets the user merge, delete, prune, export or apply records. The
 * outer dialog fragment builds every view in OnCreateDialog and wires their events, while the
 * nested adapter owns the list rows, the selection keys and the bulk actions and reports deletions
 * and row clicks back through its events. A row click loads the record if needed, passes it to the
 * fragment, which redraws the map and, when the detail panel is open, starts a background loop
 * that redraws the compass, map and info tray every 100 ms until StopDetailMapView clears the
 * shared flag. Export turns a cached record into a text file in public storage and into a new
 * reference line built from the recorded track.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Microsoft.AppCenter.Crashes;

using Aid.AgriBusConnect;
using Aid.AgriBusNavi.Guidance;
using Aid.AgriBusNavi.Sync;
using Aid.AgriBusNavi.Views;
using Aid.GeoInfo;
using Aid.Utility;
using Aid.Utility.Common;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// Dialog that lists task records, keeps the dialog's current record in the inherited
    /// CurrentTaskRecord, and drives both the base map and a detail map view for that record.
    /// </summary>
    public class TaskRecordListDialogFragment : GuidanceBaseDialogFragment
    {
        /// <summary>
        /// Sleep between detail map refreshes in milliseconds, so the refresh loop redraws about
        /// ten times a second.
        /// </summary>
        private const int DetailMapViewProcessingTimerInterval = 100;
        public RelativeLayout TaskRecordListDialogLayout { get; set; }
        /// <summary>
        /// Created in OnCreateDialog and also used by OnDestroy and UpdateEmptyStateView, so those
        /// run only after the dialog has been built.
        /// </summary>
        private TaskRecordDetailAdapter Adapter;
        
        private AndroidX.RecyclerView.Widget.RecyclerView TaskRecordDetailRecyclerView;
        private ImageView EmptyImage { get; set; }
        private TextView EmptyText { get; set; }
        private MapViewBuffer2D DetailMapViewBuffer { get; set; }
        private RelativeLayout DetailMapViewLayout { get; set; }
        private TaskRecordMapView TaskRecordMapView { get; set; }
        private CompassView CompassView { get; set; }
        private InfoTrayView InfoTrayView { get; set; }
        /// <summary>
        /// Shared stop flag for the background refresh loops: ShowDetailMapView sets it,
        /// StopDetailMapView clears it, and every queued loop exits on its next check.
        /// </summary>
        private bool DetailMapViewProcessing { get; set; }
        private Button ShowDetailMapViewButton { get; set; }
        private Button ShowMapButton { get; set; }
        private ImageView ExportButton { get; set; }
        private ImageView ApplyButton { get; set; }

        /// <summary>
        /// Sort orders in ascending and descending pairs, by field name (1, 2) and by creation date
        /// (3, 4).
        /// </summary>
        public enum OrderByEnum
        {
            FieldName = 1,
            FieldNameDescending = 2,
            CreateDate = 3,
            CreateDateDescending = 4,
        }

        /// <summary>
        /// Starts replaying an item on the detail map, but only while the detail panel is visible;
        /// a row click with the panel hidden changes nothing here.
        /// </summary>
        public void ShowDetailMapView(TaskRecordItem item)
        {
            if (DetailMapViewLayout.Visibility != Android.Views.ViewStates.Visible) return;

            // The flag is set before the loop is queued so the loop's first check passes.
            DetailMapViewProcessing = true;
            TaskRecordMapView.Item = item;
            TaskRecordMapView.StartMapView();
            InfoTrayView.Item = item;
            InfoTrayView.IsValid = true;
            // Each call queues another loop; all of them share DetailMapViewProcessing, so one
            // StopDetailMapView call ends every loop on its next pass.
            NaviService.ThreadPool.QueueWorkItem(x =>
            {
                while (DetailMapViewProcessing)
                {
                    UpdateDetailMapView();
                    System.Threading.Thread.Sleep(DetailMapViewProcessingTimerInterval);
                }
                return null;
            });
        }
        /// <summary>
        /// Stops the map view first and then clears the flag, which makes the refresh loops exit
        /// after at most one more UpdateDetailMapView call.
        /// </summary>
        public void StopDetailMapView()
        {
            TaskRecordMapView.StopMapView();
            DetailMapViewProcessing = false;
        }
        /// <summary>
        /// Runs on the worker thread and posts all view invalidation to the UI thread; exceptions
        /// are logged and swallowed so one failed pass does not end the refresh loop.
        /// </summary>
        private void UpdateDetailMapView()
        {
            try
            {
                // Shown heading is the reference direction plus the user rotation; for example, 90
                // plus -30 gives a compass heading of 60.
                float heading = (float)(TaskRecordMapView.ViewParameter.RefDirection + TaskRecordMapView.ViewParameter.Direction);
                // The compass is invalidated only when the heading changed, while the map and info
                // tray are redrawn on every pass.
                if (heading != CompassView.Heading)
                {
                    CompassView.Heading = heading;
                    NaviFormActivity.RunOnUiThread(() => { CompassView.Invalidate(); });
                }
                NaviFormActivity.RunOnUiThread(() =>
                {
                    TaskRecordMapView.Invalidate();
                    InfoTrayView.Invalidate();
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            
        }
        /// <summary>
        /// Copies the info tray's chosen numeric track attribute and its colour info to the map
        /// view; an empty name clears both, so the track is drawn without attribute colouring.
        /// </summary>
        public void UpdateTrackInfo()
        {
            if (string.IsNullOrEmpty(InfoTrayView.NumericAttributeInfoName))
            {
                TaskRecordMapView.TrackPointsNumericAttributeInfoName = string.Empty;
                TaskRecordMapView.TrackPointsNumericAttributeColorInfo = null;
                return;
            }
            TaskRecordMapView.TrackPointsNumericAttributeInfoName = InfoTrayView.NumericAttributeInfoName;
            TaskRecordMapView.TrackPointsNumericAttributeColorInfo = InfoTrayView.NumericAttributeColorInfo;
        }

        /// <summary>
        /// Builds the whole dialog: toolbar, base map, status, list adapter, detail map, compass,
        /// info tray, buttons and the outer alert dialog. Views are found in the inflated custom
        /// view, so it must be inflated before any lookup.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle bundle)
        {
            //カスタムビューの設定 start
            LayoutInflater view = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);
            View customView = view.Inflate(Resource.Layout.TaskRecordListDialog, null);
            TaskRecordListDialogLayout = customView.FindViewById<RelativeLayout>(Resource.Id.TaskRecordListDialogLayout);
            // The cast runs only for its type check; the result is discarded.
            _ = (AgriBusNaviApplication)NaviFormActivity.Application;

            var toolbar = customView.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.TaskRecordListToolbar);
            MapView = customView.FindViewById<Android.Gms.Maps.MapView>(Resource.Id.TaskRecordListMapView);
            // The Google Maps MapView requires OnCreate to be forwarded with the saved state
            // before it is used.
            MapView.OnCreate(bundle);
            toolbar.InflateMenu(Resource.Menu.TaskRecordListMenu);
            // Each toolbar item forwards to one adapter action; the handler reads the Adapter
            // field at click time, so assigning Adapter further down is enough.
            toolbar.MenuItemClick += (sender, e) =>
            {
                switch (e.Item.ItemId)
                {
                    case Resource.Id.TaskRecordListMenuSelectAll:
                        {
                            Adapter.SelectAll();
                            break;
                        }
                    case Resource.Id.TaskRecordListMenuClearSelection:
                        {
                            Adapter.ClearSelection();
                            break;
                        }
                    case Resource.Id.TaskRecordListMenuMergeSelection:
                        {
                            Adapter.MergeSelectionItems();
                            break;
                        }
                    case Resource.Id.TaskRecordListMenuDeleteSelection:
                        {
                            Adapter.DeleteSelectionItems();
                            break;
                        }
                    case Resource.Id.TaskRecordListMenuOrganize:
                        {
                            Adapter.OrganizeInvalidTaskRecords();
                            break;
                        }
                    case Resource.Id.TaskRecordListMenuExport:
                        {
                            Adapter.ExportTaskRecord();
                            break;
                        }
                }
            };
            // Export exists only when auto drive is enabled; the menu item is removed otherwise,
            // matching the Export and Apply buttons hidden further down.
            if (NaviService.NaviSettings.BasicSettings.AutoDriveEnabled == false)
            {
                toolbar.Menu.RemoveItem(Resource.Id.TaskRecordListMenuExport);
            }

            GnssState = customView.FindViewById<TextView>(Resource.Id.TaskRecordGnssStateTextView);

            // The status view is set up and the current record drawn before the adapter is
            // created, so the adapter receives the record that is current at this point.
            InitTaskRecordStatusTextView(customView);
            DrawCurrentTaskRecord();
            UpdateCurrentTaskRecordStatus();
            Adapter = new TaskRecordDetailAdapter(NaviFormActivity, NaviService, CurrentTaskRecord, TaskRecordListDialogLayout);
            // Deleting the record the adapter treats as current also clears the fragment's record;
            // any other deletion only refreshes the empty-state view.
            Adapter.DeleteCurrentTaskRecord += (sender, e) => { UnsetTaskRecord(); UpdateEmptyStateView(); };
            Adapter.DeleteTaskRecord += (sender, e) => { UpdateEmptyStateView(); };
            // Raised by the adapter from a background task after the clicked record has been
            // loaded, so this handler runs off the UI thread.
            Adapter.Click += (sender, e) =>
            {
                // A fresh TaskRecordItem is filled by OverWriteExceptIdWith from the clicked item
                // rather than keeping the stored instance.
                CurrentTaskRecord = new TaskRecordItem();
                CurrentTaskRecord.OverWriteExceptIdWith((TaskRecordItem)e.Item);
                // If the clicked record is the one being recorded now, it is drawn live; otherwise
                // the live update timer is stopped and the camera moves to the record's bounds.
                if (CurrentTaskRecord.ModuleKey == NaviService.CurrentTaskRecord?.ModuleKey)
                {
                    DrawCurrentTaskRecord();
                }
                else
                {
                    DisableCurrentTaskUpdateTimer();
                    MoveCameraToTaskRecordBounding(CurrentTaskRecord);
                }
                UpdateCurrentTaskRecordStatus();

                // Has an effect only when the detail panel is already open.
                ShowDetailMapView(CurrentTaskRecord);
            };

            TaskRecordDetailRecyclerView = customView.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.TaskRecordListDialogRecyclerView);
            TaskRecordDetailRecyclerView.SetLayoutManager(new AndroidX.RecyclerView.Widget.LinearLayoutManager(Activity));
            // Nested scrolling is turned off so the list scrolls with its surrounding layout
            // instead of on its own.
            TaskRecordDetailRecyclerView.NestedScrollingEnabled = false;
            TaskRecordDetailRecyclerView.SetAdapter(Adapter);
            EmptyImage = customView.FindViewById<ImageView>(Resource.Id.TaskRecordTaskRecordListEmptyImage);
            EmptyText = customView.FindViewById<TextView>(Resource.Id.TaskRecordTaskRecordListEmptyText);
            // Runs after SetAdapter because it reads the adapter's filtered list to decide whether
            // the empty image and text are shown.
            UpdateEmptyStateView();

            DetailMapViewLayout = customView.FindViewById<RelativeLayout>(Resource.Id.TaskRecordListDialogDetailMapViewLayout);
            // The detail panel starts hidden, which keeps ShowDetailMapView inactive until the
            // detail button opens it.
            DetailMapViewLayout.Visibility = Android.Views.ViewStates.Gone;
            TaskRecordMapView = customView.FindViewById<TaskRecordMapView>(Resource.Id.TaskRecordMapView);
            TaskRecordMapView.NaviService = NaviService;
            // The detail map draws into its own off-screen buffer sized from the activity's
            // preferred bitmap size and filled with the map's ground colour; Initialize runs
            // before the buffer is handed to the map view.
            DetailMapViewBuffer = new MapViewBuffer2D(NaviFormActivity.PreferedDocFormMapBitmapSize, TaskRecordMapView.GroundColor, NaviFormActivity);
            DetailMapViewBuffer.Initialize();
            TaskRecordMapView.MapViewBuffer = DetailMapViewBuffer;

            CompassView = customView.FindViewById<CompassView>(Resource.Id.TaskRecordMapViewCompassView);
            // API level 22 and later use the vector compass frame; older levels decode the bitmap
            // version.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 22)
            {
                CompassView.SourceVector = (Android.Graphics.Drawables.VectorDrawable)NaviFormActivity.GetDrawable(Resource.Drawable.CompassFrameVector);
            }
            else
            {
                CompassView.SourceBitmap = BitmapFactory.DecodeResource(NaviFormActivity.Resources, Resource.Drawable.CompassFrame);
            }
            // Tap resets only the user rotation to 0, leaving the reference direction; a long
            // press resets all view parameters.
            CompassView.Click += delegate { TaskRecordMapView.ViewParameter.Direction = 0; };
            CompassView.LongClick += delegate { TaskRecordMapView.ResetViewParameter(); };
            // Height in density-independent pixels; for example 1600 px at density 2.0 is 800 dp,
            // which is at least 600, so the compass becomes 80 dp, that is 160 px.
            if (NaviFormActivity.Resources.DisplayMetrics.HeightPixels / NaviFormActivity.Resources.DisplayMetrics.Density >= 600)
            {
                CompassView.LayoutParameters.Width = (int)(80 * NaviFormActivity.Resources.DisplayMetrics.Density);
                CompassView.LayoutParameters.Height = (int)(80 * NaviFormActivity.Resources.DisplayMetrics.Density);
            }

            InfoTrayView = customView.FindViewById<InfoTrayView>(Resource.Id.TaskRecordInfoTrayView);
            InfoTrayView.Typeface = NaviFormActivity.GuidanceFormInfoTrayView.Typeface;
            // Clicks are ignored until ShowDetailMapView marks the tray valid; after that each
            // click switches the shown track attribute and pushes it to the map.
            InfoTrayView.Click += (sender, e) =>
            {
                if (InfoTrayView.IsValid)
                {
                    InfoTrayView.SwitchTrackInfo();
                    UpdateTrackInfo();
                }
            };
            // Same 600 dp test as the compass; on such screens the tray becomes 120 by 180 dp.
            if (NaviFormActivity.Resources.DisplayMetrics.HeightPixels / NaviFormActivity.Resources.DisplayMetrics.Density >= 600)
            {
                InfoTrayView.LayoutParameters.Width = (int)(120 * NaviFormActivity.Resources.DisplayMetrics.Density);
                InfoTrayView.LayoutParameters.Height = (int)(180 * NaviFormActivity.Resources.DisplayMetrics.Density);
            }

            ShowDetailMapViewButton = customView.FindViewById<Button>(Resource.Id.TaskRecordListDialogShowDetailMapViewButton);
            // Free plan users get a message and the panel stays closed; with no current record
            // nothing happens either.
            ShowDetailMapViewButton.Click += (sender, e) => {
                if (NaviService.AccountManager.MyPlan == PlanEnum.Free)
                {
                    NaviService.SendSnackBarMessage(NaviFormActivity.GetString(Resource.String.message_as_free_plan), TaskRecordListDialogLayout);
                    return;
                }
                if (CurrentTaskRecord == null) return;
                DetailMapViewLayout.Visibility = Android.Views.ViewStates.Visible;
                ShowDetailMapView(CurrentTaskRecord);
            };
            ShowMapButton = customView.FindViewById<Button>(Resource.Id.TaskRecordListDialogShowMapButton);
            // Hides the panel and stops the refresh loops and the detail map view.
            ShowMapButton.Click += (sender, e) =>
            {
                DetailMapViewLayout.Visibility = Android.Views.ViewStates.Gone;
                StopDetailMapView();
            };

            ExportButton = customView.FindViewById<ImageView>(Resource.Id.ExportTaskRecordImageView);
            // Export of the dialog's current record, offered only when the record is fully cached;
            // otherwise the click does nothing.
            ExportButton.Click += (sender, e) =>
            {
                if (CurrentTaskRecord != null)
                {
                    if (CurrentTaskRecord.ItemStatus == ItemStatusEnum.FullyCached)
                    {
                        Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(NaviFormActivity, Resource.Style.AlertDialogTheme_Normal);
                        alert.SetTitle("Export");
                        alert.SetMessage("Export this task record?");
                        alert.SetPositiveButton(global::Android.Resource.String.Ok, (dsender, de) =>
                        {
                            // Without a public storage directory the whole export is skipped,
                            // including the reference line copy.
                            string dirPath = NaviService.StorageManager.StoragePublicRootDirPath;
                            if (string.IsNullOrEmpty(dirPath)) return;
                            
                            // Status is checked again at confirm time because the record may have
                            // changed while the dialog was open.
                            if (CurrentTaskRecord.ItemStatus != ItemStatusEnum.FullyCached) return;

                            try
                            {
                                // The module is first saved under its key in the public directory
                                // and then renamed; if a file with that key already exists, the
                                // handler returns before saving, so no reference line is created
                                // either.
                                string fileName = CurrentTaskRecord.Module.Key;
                                if (System.IO.File.Exists(System.IO.Path.Combine(dirPath, fileName))) return;
                                NaviService.StorageManager.RefLineItemHandler.SaveGeoInfoModule(CurrentTaskRecord.Module);
                                string sourceGeoDocPath = System.IO.Path.Combine(dirPath, fileName);
                                // Target name is the field name, or NOFIELD when empty, then an
                                // underscore and the 14-digit yyyyMMddHHmmss creation stamp, with
                                // a .txt extension.
                                string copyFileName = (string.IsNullOrEmpty(CurrentTaskRecord.FieldName) ? "NOFIELD" : CurrentTaskRecord.FieldName) + "_" + CurrentTaskRecord.CreatedDateTime.ToString("yyyyMMddHHmmss");
                                string copyGeoDocPathWithoutExtension = System.IO.Path.Combine(dirPath, copyFileName);
                                string extension = ".txt";
                                string targetGeoDocPath = copyGeoDocPathWithoutExtension + extension;
                                if (!System.IO.File.Exists(targetGeoDocPath))
                                {
                                    System.IO.File.Move(sourceGeoDocPath, targetGeoDocPath);
                                }
                                else
                                {
                                    // On a name clash, numbered suffixes are tried in order:
                                    // Name.txt taken leads to Name_0.txt, then Name_1.txt and so
                                    // on, until a free name is found.
                                    int c = 0;
                                    while (true)
                                    {
                                        targetGeoDocPath = copyGeoDocPathWithoutExtension + string.Format("_{0}", c) + extension;
                                        if (!System.IO.File.Exists(targetGeoDocPath))
                                        {
                                            System.IO.File.Move(sourceGeoDocPath, targetGeoDocPath);
                                            break;
                                        }
                                        c++;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Crashes.TrackError(ex);
                            }

                            // Builds an auto drive path from the recorded track and stores it as a
                            // new reference line; any failure here ends the handler without a
                            // message.
                            try
                            {
                                GeoInfo.Shape sourcePath = CurrentTaskRecord.Module.Shape;
                                sourcePath.GetNumericAttributeInfo("Direction");
                                sourcePath.GetNumericAttributeInfo("IsWorking");
                                sourcePath.GetNumericAttributeInfo("TargetPointLock");
                                // The copy uses the auto drive attribute settings so it can carry
                                // per-point Direction, ImplementSwitch and TargetPointLock values.
                                Polyline copyPath = new Polyline(AutoDrivePathNumericAttributeInfo.NumericAttriuteSettings);
                                copyPath.RefDirection = sourcePath.RefDirection;
                                for (int i = 0; i < sourcePath.Count; i++)
                                {
                                    GeoPoint p = sourcePath[i];
                                    // Points without a Direction value default to forward, and
                                    // points without an IsWorking value default to 0.
                                    if (!sourcePath.TryGetNumericAttributeValue(p, "Direction", out float pd)) pd = (float)AutoDriveDirection.Forward;
                                    if (!sourcePath.TryGetNumericAttributeValue(p, "IsWorking", out float pi)) pi = 0;
                                    GeoPoint op = copyPath.AddNew(sourcePath[i].LatLonPoint);
                                    copyPath.SetNumericAttributeValue(op, "Direction", pd);
                                    // The recorded IsWorking value is stored under the
                                    // ImplementSwitch attribute of the copy.
                                    copyPath.SetNumericAttributeValue(op, "ImplementSwitch", pi);
                                    // Every copied point gets the AlwaysAvailable target point
                                    // lock.
                                    copyPath.SetNumericAttributeValue(op, "TargetPointLock", (float)TargetPointLockEnum.AlwaysAvailable);
                                }
                                GeoInfoModule copyModule = new GeoInfoModule(copyPath);
                                // Name is the record name, a fixed label and today's short date.
                                copyModule.Name = CurrentTaskRecord.Name + " 自動作業経路 : " + DateTimeProxy.Now.ToShortDateString();
                                RefLineItem copyItem = new RefLineItem(copyModule, CurrentTaskRecord.ConnectUsername, 0, true);
                                copyItem.FieldItemKey = CurrentTaskRecord.FieldItemKey;
                                copyItem.FieldName = CurrentTaskRecord.FieldName;
                                copyItem.Name = copyModule.Name;
                                // Marked as both main and sub parallel line, spanning the whole
                                // path; for 250 points the indices are 0 and 249.
                                copyItem.RefLineType = RefLineItem.RefLineTypeEnum.ParallelMain | RefLineItem.RefLineTypeEnum.ParallelSub;
                                copyItem.RefLineStartIndex = 0;
                                copyItem.RefLineEndIndex = copyPath.Count - 1;
                                // The second argument is passed as true to the reference line
                                // handler's Add.
                                NaviService.StorageManager.RefLineItemHandler.Add(copyItem, true);
                            }
                            catch
                            {
                                return;
                            }
                        });
                        alert.SetNegativeButton(global::Android.Resource.String.Cancel, (dsender, de) => { });
                        alert.Show();
                    }
                }
            };
            ApplyButton = customView.FindViewById<ImageView>(Resource.Id.ApplyTaskRecordImageView);
            // Apply is offered only for a fully cached current record and asks for confirmation
            // first.
            ApplyButton.Click += (sender, e) =>
            {
                if (CurrentTaskRecord != null)
                {
                    if (CurrentTaskRecord.ItemStatus == ItemStatusEnum.FullyCached)
                    {
                        Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(NaviFormActivity, Resource.Style.AlertDialogTheme_Normal);
                        alert.SetTitle("Apply");
                        alert.SetMessage("Apply this task record?");
                        alert.SetPositiveButton(global::Android.Resource.String.Ok, (dsender, de) =>
                        {
                            // The record is applied before the auto drive module recalculates
                            // where its target search resumes, so the recalculation sees the
                            // applied record.
                            NaviService.ApplyTaskRecord(CurrentTaskRecord);
                            NaviService.GuidanceController.AutoDriveModule.RecalcTargetSearchStartIndexForResume();
                        });
                        alert.SetNegativeButton(global::Android.Resource.String.Cancel, (dsender, de) => { });
                        alert.Show();
                    }
                }
            };
            if (NaviService.NaviSettings.BasicSettings.AutoDriveEnabled)
            {
                ExportButton.Visibility = ViewStates.Visible;
                ApplyButton.Visibility = ViewStates.Visible;
            }
            else
            {
                ExportButton.Visibility = ViewStates.Gone;
                ApplyButton.Visibility = ViewStates.Gone;
            }

            AlertDialog.Builder builder = new AlertDialog.Builder(Activity, Resource.Style.AlertDialogTheme);
            // Close just dismisses; the neutral button also dismisses, after opening the implement
            // settings.
            builder.SetPositiveButton(GetString(Resource.String.close), (senderAlert, args) => {
                Dismiss();
            });
            builder.SetNeutralButton(GetString(Resource.String.implement_setting), (senderAlert, args) =>
            {
                // An existing implement settings fragment is removed in the same transaction, so
                // only one is shown.
                var transaction = NaviFormActivity.SupportFragmentManager.BeginTransaction();
                var prev = NaviFormActivity.SupportFragmentManager.FindFragmentByTag("ImplementSettingDialog");
                if (prev != null)
                {
                    transaction.Remove(prev);
                }
                ImplementSettingDialogFragment newFragment = new ImplementSettingDialogFragment();
                newFragment.Show(transaction, "ImplementSettingDialog");
                // Set before Dismiss so the base fragment can tell this dismissal came from the
                // neutral button.
                IsClickedNeutralButton = true;
                Dismiss();
            });
            builder.SetView(customView);
            return builder.Create();
        }
        /// <summary>
        /// Detaches the filtered list's events, stops the live update timer and ends the detail map
        /// loops before the base teardown.
        /// </summary>
        public override void OnDestroy()
        {
            Adapter.FilteredItemList.RemoveEvents();
            DisableCurrentTaskUpdateTimer();
            StopDetailMapView();
            base.OnDestroy();
        }
        public override void UnsetTaskRecord()
        {
            base.UnsetTaskRecord();
        }
        /// <summary>
        /// Posts to the UI thread and does nothing when the activity is gone; the empty image and
        /// text show only when the filtered list has no items.
        /// </summary>
        private void UpdateEmptyStateView()
        {
            NaviFormActivity?.RunOnUiThread(() => {
                if (this.Adapter.FilteredItemList.List.Count == 0)
                {
                    EmptyImage.Visibility = ViewStates.Visible;
                    EmptyText.Visibility = ViewStates.Visible;
                }
                else
                {
                    EmptyImage.Visibility = ViewStates.Gone;
                    EmptyText.Visibility = ViewStates.Gone;
                }
            });
        }

        /// <summary>
        /// Recycler adapter over a filtered view of the stored task records; it keeps the selected
        /// module keys, the expanded row and its own current record, and raises events after
        /// deletions and row clicks.
        /// </summary>
        public class TaskRecordDetailAdapter : RecyclerViewAdapter
        {
            public GeoInfoItemList<TaskRecordItem>.FilteredList FilteredItemList { get; set; }

            /// <summary>
            /// Bound key that the long-press handler treats as a row that cannot be selected.
            /// </summary>
            public const string FreePlanRestrictionBoundString = "FreePlanRestricted";
            public const string NoFieldName = "-----";
            public const string NoValue = "---";
            public event EventHandler<GeoInfoItemEventArgs> Click;
            public event EventHandler DeleteCurrentTaskRecord;
            public event EventHandler DeleteTaskRecord;
            /// <summary>
            /// The adapter's own current record: set in the constructor and on each row click,
            /// cleared when a delete removes it; separate from the fragment's record.
            /// </summary>
            private TaskRecordItem CurrentTaskRecord;
            private RelativeLayout TaskRecordListDialogLayout;

            public TaskRecordDetailAdapter(NaviFormActivity naviFormActivity, AgriBusNaviService naviService, TaskRecordItem currentTaskRecord, RelativeLayout taskRecordListDialogLayout) : base(naviFormActivity, naviService)
            {
                // The filtered list is created from the shared task record list; OnDestroy in the
                // fragment removes its events.
                FilteredItemList = NaviService.StorageManager.TaskRecordItemHandler.List.CreateFilteredList();
                CurrentTaskRecord = currentTaskRecord;
                TaskRecordListDialogLayout = taskRecordListDialogLayout;
            }

            /// <summary>
            /// Position of the row whose name and caption editors are shown; -1 means no row is
            /// expanded.
            /// </summary>
            private int ClickedPosition = -1;
            
            public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ListView_TaskRecordListDialog_Item, parent, false);
                itemView.SetBackgroundResource(this.BackgroundResourceId);
                return new TaskRecordDetailViewHolder(itemView);
            }

            /// <summary>
            /// Fills a row from the item at the position. Event handlers are attached once per
            /// holder, and they look the item up by BoundString at event time, so a recycled holder
            /// always acts on the item it is bound to now.
            /// </summary>
            public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position)
            {
                var viewHolder = holder as TaskRecordDetailViewHolder;
                // A holder counts as new only while BoundString is null; binding sets it to a key
                // or to an empty string, so later binds never attach handlers again.
                bool isNewBinding = viewHolder.BoundString == null;
                var item = GetItemFrom(position) as TaskRecordItem;
                // With no item at the position the row is blanked and marked unselected.
                if (item == null)
                {
                    viewHolder.BoundString = string.Empty;
                    viewHolder.IsSelected = false;
                    viewHolder.Date.Text = string.Empty;
                    viewHolder.Field.Text = string.Empty;
                    viewHolder.Time.Text = string.Empty;
                    viewHolder.Area.Text = string.Empty;
                    viewHolder.Distance.Text = string.Empty;
                }
                else
                {
                    viewHolder.SetViewHolderTextColor(GetTextColor(item));
                    viewHolder.BoundString = item.ModuleKey;
                    viewHolder.IsSelected = SelectedItemKeyList.Contains(item.ModuleKey);
                    viewHolder.Date.Text = item.StartTime.ToShortDateString();
                    // The Working label appears only on the record that is being recorded now.
                    if (NaviService.CurrentTaskRecord != null && item.ModuleKey == NaviService.CurrentTaskRecord.ModuleKey)
                    {
                        viewHolder.Working.Visibility = Android.Views.ViewStates.Visible;
                    }
                    else
                    {
                        viewHolder.Working.Visibility = Android.Views.ViewStates.Gone;
                    }
                        // Field name comes from the field store by FieldItemKey; a null key, an
                        // unknown field or an empty name all show "-----".
                        if (item != null && item.FieldItemKey != null)
                        {
                            FieldItem fi = NaviService.StorageManager.FieldItemHandler.List.GetItem(item.FieldItemKey);
                            if (fi == null || string.IsNullOrEmpty(fi.Name))
                            {
                                viewHolder.Field.Text = TaskRecordDetailAdapter.NoFieldName;
                            }
                            else
                            {
                                viewHolder.Field.Text = fi.Name;
                            }
                        }
                        else
                        {
                            viewHolder.Field.Text = TaskRecordDetailAdapter.NoFieldName;
                        }
                    StringBuilder stringBuilder = new StringBuilder();
                    stringBuilder.Append(item.StartTime.ToShortTimeString());
                    stringBuilder.Append(" - ");
                    stringBuilder.Append(item.EndTime.ToShortTimeString());
                    viewHolder.Time.Text = stringBuilder.ToString();
                    // Area and distance are the differences between the end and start totals; for
                    // example, a worked area of 1.2 at start and 3.5 at end shows 2.3 formatted by
                    // the settings.
                    double totalAreaRecord = item.WorkedAreaOnEnded - item.WorkedAreaOnStarted;
                    viewHolder.Area.Text = NaviService.NaviSettings.GetAreaTextFrom(totalAreaRecord);
                    double distanceRecord = item.DistanceOnEnded - item.DistanceOnStarted;
                    viewHolder.Distance.Text = NaviService.NaviSettings.GetDistanceTextFrom(distanceRecord);

                    // Only the clicked row shows its name and caption editors; every other row
                    // hides them.
                    if (position == ClickedPosition)
                    {
                        viewHolder.Name.Visibility = Android.Views.ViewStates.Visible;
                        viewHolder.Caption.Visibility = Android.Views.ViewStates.Visible;
                        viewHolder.Name.Text = item.Name;
                        viewHolder.Caption.Text = item.Caption;
                    }
                    else
                    {
                        viewHolder.Name.Visibility = Android.Views.ViewStates.Gone;
                        viewHolder.Caption.Visibility = Android.Views.ViewStates.Gone;
                    }
                }

                if (isNewBinding)
                {
                    // Each edit writes the text straight to the stored record, stamps its metadata
                    // time and saves it through the handler.
                    viewHolder.Name.AfterTextChanged += (sender, e) =>
                    {
                        var target = NaviService.StorageManager.TaskRecordItemHandler.List.GetItem(viewHolder.BoundString);
                        target.Name = ((Android.Widget.EditText)sender).Text;
                        target.MetaDataUpdatedAt = DateTimeProxy.Now;
                        NaviService.StorageManager.TaskRecordItemHandler.Update(target);
                    };
                    viewHolder.Caption.AfterTextChanged += (sender, e) =>
                    {
                        var target = NaviService.StorageManager.TaskRecordItemHandler.List.GetItem(viewHolder.BoundString);
                        target.Caption = ((Android.Widget.EditText)sender).Text;
                        target.MetaDataUpdatedAt = DateTimeProxy.Now;
                        NaviService.StorageManager.TaskRecordItemHandler.Update(target);
                    };
                    // Clicking does nothing unless the fragment subscribed to Click.
                    viewHolder.View.Click += (sender, e) =>
                    {
                        if (Click != null)
                        {
                            var target = NaviService.StorageManager.TaskRecordItemHandler.List.GetItem(viewHolder.BoundString);
                            CurrentTaskRecord = target;
                            // Loading runs in a background task; records that are only listed or
                            // not present are downloaded behind a progress dialog, and a failed
                            // load shows a message and raises no Click event.
                            System.Threading.Tasks.Task.Run(()=>
                            {
                                if (CurrentTaskRecord.ItemStatus == ItemStatusEnum.NotExists || CurrentTaskRecord.ItemStatus == ItemStatusEnum.Listed)
                                {
                                    AndroidX.Fragment.App.FragmentTransaction fragmentTransaction = NaviFormActivity.SupportFragmentManager.BeginTransaction();
                                    CustomProgressDialogFragment temporaryProgressDialog = new CustomProgressDialogFragment();
                                    temporaryProgressDialog.SetMessage(NaviFormActivity.GetString(Resource.String.download_runs));
                                    temporaryProgressDialog.Show(fragmentTransaction, "CustomProgressDialogFragment");
                                    if (NaviService.StorageManager.TaskRecordItemHandler.Load(CurrentTaskRecord) == null)
                                    {
                                        temporaryProgressDialog.Dismiss();
                                        NaviService.SendSnackBarMessage(NaviFormActivity.GetString(Resource.String.failed_to_downloaded), TaskRecordListDialogLayout);
                                        return;
                                    }
                                    temporaryProgressDialog.Dismiss();
                                }
                                Click.Invoke(this, new GeoInfoItemEventArgs(CurrentTaskRecord, -1));
                            });
                            // The row is expanded and all rows rebound right away, without waiting
                            // for the load to finish.
                            ClickedPosition = viewHolder.LayoutPosition;
                            NotifyDataSetChanged();
                        }
                    };
                    // Long press toggles selection of the bound key, keeping the key list free of
                    // duplicates, then recolours the row and raises the selection-changed event.
                    viewHolder.View.LongClick += (sender, e) =>
                    {
                        if (viewHolder.BoundString == FreePlanRestrictionBoundString) return;
                        if (viewHolder.IsSelected)
                        {
                            viewHolder.IsSelected = false;
                            if (this.SelectedItemKeyList.Contains(viewHolder.BoundString))
                                this.SelectedItemKeyList.Remove(viewHolder.BoundString);
                        }
                        else
                        {
                            viewHolder.IsSelected = true;
                            if (this.SelectedItemKeyList.Contains(viewHolder.BoundString) == false)
                                this.SelectedItemKeyList.Add(viewHolder.BoundString);
                        }
                        viewHolder.View.SetBackgroundColor(GetColumnColor(viewHolder.LayoutPosition, viewHolder));
                        InvokeSelectionChangedEvent(viewHolder);
                    };
                }
                // Background colour is applied on every bind, after the selection state has been
                // set.
                viewHolder.View.SetBackgroundColor(GetColumnColor(viewHolder.LayoutPosition, viewHolder));
            }

            /// <summary>
            /// Holds the nine views of one list row.
            /// </summary>
            public class TaskRecordDetailViewHolder : RecyclerViewHolder
            {
                public TextView Date { get; private set; }
                public TextView Working { get; private set; }
                public TextView Field { get; private set; }
                public TextView Time { get; private set; }
                public TextView Area { get; private set; }
                public TextView Distance { get; private set; }
                public TextView Slash { get; set; }
                public EditText Name { get; private set; }
                public EditText Caption { get; private set; }

                public TaskRecordDetailViewHolder(View item) : base(item)
                {
                    Date = item.FindViewById<TextView>(Resource.Id.TaskRecordListDialogItemDate);
                    Working = item.FindViewById<TextView>(Resource.Id.TaskRecordListDialogItemWorking);
                    Field = item.FindViewById<TextView>(Resource.Id.TaskRecordListDialogItemField);
                    Time = item.FindViewById<TextView>(Resource.Id.TaskRecordListDialogItemTime);
                    Area = item.FindViewById<TextView>(Resource.Id.TaskRecordListDialogItemArea);
                    Distance = item.FindViewById<TextView>(Resource.Id.TaskRecordListDialogItemDistance);
                    Slash = item.FindViewById<TextView>(Resource.Id.TaskRecordListDialogItemSlash);
                    Name = item.FindViewById<EditText>(Resource.Id.TaskRecordListDialogItemName);
                    Caption = item.FindViewById<EditText>(Resource.Id.TaskRecordListDialogItemCaption);
                }
                /// <summary>
                /// Applies one colour to all nine row views.
                /// </summary>
                public void SetViewHolderTextColor(Android.Graphics.Color color)
                {
                    Date.SetTextColor(color);
                    Working.SetTextColor(color);
                    Field.SetTextColor(color);
                    Time.SetTextColor(color);
                    Area.SetTextColor(color);
                    Distance.SetTextColor(color);
                    Slash.SetTextColor(color);
                    Name.SetTextColor(color);
                    Caption.SetTextColor(color);
                }
            }

            /// <summary>
            /// Returns 0 when the list is null, and also when a null reference is hit, which is
            /// logged.
            /// </summary>
            public override int ItemCount
            {
                get
                {
                    int r = 0;
                    try
                    {
                        if (this.FilteredItemList.List != null)
                            r = this.FilteredItemList.List.Count;
                        else
                            r = 0;

                    }
                    catch (NullReferenceException ex)
                    {
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    }
                    return r;
                }
            }

            /// <summary>
            /// Returns null when the list is null or the position is past its end.
            /// </summary>
            public override GeoInfoItem GetItemFrom(int position)
            {
                GeoInfoItem gi = null;

                List<TaskRecordItem> l = this.FilteredItemList.List;
                if (l != null && position < l.Count)
                    gi = l[position];

                return gi;
            }

            /// <summary>
            /// The running record gets the current-selection colour, a null item the not-selected
            /// colour, and all others the default colour.
            /// </summary>
            public override Android.Graphics.Color GetTextColor(GeoInfoItem item)
            {
                if (item == null) return NotSelectedTextColor;
                if (NaviService.CurrentTaskRecord != null && item.ModuleKey == NaviService.CurrentTaskRecord.ModuleKey)
                    return CurrentSelectedTextColor;

                return DefaultTextColor;
            }

            /// <summary>
            /// Adds the key of every filtered item that is not yet selected and rebinds all rows.
            /// </summary>
            public void SelectAll()
            {
                var keyList = this.SelectedItemKeyList;
                foreach (var i in FilteredItemList.List)
                    if (keyList.Contains(i.ModuleKey) == false) keyList.Add(i.ModuleKey);
                NotifyDataSetChanged();
            }
            /// <summary>
            /// Needs exactly two selected records: none shows a not-found message, and one or three
            /// or more show the two-only message.
            /// </summary>
            public void MergeSelectionItems()
            {
                if (this.NumOfSelectedItems == 0)
                {
                    NaviService.SendSnackBarMessage(NaviFormActivity.GetString(Resource.String.selected_tasks_not_found), TaskRecordListDialogLayout);
                    return;
                }
                if (this.NumOfSelectedItems == 2)
                {
                    Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(NaviFormActivity, Resource.Style.AlertDialogTheme_Normal);
                    alert.SetTitle(NaviFormActivity.GetString(Resource.String.merge_task_records));
                    alert.SetMessage(NaviFormActivity.GetString(Resource.String.confirm_merge_task_records));
                    alert.SetPositiveButton(global::Android.Resource.String.Ok, (dsender, de) =>
                    {
                        string[] keys = this.SelectedItemKeyList.ToArray();
                        var target1 = NaviService.StorageManager.TaskRecordItemHandler.List.GetItem(keys[0]);
                        var target2 = NaviService.StorageManager.TaskRecordItemHandler.List.GetItem(keys[1]);
                        // Merging is refused if either record is the one being recorded now; the
                        // comparison is by reference to the service's current record.
                        if (target1 == NaviService.CurrentTaskRecord || target2 == NaviService.CurrentTaskRecord)
                        {
                            NaviService.SendSnackBarMessage(NaviFormActivity.GetString(Resource.String.task_record_working), TaskRecordListDialogLayout);
                            return;
                        }
                        TaskRecordItem newerTargetRecord = null;
                        TaskRecordItem olderTargetRecord = null;
                        // The record with the earlier or equal CreatedDateTime is passed as the
                        // first argument to MergeTaskRecords.
                        if (target1.CreatedDateTime <= target2.CreatedDateTime)
                        {
                            newerTargetRecord = target1;
                            olderTargetRecord = target2;
                        }
                        else
                        {
                            newerTargetRecord = target2;
                            olderTargetRecord = target1;
                        }
                        // On success everything is saved, the selection cleared and the list
                        // refreshed; on failure a message is sent with no layout.
                        if (NaviService.MergeTaskRecords(newerTargetRecord, olderTargetRecord))
                        {
                            NaviService.StorageManager.SaveAll();
                            this.SelectedItemKeyList.Clear();
                            FilteredItemList.Refresh();
                            NotifyDataSetChanged();
                        }
                        else
                        {
                            NaviService.SendSnackBarMessage(NaviFormActivity.GetString(Resource.String.task_record_no_area), null);
                        }
                    });
                    // Cancel restores the activity's screen settings.
                    alert.SetNegativeButton(global::Android.Resource.String.Cancel, (dsender, de) =>
                    {
                        NaviFormActivity.ResumeScreenSettings();
                    });
                    alert.Show();
                }
                else
                {
                    NaviService.SendSnackBarMessage(NaviFormActivity.GetString(Resource.String.selection_two_only), TaskRecordListDialogLayout);
                }
            }
            /// <summary>
            /// Deletes every selected record after confirmation; the message reports the number
            /// selected.
            /// </summary>
            public void DeleteSelectionItems()
            {
                if (0 < this.NumOfSelectedItems)
                {
                    Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(NaviFormActivity, Resource.Style.AlertDialogTheme_Delete);
                    alert.SetTitle(NaviFormActivity.GetString(Resource.String.delete));
                    alert.SetMessage(string.Format(NaviFormActivity.GetString(Resource.String.confirm_delete_task_records), this.NumOfSelectedItems));
                    alert.SetPositiveButton(global::Android.Resource.String.Ok, (dsender, de) =>
                    {
                        var keyList = this.SelectedItemKeyList;
                        bool isOk = true;
                        // If any selected key is the running record, nothing at all is deleted and
                        // a not-deletable message is shown instead.
                        foreach (var key in keyList)
                        {
                            if (key == NaviService.CurrentTaskRecord?.ModuleKey)
                            {
                                isOk = false;
                                break;
                            }
                        }
                        if (isOk)
                        {
                            foreach (var key in keyList)
                            {
                                NaviService.StorageManager.TaskRecordItemHandler.Remove(key);
                            }
                            // If the adapter's current record was deleted it is cleared and
                            // DeleteCurrentTaskRecord is raised, which also unsets the fragment's
                            // record; otherwise only DeleteTaskRecord is raised.
                            if (keyList.Contains(CurrentTaskRecord?.ModuleKey))
                            {
                                CurrentTaskRecord = null;
                                DeleteCurrentTaskRecord?.Invoke(this, EventArgs.Empty);
                            }
                            else
                            {
                                DeleteTaskRecord?.Invoke(this, EventArgs.Empty);
                            }
                                
                            this.SelectedItemKeyList.Clear();
                            FilteredItemList.Refresh();
                            NotifyDataSetChanged();
                        }
                        else
                        {
                            NaviService.SendSnackBarMessage(NaviFormActivity.GetString(Resource.String.task_record_not_deletable), TaskRecordListDialogLayout);
                        }
                        // Screen settings are restored after both the deleted and the refused
                        // paths.
                        NaviFormActivity.ResumeScreenSettings();
                    });
                    alert.SetNegativeButton(global::Android.Resource.String.Cancel, (dsender, de) =>
                    {
                        NaviFormActivity.ResumeScreenSettings();
                    });
                    alert.Show();
                }
                else
                {
                    NaviService.SendSnackBarMessage(NaviFormActivity.GetString(Resource.String.selected_tasks_not_found), TaskRecordListDialogLayout);
                }
            }
            /// <summary>
            /// Offers to delete records that look empty: any record other than the running one
            /// whose Distance is below 10 or whose worked area did not change between start and
            /// end.
            /// </summary>
            public void OrganizeInvalidTaskRecords()
            {
                if (this.FilteredItemList.List == null) return;
                var keyList = new List<string>();
                string message = string.Empty;
                foreach (var item in FilteredItemList.List)
                {
                    if (item.ModuleKey != NaviService.CurrentTaskRecord?.ModuleKey)
                    {
                        if (item.Distance < 10 || item.WorkedAreaOnStarted == item.WorkedAreaOnEnded)
                        {
                            keyList.Add(item.ModuleKey);
                            DateTime date = item.StartTime;
                            string field = !string.IsNullOrEmpty(item.FieldName) ? item.FieldName : TaskRecordDetailAdapter.NoFieldName;
                            double value = item.WorkedAreaOnEnded - item.WorkedAreaOnStarted;
                            double value2 = item.DistanceOnEnded - item.DistanceOnStarted;
                            string area = NaviService.NaviSettings.GetAreaTextFrom(value);
                            string distance = NaviService.NaviSettings.GetDistanceTextFrom(value2);
                            // Each candidate adds one HTML line of start time, field, area and
                            // distance, separated by slashes and ended by a br tag.
                            message += date.ToString() + " / " + field + " / " + area + " / " + distance + "<br>";
                        }
                    }
                }
                // The scan above runs for every plan, but on the free plan the candidates are
                // dropped and the standard plan dialog is shown instead.
                if (NaviService.AccountManager.MyPlan == PlanEnum.Free)
                {
                    keyList.Clear();
                    NaviFormActivity.ShowAboutStandardPlanDialog();
                    return;
                }
                // The dialog is shown even with no candidates; its summary then reports 0 and OK
                // removes nothing.
                Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(NaviFormActivity, Resource.Style.AlertDialogTheme_DeleteList);
                alert.SetTitle(NaviFormActivity.GetString(Resource.String.delete));
                
                LayoutInflater v = (LayoutInflater)NaviFormActivity.GetSystemService(Context.LayoutInflaterService);
                View customView = v.Inflate(Resource.Layout.RowOfCustomAlertDialog, null);
                TextView summaryTextView = customView.FindViewById<TextView>(Resource.Id.SummaryTextView);
                TextView messageTextView = customView.FindViewById<TextView>(Resource.Id.MessageTextView);
                alert.SetView(customView);
                summaryTextView.Text = string.Format(NaviFormActivity.GetString(Resource.String.invalid_task_record_list), keyList.Count);
                // Legacy HTML mode renders the br tags as line breaks.
                messageTextView.SetText(AndroidX.Core.Text.HtmlCompat.FromHtml(message, AndroidX.Core.Text.HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Spannable);
                alert.SetPositiveButton(global::Android.Resource.String.Ok, (dsender, de) =>
                {
                    // Each removed key is also dropped from the selection so no stale keys remain.
                    foreach (var key in keyList)
                    {
                        NaviService.StorageManager.TaskRecordItemHandler.Remove(key);
                        SelectedItemKeyList.Remove(key);
                    }
                    if (keyList.Contains(CurrentTaskRecord?.ModuleKey))
                    {
                        CurrentTaskRecord = null;
                        DeleteCurrentTaskRecord?.Invoke(this, EventArgs.Empty);
                    }
                    else
                    {
                        DeleteTaskRecord?.Invoke(this, EventArgs.Empty);
                    }
                    FilteredItemList.Refresh();
                    NotifyDataSetChanged();
                });
                alert.SetNegativeButton(global::Android.Resource.String.Cancel, (dsender, de) =>
                {
                    keyList.Clear();
                });
                alert.Show();
           }
            /// <summary>
            /// Exports every selected record like the single export in the fragment, but all work
            /// runs in a background task and a final message reports how many reference lines were
            /// created.
            /// </summary>
            public void ExportTaskRecord()
            {
                if (0 < this.NumOfSelectedItems)
                {
                    Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(NaviFormActivity, Resource.Style.AlertDialogTheme_Normal);
                    alert.SetTitle("Export");
                    alert.SetMessage("Export this task record?");
                    alert.SetPositiveButton(global::Android.Resource.String.Ok, (dsender, de) => System.Threading.Tasks.Task.Run(() =>
                    {
                        var keyList = this.SelectedItemKeyList;
                        int count = 0;
                        // For each selected key the filtered list is searched for its record;
                        // every break below leaves only that inner search and moves on to the next
                        // key.
                        foreach (var key in keyList)
                        {
                            foreach (var item in FilteredItemList.List)
                            {
                                if (key == item.ModuleKey)
                                {
                                    if (item.ItemStatus == ItemStatusEnum.NotExists || item.ItemStatus == ItemStatusEnum.Listed)
                                    {
                                        // The load runs on a background thread. A failure
                                        // shows a message and skips this key.
                                        if (NaviService.StorageManager.TaskRecordItemHandler.Load(item) == null)
                                        {
                                            NaviService.SendSnackBarMessage(NaviFormActivity.GetString(Resource.String.failed_to_downloaded), TaskRecordListDialogLayout);
                                            break;
                                        }
                                    }

                                    // Only fully cached records are exported; a record that failed
                                    // to load or still is not cached is skipped.
                                    if (item.ItemStatus == ItemStatusEnum.FullyCached)
                                    {
                                        string dirPath = NaviService.StorageManager.StoragePublicRootDirPath;
                                        if (string.IsNullOrEmpty(dirPath)) break;

                                        if (item.ItemStatus != ItemStatusEnum.FullyCached) break;
                                        try
                                        {
                                            string fileName = item.Module.Key;
                                            // A file already named by the module key skips this
                                            // record, including its reference line.
                                            if (System.IO.File.Exists(System.IO.Path.Combine(dirPath, fileName))) break;
                                            NaviService.StorageManager.RefLineItemHandler.SaveGeoInfoModule(item.Module);
                                            string sourceGeoDocPath = System.IO.Path.Combine(dirPath, fileName);
                                            // Same naming as the single export: field name or
                                            // NOFIELD, underscore, 14-digit creation stamp, .txt,
                                            // with _0, _1 and so on added on a clash.
                                            string copyFileName = (string.IsNullOrEmpty(item.FieldName) ? "NOFIELD" : item.FieldName) + "_" + item.CreatedDateTime.ToString("yyyyMMddHHmmss");
                                            string copyGeoDocPathWithoutExtension = System.IO.Path.Combine(dirPath, copyFileName);
                                            string extension = ".txt";
                                            string targetGeoDocPath = copyGeoDocPathWithoutExtension + extension;
                                            if (!System.IO.File.Exists(targetGeoDocPath))
                                            {
                                                System.IO.File.Move(sourceGeoDocPath, targetGeoDocPath);
                                            }
                                            else
                                            {
                                                int c = 0;
                                                while (true)
                                                {
                                                    targetGeoDocPath = copyGeoDocPathWithoutExtension + string.Format("_{0}", c) + extension;
                                                    if (!System.IO.File.Exists(targetGeoDocPath))
                                                    {
                                                        System.IO.File.Move(sourceGeoDocPath, targetGeoDocPath);
                                                        break;
                                                    }
                                                    c++;
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            Crashes.TrackError(ex);
                                        }

                                        // Unlike the single export, this copy sets no
                                        // TargetPointLock value on its points.
                                        try
                                        {
                                            GeoInfo.Shape sourcePath = item.Module.Shape;
                                            sourcePath.GetNumericAttributeInfo("Direction");
                                            sourcePath.GetNumericAttributeInfo("IsWorking");
                                            Polyline copyPath = new Polyline(AutoDrivePathNumericAttributeInfo.NumericAttriuteSettings);
                                            copyPath.RefDirection = sourcePath.RefDirection;
                                            for (int i = 0; i < sourcePath.Count; i++)
                                            {
                                                GeoPoint p = sourcePath[i];
                                                if (!sourcePath.TryGetNumericAttributeValue(p, "Direction", out float pd)) pd = (float)AutoDriveDirection.Forward;
                                                if (!sourcePath.TryGetNumericAttributeValue(p, "IsWorking", out float pi)) pi = 0;
                                                GeoPoint op = copyPath.AddNew(sourcePath[i].LatLonPoint);
                                                copyPath.SetNumericAttributeValue(op, "Direction", pd);
                                                copyPath.SetNumericAttributeValue(op, "ImplementSwitch", pi);
                                            }
                                            GeoInfoModule copyModule = new GeoInfoModule(copyPath);
                                            copyModule.Name = item.Name + " 自動作業経路 : " + DateTimeProxy.Now.ToShortDateString();
                                            RefLineItem copyItem = new RefLineItem(copyModule, item.ConnectUsername, 0, true);
                                            copyItem.FieldItemKey = item.FieldItemKey;
                                            copyItem.FieldName = item.FieldName;
                                            copyItem.Name = copyModule.Name;
                                            copyItem.RefLineType = RefLineItem.RefLineTypeEnum.ParallelMain | RefLineItem.RefLineTypeEnum.ParallelSub;
                                            copyItem.RefLineStartIndex = 0;
                                            copyItem.RefLineEndIndex = copyPath.Count - 1;
                                            NaviService.StorageManager.RefLineItemHandler.Add(copyItem, true);
                                            // The count grows only when a reference line was
                                            // added.
                                            count ++;
                                            break;
                                        }
                                        catch
                                        {
                                            break;
                                        }
                                    }

                                    // Reached when a record is still not cached, and shows the
                                    // download failure message.
                                    if (item.ItemStatus == ItemStatusEnum.NotExists || item.ItemStatus == ItemStatusEnum.Listed)
                                    {
                                        NaviService.SendSnackBarMessage(NaviFormActivity.GetString(Resource.String.failed_to_downloaded), TaskRecordListDialogLayout);
                                        break;
                                    }
                                }
                            }
                        }
                        // Sent after all keys are processed; the count can be smaller than the
                        // selection when records were skipped or failed.
                        NaviService.SendSnackBarMessage("Export is done. (" + count + ")", TaskRecordListDialogLayout);
                    }));
                    alert.SetNegativeButton(global::Android.Resource.String.Cancel, (dsender, de) =>
                    {
                    });
                    alert.Show();
                }
                else
                {
                    // Nothing selected shows the not-found message.
                    NaviService.SendSnackBarMessage(NaviFormActivity.GetString(Resource.String.selected_tasks_not_found), TaskRecordListDialogLayout);
                }
            }
        }

    }
}
