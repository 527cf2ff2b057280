// Stand-in for the Android host's start of the app: as Android does from the manifest, it creates the
// application class marked [Application] (AgriBusNaviApplication), runs its OnCreate on the main looper,
// then starts the activity marked MainLauncher through the Android stand-in, and runs until the app's
// last activity has finished. Nothing else: the app runs its own chain from there.
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;

namespace Launcher
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			var program = Assembly.Load("AidAgriBusNavi");
			var types = program.GetTypes();
			var applicationType = types.FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
			// Android shows an icon for each MainLauncher activity; the splash screen (NoHistory, it hands
			// on to the others) is the one started here.
			var launcherType = types.Where(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
				.OrderByDescending(t => t.GetCustomAttribute<ActivityAttribute>().NoHistory).FirstOrDefault();
			if (applicationType == null || launcherType == null)
			{
				Console.Error.WriteLine("The program holds no application class or no MainLauncher activity.");
				return 1;
			}

			Application application = null;
			Looper.MainLooper.RunAndWait(() =>
			{
				application = (Application)Activator.CreateInstance(applicationType, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
				application.OnCreate();
			});

			var intent = new Intent(application, launcherType) { Action = Intent.ActionMain };
			intent.AddCategory(Intent.CategoryLauncher);
			intent.SetFlags(ActivityFlags.NewTask);
			ActivityThread.Start(intent, null, -1);

			// The app runs until its last activity has finished.
			do
			{
				Thread.Sleep(500);
			}
			while (ActivityThread.Activities.Count > 0);
			return 0;
		}
	}
}
