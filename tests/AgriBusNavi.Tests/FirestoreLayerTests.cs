/*
 * Tests the Firestore layer in two ways. FirestoreLayerTests writes to and reads from the
 * FirebaseFirestore instance directly, checking geometry blobs, remote config defaults, Firebase
 * sign-in with the account server's custom token and the encrypted storage of ids and passwords.
 * FirestoreLayerAppTests joins the "App" collection, so it shares the one running app of
 * AppFixture and gets it back on the signed-out home screen before each test. Its tests change the
 * app's settings and items through the service, then read Firestore and the service's caches back,
 * and their finally blocks undo what they changed for the tests after them.
 */
using Aid.AgriBusConnect;
using Aid.AgriBusNavi;
using Aid.AgriBusNavi.Guidance;
using Aid.AgriBusNavi.Sync;
using Aid.GeoInfo;
using Android.Gms.Extensions;
using LatLng = Android.Gms.Maps.Model.LatLng;
using Firebase.Firestore;
using Xunit;
using FirestoreUtility = Aid.AgriBusConnect.FirestoreUtility;
using GeoPoint = Aid.GeoInfo.GeoPoint;

namespace AgriBusNavi.Tests
{
    public class FirestoreLayerTests
    {
        /// <summary>
        /// One Firestore instance for the whole process; documents written here stay there for
        /// later reads in the same run.
        /// </summary>
        private static readonly FirebaseFirestore Store = FirebaseFirestore.Instance;

        public FirestoreLayerTests()
        {
            // An application is made only when no context exists yet, so one made earlier in the
            // process is kept.
            if (Android.App.Application.Context == null)
            {
                new Android.App.Application();
            }
        }

        /// <summary>
        /// Fetches one document by its full path and turns the snapshot into the given document
        /// type.
        /// </summary>
        private static async Task<T> Read<T>(string path) where T : IIdentifiable => ((DocumentSnapshot)await Store.Document(path).Get()).Convert<T>();

        [Fact]
        public async Task FieldOutlineIsStoredAsBlobAndReadBack()
        {
            // A fresh session id per run keeps this document apart from those of earlier runs.
            var session = FirestoreUtility.CreateAgriBusNaviFirestoreId();
            var outline = new List<GeoPoint> { new GeoPoint(35.0, 139.0, 1), new GeoPoint(35.001, 139.0, 2), new GeoPoint(35.001, 139.001, 3) };
            var geo = new Java.Util.HashMap();
            geo.Put("session_id", session);
            // The outline is packed into one blob instead of a list of points; the read below
            // checks that the blob unpacks to the same points.
            geo.Put("geo_points", Blob.FromBytes(FirestoreUtility.GetFieldItemsGeometriesBlob(outline)));
            var geoRef = Store.Collection("geo_items_field").Document("v1").Collection("sessions").Document(session).Collection("field_item_geo").Document("g1");
            await geoRef.Set(geo);

            var document = await Read<FieldItemGeoDocument>(geoRef.Path);
            Assert.Equal(session, document.SessionId);
            // The heights 1, 2 and 3 are compared too, so a blob that dropped Z would fail.
            Assert.Equal(outline.Select(p => (p.LatLonPoint.Lat, p.LatLonPoint.Lon, p.LatLonPoint.Z)), document.GeoPoints.Select(p => (p.Lat, p.Lon, p.Z)));
            // The document rebuilds the same reference from its session id and id under version
            // v1, the path the test wrote it to.
            Assert.Equal(geoRef, document.GetDocumentReference("v1"));
        }

