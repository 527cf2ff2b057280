/*
 * Drives the app's account dialogs and screens through their views, as a user would, and checks
 * what reaches the loopback account server, Firestore and the map; it also covers drawing fields
 * on the map, shapefile import, a deep link, the settings screen and the device screen. The first
 * class builds dialog controllers by hand on a bare host activity around the base class's Session;
 * the second works on the app that AppFixture started, through its Home activity. Every view call
 * goes through OnMain on the main looper. Results come asynchronously, so the test thread then
 * waits on an event, WaitFor or WaitUntil. Tests in one xUnit collection share the server and app
 * state, so several put back what they change: the token lifetime, the home fragment, open dialogs
 * and finished activities.
 */
using Firebase.Firestore;
using Android.Gms.Extensions;
using AndroidX.RecyclerView.Widget;
using Android.Gms.Maps.Model;
using Android.Gms.Maps;
using System.Reflection;
using Aid.AgriBusConnect;
using Aid.AgriBusConnect.DialogController;
using Aid.AgriBusNavi;
using AgriBusConnect.Stubs;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Xunit;

namespace AgriBusNavi.Tests
{
    /// <summary>The account dialogs and screens on the host stand-in, against the loopback account server.</summary>
    [Collection("CloudAccount")]
    public class AccountScreensTests : AccountServerTestsBase
    {
        /// <summary>
        /// An empty activity that exists only so the dialog controllers have an activity to show
        /// over, apart from the app's own screens.
        /// </summary>
        private class HostActivity : AppCompatActivity
        {
        }

        /// <summary>
        /// Runs the action on the main looper through RunAndWait, because view calls belong there.
        /// The tests read the values the action assigned only after this returns.
        /// </summary>
        private static void OnMain(System.Action action) => Looper.MainLooper.RunAndWait(action);

        /// <summary>
        /// Starts HostActivity by intent, then reads the top activity on the main looper. The cast
        /// throws if some other activity is on top.
        /// </summary>
        private static HostActivity StartHost()
        {
            Application.Context.StartActivity(new Intent(Application.Context, typeof(HostActivity)));
            HostActivity host = null;
            OnMain(() => host = (HostActivity)ActivityThread.Top);
            return host;
        }

        /// <summary>Types into the dialog's fields and clicks its button, then waits for the session's answer.</summary>
        private static void Submit(ConnectDialogController controller, ManualResetEventSlim answered, int buttonId, params (int Id, string Text)[] fields)
        {
            // The dialog is shown, filled and clicked in one main-looper step, so its views exist
            // before they are looked up by id.
            OnMain(() =>
            {
                controller.Show();
                foreach (var field in fields)
                {
                    controller.Dialog.FindViewById<EditText>(field.Id).Text = field.Text;
                }
                // The click sends the request. The answer arrives later through a session event,
                // which the caller's handler turns into the event passed in here.
                controller.Dialog.FindViewById<Button>(buttonId).PerformClick();
            });
            // A false result after 10 seconds means neither the success nor the failure handler
            // fired, and the test fails here.
            Assert.True(answered.Wait(TimeSpan.FromSeconds(10)));
        }

