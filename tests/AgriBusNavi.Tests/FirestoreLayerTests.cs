using Aid.AgriBusConnect;
using Aid.AgriBusNavi;
using Aid.AgriBusNavi.Guidance;
using Aid.GeoInfo;
using Android.Gms.Extensions;
using Firebase.Firestore;
using Xunit;
using FirestoreUtility = Aid.AgriBusConnect.FirestoreUtility;
using GeoPoint = Aid.GeoInfo.GeoPoint;

namespace AgriBusNavi.Tests
{
    public class FirestoreLayerTests
    {
        private static readonly FirebaseFirestore Store = FirebaseFirestore.Instance;

        public FirestoreLayerTests()
        {
            if (Android.App.Application.Context == null)
            {
                new Android.App.Application();
            }
        }

        private static async Task<T> Read<T>(string path) where T : IIdentifiable => ((DocumentSnapshot)await Store.Document(path).Get()).Convert<T>();

        private static async Task<List<T>> Read<T>(Query query) where T : IIdentifiable => ((QuerySnapshot)await query.Get()).Convert<T>();

        [Fact]
        public async Task SessionIdsArePooledAndTheirRelationsFound()
        {
            // The session id pool and relations as FirestoreService writes and queries them.
            var user = "user-" + FirestoreUtility.CreateAgriBusNaviFirestoreId();
            var first = FirestoreUtility.CreateAgriBusNaviFirestoreId();
            var second = FirestoreUtility.CreateAgriBusNaviFirestoreId();
            Assert.Matches("^[A-Za-z0-9]{20}_[0-9]{13}$", first);
            Assert.NotEqual(first, second);
            foreach (var id in new[] { first, second })
            {
                var pool = new Java.Util.HashMap();
                pool.Put("username", user);
                pool.Put("created_at", FirestoreUtility.GetJavaDate(DateTime.Now));
                pool.Put("updated_at", FirestoreUtility.GetJavaDate(DateTime.Now));
                await Store.Collection("session_id_pool").Document(id).Set(pool);
            }
            var relations = new Java.Util.HashMap();
            var ids = new Java.Util.ArrayList();
            ids.Add(first);
            ids.Add(second);
            relations.Put("session_ids", ids);
            await Store.Collection("session_id_relations").Document(user).Set(relations);

            var pooled = await Read<SessionIdPoolDocument>(Store.Collection("session_id_pool").WhereEqualTo(FieldPath.Of("username"), user).Limit(500));
            Assert.Equal(new[] { first, second }.OrderBy(i => i, StringComparer.Ordinal), pooled.Select(p => p.Id));
            Assert.All(pooled, p => Assert.Equal(user, p.Username));
            Assert.InRange(pooled[0].CreatedAt, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

            var related = await Read<SessionIdRelationsDocument>(Store.Collection("session_id_relations").WhereArrayContains("session_ids", second));
            Assert.Equal(new[] { first, second }, Assert.Single(related).SessionIds);
            Assert.Equal("session_id_relations/" + user, related[0].DocumentPath);
        }

        [Fact]
        public async Task FieldOutlineIsStoredAsBlobAndReadBack()
        {
            var session = FirestoreUtility.CreateAgriBusNaviFirestoreId();
            var outline = new List<GeoPoint> { new GeoPoint(35.0, 139.0, 1), new GeoPoint(35.001, 139.0, 2), new GeoPoint(35.001, 139.001, 3) };
            var geo = new Java.Util.HashMap();
            geo.Put("session_id", session);
            geo.Put("geo_points", Blob.FromBytes(FirestoreUtility.GetFieldItemsGeometriesBlob(outline)));
            var geoRef = Store.Collection("geo_items_field").Document("v1").Collection("sessions").Document(session).Collection("field_item_geo").Document("g1");
            await geoRef.Set(geo);

            var document = await Read<FieldItemGeoDocument>(geoRef.Path);
            Assert.Equal(session, document.SessionId);
            Assert.Equal(outline.Select(p => (p.LatLonPoint.Lat, p.LatLonPoint.Lon, p.LatLonPoint.Z)), document.GeoPoints.Select(p => (p.Lat, p.Lon, p.Z)));
            Assert.Equal(geoRef, document.GetDocumentReference("v1"));
        }

        [Fact]
        public async Task RefLinePointsKeepTheirGuidanceAttributes()
        {
            var path = new Polyline(AutoDrivePathNumericAttributeInfo.NumericAttriuteSettings);
            path.AddNew(new LatLonPoint(35.0, 139.0, 0));
            path.AddNew(new LatLonPoint(35.001, 139.0, 0));
            path.SetNumericAttributeValue(path[1], "Heading", 90);
            path.SetNumericAttributeValue(path[1], "DistanceTotalInPath", 111);
            var points = new List<GeoPoint> { path[0], path[1] };
            var geo = new Java.Util.HashMap();
            geo.Put("geo_points", Blob.FromBytes(FirestoreUtility.GetRefLineItemsGeometriesBlob(points, path)));
            var geoRef = Store.Document("geo_items_ref_line/v1/sessions/s/ref_line_item_geo/" + FirestoreUtility.CreateAgriBusNaviFirestoreId());
            await geoRef.Set(geo);

            var read = (await Read<RefLineItemGeoDocument>(geoRef.Path)).GeoPoints;
            Assert.Equal(new[] { 35.0, 35.001 }, read.Select(p => p.Lat));
            Assert.Equal((90.0, 111.0), (read[1].Heading, read[1].DistanceTotalInPath));
            Assert.Equal(0, read[0].Heading);
        }

        [Fact]
        public async Task SettingGroupIsSavedAndChosenAgain()
        {
            var session = FirestoreUtility.CreateAgriBusNaviFirestoreId();
            var group = new NaviSettingGroupsDocument(session, "correction-1", "gnss-1", "imu-1");
            var groups = Store.Collection("navi_settings_group").Document("v1").Collection("sessions").Document(session).Collection("groups");
            await groups.Document("group-1").Set(group.ConvertToHashMap());

            var chosen = Assert.Single(await Read<NaviSettingGroupsDocument>(groups));
            Assert.Equal(("group-1", session, "correction-1", "gnss-1", "imu-1"), (chosen.Id, chosen.SessionId, chosen.GnssCorrectionSettingId, chosen.GnssSettingId, chosen.ImuSettingId));
        }

        [Fact]
        public void RemoteConfigAnswersTheAppDefaults()
        {
            var config = new RemoteConfigSettings();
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
                Firebase.Auth.FirebaseAuth.Instance.SignInWithCustomToken(session.GetFirebaseCustomToken()).GetAwaiter().GetResult();
                Assert.Equal(session.CurrentUsername, Firebase.Auth.FirebaseAuth.Instance.CurrentUser.Uid);
                Assert.False(Firebase.Auth.FirebaseAuth.Instance.SignInWithCustomToken("made-up").IsSuccessful);
            }
            finally
            {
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
            var stored = Microsoft.Maui.Storage.Preferences.Get("CurrentVehicleSettingDocumentId", null, Microsoft.Maui.ApplicationModel.AppInfo.PackageName + ".xamarinessentials");
            Assert.DoesNotContain(id, stored);
            Assert.Equal(id, await LegacySecureStorage.GetAsync("CurrentVehicleSettingDocumentId"));

            LegacySecureStorage.Remove("CurrentVehicleSettingDocumentId");
            Assert.Equal("", await LegacySecureStorage.GetAsync("CurrentVehicleSettingDocumentId"));
        }

        [Fact]
        public void NtripPasswordIsStoredEncrypted()
        {
            var stored = AidCryptoUtility.Encrypt("caster-secret");
            Assert.DoesNotContain("caster-secret", stored);
            Assert.Equal("caster-secret", AidCryptoUtility.Decrypt(stored));
        }
    }
}