        [Fact]
        public async Task RefLinePointsKeepTheirGuidanceAttributes()
        {
            // Built with the auto-drive numeric attribute settings so its points can carry Heading
            // and DistanceTotalInPath.
            var path = new Polyline(AutoDrivePathNumericAttributeInfo.NumericAttriuteSettings);
            path.AddNew(new LatLonPoint(35.0, 139.0, 0));
            path.AddNew(new LatLonPoint(35.001, 139.0, 0));
            path.SetNumericAttributeValue(path[1], "Heading", 90);
            // Only the second point gets values; the first keeps none, and the read below expects
            // its Heading as 0.
            path.SetNumericAttributeValue(path[1], "DistanceTotalInPath", 111);
            var points = new List<GeoPoint> { path[0], path[1] };
            var geo = new Java.Util.HashMap();
            geo.Put("geo_points", Blob.FromBytes(FirestoreUtility.GetRefLineItemsGeometriesBlob(points, path)));
            // A new id per run keeps the line document from overwriting one of an earlier run.
            var geoRef = Store.Document("geo_items_ref_line/v1/sessions/s/ref_line_item_geo/" + FirestoreUtility.CreateAgriBusNaviFirestoreId());
            await geoRef.Set(geo);

            var read = (await Read<RefLineItemGeoDocument>(geoRef.Path)).GeoPoints;
            Assert.Equal(new[] { 35.0, 35.001 }, read.Select(p => p.Lat));
            Assert.Equal((90.0, 111.0), (read[1].Heading, read[1].DistanceTotalInPath));
            Assert.Equal(0, read[0].Heading);
        }

        [Fact]
        public void RemoteConfigAnswersTheAppDefaults()
        {
            var config = new RemoteConfigSettings();
            // The settings are ready at once and answer the defaults, with no fetch in between.
            Assert.True(config.IsReady);
            Assert.False(config.GetBoolean(RemoteConfigSettings.ConfigKeys.connect_server_maintenance));
            Assert.Equal("0.0.0.0", config.GetString(RemoteConfigSettings.ConfigKeys.fw_version_g2_esp));
            Assert.Equal("[]", config.GetString(RemoteConfigSettings.ConfigKeys.now_users));
            Assert.Equal(0, config.GetLong(RemoteConfigSettings.ConfigKeys.production_version_code));
        }

        [Fact]
        public void FirebaseSignInTakesTheAccountServersCustomToken()
        {
            // FirestoreService signs in to Firebase with the token that ConnectSession gets for the
            // signed-in account; the Firebase user is then that account's user name.
            using var server = new AgriBusConnect.Stubs.AccountServer().Start();
            ManagerClient.RegionUrl = server.BaseUrl + "region";
            var session = new ConnectSession(Android.App.Application.Context);
            session.ManagerClient.BaseUrl = server.BaseUrl;
            server.AddAccount("grower@field.example", "pass");
            Assert.NotNull(session.SignIn("grower@field.example", "pass", false));
            try
            {
                // Waited on synchronously, so the assertion sees the signed-in Firebase user.
                Firebase.Auth.FirebaseAuth.Instance.SignInWithCustomToken(session.GetFirebaseCustomToken()).GetAwaiter().GetResult();
                Assert.Equal(session.CurrentUsername, Firebase.Auth.FirebaseAuth.Instance.CurrentUser.Uid);
                // A token the server never issued makes the task unsuccessful instead of throwing.
                Assert.False(Firebase.Auth.FirebaseAuth.Instance.SignInWithCustomToken("made-up").IsSuccessful);
            }
            finally
            {
                // Both sign-outs run even when an assertion fails, so later tests find Firebase
                // and the session signed out.
                Firebase.Auth.FirebaseAuth.Instance.SignOut();
                session.SignOut();
            }
        }

