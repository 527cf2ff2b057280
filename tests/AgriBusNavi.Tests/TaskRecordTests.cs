/*
 * Drives the app's task record list and work report against records written straight into
 * Firestore for the current session. Record writes the three documents a record needs and returns
 * its id. The tests then open a screen through AppFixture and poll with Until until the list or
 * totals show the data. They act by clicking views, and every view access goes through OnMain.
 * Records are left in place afterwards, except the one deleted through the list.
 */
using Aid.AgriBusConnect;
using Aid.AgriBusNavi;
using Aid.GeoInfo;
using Android.App;
using Android.Content;
using Android.Gms.Extensions;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Firebase.Firestore;
using Xunit;
using FirestoreUtility = Aid.AgriBusConnect.FirestoreUtility;
using GeoPoint = Aid.GeoInfo.GeoPoint;

namespace AgriBusNavi.Tests
{
    [Collection("App")]
    public class TaskRecordTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test takes the home activity from the
        /// shared fixture.
        /// </summary>
        private readonly HomeActivity _home;

        public TaskRecordTests(AppFixture app)
        {
            _home = app.Home();
        }

        /// <summary>
        /// Blocks until the condition holds, as polled by AppFixture.
        /// </summary>
        private static void Until(Func<bool> condition) => AppFixture.WaitUntil(condition);

        private static T OnMain<T>(Func<T> func) => AppFixture.OnMain(func);

        /// <summary>
        /// A task record as the cloud keeps it for a session: its props, its track and its task group.
        /// </summary>
        internal static async Task<string> Record(string session, string name, DateTime start, TimeSpan length, double workedArea, double distance)
        {
            // One id names the geometry document, the props document and the task group.
            var id = FirestoreUtility.CreateAgriBusNaviFirestoreId();
            var track = new Polyline();
            // The track has two points 0.001 degrees apart, which also give the shape's corners
            // below.
            var points = new List<GeoPoint> { track.AddNew(new LatLonPoint(35.0, 139.0, 0)), track.AddNew(new LatLonPoint(35.001, 139.001, 0)) };
            var geo = new Java.Util.HashMap();
            geo.Put("session_id", session);
            geo.Put("geo_points", Blob.FromBytes(FirestoreUtility.GetTaskRecordItemsGeometriesBlob(points, track)));
            geo.Put("created_at", FirestoreUtility.GetJavaDate(start));
            var geoRef = FirebaseFirestore.Instance.Collection("geo_items_task_record").Document("v1").Collection("sessions").Document(session).Collection("task_record_item_geo").Document(id);
            // Each Set is awaited, so the geometry exists before the props that hold geoRef.Path,
            // and the props before the group that lists their path.
            await geoRef.Set(geo);

            // Both corners use one zone computed from the first point, so their X and Y are
            // comparable.
            var zone = new UtmZone(35.0, 139.0);
            var min = new LatLonPoint(35.0, 139.0, 0).ToUtmPoint(zone);
            var max = new LatLonPoint(35.001, 139.001, 0).ToUtmPoint(zone);
            // End time and UpdatedAt are start plus length, and WorkedArea and Distance are the
            // values the work report test sums.
            var props = new TaskRecordItemPropsDocument
            {
                Id = id, SessionId = session, Name = name, StartDatetime = start, EndDatetime = start + length,
                WorkedArea = workedArea, Distance = distance, GeoRef = geoRef.Path, UpdatedAt = start + length,
                ShapeMinUtmPoint = new ShapeUtmPoint(min.X, min.Y, 0, zone.ToString()),
                ShapeMaxUtmPoint = new ShapeUtmPoint(max.X, max.Y, 0, zone.ToString()),
            };
            // The group stores this same "v1" path in PropsDocumentRefs.
            await props.GetDocumentReference("v1").Set(props.ConvertToHashMap());
            var group = new TaskGroupDocument { Id = id, SessionId = session, StartDatetime = start, PropsDocumentRefs = new List<string> { props.GetDocumentReference("v1").Path } };
            await FirestoreUtility.GetTaskGroupDocumnetReference(session, id).Set(group.ConvertToHashMap());
            return id;
        }

