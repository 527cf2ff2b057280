/*
 * Tests the account and cloud-sync side of ConnectSession and StorageManager against a loopback
 * AccountServer, with no running app. A module initializer first points the host's data folder at
 * a per-process temp folder. AccountServerTestsBase then gives each test its own server, a
 * ConnectSession aimed at it and a signed-out start, and signs out and stops the server again in
 * Dispose. The tests seed accounts, items and settings on the server, drive the session or
 * storage, and check both the session's answers and what the server recorded.
 */
using System.IO.Compression;
using System.Text;
using System.Text.Json.Nodes;
using Aid.AgriBusConnect;
using Aid.AgriBusNavi;
using Aid.AgriBusNavi.Sync;
using Aid.GeoInfo;
using AgriBusConnect.Stubs;
using Xunit;

namespace AgriBusNavi.Tests
{
    internal static class TestDataFolder
    {
        /// <summary>
        /// The host stand-in keeps the device's accounts and storage under its data folder: each test
        /// run gets its own, so runs side by side on one machine do not sign each other out.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void KeepApart()
        {
            // A module initializer runs before any other code of the test assembly touches the
            // host. The folder name carries the process id, so each run reads and writes only its
            // own accounts and storage.
            Android.Content.Context.DataRoot = Path.Combine(Path.GetTempPath(), "agribusnavi-test-" + Environment.ProcessId);
        }
    }

    /// <summary>A signed-out ConnectSession pointed at its own loopback account server.</summary>
    public abstract class AccountServerTestsBase : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the server is already started and
        /// its BaseUrl known when the constructor uses it.
        /// </summary>
        protected readonly AccountServer Server = new AccountServer().Start();
        protected readonly ConnectSession Session;

        protected AccountServerTestsBase()
        {
            // RegionUrl is static, so every ConnectSession made later in the process asks this
            // server; each test's constructor sets it again for its own server.
            ManagerClient.RegionUrl = Server.BaseUrl + "region";
            Session = new ConnectSession(new Android.App.Application());
            Session.ManagerClient.BaseUrl = Server.BaseUrl;
            // Accounts kept in the data folder by an earlier test could leave the session signed
            // in; signing out here gives each test the same start.
            Session.SignOut();
        }