        [Fact]
        public async Task ChosenSettingIdIsKeptEncryptedAndReadBackFromSecureStorage()
        {
            // The app saves the chosen setting's id with Xamarin.Essentials' secure storage and
            // reads it back at the next start through its legacy secure storage.
            var id = FirestoreUtility.CreateAgriBusNaviFirestoreId();
            await Xamarin.Essentials.SecureStorage.SetAsync("CurrentVehicleSettingDocumentId", id);
            // The raw value is read from the preferences file that Xamarin.Essentials keeps under
            // the package name plus ".xamarinessentials"; it must not contain the id in plain
            // text.
            var stored = Microsoft.Maui.Storage.Preferences.Get("CurrentVehicleSettingDocumentId", null, Microsoft.Maui.ApplicationModel.AppInfo.PackageName + ".xamarinessentials");
            Assert.DoesNotContain(id, stored);
            Assert.Equal(id, await LegacySecureStorage.GetAsync("CurrentVehicleSettingDocumentId"));

            LegacySecureStorage.Remove("CurrentVehicleSettingDocumentId");
            // A removed key reads back as an empty string, not null.
            Assert.Equal("", await LegacySecureStorage.GetAsync("CurrentVehicleSettingDocumentId"));
        }

        [Fact]
        public void NtripPasswordIsStoredEncrypted()
        {
            var stored = AidCryptoUtility.Encrypt("caster-secret");
            // The encrypted text must not contain the password, and decryption must give it back
            // unchanged.
            Assert.DoesNotContain("caster-secret", stored);
            Assert.Equal("caster-secret", AidCryptoUtility.Decrypt(stored));
        }
    }
}

namespace AgriBusNavi.Tests
{
    /// <summary>
    /// The Firestore layer in the running app: its service, its settings, its FirestoreService and
    /// its storage handlers.
    /// </summary>
    [Collection("App")]
    public class FirestoreLayerAppTests
    {
        /// <summary>
        /// The fixture shared by every test of the App collection.
        /// </summary>
        private readonly AppFixture App;

        public FirestoreLayerAppTests(AppFixture app)
        {
            App = app;
            // xUnit makes a new instance for each test, so every test starts on the home screen,
            // signed out.
            app.Home();
        }

        /// <summary>
        /// Three points 0.001 degrees apart, used as field outline, line and track.
        /// </summary>
        private static readonly List<LatLonPoint> Outline = new List<LatLonPoint> { new LatLonPoint(35.0, 139.0, 0), new LatLonPoint(35.001, 139.0, 0), new LatLonPoint(35.001, 139.001, 0) };

        /// <summary>
        /// Firestore takes the document as a HashMap, so it is converted before it is written.
        /// </summary>
        private static async Task Set(IIdentifiable document, DocumentReference reference) => await reference.Set(document.ConvertToHashMap());

        /// <summary>
        /// The other device of the user: its session id, pooled under the user and in the user's
        /// relations, and a field and a reference line that it wrote.
        /// </summary>
        private static async Task<(string Field, string RefLine)> OtherSession(string session, string user)
        {
            // The pool entry ties the other session id to the user, and the relations list only
            // that session, as if another device had signed in before.
            var pool = new Java.Util.HashMap();
            pool.Put("username", user);
            pool.Put("created_at", FirestoreUtility.GetJavaDate(DateTime.Now));
            await FirebaseFirestore.Instance.Collection("session_id_pool").Document(session).Set(pool);
            var relations = new Java.Util.HashMap();
            var sessionIds = new Java.Util.ArrayList();
            sessionIds.Add(session);
            relations.Put("session_ids", sessionIds);
            await FirebaseFirestore.Instance.Document("session_id_relations/" + user).Set(relations);

            var ids = (Field: FirestoreUtility.CreateAgriBusNaviFirestoreId(), RefLine: FirestoreUtility.CreateAgriBusNaviFirestoreId());
            var fieldGeo = new FieldItemGeoDocument { Id = ids.Field, SessionId = session, GeoPoints = Outline.Select(p => new GeoPointForFieldItem(p.Lat, p.Lon, p.Z)).ToList() };
            // The geometry document is written before the props that refer to it by its path.
            await Set(fieldGeo, fieldGeo.GetDocumentReference());
            // Created an hour ago so it is older than what the app writes in the test.
            var field = new FieldItemPropsDocument { Id = ids.Field, SessionId = session, Name = "other field", GeoReference = fieldGeo.GetDocumentReference().Path, CreatedAt = DateTime.Now.AddHours(-1) };
            await Set(field, field.GetDocumentReference());
            var lineGeo = new RefLineItemGeoDocument { Id = ids.RefLine, SessionId = session, GeoPoints = Outline.Select(p => new GeoPointForRefLineItem(p.Lat, p.Lon, p.Z)).ToList() };
            await Set(lineGeo, lineGeo.GetDocumentReference());
            var line = new RefLineItemPropsDocument { Id = ids.RefLine, SessionId = session, Name = "other line", GeoReference = lineGeo.GetDocumentReference().Path, CreatedAt = DateTime.Now.AddHours(-1) };
            await Set(line, line.GetDocumentReference());
            return ids;
        }