        private static List<View> Rows(TaskRecordFragment fragment)
        {
            // ChildCount counts only the rows the RecyclerView has laid out, so a record scrolled
            // out of view is not listed.
            var list = fragment.View.FindViewById<RecyclerView>(Resource.Id.task_record_recycle_view);
            return Enumerable.Range(0, list.ChildCount).Select(i => list.GetChildAt(i)).ToList();
        }

        /// <summary>
        /// The record name is read from each row's tr_cell_date text view.
        /// </summary>
        private static List<string> ListedNames(TaskRecordFragment fragment) => OnMain(() => Rows(fragment).Select(row => row.FindViewById<TextView>(Resource.Id.tr_cell_date).Text).ToList());

        /// <summary>
        /// Long-presses the row of the named record, which selects it, and picks the menu item.
        /// </summary>
        private static void SelectAndPick(TaskRecordFragment fragment, string name, IMenu menu, int itemId)
        {
            OnMain(() =>
            {
                // Single throws unless exactly one laid-out row shows the name.
                Rows(fragment).Single(row => row.FindViewById<TextView>(Resource.Id.tr_cell_date).Text == name).PerformLongClick();
                // The menu item must already be visible once the row is selected, or the test
                // fails here.
                Assert.True(menu.FindItem(itemId).IsVisible);
                return fragment.OnOptionsItemSelected(menu.FindItem(itemId));
            });
        }

        private static TaskRecordFragment OpenTaskRecords(HomeActivity home)
        {
            var fragment = new TaskRecordFragment();
            // The lambda returns 0 only because OnMain takes a Func.
            OnMain(() => { home.StartFragment(fragment); return 0; });
            // The fragment's View is null until it has been created, so this waits for the screen
            // before any rows are read.
            Until(() => OnMain(() => fragment.View != null));
            return fragment;
        }

        [Fact]
        public async Task TaskRecordsAreListedDeletedAndExported()
        {
            var home = _home;
            var service = AgriBusNaviService.Instance;
            var session = service.FirestoreService.CurrentSessionId;
            var now = DateTime.Now;
            // Two one-hour records, started three and two hours ago, with different areas and
            // distances.
            var kept = await Record(session, "harrow", now.AddHours(-3), TimeSpan.FromHours(1), 10000, 2000);
            var deleted = await Record(session, "seed", now.AddHours(-2), TimeSpan.FromHours(1), 5000, 1000);
            service.NaviSettings.BasicSettings.AutoDriveEnabled = true;

            var fragment = OpenTaskRecords(home);
            // Waits until both records are loaded into the list before selecting one.
            Until(() => ListedNames(fragment).Contains("harrow") && ListedNames(fragment).Contains("seed"));
            var menu = new Menu();
            // The options menu is built on a free-standing Menu so its items can be found and
            // picked directly.
            OnMain(() => { fragment.OnCreateOptionsMenu(menu, new MenuInflater(home)); return 0; });

            SelectAndPick(fragment, "seed", menu, Resource.Id.delete_selection_items);
            // Confirms the deletion by pressing the positive button of the most recently shown
            // dialog.
            OnMain(() => ((AndroidX.AppCompat.App.AlertDialog)Dialog.Showing.Last()).GetButton((int)DialogButtonType.Positive).PerformClick());
            // The row leaves the list at once, while the Firestore group document is polled until
            // it is gone.
            Assert.DoesNotContain("seed", ListedNames(fragment));
            Assert.Contains("harrow", ListedNames(fragment));
            Until(() => !((DocumentSnapshot)FirestoreUtility.GetTaskGroupDocumnetReference(session, deleted).Get().Result).Exists());

            // The guidance screen keeps the listed record on this device; it is exported as a file.
            var record = new TaskRecordItem(new GeoInfoModule(new Polyline()), string.Empty, session, kept, Aid.AgriBusNavi.Sync.BehaviorOnSyncEnum.Insert, Aid.AgriBusNavi.Sync.BehaviorOnSyncEnum.Insert, false) { FieldName = "north" };
            // Adding it under the kept id gives the export a local item for the selected row, and
            // its FieldName begins the file name.
            service.StorageManager.TaskRecordItemHandler.Add(record, true);
            SelectAndPick(fragment, "harrow", menu, Resource.Id.export_task_record);
            // The expected file name is the field name, an underscore and the record's creation
            // time to the second, in the public storage root.
            var file = Path.Combine(service.StorageManager.StoragePublicRootDirPath, "north_" + record.CreatedDateTime.ToString("yyyyMMddHHmmss") + ".txt");
            Assert.True(File.Exists(file));
        }

