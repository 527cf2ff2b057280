/*
 * Hands a loaded interstitial ad to the home activity for the navigation screen. If no home
 * activity exists at that moment the ad is not stored, and load failures are only passed on to the
 * base class.
 */
using Android.Gms.Ads;
using Android.Gms.Ads.Interstitial;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// ナビ画面インタースティシャル応答
    /// </summary>
    public class NaviInterstitialCallback : InterstitialCallback
    {
        /// <summary>
        /// インタースティシャルを読み込んだときの処理
        /// </summary>
        /// <param name="interstitialAd"></param>
        public override void OnAdLoaded(InterstitialAd interstitialAd)
        {
            if (AgriBusNaviApplication.Instance.HomeActivity != null)
            {
                AgriBusNaviApplication.Instance.HomeActivity.NaviInterstitialAd = interstitialAd;
            }
            base.OnAdLoaded(interstitialAd);
        }

        public override void OnAdFailedToLoad(LoadAdError p0)
        {
            base.OnAdFailedToLoad(p0);
        }
    }
}
