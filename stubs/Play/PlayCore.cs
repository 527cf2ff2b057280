// Stand-in for Google Play Core (not served): its tasks, in-app update and in-app review. No store is here:
// the update information says no update is available, and the review flow completes without showing anything.
using Android.App;
using Android.Content;
using Android.OS;

namespace Com.Google.Android.Play.Core.Tasks
{
	public interface IOnSuccessListener { void OnSuccess(Java.Lang.Object p0); }

	public interface IOnCompleteListener { void OnComplete(Task p0); }

	/// <summary>A finished task whose listeners run on the main looper.</summary>
	public class Task : Java.Lang.Object
	{
		private readonly Java.Lang.Object _Result;

		public Task(Java.Lang.Object result, bool successful) { _Result = result; IsSuccessful = successful; }

		public bool IsSuccessful { get; }
		/// <summary>
		/// The type argument is ignored and the stored result comes back even for an unsuccessful
		/// task, where Play Core throws the task's failure instead.
		/// </summary>
		public Java.Lang.Object GetResult(object type) => _Result;

		public Task AddOnSuccessListener(IOnSuccessListener listener)
		{
			if (IsSuccessful) new Handler(Looper.MainLooper).Post(() => listener.OnSuccess(_Result));
			return this;
		}

		public Task AddOnCompleteListener(IOnCompleteListener listener)
		{
			new Handler(Looper.MainLooper).Post(() => listener.OnComplete(this));
			return this;
		}
	}
}

namespace Com.Google.Android.Play.Core.Install.Model
{
	public static class UpdateAvailability
	{
		public const int UpdateNotAvailable = 1;
		public const int UpdateAvailable = 2;
		public const int DeveloperTriggeredUpdateInProgress = 3;
	}

	public static class AppUpdateType
	{
		public const int Immediate = 1;
	}
}

namespace Com.Google.Android.Play.Core.Appupdate
{
	public class AppUpdateInfo : Java.Lang.Object
	{
		public int UpdateAvailability() => Install.Model.UpdateAvailability.UpdateNotAvailable;
		public bool IsUpdateTypeAllowed(int appUpdateType) => false;
	}

	public class AppUpdateManager : Java.Lang.Object
	{
		public Tasks.Task AppUpdateInfo => new Tasks.Task(new AppUpdateInfo(), true);
		public bool StartUpdateFlowForResult(AppUpdateInfo appUpdateInfo, int appUpdateType, Activity activity, int requestCode) => false;
	}

	public static class AppUpdateManagerFactory
	{
		public static AppUpdateManager Create(Context context) => new AppUpdateManager();
	}
}

namespace Com.Google.Android.Play.Core.Review
{
	public class ReviewInfo : Java.Lang.Object { }

	public interface IReviewManager : System.IDisposable
	{
		Tasks.Task RequestReviewFlow();
		Tasks.Task LaunchReviewFlow(Activity activity, ReviewInfo reviewInfo);
	}

	public class ReviewManager : Java.Lang.Object, IReviewManager
	{
		public Tasks.Task RequestReviewFlow() => new Tasks.Task(new ReviewInfo(), true);
		public Tasks.Task LaunchReviewFlow(Activity activity, ReviewInfo reviewInfo) => new Tasks.Task(null, true);
	}

	public static class ReviewManagerFactory
	{
		public static IReviewManager Create(Context context) => new ReviewManager();
	}
}

namespace Com.Google.Android.Play.Core.Review.Testing
{
	public class FakeReviewManager : Review.ReviewManager
	{
		public FakeReviewManager(Context context) { }
	}
}
