/*
 * Checks that vehicle position reports reach an MQTT broker over a loopback connection. MqttTests
 * gives each test its own account server and signed-in session, and sets the MQTTConfig singleton
 * to 127.0.0.1. StartBroker starts a TLS broker and writes its port into that same config, so a
 * publisher created afterwards connects to it. Report builds a report from the session's current
 * sign-in state, and WaitForMessages polls the broker until the expected messages arrive.
 * MqttAppTests drives the running app through the shared "App" fixture instead: it finishes
 * guidance, signs a user in, optionally lists that user in now_users, restarts guidance with a
 * stub GNSS device, and inspects what the fixture's broker received.
 */
using System.Security.Cryptography.X509Certificates;
using Aid.AgriBusConnect;
using Aid.AgriBusNavi;
using Aid.GeoInfo;
using AgriBusConnect.Stubs;
using Android.App;
using Android.Content;
using Newtonsoft.Json.Linq;
using Stubs.Servers;
using Xunit;
using static AgriBusNavi.Tests.AppFixture;

namespace AgriBusNavi.Tests
{
    /// <summary>The vehicle position published over MQTT as the service does it, to a loopback broker.</summary>
    public class MqttTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets a fresh server, which
        /// Dispose stops again.
        /// </summary>
        private readonly AccountServer Server = new AccountServer().Start();
        private readonly ConnectSession Session;
        /// <summary>
        /// Both tests report this fixed point, and the anonymous check compares the grid it
        /// receives against this point's own UTM coordinates.
        /// </summary>
        private readonly GeoPoint Position = new GeoPoint(35.6812, 139.7671, 40.0);

        public MqttTests()
        {
            Session = new ConnectSession(new Android.App.Application());
            Session.ManagerClient.BaseUrl = Server.BaseUrl;
            // Signing out first means the sign-in below always starts from a signed-out session.
            Session.SignOut();
            Server.AddAccount("farmer@field.example", "right-pass");
            Session.SignIn("farmer@field.example", "right-pass");
            // The service's InitMqttClient; the setting then points the client at this machine.
            MQTTConfig.Init(MQTTConfig.Environment.Production, Session, Guid.NewGuid().ToString());
            MQTTConfig.Instance.AwsIotEndpoint = "127.0.0.1";
        }

        public void Dispose()
        {
            Session.SignOut();
            Server.Dispose();
        }

        /// <summary>
        /// The port the broker reports is written back into the shared config, so publishers follow
        /// it; passing an earlier port reopens the broker on that same port.
        /// </summary>
        private static MqttBroker StartBroker(int port = 0)
        {
            // The broker serves the certificate in broker.pfx, loaded with no password, together
            // with the root CA that the client's MQTTResource supplies.
            var broker = new MqttBroker(X509CertificateLoader.LoadPkcs12FromFile("broker.pfx", null), MQTTResource.GetX509CertOfRootCA(), port);
            MQTTConfig.Instance.AwsIotBrokerPort = broker.Port;
            return broker;
        }

        /// <summary>The report as the service's PublishPoint builds it: heading, gyro Z and speed of the track point.</summary>
        private MQTTJson.GeoPointJson Report()
        {
            // The report is built from whatever the session holds at call time, so calling this
            // after SignOut produces the "anonymous" form.
            var isSignedIn = Session.IsSignedIn;
            var username = isSignedIn ? Session.CurrentUsername : "anonymous";
            var attributeInfo = new List<KeyValuePair<string, NumericAttributeInfo>>();
            var elements = new NumericAttributeElement();
            foreach (var (name, value) in new[] { ("Heading", 123.5f), ("GyroZ", -4.25f), ("Speed", 6.5f) })
            {
                // elements.Count is read before the value is added, so Heading, GyroZ and Speed
                // get indices 0, 1 and 2, each pointing at its own value.
                attributeInfo.Add(new KeyValuePair<string, NumericAttributeInfo>(name, new NumericAttributeInfo(name, "", "0.0", "", elements.Count, elements.Count)));
                elements.AddNumericAttribute(value);
            }
            return new MQTTJson.GeoPointJson(isSignedIn, username, Session.DeviceId, "ja", 1, 2, "track-1", "field-1", attributeInfo, elements, Position, 12.5);
        }

