using Aid.AgriBusNavi;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Xunit;

namespace AgriBusNavi.Tests
{
    [CollectionDefinition("Whole app", DisableParallelization = true)]
    public class WholeAppCollection
    {
    }

    /// <summary>The app's start as the launcher runs it: splash, tutorial on the first start, home.</summary>
    [Collection("Whole app")]
    public class StartAppTests
    {
        private static void WaitFor(Func<bool> condition, string what)
        {
            var deadline = DateTime.UtcNow.AddSeconds(20);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < deadline, "timed out waiting for " + what + "; top is " + ActivityThread.Top?.GetType().Name);
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void FirstStartShowsTheTutorialAndFinishingItOpensHome()
        {
            AgriBusNaviApplication app = null;
            Looper.MainLooper.RunAndWait(() =>
            {
                app = new AgriBusNaviApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
                app.OnCreate();
            });
            var intent = new Intent(app, typeof(SplashActivity)) { Action = Intent.ActionMain };
            intent.AddCategory(Intent.CategoryLauncher);
            ActivityThread.Start(intent, null, -1);

            WaitFor(() => ActivityThread.Top is TutorialActivity, "the tutorial");
            var tutorial = (TutorialActivity)ActivityThread.Top;
            Looper.MainLooper.RunAndWait(() => tutorial.FindViewById<Button>(Resource.Id.btn_tutorial_page_next).PerformClick());
            WaitFor(() => ActivityThread.Top is HomeActivity, "home");

            // A second start from the launcher goes straight to home.
            Looper.MainLooper.RunAndWait(() => { foreach (var activity in ActivityThread.Activities) activity.Finish(); });
            WaitFor(() => ActivityThread.Activities.Count == 0, "the app to close");
            ActivityThread.Start(intent, null, -1);
            WaitFor(() => ActivityThread.Top is HomeActivity, "home on the second start");
            Assert.DoesNotContain(ActivityThread.Activities, a => a is TutorialActivity);
            Looper.MainLooper.RunAndWait(() => { foreach (var activity in ActivityThread.Activities) activity.Finish(); });
        }
    }
}
