/*
 * Reports page load progress to the owning WebViewActivity. It answers web file inputs by opening
 * the system document picker filtered to images, keeping WebView's pending callback on the
 * activity.
 */
namespace Aid.AgriBusNavi
{
    public class MyWebChromeClient : Android.Webkit.WebChromeClient
    {


        #region Public property


        private WebViewActivity WebViewActivity
        {
            get;
            set;
        }


        #endregion


        #region  Constructor


        public MyWebChromeClient(WebViewActivity webViewActivity)
        {
            this.WebViewActivity = webViewActivity;
        }


        #endregion


        #region Public method


        public override void OnProgressChanged(Android.Webkit.WebView view, int newProgress)
        {
            this.WebViewActivity.UpdateProgress(newProgress);

            base.OnProgressChanged(view, newProgress);
        }

        public override bool OnShowFileChooser(Android.Webkit.WebView webView, Android.Webkit.IValueCallback filePathCallback, Android.Webkit.WebChromeClient.FileChooserParams fileChooserParams)
        {
            Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionOpenDocument);
            intent.AddCategory(Android.Content.Intent.CategoryOpenable);
            intent.SetType("image/*");   // Set Image filter

            // Check if FilePathCallBack is set.
            if (this.WebViewActivity.FilePathCallBack != null)
            {
                // A callback still pending from an earlier chooser is first answered with null,
                // since WebView expects every file chooser callback to be answered once.
                this.WebViewActivity.FilePathCallBack.OnReceiveValue(null);
            }
            this.WebViewActivity.FilePathCallBack = filePathCallback;

            this.WebViewActivity?.StartActivityForResult(intent, 101);

            // Returning true tells WebView the chooser was taken over and filePathCallback will be
            // invoked later.
            return true;
        }


        #endregion


    }
}