        private static KeyValuePair<string, string>[] WaitForMessages(MqttBroker broker, int count)
        {
            // The loop waits at most 100 × 50 ms, about 5 s, and then returns whatever has arrived
            // even if it is fewer than count; the caller asserts the length.
            for (var i = 0; i < 100 && broker.Published.Length < count; i++)
            {
                Thread.Sleep(50);
            }
            return broker.Published;
        }

        private static float Attribute(JObject json, string name)
        {
            // LINQ First throws if the report has no attribute with this name, so a missing
            // attribute fails the test rather than reading as 0.
            return (float)json["attributes"].First(a => (string)a["name"] == name)["value"];
        }

        [Fact]
        public void SignedInAndAnonymousPositionsReachTheBroker()
        {
            using var broker = StartBroker();
            var publisher = new MQTTPublisher();
            var username = Session.CurrentUsername;

            // The two reports are published in order, signed in first, so messages[0] and
            // messages[1] correspond to them.
            Assert.True(publisher.Publish(Report()));
            Session.SignOut();
            Assert.True(publisher.Publish(Report()));

            var messages = WaitForMessages(broker, 2);
            Assert.Equal(2, messages.Length);

            // Signed in: the user's topic, the position and heading as they are
            Assert.Equal("navi/geo_point/" + Server.Accounts[0].Username + "/" + Session.DeviceId, messages[0].Key);
            // The username is captured before SignOut, because the session no longer has one
            // afterwards.
            Assert.Equal(Server.Accounts[0].Username, username);
            var signedIn = JObject.Parse(messages[0].Value);
            Assert.Equal(username, (string)signedIn["username"]);
            Assert.Equal(35.6812, (double)signedIn["geo_point"]["lat_lon_point"]["lat"], 6);
            Assert.Equal(139.7671, (double)signedIn["geo_point"]["lat_lon_point"]["lon"], 6);
            Assert.Equal(123.5f, Attribute(signedIn, "Heading"));
            Assert.Equal(-4.25f, Attribute(signedIn, "GyroZ"));

            // Anonymous: the anonymous topic, the position on the 5 km UTM grid, no heading or turn direction
            Assert.Equal("navi/geo_point/anonymous/" + Session.DeviceId, messages[1].Key);
            var anonymous = JObject.Parse(messages[1].Value);
            var latLon = anonymous["geo_point"]["lat_lon_point"];
            var grid = new GeoPoint((double)latLon["lat"], (double)latLon["lon"], 0).UtmPoint;
            var actual = Position.UtmPoint;
            // The anonymous position, converted back to UTM, must sit on the lower-left corner of
            // its 5000 m cell; for example X = 385123.4 gives Floor(77.02) × 5000 = 385000.
            Assert.Equal(Math.Floor(actual.X / 5000) * 5000, grid.X, 0.01);
            Assert.Equal(Math.Floor(actual.Y / 5000) * 5000, grid.Y, 0.01);
            // In the anonymous report Heading is zeroed, GyroZ loses its sign (-4.25 becomes
            // 4.25), and Speed stays as it was.
            Assert.Equal(0f, Attribute(anonymous, "Heading"));
            Assert.Equal(4.25f, Attribute(anonymous, "GyroZ"));
            Assert.Equal(6.5f, Attribute(anonymous, "Speed"));
        }

