/*
 * Exercises the app's start-up and home screen end to end. StartTests runs the purchase manager
 * against purchases seeded per item type. StartAppTests shares one app fixture to test launcher
 * starts, restarts that rebuild the service from its saved data, the way from home to guidance,
 * and GNSS source and NTRIP choices made through home's dialogs. Screens are driven by finishing
 * the app's activities and relaunching the splash screen, with waits on conditions rather than
 * fixed delays. The fixture and its service carry over between tests, so tests that change shared
 * settings or stored items put them back in Dispose or a finally block.
 */
using Aid.AgriBusConnect;
using Aid.AgriBusNavi;
using Aid.GeoInfo;
using AgriBusConnect.Stubs;
using Android.App;
using Android.Content;
using Android.Gms.Extensions;
using Android.Bluetooth;
using Android.Gms.Maps;
using Android.Widget;
using Firebase.Firestore;
using Plugin.InAppBilling;
using Stubs.Servers;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;
using FirestoreUtility = Aid.AgriBusNavi.FirestoreUtility;

namespace AgriBusNavi.Tests
{
    /// <summary>The plan and purchase checks of the start chain, through IapManager on the billing stand-in.</summary>
    public class StartTests : IDisposable
    {
        /// <summary>
        /// A new manager per test, since xUnit builds a new class instance for each test.
        /// </summary>
        private readonly IapManager _iap = new IapManager();

        public StartTests()
        {
            // Falls back to a new Application object when there is no application context, so Init
            // always gets a context.
            _iap.Init(Android.App.Application.Context ?? new Android.App.Application());
        }

        public void Dispose()
        {
            // Seeding each item type with no purchases leaves the store empty for the next test;
            // the unpaid test depends on that.
            InAppBillingImplementation.SetPurchasesForTest(ItemType.Subscription);
            InAppBillingImplementation.SetPurchasesForTest(ItemType.InAppPurchase);
        }

        [Fact]
        public async Task UnpaidStoreKeepsTheFreePlanAndRefusesAPurchase()
        {
            // The handlers only set flags, so the assertions can tell which of the two events the
            // purchase attempt raised.
            bool canceled = false, purchased = false;
            _iap.CanselPurchase += (s, e) => canceled = true;
            _iap.Purchased += (s, e) => purchased = true;

            await _iap.StartAsync();
            // With no purchases seeded, the attempt must end in the cancel event and an error
            // code, not in Purchased.
            await _iap.PurchasePaidItemAsync(IapManager.ConnectProfessionalSubscriptionProductId2023Year);

            Assert.True(_iap.Available);
            Assert.False(_iap.Pciv);
            Assert.Equal(PlanEnum.Free, _iap.GetPlanStage());
            Assert.False(_iap.GetPurchaseInfo().Purchased);
            Assert.True(canceled);
            Assert.False(purchased);
            // Available is true while the error code reads BillingUnavailable, so the test pins
            // down both values as they come out of this path.
            Assert.Equal(IapManager.IapErrCode.BillingUnavailable, _iap.IapErrCodeEnum);
        }

