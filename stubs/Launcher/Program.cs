// Stand-in for the Android host's start of the app: it first starts, in its own process, the loopback
// stand-ins of the servers the program reaches and points the program's settings at them (StandIns);
// then, as Android does from the manifest, it creates the application class marked [Application]
// (AgriBusNaviApplication), runs its OnCreate on the main looper, starts the activity marked
// MainLauncher through the Android stand-in, and runs until the app's last activity has finished.
// Nothing else: the app runs its own chain from there.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Aid.AgriBusNavi;
using Android.App;
using Android.Content;
using Android.OS;

namespace Launcher
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			var standIns = Start();
			if (standIns == null)
			{
				Console.Error.WriteLine("The program holds no application class or no MainLauncher activity.");
				return 1;
			}

			// The app runs until its last activity has finished, or until Ctrl+C or a stop signal: the
			// stand-ins' ASP.NET hosts take those and leave the process to end when Main returns.
			bool stopped = false;
			using var interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, _ => stopped = true);
			using var terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, _ => stopped = true);
			do
			{
				Thread.Sleep(500);
			}
			while (!stopped && ActivityThread.Activities.Count > 0);
			standIns.Dispose();
			return 0;
		}

		/// <summary>
		/// The start: the stand-ins, with the program pointed at them, then the application and its
		/// MainLauncher activity. Null where the program holds no application class or no
		/// MainLauncher activity.
		/// </summary>
		public static StandIns Start()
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
				return null;
			}

			var standIns = new StandIns();
			standIns.Print();
			standIns.Point();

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

			// The app makes its service once home is reached (after the tutorial on the first start);
			// its clients are pointed as soon as it has them.
			Task.Run(() =>
			{
				while (AgriBusNaviService.Instance?.ConnectSession == null)
				{
					Thread.Sleep(1);
				}
				standIns.Point(AgriBusNaviService.Instance);
			});
			return standIns;
		}
	}
}