        [Fact]
        public async Task ChangedSettingsAreKeptSentToFirestoreAndChosenAgainWithTheirGroupAfterARestart()
        {
            var service = AgriBusNaviService.Instance;
            var firestore = service.FirestoreService;
            var session = firestore.CurrentSessionId;
            var settings = service.NaviSettings;
            // The five values are kept so the finally block can restore them through one tuple
            // assignment.
            var before = (settings.CurrentVehicleSetting.WheelBase, settings.CurrentImplementSetting.WorkWidth, settings.CurrentGnssSetting.SingleAntennaHeadingLowPassFilterRatio, settings.CurrentImuSetting.GyroLowPassFilterRatio, settings.CurrentAutoSteerSetting.SightPointOffset);
            string[] keys = { "CurrentVehicleSettingDocumentId", "CurrentImplementSettingDocumentId", "CurrentAutoSteerSettingDocumentId", "CurrentSettingGroupDocumtnId" };
            try
            {
                settings.CurrentVehicleSetting.WheelBase = 2.45;
                settings.CurrentImplementSetting.WorkWidth = 4.2;
                settings.CurrentGnssSetting.SingleAntennaHeadingLowPassFilterRatio = 0.35;
                settings.CurrentImuSetting.GyroLowPassFilterRatio = 0.15;
                settings.CurrentAutoSteerSetting.SightPointOffset = 1.25;

                // The settings as the service makes them at its start: read back from the preferences and sent to Firestore.
                var restarted = new AgriBusNaviFirestoreSettings(firestore, App.App.VersionCode);
                restarted.CreateInitialSettingIfNeed(firestore.SessionIds);
                Assert.Equal((2.45, 4.2, 0.35, 0.15, 1.25), (restarted.CurrentVehicleSetting.WheelBase, restarted.CurrentImplementSetting.WorkWidth, restarted.CurrentGnssSetting.SingleAntennaHeadingLowPassFilterRatio, restarted.CurrentImuSetting.GyroLowPassFilterRatio, restarted.CurrentAutoSteerSetting.SightPointOffset));
                // The condition runs on the main looper and reads Firestore again on each try,
                // until the vehicle setting with the changed wheel base is stored there.
                AppFixture.WaitUntil(() => firestore.LoadVehicleSettings().Result.Any(v => v.Id == restarted.CurrentVehicleSetting.Id && v.WheelBase == 2.45));

                // Its GNSS, correction and IMU settings saved as a group, which is chosen with the others.
                var groupRef = restarted.GetSettingGroupDocumentReference(session, FirestoreUtility.CreateAgriBusNaviFirestoreId());
                // The group document holds the ids of the current GNSS correction, GNSS and IMU
                // settings.
                await groupRef.Set(new NaviSettingGroupsDocument(session, restarted.CurrentGnssCorrectionSetting.Id, restarted.CurrentGnssSetting.Id, restarted.CurrentImuSetting.Id).ConvertToHashMap());
                var chosen = new[] { restarted.CurrentVehicleSetting.Id, restarted.CurrentImplementSetting.Id, restarted.CurrentAutoSteerSetting.Id, groupRef.Id };
                // Each key takes the id at the same index: vehicle, implement, auto-steer, then
                // the group.
                for (int i = 0; i < keys.Length; i++)
                {
                    await Xamarin.Essentials.SecureStorage.SetAsync(keys[i], chosen[i]);
                }
                var again = new AgriBusNaviFirestoreSettings(firestore, App.App.VersionCode);
                // The new settings object loads every setting of the user's sessions before
                // SetCurrentSettings picks the chosen ones by the stored ids.
                await again.LoadAllFireSettings(firestore.SessionIds);
                await again.SetCurrentSettings();
                Assert.Equal(chosen, new[] { again.CurrentVehicleSetting.Id, again.CurrentImplementSetting.Id, again.CurrentAutoSteerSetting.Id, again.CurrentSettingGroup.Id });
                // GNSS and IMU have no key of their own; they come back through the chosen group.
                Assert.Equal((restarted.CurrentGnssSetting.Id, restarted.CurrentImuSetting.Id), (again.CurrentGnssSetting.Id, again.CurrentImuSetting.Id));
                Assert.Equal((2.45, 0.35, 0.15), (again.CurrentVehicleSetting.WheelBase, again.CurrentGnssSetting.SingleAntennaHeadingLowPassFilterRatio, again.CurrentImuSetting.GyroLowPassFilterRatio));
            }
            finally
            {
                (settings.CurrentVehicleSetting.WheelBase, settings.CurrentImplementSetting.WorkWidth, settings.CurrentGnssSetting.SingleAntennaHeadingLowPassFilterRatio, settings.CurrentImuSetting.GyroLowPassFilterRatio, settings.CurrentAutoSteerSetting.SightPointOffset) = before;
                foreach (var key in keys)
                {
                    // The stored ids are removed so later settings objects do not pick these
                    // choices again.
                    LegacySecureStorage.Remove(key);
                }
            }
        }