        [Fact]
        public void AReportWithNoBrokerIsDroppedAndTheNextOneConnects()
        {
            // The broker is started and disposed straight away, so the config holds a port with
            // nothing listening and the first Publish returns false.
            using (StartBroker())
            {
            }
            var publisher = new MQTTPublisher();
            Assert.False(publisher.Publish(Report()));

            // The broker is reopened on the same port, and the same publisher must connect to it
            // on its next report.
            using var broker = StartBroker(MQTTConfig.Instance.AwsIotBrokerPort);
            Assert.True(publisher.Publish(Report()));
            Assert.Single(WaitForMessages(broker, 1));
        }
    }

    /// <summary>The running app's vehicle position, published by the service while guidance runs.</summary>
    [Collection("App")]
    public class MqttAppTests
    {
        private readonly AppFixture _app;

        public MqttAppTests(AppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// For a user the remote setting now_users names, the position the device stand-in sends
        /// while guidance runs reaches the broker of the launcher's start under the user's topic;
        /// for a user it does not name, signed in after, none does.
        /// </summary>
        [Fact]
        public void OnlyANowUsersPositionFromTheDeviceReachesTheBrokerWhileGuidanceRuns()
        {
            var service = _app.App.NaviService;
            // Guidance that runs is finished as the driver finishes it, so the start is a new one;
            // the user signs in, starts guidance with the device sending, and waits for what is sent.
            T Guide<T>(string email, bool listed, Func<string, T> wait)
            {
                var navi = _app.GuidanceScreen();
                // Pressing the form button and confirming the dialog finishes any guidance already
                // running, and the wait ensures the service has stopped before the new start.
                OnMain(() => navi.FindViewById(Resource.Id.GuidanceFormButton0).PerformClick());
                var finish = WaitFor(() => Dialog.Showing.OfType<AndroidX.AppCompat.App.AlertDialog>().FirstOrDefault());
                OnMain(() => finish.GetButton((int)DialogButtonType.Positive).PerformClick());
                WaitUntil(() => !service.IsRunning);
                var home = _app.Home();
                _app.Server.AddAccount(email, "pass");
                service.ConnectSession.SignIn(email, "pass");
                if (listed)
                {
                    // now_users is set to a JSON array holding just this user, and it is
                    // re-fetched so the app sees it before guidance starts.
                    Firebase.RemoteConfig.FirebaseRemoteConfig.Instance.Publish("now_users", "[\"" + service.ConnectSession.CurrentUsername + "\"]");
                    _app.App.RemoteConfig.ReFetchAndActivate();
                }
                OnMain(() => home.StartNaviFormActivity());
                WaitFor(() => ActivityThread.Top as NaviFormActivity);
                // The device server and drive are disposed when Guide returns, so the device sends
                // positions only while wait runs.
                using var server = new GnssDeviceServer();
                _app.UseTcpDevice(server);
                using var drive = new FieldDrive(server);
                return wait("navi/geo_point/" + service.ConnectSession.CurrentUsername + "/" + service.ConnectSession.DeviceId);
            }
            try
            {
                // The test waits for the first message on this user's topic and takes its payload.
                var report = JObject.Parse(Guide("now@field.example", true, topic => WaitFor(() => _app.StandIns.Broker.Published.FirstOrDefault(message => message.Key == topic).Value)));
                Assert.Equal(35.0, (double)report["geo_point"]["lat_lon_point"]["lat"], 2);
                Assert.Equal(141.0, (double)report["geo_point"]["lat_lon_point"]["lon"], 2);

                var other = Guide("other@field.example", false, topic =>
                {
                    // For the unlisted user, 16 track points plus a further second show that the
                    // device did send and guidance did run, before the test checks that nothing
                    // reached the topic.
                    WaitUntil(() => service.CurrentTrackModule?.Shape.Count >= 16);
                    Thread.Sleep(1000);
                    return topic;
                });
                Assert.DoesNotContain(_app.StandIns.Broker.Published, message => message.Key == other);
            }
            finally
            {
                // The fixture is shared, so now_users is emptied and the user signed out even when
                // an assertion fails.
                Firebase.RemoteConfig.FirebaseRemoteConfig.Instance.Publish("now_users", "[]");
                _app.App.RemoteConfig.ReFetchAndActivate();
                service.ConnectSession.SignOut();
            }
        }
    }
}
