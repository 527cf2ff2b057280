// Stand-in for Google Mobile Ads (Android.Gms.Ads, not served). Ads never show: every load fails with no fill.
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Gms.Ads
{
	public static class MobileAds
	{
		public static void Initialize(Context context) { }
	}

	public class AdRequest : Java.Lang.Object
	{
		public const int ErrorCodeNoFill = 3;

		public class Builder : Java.Lang.Object
		{
			public AdRequest Build() => new AdRequest();
		}
	}

	public class LoadAdError : Java.Lang.Object
	{
		public LoadAdError(int code, string message) { Code = code; Message = message; }
		public int Code { get; }
		public string Message { get; }
	}
}

namespace Android.Gms.Ads.Interstitial
{
	public class InterstitialAd : Java.Lang.Object
	{
		/// <summary>No ad is ever filled: the callback hears that the load failed.</summary>
		public static void Load(Context context, string adUnitId, AdRequest adRequest, InterstitialCallback loadCallback)
		{
			new Handler(Looper.MainLooper).Post(() => loadCallback.OnAdFailedToLoad(new LoadAdError(AdRequest.ErrorCodeNoFill, "No fill.")));
		}

		public void Show(Activity activity) { }
	}

	public class InterstitialCallback : Java.Lang.Object
	{
		public virtual void OnAdLoaded(InterstitialAd interstitialAd) { }
		public virtual void OnAdFailedToLoad(LoadAdError p0) { }
	}
}