        [Fact]
        public async Task RecordsOlderThanTheFreePlansRetentionAreNotListed()
        {
            var home = _home;
            var service = AgriBusNaviService.Instance;
            // The retention rule tested is the Free plan's, so the account must be on that plan.
            Assert.Equal(PlanEnum.Free, service.AccountManager.MyPlan);
            var session = service.FirestoreService.CurrentSessionId;
            // Started 47 and 49 hours ago, the two records fall on either side of the cut-off.
            await Record(session, "recent", DateTime.Now.AddHours(-47), TimeSpan.FromMinutes(30), 1000, 100);
            await Record(session, "expired", DateTime.Now.AddHours(-49), TimeSpan.FromMinutes(30), 1000, 100);

            var fragment = OpenTaskRecords(home);
            Until(() => ListedNames(fragment).Contains("recent"));
            Assert.DoesNotContain("expired", ListedNames(fragment));
        }

        private sealed class MapReady : Java.Lang.Object, Android.Gms.Maps.IOnMapReadyCallback
        {
            /// <summary>
            /// Set when the map is ready; the test polls it for null.
            /// </summary>
            public Android.Gms.Maps.GoogleMap Map;
            public void OnMapReady(Android.Gms.Maps.GoogleMap googleMap) => Map = googleMap;
        }

        /// <summary>
        /// Picks a period in the work report's date picker: the tab (day, week, month) and, for a
        /// day, the date.
        /// </summary>
        private static void Pick(WorkReportActivity report, int tab, DateTime? day = null)
        {
            OnMain(() => report.FindViewById(Resource.Id.displayPeriodText).PerformClick());
            WorkReportDatePickerDialog picker = null;
            // The tag lookup returns null until the dialog is shown. picker is assigned as a side
            // effect of the poll, so it holds the dialog once the pager has at least one page.
            Until(() => OnMain(() => (picker = (WorkReportDatePickerDialog)report.SupportFragmentManager.FindFragmentByTag("DatePicker"))?.Dialog?.FindViewById<ViewGroup>(Resource.Id.work_report_pager)?.ChildCount > 0));
            OnMain(() =>
            {
                // Without a day, the number pickers keep whatever date they hold.
                if (day != null)
                {
                    picker.Dialog.FindViewById<NumberPicker>(Resource.Id.work_report_date_picker_year).Value = day.Value.Year;
                    picker.Dialog.FindViewById<NumberPicker>(Resource.Id.work_report_date_picker_month).Value = day.Value.Month;
                    picker.Dialog.FindViewById<NumberPicker>(Resource.Id.work_report_date_picker_day).Value = day.Value.Day;
                }
                // The tab is selected after the number pickers are set, and the positive button
                // then applies both.
                picker.Dialog.FindViewById<Google.Android.Material.Tabs.TabLayout>(Resource.Id.work_report_pager_tab).GetTabAt(tab).Select();
                return ((AndroidX.AppCompat.App.AlertDialog)picker.Dialog).GetButton((int)DialogButtonType.Positive).PerformClick();
            });
        }