        [Fact]
        public async Task StoreSubscriptionGivesItsPlanAndAnExpiredSeasonTicketIsConsumed()
        {
            // A purchased subscription with a token; its token is expected back from
            // GetPurchaseInfo after start.
            InAppBillingImplementation.SetPurchasesForTest(ItemType.Subscription, new InAppBillingPurchase
            {
                ProductId = IapManager.ConnectProfessionalSubscriptionProductId2023Year, TransactionIdentifier = "sub", PurchaseToken = "token", State = PurchaseState.Purchased, TransactionDateUtc = DateTime.UtcNow,
            });
            // A season ticket bought 100 days ago, which start-up is expected to consume and so
            // remove from the in-app purchase list.
            InAppBillingImplementation.SetPurchasesForTest(ItemType.InAppPurchase, new InAppBillingPurchase
            {
                ProductId = IapManager.RemoveAdsSeasonTicketProductId2023, TransactionIdentifier = "ticket", State = PurchaseState.Purchased, TransactionDateUtc = DateTime.UtcNow.AddDays(-100),
            });

            await _iap.StartAsync();

            Assert.True(_iap.Pciv);
            Assert.Equal(PlanEnum.Professional, _iap.GetPlanStage());
            Assert.Equal("token", _iap.GetPurchaseInfo().PurchaseToken);
            // Consumption may finish after StartAsync returns, so the list is polled every 20 ms
            // for up to 5 seconds before the final check.
            var deadline = DateTime.UtcNow.AddSeconds(5);
            while ((await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.InAppPurchase)).Any() && DateTime.UtcNow < deadline)
            {
                await Task.Delay(20);
            }
            // Checked once more after the loop, because the loop also ends when the deadline
            // passes.
            Assert.Empty(await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.InAppPurchase));
        }
    }

    /// <summary>The start chain as the launcher runs it, and the way from home to guidance.</summary>
    [Collection("App")]
    public class StartAppTests : IDisposable
    {
        /// <summary>
        /// Shared through the "App" collection, so the app, its service and the server outlive this
        /// test.
        /// </summary>
        private readonly AppFixture _app;
        private readonly NaviGnssSettingsDocument _gnss;
        /// <summary>
        /// The source, host and port as they were before the test, put back in Dispose.
        /// </summary>
        private readonly (GnssSourceEnum Source, string Host, int Port) _gnssBefore;

        public StartAppTests(AppFixture app)
        {
            _app = app;
            // Each test begins on the home screen.
            app.Home();
            _gnss = app.App.NaviService.NaviSettings.CurrentGnssSetting;
            _gnssBefore = (_gnss.GnssSource, _gnss.TcpHost, _gnss.TcpPortNum);
        }

        /// <summary>The GNSS source that a test chose on home is put back.</summary>
        public void Dispose()
        {
            (_gnss.GnssSource, _gnss.TcpHost, _gnss.TcpPortNum) = _gnssBefore;
            // Stops any TCP server a test started, so none keeps listening into the next test.
            _app.App.NaviService.StopTcpServer();
        }

        /// <summary>
        /// Only activities from the app's own assembly count as app screens, which keeps other
        /// activities in the process out of the finish-and-wait steps.
        /// </summary>
        private static List<Activity> AppScreens() => ActivityThread.Activities.Where(activity => activity.GetType().Assembly == typeof(HomeActivity).Assembly).ToList();

        /// <summary>
        /// The last of the app's screens, taken as the one on top; null when none is open.
        /// </summary>
        private static Activity AppTop() => AppScreens().LastOrDefault();

        /// <summary>Closes every screen of the app, as leaving it does, and starts it from the launcher.</summary>
        private static void StartFromLauncher()
        {
            // Finishing runs on the main thread, and the wait below makes sure the new start does
            // not find old screens still open.
            AppFixture.OnMain(() => AppScreens().ForEach(activity => activity.Finish()));
            AppFixture.WaitUntil(() => AppScreens().Count == 0);
            // Starts the splash screen as the launcher does, with the main action and launcher
            // category.
            var intent = new Intent(AgriBusNaviApplication.Instance, typeof(SplashActivity)) { Action = Intent.ActionMain };
            intent.AddCategory(Intent.CategoryLauncher);
            // NewTask is needed because the intent is started from the application context, not
            // from an activity.
            intent.SetFlags(ActivityFlags.NewTask);
            ActivityThread.Start(intent, null, -1);
        }

        /// <summary>
        /// Leaves the app as the app itself goes on once its task is removed: every screen closed, and
        /// the foreground service's task removal saves the items and lets go of the service. The
        /// process's end would take the service's Firebase listener with it.
        /// </summary>
        private void LeaveApp()
        {
            // The service is held first because task removal clears App.NaviService, which the
            // assert below checks.
            var service = _app.App.NaviService;
            AppFixture.OnMain(() => AppScreens().ForEach(activity => activity.Finish()));
            AppFixture.WaitUntil(() => AppScreens().Count == 0);
            // A new service object's OnTaskRemoved runs the app's task-removal path; it is called
            // with no intent.
            new AgriBusNaviForegroundService().OnTaskRemoved(null);
            Assert.Null(_app.App.NaviService);
            // Removes the old FirestoreService as an auth listener, so it stops reacting to
            // sign-in changes once a new service exists.
            Firebase.Auth.FirebaseAuth.Instance.RemoveAuthStateListener(service.FirestoreService);
        }

        /// <summary>The start after LeaveApp: the launcher's start makes a new service from the data folder.</summary>
        private AgriBusNaviService Restart()
        {
            LeaveApp();
            StartFromLauncher();
            // Startup is over only when the flag is set and the new service has a session id;
            // waiting for just one of them can return too early.
            AppFixture.WaitUntil(() => _app.App.HasFinisedStartUpSequence && _app.App.NaviService?.FirestoreService?.CurrentSessionId != null);
            // The new service has its own client, so it is pointed at the test server again.
            _app.App.NaviService.ConnectSession.ManagerClient.BaseUrl = _app.Server.BaseUrl;
            return _app.App.NaviService;
        }

        /// <summary>
        /// Counts every document in the session id pool, so a start that adds an id changes the
        /// count.
        /// </summary>
        private static async Task<int> PooledSessionIds() => ((QuerySnapshot)await FirebaseFirestore.Instance.Collection("session_id_pool").Get()).Documents.Count;

        [Fact]
        public async Task FirstStartMakesASessionAndShowsTheTutorialASecondStartGoesStraightHomeAndKeepsIt()
        {
            // As on a fresh install: no session id kept and the tutorial not passed. The new id that
            // Home()'s sign-out gives the service is waited for first.
            var home = _app.Home();
            // The preferences file where FirestoreService keeps the current session id.
            var preferences = _app.App.GetSharedPreferences(FirestoreService.SharedPreferencesName, FileCreationMode.Private);
            // Waits until the kept id is non-empty and matches the service's, so the sign-out's
            // new id has been written before it is cleared below.
            AppFixture.WaitUntil(() => preferences.GetString(FirestoreService.KeyCurrentSessionId, "") is { Length: > 0 } kept && kept == _app.App.NaviService.FirestoreService.CurrentSessionId);
            // Page 0 marks the tutorial as not passed; the first start then shows it, and passing
            // it sets page 1, as asserted later.
            home.ShownPageOfTutrialPage = 0;
            LeaveApp();
            // The session id is cleared both from secure storage and from the preferences, so
            // neither place can give the start an old id.
            FirestoreUtility.RemoveSecureStorageKey(FirestoreService.FirestoreSecureStorageKey.CurrentSessionId);
            AgriBusNaviFirestoreUtility.PutStringToSp(preferences, FirestoreService.KeyCurrentSessionId, string.Empty);
            StartFromLauncher();

            var tutorial = AppFixture.WaitFor(() => AppTop() as TutorialActivity);
            // The terms text showing means the tutorial's first page has loaded before Next is
            // pressed.
            AppFixture.WaitFor(() => tutorial.FindViewById(Resource.Id.termfrag_termtext2));
            // The get-started page follows; with the permissions granted it leads home at once.
            var getStarted = AppFixture.OnMain(() =>
            {
                // Next and the lookup run in one main-thread call, so the get-started page's
                // button is read before the tutorial closes itself and goes home.
                tutorial.FindViewById(Resource.Id.btn_tutorial_page_next).PerformClick();
                return tutorial.FindViewById(Resource.Id.allow_permission_button);
            });
            Assert.NotNull(getStarted);
            home = AppFixture.WaitFor(() => AppTop() as HomeActivity);
            // The tutorial activity must be gone, not just covered by home.
            Assert.DoesNotContain(tutorial, ActivityThread.Activities);
            Assert.Equal(1, home.ShownPageOfTutrialPage);
            // The session made by the splash, which the new service has taken over.
            AppFixture.WaitUntil(() => _app.App.HasFinisedStartUpSequence && _app.App.NaviService?.FirestoreService?.CurrentSessionId != null);
            _app.App.NaviService.ConnectSession.ManagerClient.BaseUrl = _app.Server.BaseUrl;
            var sessionId = _app.App.NaviService.FirestoreService.CurrentSessionId;
            // The splash's new id must also be saved to the preferences, and the next check finds
            // it as a document in the pool.
            Assert.Equal(sessionId, preferences.GetString(FirestoreService.KeyCurrentSessionId, null));
            var pooled = (DocumentSnapshot)await FirebaseFirestore.Instance.Collection("session_id_pool").Document(sessionId).Get();
            Assert.True(pooled.Exists());
            // Pool size after the first start, for comparison with the second start.
            int pooledIds = await PooledSessionIds();

            // A second launcher start with the id now kept must go home without the tutorial and
            // must leave the pool size the same, so no new id is made.
            StartFromLauncher();
            AppFixture.WaitFor(() => AppTop() as HomeActivity);
            Assert.DoesNotContain(ActivityThread.Activities, activity => activity is TutorialActivity);
            Assert.Equal(pooledIds, await PooledSessionIds());
        }

        [Fact]
        public void FieldTaskRecordAndReferenceLineSavedAreListedOnceEachAfterARestart()
        {
            // The service from before the restart; its storage is compared with the new one below.
            var service = _app.App.NaviService;
            var session = service.FirestoreService.CurrentSessionId;
            // One UTM zone for every point of the test shapes.
            var zone = new UtmZone(35.2, 139.4);
            GeoInfoModule Module(Shape shape, string name, params double[] xy)
            {
                for (int i = 0; i < xy.Length; i += 2)
                    shape.AddNew(new UtmPoint(400000 + xy[i], 3900000 + xy[i + 1], 0, zone));
                return new GeoInfoModule(shape) { Name = name };
            }
            // A field imported, a reference line set and a task record ended, as the service keeps them.
            service.AddFieldsFrom(new List<GeoInfoModule> { Module(new Polygon(), "kept field", 0, 0, 0, 100, 100, 100, 100, 0) }, out _, out _, out _);
            // A reference line of one 100 m segment whose start and end indexes cover its two
            // points, so its length is expected to be 100.
            var line = new RefLineItem(Module(new Polyline(), "kept line", 0, 0, 0, 100), string.Empty, session, "kept-line", 3.0f, false)
            {
                RefLineStartIndex = 0,
                RefLineEndIndex = 1,
            };
            // Added with the flag true; the task record below is added with it false, and both are
            // expected back after the restart.
            service.StorageManager.RefLineItemHandler.Add(line, true);
            var record = new TaskRecordItem(Module(new Polyline(), "kept work", 0, 0, 0, 50), string.Empty, session, "kept-work", Aid.AgriBusNavi.Sync.BehaviorOnSyncEnum.Insert, Aid.AgriBusNavi.Sync.BehaviorOnSyncEnum.Insert, false)
            {
                // The distance at the end of the task, expected back as Distance after the
                // restart.
                DistanceOnEnded = 50,
            };
            service.StorageManager.TaskRecordItemHandler.Add(record, false);

            // Restart leaves the app and starts it again, so everything read below comes from the
            // saved data.
            var storage = Restart().StorageManager;
            try
            {
                // A different storage manager shows the items were read again, not kept in memory.
                Assert.NotSame(service.StorageManager, storage);
                // Assert.Single makes a duplicate after loading fail the test, not just a missing
                // item.
                var field = Assert.Single(storage.FieldItemHandler.List.CreateFilteredList().List, item => item.Name == "kept field");
                Assert.Equal(4, field.Module.Shape.Count);
                // Length is compared to six decimal places, since it is computed from the stored
                // points.
                Assert.Equal(100.0, Assert.Single(storage.RefLineItemHandler.List.CreateFilteredList().List, item => item.Name == "kept line").Length, 6);
                Assert.Equal(50.0, Assert.Single(storage.TaskRecordItemHandler.List.CreateFilteredList().List, item => item.Name == "kept work").Distance);
            }
            finally
            {
                // Clean-up runs on the new storage, because that is where the items now live.
                // Fields are removed by name, since the field's key came from AddFieldsFrom.
                foreach (var field in storage.FieldItemHandler.List.ItemListArray.Where(item => item.Name == "kept field"))
                    storage.FieldItemHandler.Remove(field.ModuleKey);
                // The line and record keep their keys across the restart, so the objects made
                // before it can name them.
                storage.RefLineItemHandler.Remove(line.ModuleKey);
                storage.TaskRecordItemHandler.Remove(record.ModuleKey);
            }
        }

        [Fact]
        public void WorkWidthInFeetKeepsItsDecimalsOnTheHomeCardAndInItsPicker()
        {
            var home = _app.Home();
            var settings = _app.App.NaviService.NaviSettings;
            // Unit and width are saved together and restored in finally.
            var before = (settings.BasicSettings.Unit, settings.CurrentImplementSetting.WorkWidth);
            try
            {
                settings.BasicSettings.Unit = AgriBusNaviFirestoreSettings.UnitEnum.Imperial;
                // The stored width is the feet value times this factor, about 6.249924 for 20.505.
                // The last assertion divides by the same factor to read it back in feet.
                settings.CurrentImplementSetting.WorkWidth = 20.505 * 0.30480000376701355;

                // The card as a start shows it.
                AppFixture.OnMain(() => home.StartFragment(new HomeFragment()));
                // Waits until the card's width field exists and has text, which happens only after
                // the fragment has been laid out.
                var width = AppFixture.WaitFor(() => home.HomeFragment?.View?.FindViewById<NumericalEditText>(Resource.Id.WorkWidthEditText) is { Text.Length: > 0 } edit ? edit : null);
                // All three decimals must show, not a rounded value.
                Assert.Equal("20.505", AppFixture.OnMain(() => width.Text));
                AppFixture.OnMain(() => width.PerformClick());
                var picker = Shown(Resource.Id.numberPicker_Int);
                // Confirms the picker without changing it; the width must still come back as
                // 20.505 to three decimals, so the picker's OK does not cut the decimals.
                Choose(picker, () => { });
                Assert.Equal(20.505, settings.CurrentImplementSetting.WorkWidth / 0.30480000376701355, 3);
            }
            finally
            {
                (settings.BasicSettings.Unit, settings.CurrentImplementSetting.WorkWidth) = before;
            }
        }

        [Fact]
        public void StartGuidanceLeadsThroughTheBeforeStartScreenToTheGuidanceScreen()
        {
            var home = _app.Home();

            // The fixture's GuidanceScreen takes the way from home to the guidance screen.
            var guidance = _app.GuidanceScreen();

            // The app must record the guidance screen as its navigation form.
            Assert.Same(guidance, _app.App.NaviFormActivity);
            Assert.Contains(home, ActivityThread.Activities);
            // Home stays open under guidance, while the before-start screen has closed.
            Assert.DoesNotContain(ActivityThread.Activities, activity => activity is BeforeStartNaviFormActivity);
        }

        [Fact]
        public void FreePlanPutsAnExternalGnssSourceBackToInternal()
        {
            // An external source that only a paid plan may use.
            _gnss.GnssSource = GnssSourceEnum.BluetoothSpp;

            _app.App.NaviService.OptOutPaidFunctions();

            // The opt-out must put the source back to the phone's internal receiver.
            Assert.Equal(GnssSourceEnum.Internal, _gnss.GnssSource);
        }

        /// <summary>
        /// Receives the map of a MapView through GetMapAsync, so the test can read the camera
        /// position; Map stays null until the callback runs.
        /// </summary>
        private sealed class MapReady : Java.Lang.Object, IOnMapReadyCallback
        {
            public GoogleMap Map { get; private set; }

            public void OnMapReady(GoogleMap googleMap) => Map = googleMap;
        }

        /// <summary>
        /// Waits for the last showing dialog that holds the given view, so an older dialog still
        /// open does not count.
        /// </summary>
        private static AndroidX.AppCompat.App.AlertDialog Shown(int viewId) => AppFixture.WaitFor(() => Dialog.Showing.OfType<AndroidX.AppCompat.App.AlertDialog>().LastOrDefault(dialog => dialog.FindViewById(viewId) != null));

        /// <summary>
        /// Fills the dialog and presses its positive button in one main-thread call, so the
        /// button's handler sees what was filled in.
        /// </summary>
        private static void Choose(AndroidX.AppCompat.App.AlertDialog dialog, System.Action fill) => AppFixture.OnMain(() =>
        {
            fill();
            dialog.GetButton((int)DialogButtonType.Positive).PerformClick();
        });

        /// <summary>Signs in an account of the account stand-in with the professional functionality.</summary>
        private void SignInProfessional(AccountServer.Account account)
        {
            // Set before signing in, so the sign-in reports the professional plan; the wait ends
            // once the account manager has taken that plan.
            account.Functionality = "Professional";
            _app.App.NaviService.ConnectSession.SignIn(account.Email, account.Password);
            AppFixture.WaitUntil(() => _app.App.NaviService.AccountManager.MyPlan == PlanEnum.Professional);
        }

        [Fact]
        public void UnpaidUserCannotChooseTcpOnHome()
        {
            var home = _app.Home();
            var before = _gnss.GnssSource;
            // The change button is looked up and clicked on the main thread, after waiting for it
            // to exist.
            AppFixture.OnMain(() => AppFixture.WaitFor(() => home.FindViewById(Resource.Id.GnssSourceChange)).PerformClick());
            var dialog = Shown(Resource.Id.GnssSourceRadioGroup);
            var tcp = dialog.FindViewById<RadioButton>(Resource.Id.GnssSourceRadioButtonNmea);

            // Clicking the TCP option, which is disabled for the free plan, then confirming must
            // leave the source as it was.
            Choose(dialog, () => tcp.PerformClick());

            Assert.Equal(PlanEnum.Free, _app.App.NaviService.AccountManager.MyPlan);
            Assert.False(tcp.Enabled);
            Assert.Equal(before, _gnss.GnssSource);
            // No TCP server may start for an unpaid user.
            Assert.False(_app.App.NaviService.TcpServerRunning);
        }

        [Fact]
        public void GnssSourceChosenOnHomeAndATcpDeviceGivesHomeItsPositionAndState()
        {
            var home = _app.Home();
            // A paid plan makes the external sources, TCP among them, choosable.
            SignInProfessional(_app.Server.AddAccount("receiver@field.example", "receiver-pass"));
            var change = AppFixture.WaitFor(() => home.FindViewById(Resource.Id.GnssSourceChange));
            TextView Text(int id) => home.FindViewById<TextView>(id);
            // Each option in turn must change the setting and the source label. The list ends on
            // the TCP server, so the steps after it run with TCP chosen.
            foreach (var (button, source, name) in new[]
            {
                (Resource.Id.GnssSourceRadioButton3, GnssSourceEnum.BluetoothSpp, Resource.String.BLUETOOTH_NMEA),
                (Resource.Id.GnssSourceRadioButton5, GnssSourceEnum.UsbSerial, Resource.String.USB_NMEA),
                (Resource.Id.GnssSourceRadioButtonInternal, GnssSourceEnum.Internal, Resource.String.INTERNAL),
                (Resource.Id.GnssSourceRadioButtonNmea, GnssSourceEnum.TcpServer, Resource.String.AGBUS_TABLET),
            })
            {
                AppFixture.OnMain(() => change.PerformClick());
                var dialog = Shown(Resource.Id.GnssSourceRadioGroup);
                Choose(dialog, () => dialog.FindViewById<RadioButton>(button).PerformClick());
                Assert.Equal(source, _gnss.GnssSource);
                // The label updates after the setting, so it is waited for.
                AppFixture.WaitUntil(() => Text(Resource.Id.GnssSourceText).Text == home.GetString(name));
            }

            // The TCP source's options: the app listens on this machine's port, where the device connects.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            AppFixture.OnMain(() => home.FindViewById(Resource.Id.GnssSourceDetail).PerformClick());
            var options = Shown(Resource.Id.TcpPortPortEditText);
            Choose(options, () => options.FindViewById<EditText>(Resource.Id.TcpPortPortEditText).Text = port.ToString());
            // The options dialog sets the port and keeps localhost as the host.
            Assert.Equal(("localhost", port), (_gnss.TcpHost, _gnss.TcpPortNum));
            AppFixture.WaitUntil(() => Text(Resource.Id.GnssSourceText2).Text == $"localhost:{port}");
            // A server that the card's timer started on the earlier port, before this one was set,
            // listens there until it ends; the timer starts it again on this port.
            _app.App.NaviService.StopTcpServer();

            using var device = new GnssDeviceServer();
            var until = DateTime.Now.AddSeconds(30);
            // Retries every 100 ms for up to 30 seconds, because the server starts on the home
            // timer's next tick.
            while (!device.ConnectTo("localhost", port))
            {
                Assert.True(DateTime.Now < until, "the home screen's TCP server did not start");
                Thread.Sleep(100);
            }
            Assert.True(device.WaitConnectedAsync().Wait(TimeSpan.FromSeconds(30)));
            var map = new MapReady();
            // Asks the home map view for its map on the main thread; MapReady keeps it.
            AppFixture.OnMain(() => home.FindViewById<MapView>(Resource.Id.MapView).GetMapAsync(map));
            until = DateTime.Now.AddSeconds(30);
            // While the map is null, the difference is null and ?? makes it 1, which keeps the
            // loop going. The NMEA latitude 5321.6802 N is 53 + 21.6802/60, about 53.3613, and
            // longitude 00630.3372 W is -(6 + 30.3372/60), about -6.5056.
            while (!AppFixture.OnMain(() => Math.Abs(map.Map?.CameraPosition.Target.Latitude - 53.3613 ?? 1) < 1e-3 && Math.Abs(map.Map.CameraPosition.Target.Longitude + 6.5056) < 1e-3))
            {
                Assert.True(DateTime.Now < until, "the device's position did not reach the home map");
                // The sentence is sent again on each pass, so a sentence sent before the app was
                // reading is not lost.
                device.Send(Encoding.ASCII.GetBytes("$GPGGA,092750.000,5321.6802,N,00630.3372,W,1,8,1.03,61.7,M,55.2,M,,*76\r\n"));
                Thread.Sleep(100);
            }
            AppFixture.OnMain(() =>
            {
                // The map card shows the TCP server source and its running state as one string
                // joined by a space.
                Assert.Equal($"{home.GetString(Resource.String.GnssSourceNmeaServer)} {home.GetString(Resource.String.GnssSourceRunning)}", Text(Resource.Id.MapViewTextView3).Text);
                // Expected to be Single for the fix quality 1 the sentence carries.
                Assert.Equal(Aid.Navigation.GnssProperties.GnssStatusEnum.Single, _app.App.NaviService.CurrentGnssStatus.GnssStatus);
            });
        }

        [Fact]
        public void TcpServerOnAHostThatIsNoAddressStopsAndStartsOnceTheHostIsSet()
        {
            // Stopped first, so the start below is the only one and its result is what the wait
            // sees.
            _app.App.NaviService.StopTcpServer();
            (_gnss.GnssSource, _gnss.TcpHost) = (GnssSourceEnum.TcpServer, "tablet");
            _app.App.NaviService.StartTcpServer();
            // With that host the server must stop on its own.
            AppFixture.WaitUntil(() => !_app.App.NaviService.TcpServerRunning);

            using var device = new GnssDeviceServer();
            // The fixture's UseTcpDevice takes over with a new device from here.
            _app.UseTcpDevice(device);
        }

        [Fact]
        public void TcpClientWhoseDeviceDropsTheConnectionConnectsAgain()
        {
            // The guidance screen's service keeps the chosen source's link.
            _app.GuidanceScreen();
            // Port 0 gives a free port, on which the test plays the device that the app connects
            // to as a client.
            var device = new TcpListener(IPAddress.Loopback, 0);
            device.Start();
            try
            {
                (_gnss.TcpHost, _gnss.TcpPortNum, _gnss.GnssSource) = ("localhost", ((IPEndPoint)device.LocalEndpoint).Port, GnssSourceEnum.Connect);
                var first = device.AcceptTcpClientAsync();
                // The app's first connection must arrive within 30 seconds.
                Assert.True(first.Wait(TimeSpan.FromSeconds(30)));
                // The device resets the connection: the app's read fails and it connects again.
                first.Result.Client.Close(0);
                // A second accept within 30 seconds shows the app connected again after the reset.
                var second = device.AcceptTcpClientAsync();
                Assert.True(second.Wait(TimeSpan.FromSeconds(30)));
                second.Result.Close();
            }
            finally
            {
                // Stopped in finally so the port is freed even when an accept times out.
                device.Stop();
            }
        }

        /// <summary>
        /// NTRIP and a shared mount point chosen on home bring the unpaid user no corrections, and the
        /// service's opt-out of paid functions switches section control off. Signed in with a paid
        /// plan, the opt-out leaves section control on, and once a Bluetooth receiver is chosen on
        /// home and the mount point confirmed again, the caster stand-in's corrections reach it.
        /// </summary>
        [Fact]
        public void NtripChosenOnHomeBringsTheCastersCorrectionsToTheDeviceForAPaidAccountOnly()
        {
            // The Bluetooth address under which the test device is paired.
            const string address = "00:11:22:33:44:66";
            var home = _app.Home();
            var service = _app.App.NaviService;
            var correction = service.NaviSettings.CurrentGnssCorrectionSetting;
            // Every setting the test changes, and whether Bluetooth is available, saved to be put
            // back in finally.
            var before = (correction.DataSource, correction.Host, correction.Port, correction.UseSharedMountPoint, correction.SharedMountPoint, _gnss.BluetoothDeviceAddress, service.IsBluetoothAvailable);
            // A temporary file holding the RTCM frame that the caster sends.
            var rtcm = Path.GetTempFileName();
            using var device = new GnssDeviceServer();
            // Pairs the address with the device server's port, so a Bluetooth connection to that
            // address reaches the device.
            BluetoothAdapter.Pair(address, "GNSS receiver", device.Port);
            try
            {
                // One RTCM 3 frame (message 1005, cut short) with its CRC-24Q.
                var frame = new byte[] { 0xD3, 0x00, 0x02, 0x3E, 0xD0, 0, 0, 0 };
                // The CRC is computed over the first five bytes and written into the last three,
                // high byte first.
                var crc = GnssDeviceServer.Crc24(frame, 5);
                (frame[5], frame[6], frame[7]) = ((byte)(crc >> 16), (byte)(crc >> 8), (byte)crc);
                File.WriteAllBytes(rtcm, frame);
                var account = _app.Server.AddAccount("caster@field.example", "caster-pass");
                // The caster's user is the account's, its password made from it as the service makes it.
                var user = account.Username.Substring(account.Username.Length - 8);
                // The caster serves mount point MP000001 from the RTCM file and accepts only this
                // user and password.
                using var caster = new NtripCasterServer("MP000001", user, service.AgriBusCasterCalcPw(user), rtcm);
                (correction.Host, correction.Port) = ("127.0.0.1", caster.Port);
                // Section control is on only while the opt-out runs: the implement documents share its
                // preference, but each keeps what it first reads.
                bool SectionsKept()
                {
                    // Read again each time, because the current implement document can change
                    // after the opt-out or the sign-in.
                    var implement = service.NaviSettings.CurrentImplementSetting;
                    var useSections = implement.UseSectionControl;
                    // Forced on before the opt-out, so the result shows only what the opt-out did.
                    implement.UseSectionControl = true;
                    service.OptOutPaidFunctions();
                    // The right side is read first, so kept gets the value after the opt-out
                    // before the saved value is put back.
                    bool kept;
                    (kept, implement.UseSectionControl) = (implement.UseSectionControl, useSections);
                    return kept;
                }

                AppFixture.OnMain(() => AppFixture.WaitFor(() => home.FindViewById(Resource.Id.NtripChange)).PerformClick());
                var sources = Shown(Resource.Id.NtripDataSourceRadioGroup);
                // Radio button 11 chooses NTRIP as the correction source.
                Choose(sources, () => sources.FindViewById<RadioButton>(Resource.Id.NtripRadioButton11).PerformClick());
                // Opens the NTRIP options and confirms MP000001 as the shared mount point; it runs
                // once for the free plan and again after signing in.
                void ChooseMountPoint()
                {
                    AppFixture.OnMain(() => home.FindViewById(Resource.Id.NtripOptionBtn).PerformClick());
                    var mountPoint = Shown(Resource.Id.ntripMountPointText);
                    Choose(mountPoint, () => mountPoint.FindViewById<EditText>(Resource.Id.ntripMountPointText).Text = "MP000001");
                }
                ChooseMountPoint();
                // The choice is saved even on the free plan, as NTRIP with the shared mount point.
                Assert.Equal((GnssCorrectionDataSourceEnum.Ntrip, true, "MP000001"), (correction.DataSource, correction.UseSharedMountPoint, correction.SharedMountPoint));
                // The free plan gets no corrections and no section control.
                Assert.Null(service.GnssCorrectionClient);
                Assert.False(SectionsKept());

                // After signing in, the opt-out must keep section control on.
                SignInProfessional(account);
                Assert.True(SectionsKept());
                AppFixture.OnMain(() => home.FindViewById(Resource.Id.GnssSourceChange).PerformClick());
                var gnssSources = Shown(Resource.Id.GnssSourceRadioGroup);
                // Radio button 3 is the Bluetooth source, so corrections have a receiver to go to.
                Choose(gnssSources, () => gnssSources.FindViewById<RadioButton>(Resource.Id.GnssSourceRadioButton3).PerformClick());
                // Set after the source is chosen, so the mount point confirmed below is what
                // connects the correction stream.
                _gnss.BluetoothDeviceAddress = address;
                ChooseMountPoint();
                // Confirming the mount point again with a paid plan makes the correction client.
                Assert.NotNull(service.GnssCorrectionClient);
                AppFixture.WaitUntil(() => home.FindViewById<TextView>(Resource.Id.NtripStatusText).Text == home.GetString(Resource.String.NtripStatusConnected));
                Assert.True(device.WaitConnectedAsync().Wait(TimeSpan.FromSeconds(30)));
                // Waits until at least one frame's worth of bytes has arrived, then checks that
                // they begin with the frame the caster sent.
                AppFixture.WaitUntil(() => device.ReceivedBytes.Length >= frame.Length);
                Assert.Equal(frame, device.ReceivedBytes.Take(frame.Length));
            }
            finally
            {
                // Stopped first, so no corrections go on flowing while the settings are put back.
                service.StopGnssCorrectionDataStreamClient();
                (correction.DataSource, correction.Host, correction.Port, correction.UseSharedMountPoint, correction.SharedMountPoint, _gnss.BluetoothDeviceAddress, service.IsBluetoothAvailable) = before;
                // Stops the Bluetooth link before the device is unpaired.
                service.StopBluetoothSpp();
                BluetoothAdapter.Unpair(address);
                // Deletes the temporary RTCM file made for this test.
                File.Delete(rtcm);
            }
        }
    }
}
