// Stand-in for Plugin.CurrentActivity (not served): keeps the application and the activity the app names as current.
namespace Plugin.CurrentActivity
{
	public interface ICurrentActivity
	{
		Android.App.Activity Activity { get; set; }
		void Init(Android.App.Application application);
	}

	public static class CrossCurrentActivity
	{
		public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();
	}

	public class CurrentActivityImplementation : ICurrentActivity
	{
		public Android.App.Application Application { get; private set; }
		public Android.App.Activity Activity { get; set; }
		public void Init(Android.App.Application application) => Application = application;
	}
}