        [Fact]
        public async Task WorkReportTotalsTheRecordsOfADayAWeekAndAMonth()
        {
            var home = _home;
            var service = AgriBusNaviService.Instance;
            var session = service.FirestoreService.CurrentSessionId;
            // Records a and b fall on one day, c two days later in the same week, and d later in
            // the same month.
            await Record(session, "a", new DateTime(2025, 3, 10, 8, 0, 0), TimeSpan.FromHours(2), 20000, 5000);
            await Record(session, "b", new DateTime(2025, 3, 10, 13, 0, 0), TimeSpan.FromMinutes(90), 10000, 3000);
            await Record(session, "c", new DateTime(2025, 3, 12, 9, 0, 0), TimeSpan.FromHours(1), 5000, 1000);
            await Record(session, "d", new DateTime(2025, 3, 25, 10, 0, 0), TimeSpan.FromHours(1), 5000, 1000);

            OnMain(() => { home.StartWorkReportActivity(); return 0; });
            Until(() => ActivityThread.Top is WorkReportActivity);
            var report = (WorkReportActivity)ActivityThread.Top;
            // Reads the view on the main thread, so it can be polled from the test thread.
            string Text(int id) => OnMain(() => report.FindViewById<TextView>(id).Text);
            // The report sums each record's area in the unit shown.
            string Area(params double[] squareMetres) => $"{squareMetres.Sum(area => service.NaviSettings.GetAreaValueFrom(area)).ToString("N2")}{service.NaviSettings.AreaUnitText}";
            // The report opens on the day of the latest record once the map and that day's records are in.
            Until(() => !string.IsNullOrEmpty(Text(Resource.Id.totalWorksText)));

            Pick(report, 0, new DateTime(2025, 3, 10));
            // Day totals are a and b: 2 works, distance 5000 + 3000 = 8000, area 20000 + 10000,
            // and time 2h + 90min = 3h 30min.
            Until(() => Text(Resource.Id.totalWorksText) == "2" && Text(Resource.Id.displayPeriodText) == new DateTime(2025, 3, 10).ToShortDateString());
            Assert.Equal(service.NaviSettings.GetDistanceTextFrom(8000), Text(Resource.Id.totalDistanceText));
            Assert.Equal(Area(20000, 10000), Text(Resource.Id.totalWorkedAreaText));
            Assert.Equal("3h 30min", Text(Resource.Id.workTimeText));
            // The map callback is registered after the day view loads, and the poll waits for at
            // least one track to be drawn.
            var ready = new MapReady();
            OnMain(() => { report.FindViewById<Android.Gms.Maps.MapView>(Resource.Id.mapview).GetMapAsync(ready); return 0; });
            Until(() => OnMain(() => ready.Map != null && ready.Map.Polylines.Count > 0));

            Pick(report, 1);
            // Week totals add c: 3 works, area 35000 and 4h 30min.
            Until(() => Text(Resource.Id.totalWorksText) == "3");
            Assert.Equal(Area(20000, 10000, 5000), Text(Resource.Id.totalWorkedAreaText));
            Assert.Equal("4h 30min", Text(Resource.Id.workTimeText));

            Pick(report, 2);
            // Month totals add d: 4 works, distance 5000 + 3000 + 1000 + 1000 = 10000 and area
            // 40000.
            Until(() => Text(Resource.Id.totalWorksText) == "4");
            Assert.Equal(service.NaviSettings.GetDistanceTextFrom(10000), Text(Resource.Id.totalDistanceText));
            Assert.Equal(Area(20000, 10000, 5000, 5000), Text(Resource.Id.totalWorkedAreaText));
            // After the show button is pressed, the map is expected to carry tracks again.
            OnMain(() => report.FindViewById(Resource.Id.showWorkReportButton).PerformClick());
            Until(() => OnMain(() => ready.Map.Polylines.Count > 0));

            // Records on the last day of a week (Saturday 15th) and of the month count in them.
            await Record(session, "e", new DateTime(2025, 3, 15, 9, 0, 0), TimeSpan.FromHours(1), 5000, 1000);
            // f falls on the month's last day.
            await Record(session, "f", new DateTime(2025, 3, 31, 9, 0, 0), TimeSpan.FromHours(1), 5000, 1000);
            Pick(report, 0);
            // The day tab with no date set is expected to show the first day of the month.
            Until(() => Text(Resource.Id.displayPeriodText) == new DateTime(2025, 3, 1).ToShortDateString());
            Pick(report, 0, new DateTime(2025, 3, 15));
            // Only e falls on its day.
            Until(() => Text(Resource.Id.totalWorksText) == "1");
            Pick(report, 1);
            // The week of e holds a, b, c and e, four in all.
            Until(() => Text(Resource.Id.totalWorksText) == "4");
            Pick(report, 2);
            // The month now holds a to f, six in all.
            Until(() => Text(Resource.Id.totalWorksText) == "6");
            OnMain(() => { report.Finish(); return 0; });
        }
    }
}