        public void Dispose()
        {
            // Signing out before stopping the server leaves the shared data folder signed out for
            // the next test.
            Session.SignOut();
            Server.Dispose();
        }
    }

    /// <summary>The account jobs through ConnectSession, as the app calls it, against the loopback account server.</summary>
    [Collection("CloudAccount")]
    public class CloudAccountTests : AccountServerTestsBase
    {

        [Fact]
        public void SignInChecksThePassword()
        {
            Server.AddAccount("farmer@field.example", "right-pass");
            ApiError error = null;
            Session.OnSignInFailed += (s, e) => error = e.ApiError;

            Assert.Null(Session.SignIn("farmer@field.example", "wrong-pass", false));
            // The failure comes back through the OnSignInFailed event, not the return value, which
            // is only null.
            Assert.Equal("NotAuthorizedException", error.Code);
            Assert.Equal("Incorrect username or password.", error.Message);
            Assert.False(Session.IsSignedIn);

            // A Google sign-in that never comes back from the browser fails the same way.
            error = null;
            Assert.Null(Session.OAuthLoginAsync(false).Result);
            Assert.NotNull(error);
            Assert.False(Session.IsSignedIn);

            var info = Session.SignIn("farmer@field.example", "right-pass", false);
            Assert.Equal("farmer@field.example", info.Email);
            Assert.True(Session.IsSignedIn);
            // The session keeps the server's generated user name, not the e-mail it signed in
            // with.
            Assert.Equal(Server.Accounts[0].Username, Session.CurrentUsername);
        }

        [Fact]
        public void ExpiredAccessTokenIsRefreshedAndSignOutForgetsIt()
        {
            Server.AddAccount("farmer@field.example", "right-pass");
            // A negative lifetime makes the issued access token expired from the start, so the
            // next GetUserAndTokenInfo has to refresh it.
            Server.AccessTokenLifetime = TimeSpan.FromMinutes(-1);
            Session.SignIn("farmer@field.example", "right-pass");
            var expired = Session.AccessToken;
            // Restored before the refresh so the new token is valid and not refreshed yet again.
            Server.AccessTokenLifetime = TimeSpan.FromHours(1);

            var refreshed = Session.GetUserAndTokenInfo();
            Assert.NotNull(refreshed);
            Assert.NotEqual(expired, Session.AccessToken);
            Assert.Equal("farmer@field.example", Session.GetUserInfo().Email);

            Assert.True(Session.SignOut());
            Assert.False(Session.IsSignedIn);
            Assert.Null(Session.GetUserAndTokenInfo());
        }

        [Fact]
        public void AWrongRefreshTokenIsRefusedAndSignsOut()
        {
            Server.AddAccount("farmer@field.example", "right-pass");
            Server.AccessTokenLifetime = TimeSpan.FromMinutes(-1);
            var info = Session.SignIn("farmer@field.example", "right-pass");
            // The assertions below expect the session to refresh with this changed token and get
            // it refused.
            info.RefreshToken = "not-a-token";

            Assert.Null(Session.GetUserAndTokenInfo());
            Assert.Equal("NotAuthorizedException", Session.RefreshError.Code);
            Assert.False(Session.IsSignedIn);
        }

        [Fact]
        public void SignedOutUserIsNotPaying()
        {
            Server.AddAccount("farmer@field.example", "right-pass", "Standard");
            // Signed out, the session answers Basic even though the account on the server carries
            // Standard; only after sign-in is the account's plan read.
            Assert.Equal(Connect.Manager.Client.Model.UserInfo.FunctionalityEnum.Basic, Session.GetUserInfo().Functionality);

            Session.SignIn("farmer@field.example", "right-pass");
            Assert.Equal(Connect.Manager.Client.Model.UserInfo.FunctionalityEnum.Standard, Session.GetUserInfo().Functionality);
        }

        [Fact]
        public void AccountJobs()
        {
            // Sign-up and sign-in in one go
            string signedUp = null;
            Session.OnSignUpSuccess += (s, e) => signedUp = e.Email;
            Assert.NotNull(Session.SimpleSignUpAndSignIn("new@field.example", "first-pass"));
            Assert.Equal("new@field.example", signedUp);
            // A sign-up ends in the region that the server answers on RegionUrl.
            Assert.Equal("jp", Session.CurrentRegion);

            // Password change checks the current one
            ApiError changeError = null;
            Session.OnChangePasswordFailed += (s, e) => changeError = e.ApiError;
            Session.ChangePassword("bad-pass", "second-pass");
            Assert.Equal("NotAuthorizedException", changeError.Code);
            var changed = false;
            Session.OnChangePasswordSucceess += (s, e) => changed = true;
            Session.ChangePassword("first-pass", "second-pass");
            Assert.True(changed);
            Assert.Equal("second-pass", Server.Accounts[0].Password);

            // User info and the system of units
            Assert.Equal("new@field.example", Session.GetUserInfo().Email);
            // The value 1 reaches the server as the name Imperial.
            Session.SaveSystemOfUnits(1);
            Assert.Equal("Imperial", Server.Accounts[0].SystemOfUnits);

            // Account removal request
            var removal = false;
            Session.OnInquireQuitSuccess += (s, e) => removal = true;
            Session.InquireQuit();
            Assert.True(removal && Server.Accounts[0].RemovalRequested);

            // Simple sign-up mails a password; a reset mails a new one that signs in
            Session.SignOut();
            Session.SimpleSignUp("other@field.example");
            Assert.Equal("other@field.example", signedUp);
            var reset = false;
            Session.OnResetPasswordSuccess += (s, e) => reset = true;
            Session.ResetPassword("other@field.example");
            Assert.True(reset);
            // The reset mail carries the new password after its first ": ", so Split(": ")[1]
            // takes it; for a text "password: abc" it yields "abc". Last picks the newest mail to
            // that address, the reset rather than the sign-up mail.
            var mailed = Server.SentMails.Last(m => m.To == "other@field.example").Text.Split(": ")[1];
            Assert.NotNull(Session.SignIn("other@field.example", mailed));
        }

        [Fact]
        public void FirebaseCustomTokenAndPurchaseRecord()
        {
            Server.AddAccount("farmer@field.example", "right-pass");
            // Signed out there is no custom token to get.
            Assert.Null(Session.GetFirebaseCustomToken());
            Session.SignIn("farmer@field.example", "right-pass");

            var customToken = Session.GetFirebaseCustomToken();
            // The server maps each custom token it issued to the user name it was issued for.
            Assert.Equal(Server.Accounts[0].Username, Server.FirebaseCustomTokens[customToken]);

            var purchase = new PurchaseInfo { OrderId = "GPA.1", ProductId = "standard_plan", PurchaseToken = "token-1", PurchaseTime = 1 };
            Assert.True(Session.TrySavePurchaseInfoToServer(purchase));
            // The purchase is filed under this device's id and the key standardPlan, which the
            // product id standard_plan becomes.
            Assert.Equal("token-1", (string)Server.Accounts[0].Purchases[Session.DeviceId]["standardPlan"]["purchaseToken"]);
            // Recording a purchase does not change the account's plan on the server.
            Assert.Equal("Free", Server.Accounts[0].Plan);
        }

        /// <summary>
        /// Adds three points in UTM zone 54S (388000/3949000, 388100/3949000, 388100/3949050), a
        /// right triangle with legs of 100 m east and 50 m north, which serves as a polygon or a
        /// polyline. Each call makes a new Guid key, so the local and remote items never share a
        /// key.
        /// </summary>
        private static GeoInfoModule Module(Shape shape, string name)
        {
            var zone = new UtmZone("54S");
            shape.AddNew(new UtmPoint(388000, 3949000, 0, zone));
            shape.AddNew(new UtmPoint(388100, 3949000, 0, zone));
            shape.AddNew(new UtmPoint(388100, 3949050, 0, zone));
            return new GeoInfoModule(shape) { Key = Guid.NewGuid().ToString(), Name = name };
        }

        private static byte[] Gzip(string text)
        {
            using (var stream = new MemoryStream())
            {
                // The GZipStream writes its last block only when disposed, so it must be closed
                // before ToArray; ToArray still works on the MemoryStream that it closes with it.
                using (var gzip = new GZipStream(stream, CompressionMode.Compress))
                {
                    gzip.Write(Encoding.UTF8.GetBytes(text));
                }
                return stream.ToArray();
            }
        }

        [Fact]
        public void ItemsAndSettingsSyncBothWays()
        {
            Server.AddAccount("farmer@field.example", "right-pass", "Standard");
            Session.SignIn("farmer@field.example", "right-pass");
            var user = Session.CurrentUsername;
            var storage = new StorageManager(new Android.App.Application(), Path.Combine(Path.GetTempPath(), "cloud-sync-" + Guid.NewGuid().ToString("N")));
            // The chained assignment points all three item kinds at this server.
            storage.FieldItemHandler.Sync.BaseUrl = storage.TaskRecordItemHandler.Sync.BaseUrl = storage.RefLineItemHandler.Sync.BaseUrl = Server.BaseUrl;
            storage.VehicleSettingsItemHandler.Sync.BaseUrl = Server.BaseUrl;

            // One of each kind made on this device, one of each on the server
            var local = new List<GeoInfoItem>
            {
                new FieldItem(Module(new Polygon(), "local field"), user, BehaviorOnSyncEnum.Insert, BehaviorOnSyncEnum.Insert, false),
                new TaskRecordItem(Module(new Polyline(), "local record"), user, null, null, BehaviorOnSyncEnum.Insert, BehaviorOnSyncEnum.Insert, false) { Complete = true },
                new RefLineItem(Module(new Polyline(), "local line"), user, 3.0f, false),
            };
            storage.FieldItemHandler.Add((FieldItem)local[0], true);
            storage.TaskRecordItemHandler.Add((TaskRecordItem)local[1], true);
            storage.RefLineItemHandler.Add((RefLineItem)local[2], true);
            var remote = new Dictionary<string, string>();
            // One metadata object holds the fields any of the three kinds may need (a line type,
            // start and end times), so each kind gets the same request with the gzipped module
            // text as its body.
            foreach (var (kind, module) in new[] { ("fieldItems", Module(new Polygon(), "remote field")), ("taskRecordItems", Module(new Polyline(), "remote record")), ("refLineItems", Module(new Polyline(), "remote line")) })
            {
                // All four time fields get this same value.
                var now = Aid.Utility.UTCDateTime.ToUTCString(DateTime.Now);
                var request = new JsonObject { ["name"] = module.Name, ["createdDateTime"] = now, ["lastModifiedDateTime"] = now, ["metaDataUpdatedAt"] = now, ["refLineType"] = "Straight", ["startTime"] = now, ["endTime"] = now };
                Server.PutItem(user, kind, module.Key, request, Gzip(module.ToString()));
                remote[kind] = module.Key;
            }

            // The event fires from the sync's own thread; the wait bounds each sync to 30 seconds.
            var done = new ManualResetEventSlim();
            storage.SyncCompleted += (s, e) => done.Set();
            // The flags combine so one call syncs fields, task records and reference lines
            // together.
            storage.SyncConnect(PlanEnum.Standard, Session, StorageManager.SyncMode.Sync, StorageManager.DoSync.Field | StorageManager.DoSync.TaskRecord | StorageManager.DoSync.RefLine);
            Assert.True(done.Wait(TimeSpan.FromSeconds(30)));

            Assert.Contains(local[0].ModuleKey, Server.ItemsOf(user, "fieldItems").Keys);
            Assert.Contains(local[1].ModuleKey, Server.ItemsOf(user, "taskRecordItems").Keys);
            Assert.Contains(local[2].ModuleKey, Server.ItemsOf(user, "refLineItems").Keys);
            // The remote field arrives in the local list under its key with the name the server
            // held.
            Assert.Equal("remote field", storage.FieldItemHandler.List.ItemListArray.Single(i => i.ModuleKey == remote["fieldItems"]).Name);
            Assert.Contains(storage.TaskRecordItemHandler.List.ItemListArray, i => i.ModuleKey == remote["taskRecordItems"]);
            Assert.Contains(storage.RefLineItemHandler.List.ItemListArray, i => i.ModuleKey == remote["refLineItems"]);

            // A field removed while the server cannot be reached is deleted there by the next sync
            storage.FieldItemHandler.Remove(local[0].ModuleKey);
            // The first pass aims at an address the sync cannot reach, so the removal stays
            // pending; the second pass, against the real server, sends it.
            foreach (var baseUrl in new[] { "http://127.0.0.1:1/", Server.BaseUrl })
            {
                storage.FieldItemHandler.Sync.BaseUrl = baseUrl;
                // Reset before each sync so the wait sees that sync's completion and not the one
                // before.
                done.Reset();
                storage.SyncConnect(PlanEnum.Standard, Session, StorageManager.SyncMode.Sync, StorageManager.DoSync.Field);
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            }
            // The server keeps the removed field and marks it deleted instead of dropping it.
            Assert.True((bool)Server.ItemsOf(user, "fieldItems")[local[0].ModuleKey]["deleted"]);

            // Settings
            var localSetting = new VehicleSettingsItem(false) { WheelBase = 2.5 };
            storage.VehicleSettingsItemHandler.Add(localSetting);
            var remoteSetting = new VehicleSettingsItem(false) { WheelBase = 4.2 };
            Server.PutSetting(user, nameof(VehicleSettingsItem), remoteSetting.Key, Newtonsoft.Json.JsonConvert.SerializeObject(remoteSetting));
            var settingsDone = new ManualResetEventSlim();
            storage.SyncCompletedForSettings += (s, e) => settingsDone.Set();
            storage.SyncConnectForSettings(StorageManager.SyncTarget.VehicleSettings, PlanEnum.Standard, Session, 1, localSetting.Key);
            Assert.True(settingsDone.Wait(TimeSpan.FromSeconds(30)));

            Assert.Contains(localSetting.Key, Server.ItemsOf(user, "settings-" + nameof(VehicleSettingsItem)).Keys);
            // The setting seeded on the server arrives in the local list with its own wheel base.
            Assert.Equal(4.2, storage.VehicleSettingsItemHandler.List.ItemListArray.Single(i => i.Key == remoteSetting.Key).WheelBase);

            // A newer copy of a local setting on the server replaces the local one
            var newerSetting = Newtonsoft.Json.JsonConvert.DeserializeObject<VehicleSettingsItem>(Newtonsoft.Json.JsonConvert.SerializeObject(localSetting));
            newerSetting.WheelBase = 3.1;
            newerSetting.LastModifiedDateTime = localSetting.LastModifiedDateTime.AddMinutes(1);
            Server.PutSetting(user, nameof(VehicleSettingsItem), localSetting.Key, Newtonsoft.Json.JsonConvert.SerializeObject(newerSetting));
            settingsDone.Reset();
            storage.SyncConnectForSettings(StorageManager.SyncTarget.VehicleSettings, PlanEnum.Standard, Session, 1, localSetting.Key);
            Assert.True(settingsDone.Wait(TimeSpan.FromSeconds(30)));
            // Assert.Single also checks that the newer copy replaced the local setting rather than
            // being added beside it.
            Assert.Equal(3.1, Assert.Single(storage.VehicleSettingsItemHandler.List.ItemListArray, i => i.Key == localSetting.Key).WheelBase);
        }
    }
}
