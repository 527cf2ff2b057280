using Aid.AgriBusCore;
using Aid.AgriBusNavi;
using AgriBusConnect.Stubs;
using Android.App;
using Android.OS;
using Android.Views;
using Launcher;
using Stubs.Servers;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace AgriBusNavi.Tests
{
    /// <summary>The tests that run the whole app: they share its one instance.</summary>
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }

    /// <summary>
    /// The one app instance of the test process, started by the launcher's own start, against its
    /// loopback stand-ins (account server, MQTT broker, help-desk server).
    /// </summary>
    public class AppFixture : IDisposable
    {
        public readonly StandIns StandIns = Launcher.Program.Start();

        public AccountServer Server => StandIns.Account;

        public AgriBusNaviApplication App => AgriBusNaviApplication.Instance;

        public AppFixture()
        {
            StandIns.Point(WaitFor(() => App.NaviService));
        }

        /// <summary>The tests after these find the app signed out.</summary>
        public void Dispose()
        {
            PutBackGnssSource();
            App.NaviService.ConnectSession.SignOut();
            StandIns.Dispose();
        }

        /// <summary>
        /// The home screen once the start is done (the tutorial's pages passed on the first start),
        /// signed out, auto-steer on standby, with every screen above it finished and every dialog
        /// dismissed, as with the back button.
        /// </summary>
        public HomeActivity Home()
        {
            StandIns.Point();
            StandIns.Point(App.NaviService);
            App.NaviService.ConnectSession.SignOut();
            PutBackGnssSource();
            App.NaviService.SetAutoDriveSteerControl(AutoDriveControlCommandEnum.Off);
            var home = WaitFor(() => ActivityThread.Top is TutorialActivity tutorial ? Next(tutorial) : ActivityThread.Top is SplashActivity ? null : App.HomeActivity);
            WaitUntil(() => App.HasFinisedStartUpSequence && AgriBusNaviService.Instance?.FirestoreService?.CurrentSessionId != null);
            OnMain(() => { foreach (var dialog in Dialog.Showing.ToList()) dialog.Dismiss(); });
            while (ActivityThread.Activities.Contains(home) && ActivityThread.Top != home)
            {
                var top = ActivityThread.Top;
                OnMain(() => top.Finish());
                WaitUntil(() => ActivityThread.Top != top);
            }
            return home;
        }

        /// <summary>
        /// The guidance screen, reached from home as a user reaches it: the start-guidance button,
        /// then the before-start screen's start button where it shows one. Home() finishes it again.
        /// </summary>
        public NaviFormActivity GuidanceScreen()
        {
            var home = Home();
            // Another card (account, device, task records) gives way to the home card, as the back
            // button does.
            bool back = false;
            var start = WaitFor(() =>
            {
                if (!back && home.HomeFragment == null)
                {
                    back = true;
                    home.StartFragment(new HomeFragment());
                }
                return home.HomeFragment?.View?.FindViewById(Resource.Id.StartNaviFormActivityBtn);
            });
            OnMain(() => start.PerformClick());
            // The before-start screen shows what can be resumed, or the ads notice, with its start
            // button; with neither it closes at once.
            bool started = false;
            return WaitFor(() =>
            {
                if (!started && ActivityThread.Top is BeforeStartNaviFormActivity beforeStart && beforeStart.FindViewById(Resource.Id.StartNaviFormButtonProgress).Visibility == ViewStates.Invisible)
                {
                    started = true;
                    beforeStart.FindViewById(Resource.Id.StartNaviFormButton).PerformClick();
                }
                return ActivityThread.Top as NaviFormActivity;
            });
        }

        /// <summary>
        /// The GNSS source set to TCP, as the home screen's source dialog sets it: the app listens on
        /// a port of this machine (the service's TCP server), and the device stand-in connects to it.
        /// Home() and Dispose put the source back.
        /// </summary>
        public AgriBusDevice UseTcpDevice(GnssDeviceServer server)
        {
            var service = App.NaviService;
            var gnss = service.NaviSettings.CurrentGnssSetting;
            var (source, host, port) = (gnss.GnssSource, gnss.TcpHost, gnss.TcpPortNum);
            _undoTcpDevice ??= () =>
            {
                gnss.GnssSource = source;
                gnss.TcpHost = host;
                gnss.TcpPortNum = port;
                service.StopTcpServer();
            };
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            gnss.TcpPortNum = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            gnss.TcpHost = "localhost";
            gnss.GnssSource = GnssSourceEnum.TcpServer;
            service.StartTcpServer();
            var until = DateTime.Now.AddSeconds(30);
            while (!server.ConnectTo("localhost", gnss.TcpPortNum))
            {
                Assert.True(DateTime.Now < until, "the service's TCP server did not start");
                Thread.Sleep(100);
            }
            Assert.True(server.WaitConnectedAsync().Wait(TimeSpan.FromSeconds(30)));
            WaitUntil(() => service.TcpServerRunning);
            return service.AgriBusDevice;
        }

        private System.Action _undoTcpDevice;

        private void PutBackGnssSource()
        {
            _undoTcpDevice?.Invoke();
            _undoTcpDevice = null;
        }

        /// <summary>The first start shows the tutorial: its next button leads home.</summary>
        private static HomeActivity Next(TutorialActivity tutorial)
        {
            tutorial.FindViewById(Resource.Id.btn_tutorial_page_next).PerformClick();
            return null;
        }

        public static void OnMain(System.Action action) => Looper.MainLooper.RunAndWait(action);

        public static T OnMain<T>(Func<T> func)
        {
            T result = default;
            Looper.MainLooper.RunAndWait(() => result = func());
            return result;
        }

        /// <summary>Waits on the main looper for what <paramref name="find"/> finds.</summary>
        public static T WaitFor<T>(Func<T> find) where T : class
        {
            T found = null;
            WaitUntil(() => (found = find()) != null);
            return found;
        }

        public static void WaitUntil(Func<bool> condition)
        {
            var until = DateTime.Now.AddSeconds(30);
            while (!OnMain(condition))
            {
                Assert.True(DateTime.Now < until, "timed out");
                Thread.Sleep(50);
            }
        }
    }
}
