/*
 * Shows an app-rating prompt and records the user's choice through the application's
 * CampaignController. Accepting reports approval and starts the Play in-app review flow, back and
 * Up report refusal, and the help button opens a web request form. RequestReview asks the review
 * manager for a review flow, then awaits a TaskCompletionSource that two completion listeners
 * settle. This activity handles the request result and launches the flow, and MyCompleteListerner
 * handles the launch result, so a successful launch resolves true and closes the activity with
 * Result.Ok.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Com.Google.Android.Play.Core.Review;
using Com.Google.Android.Play.Core.Review.Testing;
using Com.Google.Android.Play.Core.Tasks;
using System.Threading.Tasks;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// SingleTask keeps one instance of this screen in its task. Listing KeyboardHidden delivers
    /// that configuration change to the running activity instead of recreating it.
    /// </summary>
    [Android.App.Activity(
        Label = "AgriBus-NAVI",
        Icon = "@mipmap/icon",
        LaunchMode = Android.Content.PM.LaunchMode.SingleTask,
        Theme = "@style/Aid.Theme.Home",
        HardwareAccelerated = true,
        ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden
        )]
    public class EncourageAppRatingActivity : AndroidX.AppCompat.App.AppCompatActivity, Com.Google.Android.Play.Core.Tasks.IOnCompleteListener
    {
        private AgriBusNaviApplication NaviApplication { get; set; }
        /// <summary>
        /// Replaced on every RequestReview call with either the real manager or the fake one,
        /// depending on testMode.
        /// </summary>
        private IReviewManager ReviewManager;
        /// <summary>
        /// RequestReview awaits this source. StopTcs settles it, and the next RequestReview call
        /// cancels it.
        /// </summary>
        private TaskCompletionSource<bool> Tcs;
        /// <summary>
        /// Holds the launch task from the latest successful request, so a later failed request can
        /// dispose it.
        /// </summary>
        private Com.Google.Android.Play.Core.Tasks.Task LaunchTask;
        /// <summary>
        /// App起動時
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.encourage_app_rating_layout);
            NaviApplication = (AgriBusNaviApplication)Application;

            // ツールバー
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            // There is no null check here, so the layout must contain the toolbar view or this
            // line throws.
            toolbar.SetContentInsetsAbsolute(0, 0);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayShowTitleEnabled(false);
            SupportActionBar.SetDisplayShowHomeEnabled(false);

            FindViewById(Resource.Id.navi18_we_will_accept_rating_button).Click +=
                async (sender, e) =>
                {
                    // Approval is recorded before the review flow starts, so it counts even if the
                    // flow then fails.
                    NaviApplication.CampaignController.OnApproveAppRating();
                    await RequestReview(false);
                };

            FindViewById(Resource.Id.navi18_we_will_help_you_button).Click +=
                (sender, e) =>
                {
                    GoToAgriBusHelpCenterNewRequest();
                };
        }

        /// <summary>
        /// App起動時、もしくは停止後再起動時
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
        }

        /// <summary>
        /// App停止(Resume or Start)から起動時
        /// </summary>
        protected override void OnRestart()
        {
            base.OnRestart();
        }

        /// <summary>
        /// Paused状態から再開
        /// <para>この時点でサーバへアクセス可能</para>
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// 他画面が前面に来た時
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
        }

        /// <summary>
        /// App停止時
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
        }

        /// <summary>
        /// 戻るキー等でメモリーから消える時
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// アプリ動作状態保存
        /// </summary>
        /// <param name="outState"></param>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
        }

        public override void OnBackPressed()
        {
            // Back counts as a refusal. The base call then closes the activity without any
            // SetResult call.
            NaviApplication.CampaignController.OnRefuseAppRating();
            base.OnBackPressed();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                NaviApplication.CampaignController.OnRefuseAppRating();
                // Up also counts as a refusal but finishes with Result.Ok, the same result that
                // the successful review path returns.
                GoBackToHomeActivity();
            }
            return base.OnOptionsItemSelected(item);
        }

        public void GoBackToHomeActivity()
        {
            SetResult(Android.App.Result.Ok);
            this.Finish();
        }

        public void GoToAgriBusHelpCenterNewRequest()
        {
            Android.Net.Uri uri = Android.Net.Uri.Parse("https://support.galridor.com/hc/requests/new");

            // ACTION_VIEW on a web address hands it to whichever installed app handles links.
            Intent intent = new Intent(Intent.ActionView, uri);
            StartActivity(intent);
        }

        public async System.Threading.Tasks.Task RequestReview(bool testMode)
        {
            // A second tap while a request is still pending cancels the earlier await. That await
            // then throws TaskCanceledException, which is caught below.
            Tcs?.TrySetCanceled();
            Tcs = new TaskCompletionSource<bool>();

            // testMode swaps in FakeReviewManager, which simulates the review flow without showing
            // the real dialog.
            if (testMode)
            {
                //レビューフロークラスのインスタンスを作成
                //App内表示のモックを返すメソッド
                ReviewManager = new FakeReviewManager(global::Android.App.Application.Context);
            }
            else
            {
                ReviewManager = ReviewManagerFactory.Create(global::Android.App.Application.Context);
            }

            // キック(セットアップ)
            var request = ReviewManager.RequestReviewFlow();
            // 完了まで待機
            request.AddOnCompleteListener(this);
            // Registering this activity makes its OnComplete handle the request result. The await
            // resumes once StopTcs sets a result from either listener.
            try
            {
                await Tcs.Task;
            }
            catch (TaskCanceledException)
            {
                return;
            }

            // Disposal runs only after a result was set, because the cancelled branch returns
            // first without disposing these objects.
            ReviewManager.Dispose();
            request.Dispose();
        }

        // 端末が評価フローを表示できるか確認する
        public void OnComplete(Com.Google.Android.Play.Core.Tasks.Task complete)
        {
            // A failed request settles the await with false. The launch task disposed here belongs
            // to an earlier successful request, if there was one.
            if (!complete.IsSuccessful)
            {
                StopTcs(false);
                LaunchTask?.Dispose();
                return;
            }

            // Any exception while reading or casting the result or launching the flow is caught
            // and reported as false, so RequestReview's await still finishes.
            try
            {
                //その作成したインスタンスからレビューを表示させる
                Com.Google.Android.Play.Core.Review.ReviewInfo reviewInfo = (Com.Google.Android.Play.Core.Review.ReviewInfo)complete.GetResult(Java.Lang.Class.FromType(typeof(Com.Google.Android.Play.Core.Review.ReviewInfo)));

                LaunchTask = ReviewManager.LaunchReviewFlow(this, reviewInfo);

                // The launch result goes to a separate listener because this activity's own
                // OnComplete already handles the request result.
                LaunchTask.AddOnCompleteListener(new MyCompleteListerner(this));
            }
            catch (System.Exception)
            {
                StopTcs(false);
            }
        }

        public void StopTcs(bool result)
        {
            // TrySetResult leaves an already settled or cancelled source unchanged instead of
            // throwing. Tcs is assigned before any listener is registered, so it is set whenever a
            // listener reaches here.
            Tcs.TrySetResult(result);
        }
    }

    /// <summary>
    /// Completion listener for the launched review flow. It keeps the activity so it can settle
    /// that activity's await and close it.
    /// </summary>
    public class MyCompleteListerner : Java.Lang.Object, Com.Google.Android.Play.Core.Tasks.IOnCompleteListener
    {
        private EncourageAppRatingActivity EncourageAppRatingActivity { get; set; }

        public MyCompleteListerner(EncourageAppRatingActivity activity)
        {
            this.EncourageAppRatingActivity = activity;
        }

        public void OnComplete(Com.Google.Android.Play.Core.Tasks.Task complete)
        {
            if (complete.IsSuccessful)
            {
                // Only success is handled here: the await resolves to true, and the activity then
                // finishes with Result.Ok.
                EncourageAppRatingActivity.StopTcs(true);
                EncourageAppRatingActivity.GoBackToHomeActivity();
            }
        }
    }
}