        /// <summary>
        /// Three dialogs run in turn on one account: the reset mail, a refused and then an accepted
        /// password change, and the removal request.
        /// </summary>
        [Fact]
        public void PasswordResetChangeAndRemovalRequestFromTheirDialogs()
        {
            var account = Server.AddAccount("farmer@field.example", "right-pass");
            var host = StartHost();

            var reset = new ManualResetEventSlim();
            // The handler is subscribed before the click, so even a fast answer sets the event
            // that Submit waits on.
            Session.OnResetPasswordSuccess += (s, e) => reset.Set();
            ResetPasswordDialogController resetDialog = null;
            OnMain(() => resetDialog = new ResetPasswordDialogController(host, Session));
            Submit(resetDialog, reset, Resource.Id.ResetPasswordButton, (Resource.Id.EmailEditText, "farmer@field.example"));
            // The reset is judged by the mails the server recorded for the address, not by
            // anything on screen.
            Assert.Contains(Server.SentMails, m => m.To == "farmer@field.example");

            // Changing the password needs a signed-in session, so the session signs in directly
            // with the password held in the server's account record.
            Session.SignIn("farmer@field.example", account.Password);
            var changed = new ManualResetEventSlim();
            ApiError refused = null;
            Session.OnChangePasswordSucceess += (s, e) => changed.Set();
            // The failure handler keeps the error and sets the same event as success. Submit then
            // returns on either outcome, and the assertions tell the two apart.
            Session.OnChangePasswordFailed += (s, e) => { refused = e.ApiError; changed.Set(); };
            ChangePasswordDialogController changeDialog = null;
            OnMain(() => changeDialog = new ChangePasswordDialogController(host, Session));
            Submit(changeDialog, changed, Resource.Id.ChangePasswordButton, (Resource.Id.CurrentPasswordEditText, "not-the-password"), (Resource.Id.NewPasswordEditText, "new-pass-1"));
            // The wrong current password must come back as the server's NotAuthorizedException
            // code.
            Assert.Equal("NotAuthorizedException", refused.Code);
            // The current password is read back from the server's account record instead of being
            // written out here.
            var current = account.Password;
            // Both the event and the stored error are cleared first. The second Submit then waits
            // for a fresh answer, and an error left from the first attempt cannot affect its
            // assertion.
            changed.Reset();
            refused = null;
            // The same controller is reused, and Submit calls Show on it again before filling its
            // fields.
            Submit(changeDialog, changed, Resource.Id.ChangePasswordButton, (Resource.Id.CurrentPasswordEditText, current), (Resource.Id.NewPasswordEditText, "new-pass-1"));
            Assert.Null(refused);
            Assert.Equal("new-pass-1", account.Password);

            var quit = new ManualResetEventSlim();
            Session.OnInquireQuitSuccess += (s, e) => quit.Set();
            RemoveAccountDialogController removeDialog = null;
            OnMain(() => removeDialog = new RemoveAccountDialogController(host, Session));
            // The removal dialog has no fields to fill. Success is checked by the flag the server
            // sets on the account record.
            Submit(removeDialog, quit, Resource.Id.RemoveAccountButton);
            Assert.True(account.RemovalRequested);
        }

        /// <summary>
        /// Opening the terms hides the sign-up dialog. The terms dialog's return button brings the
        /// sign-up dialog back with what was typed still in it.
        /// </summary>
        [Fact]
        public void SignUpDialogComesBackWithItsEntriesWhenTheTermsAreClosed()
        {
            var host = StartHost();
            SignUpDialogController signUp = null;
            OnMain(() =>
            {
                signUp = new SignUpDialogController(host, Session);
                signUp.Show();
                signUp.Dialog.FindViewById<EditText>(Resource.Id.EmailEditText).Text = "farmer@field.example";
                signUp.Dialog.FindViewById<TextView>(Resource.Id.TermsAndConditionsTextView).PerformClick();
            });
            // The check runs on the test thread after OnMain has returned, so the click's effect
            // on visibility has already happened.
            Assert.False(signUp.Dialog.IsShowing);

            // The terms dialog is the most recently shown one, so it is the last entry in
            // Dialog.Showing.
            OnMain(() => Dialog.Showing.Last().FindViewById<Button>(Resource.Id.ReturnButton).PerformClick());
            Assert.True(signUp.Dialog.IsShowing);
            Assert.Equal("farmer@field.example", signUp.Dialog.FindViewById<EditText>(Resource.Id.EmailEditText).Text);
        }
    }

    /// <summary>The account, settings and deep-link screens of the app started as the launcher starts it, against the loopback account server.</summary>
    [Collection("App")]
    public class AccountScreensAppTests
    {
        /// <summary>
        /// These fields come from AppFixture in the constructor. xUnit builds a new instance for
        /// each test, but the app, its home activity and the server are the same in every test of
        /// the collection.
        /// </summary>
        private readonly AccountServer Server;
        private readonly HomeActivity Home;
        private readonly AgriBusNaviApplication App;

        /// <summary>
        /// These helpers only forward to AppFixture. WaitFor's class constraint is why several
        /// tests return a marker string instead of true.
        /// </summary>
        private static void OnMain(System.Action action) => AppFixture.OnMain(action);

        private static T WaitFor<T>(Func<T> find) where T : class => AppFixture.WaitFor(find);

        private static void WaitUntil(System.Func<bool> condition) => AppFixture.WaitUntil(condition);

        private static void Click(Android.Views.View view) => OnMain(() => view.PerformClick());

