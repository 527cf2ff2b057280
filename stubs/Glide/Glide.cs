// Stand-in for the Glide image loader (Bumptech Glide, not served): a request loads the app's drawable
// into the image view at once; pausing and resuming requests changes nothing, as nothing is drawn.
using Android.Content;
using Android.Views;
using Android.Widget;

namespace BumpTech.GlideLib
{
	public static class Glide
	{
		public static RequestManager With(Context context) => new RequestManager();
		public static RequestManager With(View view) => new RequestManager();
	}

	public class RequestManager : Java.Lang.Object
	{
		public RequestBuilder Load(int resourceId) => new RequestBuilder(resourceId);
		public void PauseRequests() { }
		public void ResumeRequests() { }
	}

	public class RequestBuilder : Java.Lang.Object
	{
		private readonly int _ResourceId;
		internal RequestBuilder(int resourceId) { _ResourceId = resourceId; }
		public void Into(ImageView view) => view.SetImageResource(_ResourceId);
	}
}