        [Fact]
        public async Task ItemsSavedByTheAppReachFirestoreAndThoseOfTheUsersOtherSessionAreListed()
        {
            var service = AgriBusNaviService.Instance;
            var firestore = service.FirestoreService;
            // The account server hands out the user name, which is the key of that user's
            // relations and pool entries.
            var user = App.Server.AddAccount("sync@field.example", "pass").Username;
            var other = FirestoreUtility.CreateAgriBusNaviFirestoreId();
            var otherItems = await OtherSession(other, user);
            var otherTask = await TaskRecordTests.Record(other, "other work", DateTime.Now.AddHours(-2), TimeSpan.FromHours(1), 1000, 100);

            // Signed in, the app finds the other session id of the user and joins its own to the relations.
            service.ConnectSession.SignIn("sync@field.example", "pass");
            // The other session's id is found only after sign-in, so the test waits for it on the
            // main looper.
            AppFixture.WaitUntil(() => firestore.SessionIds.Contains(other));
            var session = firestore.CurrentSessionId;
            var relations = await firestore.GetDocumentByDocumentPath<SessionIdRelationsDocument>("session_id_relations/" + user);
            // The other session comes first and this device's own session is appended after it.
            Assert.Equal(new[] { other, session }, relations.SessionIds);
            Assert.Equal(user, (await firestore.GetDocumentByDocumentPath<SessionIdPoolDocument>("session_id_pool/" + session)).Username);

            // A field drawn on the map, a reference line of the A-B button and a finished task record.
            await firestore.CreateFieldItem("north", 12000, Outline.Select(p => new LatLng(p.Lat, p.Lon)).ToList());
            // The line is made and reported on the main looper, and OnMain hands the created line
            // back out.
            var line = AppFixture.OnMain(() =>
            {
                var created = service.GuidanceController.AutoDriveModule.CreateRefLineFromDirection(33.3f, Outline[0].ToUtmPoint());
                service.OnRefLineCreated(created, null, true);
                return created;
            });
            var track = new Polyline();
            Outline.ForEach(p => track.AddNew(p));
            var task = new TaskRecordItem(new GeoInfoModule(track), user, session, FirestoreUtility.CreateAgriBusNaviFirestoreId(), BehaviorOnSyncEnum.Insert, BehaviorOnSyncEnum.Insert, false)
            {
                StartTime = DateTime.Now.AddMinutes(-30), EndTime = DateTime.Now, DistanceOnEnded = 250,
            };
            service.StorageManager.TaskRecordItemHandler.Add(task, false);
            // The task is marked modified after it is added, so SaveAll writes it.
            task.SetModified();
            service.StorageManager.SaveAll();
            try
            {
                // Waits until the reference line reached the cached documents before reading the
                // caches.
                AppFixture.WaitUntil(() => firestore.CachedRefLineItemDocuments.Any(d => d.PropsDocumentId == line.ModuleKey));

                // The app's lists hold both sessions' items, each with the points of its geometry blob.
                await firestore.LoadFieldItemDocuments(true);
                await firestore.LoadRefLineItemDocuments(true);
                await firestore.LoadTaskRecordItemDocuments(true, PlanEnum.Free);
                // Firestore may hold items of other tests, so only the two sessions of this test
                // are kept.
                var fields = firestore.CachedFieldItemDocuments.Where(d => d.Props.SessionId == session || d.Props.SessionId == other).ToList();
                Assert.Equal(new[] { "north", "other field" }, fields.Select(d => d.Props.Name).OrderBy(n => n));
                var lines = firestore.CachedRefLineItemDocuments.Where(d => d.Props.Id == line.ModuleKey || d.Props.Id == otherItems.RefLine).ToList();
                Assert.Equal(2, lines.Count);
                var tasks = firestore.CachedTaskRecordItemDocuments.Where(d => d.PropsDocumentId == task.PropsDocumentId || d.PropsDocumentId == otherTask).ToList();
                Assert.Equal(2, tasks.Count);
                foreach (var field in fields)
                {
                    Assert.Equal(Outline.Select(p => p.Lat), (await field.GeoPoints()).Select(p => p.Lat));
                }
                Assert.Equal(new[] { line.Module.Shape[0].LatLonPoint.Lat, line.Module.Shape[1].LatLonPoint.Lat }, (await lines.Single(d => d.Props.Id == line.ModuleKey).GeoPoints()).Select(p => p.Lat));
                // The direction was given as the float 33.3f, which as a double is about
                // 33.2999992; the comparison is to three decimal places.
                Assert.Equal(33.3, lines.Single(d => d.Props.Id == line.ModuleKey).Props.RefDirection, 3);
                // The line changed while it has its A point alone: the cached props take the change too.
                service.OnRefLineUpdated(new RefLineItem(line.Module, user, BehaviorOnSyncEnum.Update) { RefDirection = 40.5f, RefLineStartIndex = 0 });
                var updated = firestore.CachedRefLineItemDocuments.Single(d => d.Props.Id == line.ModuleKey).Props;
                // The cached props take the new direction, and with only the A point both indexes
                // stay 0.
                Assert.Equal((40.5, 0, 0), (updated.RefDirection, updated.RefLineStartIndex, updated.RefLineEndIndex));
                // The task's geometry is one track whose points are the outline's.
                Assert.Equal(Outline.Select(p => p.Lat), (await tasks.Single(d => d.PropsDocumentId == task.PropsDocumentId).GeoPoints()).Single().Select(p => p.Lat));
                // The distance comes from DistanceOnEnded, set when the task was made.
                Assert.Equal(250, tasks.Single(d => d.PropsDocumentId == task.PropsDocumentId).Distance);
            }
            finally
            {
                // Clearing the guidance line runs on the main looper; the stored items are then
                // removed and the app signed out for the next test.
                AppFixture.OnMain(() => service.GuidanceController.AutoDriveModule.ClearRefLine());
                service.StorageManager.RefLineItemHandler.Remove(line.ModuleKey);
                service.StorageManager.TaskRecordItemHandler.Remove(task.Key);
                service.ConnectSession.SignOut();
            }
        }
    }
}