        public AccountScreensAppTests(AppFixture app)
        {
            Server = app.Server;
            Home = app.Home();
            App = app.App;
        }

        /// <summary>
        /// The button number follows Android's DialogInterface constants, where -1 is the positive
        /// button. The dialog is looked up on the test thread and clicked on the main looper.
        /// </summary>
        private static void PressDialogButton(int which)
        {
            var dialog = (AndroidX.AppCompat.App.AlertDialog)Dialog.Showing.Last();
            OnMain(() => dialog.GetButton(which).PerformClick());
        }

        // Fields on the map: a field drawn by its corners on the map edit screen, saved, listed, edited and deleted.
        [Fact]
        public async Task FieldIsDrawnOnTheMapSavedListedEditedAndDeleted()
        {
            var home = Home;
            var service = AgriBusNaviApplication.Instance.NaviService;
            MapEditFragment fragment = null;
            OnMain(() => home.StartFragment(new MapEditFragment()));
            // The condition assigns fragment as it checks it, so once the wait ends fragment is
            // the one whose view holds the map.
            WaitUntil(() => (fragment = home.MapEditFragment)?.View?.FindViewById<MapView>(Resource.Id.mapview) != null);
            var view = fragment.View;
            var mapView = view.FindViewById<MapView>(Resource.Id.mapview);
            GoogleMap map = null;
            // The map comes to the fragment on the main looper.
            WaitUntil(() => (map = (GoogleMap)typeof(MapEditFragment).GetProperty("GoogleMap", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(fragment)) != null);

            // New field: each corner is brought under the centre pin by panning, then pinned.
            OnMain(() => view.FindViewById(Resource.Id.mapedit_floatingactionbutton_add).PerformClick());
            // The corners form a square 0.001° on each side. At latitude 43° that is about 111 m
            // by 111.3 × cos 43° ≈ 81 m, or roughly 9,000 m², which the area check further down
            // depends on.
            var corners = new[] { (43.0, 141.0), (43.001, 141.0), (43.001, 141.001), (43.0, 141.001) };
            foreach (var (lat, lon) in corners)
            {
                OnMain(() =>
                {
                    map.MoveCamera(CameraUpdateFactory.NewLatLng(new LatLng(lat, lon)));
                    // After each camera move, an Up touch (down and event times 0, position 0,0)
                    // is dispatched to the activity before the add-pin button is clicked.
                    home.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, 0, 0, 0));
                    view.FindViewById(Resource.Id.mapedit_floatingactionbutton_addpin).PerformClick();
                });
            }
            int pins = 0;
            // The count takes visible markers that have no title. It includes one untitled marker
            // besides the four corners, hence the minus one.
            OnMain(() => pins = map.Markers.Count(m => m.Visible && m.Title == null));
            Assert.Equal(4, pins - 1);
            // A pin appended, dragged and dropped is one corner more, and one undo takes it away again.
            var wrapper = (MapEditEditingFieldItemWrapper)typeof(MapEditFragment).GetProperty("EditingItemWrapper", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(fragment);
            OnMain(() =>
            {
                // A pin appended at 43.0005, 141.0015 and dragged to 141.002 becomes a fifth
                // point. The single undo that follows must remove the whole append.
                wrapper.StartPointAppend(new LatLng(43.0005, 141.0015), true);
                wrapper.MoveEditingPointTo(new LatLng(43.0005, 141.002));
                wrapper.EndPointAppend(new LatLng(43.0005, 141.002));
            });
            Assert.Equal(5, wrapper.MapPoints.Count);
            OnMain(() => wrapper.UndoModification());
            Assert.Equal(4, wrapper.MapPoints.Count);
            OnMain(() =>
            {
                // The name and the finish button are set in one main-looper step; the confirmation
                // dialog this opens is accepted through its positive button.
                view.FindViewById<EditText>(Resource.Id.mapedit_group_bar_edit_panel_fieldname).Text = "北の畑";
                view.FindViewById(Resource.Id.mapedit_group_bar_edit_editfinish_button_add).PerformClick();
            });
            PressDialogButton(-1);

            // Saved to Firestore under this session, listed, drawn as a polygon with its name pin.
            WaitUntil(() => service.FirestoreService.CachedFieldItemDocuments.Any(d => d.Props.Name == "北の畑"));
            // The cached entry gives the document's path, which is then read straight from
            // Firestore to confirm it was stored and not only cached.
            var documents = service.FirestoreService.CachedFieldItemDocuments.First(d => d.Props.Name == "北の畑");
            var stored = (DocumentSnapshot)await FirebaseFirestore.Instance.Document(documents.Props.DocumentPath).Get();
            Assert.True(stored.Exists());
            // The four-point polygon and the marker titled with the field's name are what the map
            // shows once the save is done.
            WaitUntil(() => map.Polygons.Any(p => p.Points.Count == 4) && map.Markers.Any(m => m.Title == "北の畑"));
            var recycler = view.FindViewById<RecyclerView>(Resource.Id.mapedit_RecyclerView);
            List<string> names = null;
            // The row texts are read on the main looper because they belong to views. Only rows
            // the recycler has created as children are read.
            OnMain(() => names = Enumerable.Range(0, recycler.ChildCount).Select(i => recycler.GetChildAt(i).FindViewById<TextView>(Resource.Id.tvFieldName).Text).ToList());
            Assert.Contains("北の畑", names);
            // From the corners, the area is about 111 × 81 ≈ 9,000 m², so 8000 leaves a margin for
            // the earth's shape. Abs lets a stored area of either sign pass.
            Assert.True(System.Math.Abs(documents.Props.Area) > 8000);

            // Edit: the corner's marker is tapped, the map panned so the corner moves, and the move fixed.
            OnMain(() => recycler.GetChildAt(0).FindViewById(Resource.Id.rlEdit).PerformClick());
            // The wait is for at least four untitled markers, one per corner, which shows the
            // field is open for editing.
            WaitUntil(() => map.Markers.Count(m => m.Title == null) >= 4);
            var metrics = mapView.Resources.DisplayMetrics;
            // The screen centre is taken from the display metrics. The camera is centred on the
            // corner 43.001, 141.001, and a Down and Up at that pixel is the tap on its marker.
            float centreX = metrics.WidthPixels / 2f, centreY = metrics.HeightPixels / 2f;
            OnMain(() =>
            {
                map.MoveCamera(CameraUpdateFactory.NewLatLng(new LatLng(43.001, 141.001)));
                mapView.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, centreX, centreY, 0));
                mapView.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, centreX, centreY, 0));
            });
            // The tap must have switched the fragment into moving a point before the drag is sent.
            Assert.Equal(MapEditFragment.EditingModeEnum.MovePoint, fragment.EditingMode);
            OnMain(() =>
            {
                // The drag is a Move at the centre with the camera at 43.0015, 141.0015, then an
                // Up with it at 43.002, 141.002. The corner should end at 43.002, 141.002, and the
                // move-mode button fixes it there.
                map.MoveCamera(CameraUpdateFactory.NewLatLng(new LatLng(43.0015, 141.0015)));
                home.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Move, centreX, centreY, 0));
                map.MoveCamera(CameraUpdateFactory.NewLatLng(new LatLng(43.002, 141.002)));
                home.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, centreX, centreY, 0));
                view.FindViewById(Resource.Id.mapedit_group_bar_edit_movemode_button_add).PerformClick();
            });
            // The move is one step of the history: one undo puts the corner back, one redo moves it again.
            wrapper = (MapEditEditingFieldItemWrapper)typeof(MapEditFragment).GetProperty("EditingItemWrapper", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(fragment);
            OnMain(() => wrapper.UndoModification());
            Assert.Contains(wrapper.MapPoints, p => p.Latitude == 43.001 && p.Longitude == 141.001);
            // After one undo nothing is left to undo, so the whole drag counted as a single step
            // of this edit's history.
            Assert.False(wrapper.MayUndo);
            OnMain(() => wrapper.RedoModification());
            Assert.Contains(wrapper.MapPoints, p => p.Latitude == 43.002 && p.Longitude == 141.002);
            // Finishing and confirming saves the moved corner. Its geo document is then polled
            // below.
            OnMain(() => view.FindViewById(Resource.Id.mapedit_group_bar_edit_editfinish_button_add).PerformClick());
            PressDialogButton(-1);
            // The field's geo document is read again every 50 ms until one point lies within 1e-9
            // degrees of 43.002, 141.002. The test fails if this has not happened within 30
            // seconds.
            var geoPath = documents.Props.GeoReference;
            var until = DateTime.Now.AddSeconds(30);
            while (!(await service.FirestoreService.GetDocumentByDocumentPath<FieldItemGeoDocument>(geoPath)).GeoPoints.Any(p => System.Math.Abs(p.Lat - 43.002) < 1e-9 && System.Math.Abs(p.Lon - 141.002) < 1e-9))
            {
                Assert.True(DateTime.Now < until, "the moved corner never reached Firestore");
                await Task.Delay(50);
            }

            // Delete: the field leaves Firestore, the list and the map.
            OnMain(() => recycler.GetChildAt(0).FindViewById(Resource.Id.rlEdit).PerformClick());
            // The delete button is on the edit panel that tapping the row's edit area opened. The
            // following positive press confirms the deletion.
            OnMain(() => view.FindViewById(Resource.Id.mapedit_group_bar_edit_panel_field_delete_buttton).PerformClick());
            PressDialogButton(-1);
            WaitUntil(() => !service.FirestoreService.CachedFieldItemDocuments.Any(d => d.Props.Name == "北の畑"));
            // The stored document is read again directly, so this checks Firestore itself and not
            // only the app's cache.
            Assert.False(((DocumentSnapshot)await FirebaseFirestore.Instance.Document(documents.Props.DocumentPath).Get()).Exists());
            WaitUntil(() => !map.Polygons.Any(p => p.Visible && p.Points.Count == 4));
            // Going back to the home fragment leaves Home on the screen that later tests in the
            // collection expect.
            OnMain(() => home.StartFragment(new HomeFragment()));
        }

        // Fields on the map: a shapefile set picked on the import screen becomes fields named from the chosen attribute,
        // also when the set's extensions are written in upper case.
        [Theory]
        [InlineData(".shp", 1000.0)]
        [InlineData(".SHP", 3000.0)]
        public void ShapefilePickedOnTheImportScreenBecomesNamedFields(string extension, double x)
        {
            // One polygon named 南 is written with plane coordinates from x to x + 100 and from
            // 2000 to 2100, using the JGD zone 9 projection file.
            string shp = FieldsOnMapTests.WriteShapefileSet(FieldsOnMapTests.JgdZone9Prj, ("南", new[] { new[] { (x, 2000.0), (x, 2100.0), (x + 100, 2100.0), (x + 100, 2000.0) } }));
            if (extension == ".SHP")
            {
                // Each file in the set's folder gets an upper-case extension, and the path is
                // changed to match, so the import has to find the set's other files under those
                // names.
                foreach (string file in Directory.GetFiles(System.IO.Path.GetDirectoryName(shp))) File.Move(file, System.IO.Path.ChangeExtension(file, System.IO.Path.GetExtension(file).ToUpperInvariant()));
                shp = System.IO.Path.ChangeExtension(shp, extension);
            }
            var added = new List<Aid.AgriBusNavi.GeoInfoItem>();
            // Each field the import adds is collected, so the test can check that exactly one
            // field was made.
            App.NaviService.StorageManager.FieldItemHandler.List.Added += (s, e) => added.Add(e.Item);
            OnMain(() => Home.StartActivity(new Intent(Home, typeof(Aid.AgriBusNavi.Home.ImportFileActivity))));
            var import = WaitFor(() => ActivityThread.Top as Aid.AgriBusNavi.Home.ImportFileActivity);
            string completed = null;
            import.ExternalFileHandler.Completed += (s, e) => completed = e.Message;

            // ImportFile runs on a pool thread, and the test waits until the call returns. The
            // attribute dialog is then looked for among the dialogs shown.
            Task.Run(() => import.ExternalFileHandler.ImportFile(import, Android.Net.Uri.Parse("file://" + shp))).Wait();
            // The attribute dialog: the NAME field is picked, then OK.
            var dialog = WaitFor(() => Dialog.Showing.OfType<AndroidX.AppCompat.App.AlertDialog>().LastOrDefault(d => d.ListView != null));
            OnMain(() =>
            {
                dialog.ListView.PerformItemClick(null, 1, 1);
                dialog.GetButton(-1).PerformClick();
            });

            WaitUntil(() => completed != null);
            // Assert.Single fails unless exactly one field was added.
            var field = Assert.Single(added);
            Assert.Equal("南", field.Module.Name);
            // The expected values count 110,950 m per degree of latitude and 90,160 m per degree
            // of longitude, measured from 36°, 139.8333333°. The first point (x, 2000) gives
            // latitude 36 + 0.018026 ≈ 36.018. Its longitude is about 139.8444 for x = 1000 and
            // 139.8666 for x = 3000, and both are compared to three decimals.
            Assert.Equal(36.0 + 2000 / 110_950.0, field.Module.Shape[0].LatLonPoint.Lat, 3);
            Assert.Equal(139.8333333 + x / 90_160.0, field.Module.Shape[0].LatLonPoint.Lon, 3);
            // Dialogs still open are dismissed and the import screen is finished so that Home is
            // on top again.
            OnMain(() => { foreach (var shown in Dialog.Showing) shown.Dismiss(); import.Finish(); });
        }

        /// <summary>
        /// The account fragment is started on Home, and the helper returns once that fragment has a
        /// view.
        /// </summary>
        private AccountFragment OpenAccountScreen()
        {
            OnMain(() => Home.StartFragment(new AccountFragment()));
            return WaitFor(() => Home.AccountFragment?.View != null ? Home.AccountFragment : null);
        }

        /// <summary>
        /// The sign-in button is on the account fragment, so the account screen must be open first.
        /// The helper returns once Home is back on top, whatever the sign-in's outcome, which the
        /// caller then checks from the alert.
        /// </summary>
        private void SignInFromTheSignInScreen(string email, string password)
        {
            Click(Home.AccountFragment.View.FindViewById(Resource.Id.SignInAsUserBtn));
            var signIn = WaitFor(() => ActivityThread.Top as SignInActivity);
            OnMain(() =>
            {
                signIn.FindViewById(Resource.Id.SignInButtonWithEmail).PerformClick();
                signIn.FindViewById<EditText>(Resource.Id.EmailEditText).Text = email;
                signIn.FindViewById<EditText>(Resource.Id.PasswordEditText).Text = password;
                signIn.FindViewById(Resource.Id.SignInWithEmailSubmitButton).PerformClick();
            });
            WaitFor(() => ActivityThread.Top as HomeActivity);
        }

        /// <summary>
        /// Waits for the newest alert dialog that has a message and returns that message.
        /// </summary>
        private string AlertShown() => WaitFor(() => Dialog.Showing.OfType<AndroidX.AppCompat.App.AlertDialog>().LastOrDefault()?.Message);

        [Fact]
        public void SignInShowsTheErrorOrTheAccountAndItsPlanThenSignsOut()
        {
            Server.AddAccount("farmer@field.example", "right-pass");
            // The account on the Standard plan is the one whose plan title must later read Plus.
            Server.AddAccount("plus@field.example", "plus-pass", "Standard");
            var account = OpenAccountScreen();

            SignInFromTheSignInScreen("farmer@field.example", "wrong-pass");
            Assert.Contains("Incorrect username or password.", AlertShown());
            Assert.False(App.NaviService.ConnectSession.IsSignedIn);
            // The error alert is dismissed so the next AlertShown cannot return its message.
            OnMain(() => { foreach (var dialog in Dialog.Showing) dialog.Dismiss(); });

            SignInFromTheSignInScreen("farmer@field.example", "right-pass");
            Assert.Contains("farmer@field.example", AlertShown());
            Assert.True(App.NaviService.ConnectSession.IsSignedIn);
            Click(account.View.FindViewById(Resource.Id.accountFragmentTab2));
            // The tab fills the account's texts from a background read.
            WaitUntil(() => account.View.FindViewById<TextView>(Resource.Id.userEmail).Text == "farmer@field.example");
            OnMain(() =>
            {
                // A free account shows the first subscription block with the free plan's display
                // name.
                Assert.Equal(PlanEnum.Free, App.NaviService.AccountManager.MyPlan);
                Assert.Equal(ViewStates.Visible, account.View.FindViewById(Resource.Id.accountFragmentSubscriptionRL).Visibility);
                Assert.Equal(App.GetString(Resource.String.FreePlanDisplayName), account.View.FindViewById<TextView>(Resource.Id.planTitle).Text);
            });

            OnMain(() => { foreach (var dialog in Dialog.Showing) dialog.Dismiss(); });
            Click(account.View.FindViewById(Resource.Id.AccountFragmentSignOutButton));
            // The sign-out asks for confirmation, and the newest alert's positive button gives it.
            OnMain(() => Dialog.Showing.OfType<AndroidX.AppCompat.App.AlertDialog>().Last().GetButton((int)DialogButtonType.Positive).PerformClick());
            // The marker string is only a non-null value; it makes WaitFor return once the session
            // reports it is signed out.
            WaitFor(() => App.NaviService.ConnectSession.IsSignedIn ? null : "signed out");

            SignInFromTheSignInScreen("plus@field.example", "plus-pass");
            // The account screen is opened again and its plan tab selected again for the account
            // now signed in.
            account = OpenAccountScreen();
            Click(account.View.FindViewById(Resource.Id.accountFragmentTab2));
            WaitFor(() => account.View.FindViewById<TextView>(Resource.Id.planTitle).Text == "Plus" ? "Plus" : null);
            // The Standard account shows the second subscription block instead of the first.
            OnMain(() => Assert.Equal(ViewStates.Visible, account.View.FindViewById(Resource.Id.accountFragmentSubscriptionRL2).Visibility));
        }

        /// <summary>
        /// The account's access token outlives its lifetime while signed in: its plan is read with a
        /// renewed token, and the sign-out, whose handler on home reads the plan, does not block.
        /// </summary>
        [Fact]
        public void PastItsAccessTokensLifetimeTheAccountReadsItsPlanAndSignsOutWithoutBlocking()
        {
            Server.AddAccount("late@field.example", "late-pass", "Standard");
            var service = App.NaviService;
            // Polls read every 50 ms on a pool thread and gives false if it has not become true
            // within 30 seconds, so a blocking call fails the assertion instead of hanging the
            // test.
            bool Within(System.Func<bool> read) => Task.Run(() => { while (!read()) Thread.Sleep(50); }).Wait(TimeSpan.FromSeconds(30));
            // With a 10-second token lifetime, the deadline set just before sign-in falls one
            // second after the token would expire.
            Server.AccessTokenLifetime = TimeSpan.FromSeconds(10);
            try
            {
                var expired = DateTime.Now.AddSeconds(11);
                service.ConnectSession.SignIn("late@field.example", "late-pass");
                Assert.True(Within(() => service.AccountManager.MyPlan == PlanEnum.Standard));
                // Sleeps until that deadline, or not at all if the plan read already took longer.
                Thread.Sleep(expired > DateTime.Now ? expired - DateTime.Now : TimeSpan.Zero);
            }
            finally
            {
                // The lifetime goes back to one hour even when an assertion failed, because the
                // server is shared with the rest of the collection.
                Server.AccessTokenLifetime = TimeSpan.FromHours(1);
            }

            // The account read again, as when the network comes back.
            service.AccountManager.ClearCache();
            Assert.True(Within(() => service.AccountManager.MyPlan == PlanEnum.Standard), "the plan was not read");
            // SignOut is called on each poll until it returns true. After that the plan must fall
            // back to Free, and all of it must finish within 30 seconds.
            Assert.True(Within(() => service.ConnectSession.SignOut() && service.AccountManager.MyPlan == PlanEnum.Free), "the sign-out blocked");
        }

        /// <summary>
        /// The server refuses to renew the expired access token of an account while its plan is read:
        /// the sign-out that the read raises, whose handler on home reads the plan again, does not
        /// block the read.
        /// </summary>
        [Fact]
        public void RenewalRefusedWhileThePlanIsReadSignsOutWithoutBlocking()
        {
            var account = Server.AddAccount("gone@field.example", "gone-pass", "Standard");
            var service = App.NaviService;
            // A lifetime of minus one minute makes every token the server issues already expired,
            // so the next read must try a renewal.
            Server.AccessTokenLifetime = TimeSpan.FromMinutes(-1);
            try
            {
                service.ConnectSession.SignIn("gone@field.example", "gone-pass");
                // The renewal names the account by its e-mail, which the server no longer knows.
                account.Email = "moved@field.example";
                service.AccountManager.ClearCache();
                // The plan is read on a pool thread so a blocked read appears as a failed
                // 30-second wait.
                var plan = Task.Run(() => service.AccountManager.MyPlan);
                Assert.True(plan.Wait(TimeSpan.FromSeconds(30)), "the plan read blocked");
                // The refused renewal signs the session out, so the read ends with the free plan.
                Assert.Equal(PlanEnum.Free, plan.Result);
                Assert.False(service.ConnectSession.IsSignedIn);
            }
            finally
            {
                Server.AccessTokenLifetime = TimeSpan.FromHours(1);
            }
        }

        [Fact]
        public void DeepLinkFromTheBrowserReachesHomeWithItsText()
        {
            // The browser hands the link to the app as an implicit intent; the deep-link screen's filter takes it.
            var link = new Intent(Intent.ActionView, Android.Net.Uri.Parse("agribusnavi://field/north"));
            // The browsable category and the view action together make this look like a link
            // handed over by a browser.
            link.AddCategory(Intent.CategoryBrowsable);
            OnMain(() => App.StartActivity(link));
            // The link must bring back the same Home instance, not start a new one.
            Assert.Same(Home, WaitFor(() => ActivityThread.Top as HomeActivity));
            WaitFor(() => App.HasFinisedStartUpSequence ? "started" : null);
            OnMain(() => Home.StartFragment(new HomeFragment()));
            // The expected text is the link with its scheme removed, "field/north", shown in the
            // home fragment's offline bar.
            WaitFor(() => Home.HomeFragment?.View?.FindViewById<TextView>(Resource.Id.OfflineBar).Text == "field/north" ? "shown" : null);
        }

        [Fact]
        public void SettingsFromTheDrawerSaveTheUnitsToTheServer()
        {
            var account = Server.AddAccount("units@field.example", "right-pass");
            // The account screen is opened first because the sign-in helper starts from its
            // button.
            OpenAccountScreen();
            SignInFromTheSignInScreen("units@field.example", "right-pass");

            // The home toolbar's button opens the drawer, whose settings item opens the settings screen.
            OnMain(() => Home.StartFragment(new HomeFragment()));
            var toolbar = WaitFor(() => Home.HomeFragment?.View?.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.Toolbar));
            OnMain(() =>
            {
                toolbar.ClickNavigation();
                Assert.True(Home.DrawerLayout.IsOpen);
                // Pick selects the drawer item by id on the navigation view, as a tap on that item
                // would.
                Home.FindViewById<Google.Android.Material.Navigation.NavigationView>(Resource.Id.navigationView).Pick(Resource.Id.drawermenu_settings);
            });
            var settings = WaitFor(() => ActivityThread.Top as SettingsActivity);
            Click(settings.FindViewById(Resource.Id.layout_settings_unit));
            OnMain(() =>
            {
                var choice = Dialog.Showing.OfType<AndroidX.AppCompat.App.AlertDialog>().Last();
                // The item at position 1 is the one this test expects to make the server's account
                // read Imperial.
                choice.ListView.PerformItemClick(null, 1, 1);
                choice.GetButton((int)DialogButtonType.Positive).PerformClick();
            });
            // Passes only once the server's account record holds the new unit, so the choice
            // reached the server.
            WaitFor(() => account.SystemOfUnits == "Imperial" ? "saved" : null);
            OnMain(() => Assert.Equal(App.GetString(Resource.String.settings_unit_imperial), settings.FindViewById<TextView>(Resource.Id.settings_unit_value).Text));
            // The settings activity is finished so Home is on top for the next test.
            OnMain(() => settings.Finish());
        }

        [Fact]
        public void DeviceScreenFromTheDrawerGuidesToTheStoreWhileTheToolsAppIsAbsent()
        {
            // No tools app is installed here: the default guide, with its store button, shows; the guide for an installed app does not.
            OnMain(() => Home.StartFragment(new HomeFragment()));
            var toolbar = WaitFor(() => Home.HomeFragment?.View?.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.Toolbar));
            OnMain(() =>
            {
                toolbar.ClickNavigation();
                Home.FindViewById<Google.Android.Material.Navigation.NavigationView>(Resource.Id.navigationView).Pick(Resource.Id.drawermenu_device);
            });
            // Returns the device fragment's view once Home has one after the drawer pick.
            var device = WaitFor(() => Home.DeviceFragment?.View);
            OnMain(() =>
            {
                Assert.Equal(ViewStates.Visible, device.FindViewById(Resource.Id.navi18_next_step_default_guide).Visibility);
                Assert.Equal(ViewStates.Gone, device.FindViewById(Resource.Id.navi18_next_step_guide_is_installed).Visibility);
            });
            // Going back to the home fragment leaves Home on the screen that other tests in the
            // collection start from.
            OnMain(() => Home.StartFragment(new HomeFragment()));
        }
    }
}
