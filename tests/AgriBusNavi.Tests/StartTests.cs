using Aid.AgriBusConnect;
using Aid.AgriBusNavi;
using Plugin.InAppBilling;
using Xunit;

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
}
