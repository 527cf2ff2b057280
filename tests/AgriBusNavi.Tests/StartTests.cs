using Aid.AgriBusConnect;
using Aid.AgriBusNavi;
using Android.App;
using Android.Content;
using Android.Gms.Extensions;
using Firebase.Firestore;
using Plugin.InAppBilling;
using Xunit;
using FirestoreUtility = Aid.AgriBusNavi.FirestoreUtility;

namespace AgriBusNavi.Tests
{
    /// <summary>The plan and purchase checks of the start chain, through IapManager on the billing stand-in.</summary>
    public class StartTests : IDisposable
    {
        private readonly IapManager _iap = new IapManager();

        public StartTests()
        {
            _iap.Init(Android.App.Application.Context ?? new Android.App.Application());
        }

        public void Dispose()
        {
            InAppBillingImplementation.SetPurchasesForTest(ItemType.Subscription);
            InAppBillingImplementation.SetPurchasesForTest(ItemType.InAppPurchase);
        }

        [Fact]
        public async Task UnpaidStoreKeepsTheFreePlanAndRefusesAPurchase()
        {
            bool canceled = false, purchased = false;
            _iap.CanselPurchase += (s, e) => canceled = true;
            _iap.Purchased += (s, e) => purchased = true;

            await _iap.StartAsync();
            await _iap.PurchasePaidItemAsync(IapManager.ConnectProfessionalSubscriptionProductId2023Year);

            Assert.True(_iap.Available);
            Assert.False(_iap.Pciv);
            Assert.Equal(PlanEnum.Free, _iap.GetPlanStage());
            Assert.False(_iap.GetPurchaseInfo().Purchased);
            Assert.True(canceled);
            Assert.False(purchased);
            Assert.Equal(IapManager.IapErrCode.BillingUnavailable, _iap.IapErrCodeEnum);
        }

        [Fact]
        public async Task StoreSubscriptionGivesItsPlanAndAnExpiredSeasonTicketIsConsumed()
        {
            InAppBillingImplementation.SetPurchasesForTest(ItemType.Subscription, new InAppBillingPurchase
            {
                ProductId = IapManager.ConnectProfessionalSubscriptionProductId2023Year, TransactionIdentifier = "sub", PurchaseToken = "token", State = PurchaseState.Purchased, TransactionDateUtc = DateTime.UtcNow,
            });
            InAppBillingImplementation.SetPurchasesForTest(ItemType.InAppPurchase, new InAppBillingPurchase
            {
                ProductId = IapManager.RemoveAdsSeasonTicketProductId2023, TransactionIdentifier = "ticket", State = PurchaseState.Purchased, TransactionDateUtc = DateTime.UtcNow.AddDays(-100),
            });

            await _iap.StartAsync();

            Assert.True(_iap.Pciv);
            Assert.Equal(PlanEnum.Professional, _iap.GetPlanStage());
            Assert.Equal("token", _iap.GetPurchaseInfo().PurchaseToken);
            var deadline = DateTime.UtcNow.AddSeconds(5);
            while ((await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.InAppPurchase)).Any() && DateTime.UtcNow < deadline)
            {
                await Task.Delay(20);
            }
            Assert.Empty(await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.InAppPurchase));
        }
    }

    /// <summary>The start chain as the launcher runs it, and the way from home to guidance.</summary>
    [Collection("App")]
    public class StartAppTests
    {
        private readonly AppFixture _app;

        public StartAppTests(AppFixture app)
        {
            _app = app;
        }

        private static List<Activity> AppScreens() => ActivityThread.Activities.Where(activity => activity.GetType().Assembly == typeof(HomeActivity).Assembly).ToList();

        private static Activity AppTop() => AppScreens().LastOrDefault();

        /// <summary>Closes every screen of the app, as leaving it does, and starts it from the launcher.</summary>
        private static void StartFromLauncher()
        {
            AppFixture.OnMain(() => AppScreens().ForEach(activity => activity.Finish()));
            AppFixture.WaitUntil(() => AppScreens().Count == 0);
            var intent = new Intent(AgriBusNaviApplication.Instance, typeof(SplashActivity)) { Action = Intent.ActionMain };
            intent.AddCategory(Intent.CategoryLauncher);
            intent.SetFlags(ActivityFlags.NewTask);
            ActivityThread.Start(intent, null, -1);
        }

        private static Task<string> StoredSessionId() => FirestoreUtility.GetValueFromSecureStorage(FirestoreService.FirestoreSecureStorageKey.CurrentSessionId);

        [Fact]
        public async Task FirstStartMakesASessionAndShowsTheTutorialASecondStartGoesStraightHome()
        {
            // As on a fresh install: no session id kept and the tutorial not passed.
            FirestoreUtility.RemoveSecureStorageKey(FirestoreService.FirestoreSecureStorageKey.CurrentSessionId);
            _app.Home().ShownPageOfTutrialPage = 0;
            StartFromLauncher();

            var tutorial = AppFixture.WaitFor(() => AppTop() as TutorialActivity);
            AppFixture.WaitFor(() => tutorial.FindViewById(Resource.Id.termfrag_termtext2));
            var sessionId = await StoredSessionId();
            var pooled = (DocumentSnapshot)await FirebaseFirestore.Instance.Collection("session_id_pool").Document(sessionId).Get();
            Assert.True(pooled.Exists());
            // The get-started page follows; with the permissions granted it leads home at once.
            var getStarted = AppFixture.OnMain(() =>
            {
                tutorial.FindViewById(Resource.Id.btn_tutorial_page_next).PerformClick();
                return tutorial.FindViewById(Resource.Id.allow_permission_button);
            });
            Assert.NotNull(getStarted);
            var home = AppFixture.WaitFor(() => AppTop() as HomeActivity);
            Assert.DoesNotContain(tutorial, ActivityThread.Activities);
            Assert.Equal(1, home.ShownPageOfTutrialPage);

            StartFromLauncher();
            AppFixture.WaitFor(() => AppTop() as HomeActivity);
            Assert.DoesNotContain(ActivityThread.Activities, activity => activity is TutorialActivity);
            Assert.Equal(sessionId, await StoredSessionId());
        }

        [Fact]
        public void StartGuidanceLeadsThroughTheBeforeStartScreenToTheGuidanceScreen()
        {
            var home = _app.Home();

            var guidance = _app.GuidanceScreen();

            Assert.Same(guidance, _app.App.NaviFormActivity);
            Assert.Contains(home, ActivityThread.Activities);
            Assert.DoesNotContain(ActivityThread.Activities, activity => activity is BeforeStartNaviFormActivity);
        }
    }
}
