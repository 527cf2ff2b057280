// Stand-in for Plugin.InAppBilling (not served): the Play billing store on this machine. It answers unpaid:
// it connects, holds no purchases and no products, and refuses every purchase as billing unavailable.
// Only a test's own call (SetPurchasesForTest) may put a purchase in it; the program never calls that.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
	public enum ItemType { InAppPurchase, Subscription }

	public enum PurchaseState { Unknown, Purchased, Canceled, Refunded, Failed, Pending, PaymentPending }

	public enum PurchaseError { BillingUnavailable, DeveloperError, ItemUnavailable, GeneralError, UserCancelled, AppStoreUnavailable, PaymentNotAllowed, PaymentInvalid, InvalidProduct, ServiceUnavailable, AlreadyOwned, NotOwned }

	public enum SubscriptionProrationMode { ImmediateWithTimeProration = 1, ImmediateAndChargeProratedPrice = 2, ImmediateWithoutProration = 3, Deferred = 4 }

	public class InAppBillingPurchaseException : Exception
	{
		public InAppBillingPurchaseException(PurchaseError error) : base(error.ToString()) { PurchaseError = error; }
		public PurchaseError PurchaseError { get; }
	}

	public class InAppBillingPurchase
	{
		public string Id { get; set; }
		public string TransactionIdentifier { get; set; }
		public string ProductId { get; set; }
		public string PurchaseToken { get; set; }
		public string Payload { get; set; }
		public PurchaseState State { get; set; }
		public DateTime TransactionDateUtc { get; set; }
		public override string ToString() => $"ProductId:{ProductId} | State:{State} | TransactionDateUtc:{TransactionDateUtc}";
	}

	public class InAppBillingProduct
	{
		public string Name { get; set; }
		public string Description { get; set; }
		public string LocalizedPrice { get; set; }
		public string CurrencyCode { get; set; }
		public long MicrosPrice { get; set; }
	}

	public interface IInAppBilling
	{
		Task<bool> ConnectAsync(bool enablePendingPurchases = true);
		Task DisconnectAsync();
		Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
		Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
		Task<IEnumerable<InAppBillingPurchase>> GetPurchasesHistoryAsync(ItemType itemType);
		Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null);
		Task<InAppBillingPurchase> UpgradePurchasedSubscriptionAsync(string newProductId, string purchaseTokenOfOriginalSubscription, SubscriptionProrationMode prorationMode = SubscriptionProrationMode.ImmediateWithTimeProration);
		Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier);
		Task<bool> ConsumePurchaseAsync(string productId, string transactionIdentifier);
	}

	public static class CrossInAppBilling
	{
		public static IInAppBilling Current { get; } = new InAppBillingImplementation();
	}

	/// <summary>The store on this machine: unpaid unless a test has set purchases.</summary>
	public class InAppBillingImplementation : IInAppBilling
	{
		private static readonly Dictionary<ItemType, List<InAppBillingPurchase>> _Purchases = new Dictionary<ItemType, List<InAppBillingPurchase>>
		{
			{ ItemType.InAppPurchase, new List<InAppBillingPurchase>() },
			{ ItemType.Subscription, new List<InAppBillingPurchase>() },
		};

		/// <summary>For a test's own call only: the purchases the store reports for the item type.</summary>
		public static void SetPurchasesForTest(ItemType itemType, params InAppBillingPurchase[] purchases)
		{
			lock (_Purchases) _Purchases[itemType] = purchases.ToList();
		}

		public Task<bool> ConnectAsync(bool enablePendingPurchases = true) => Task.FromResult(true);
		public Task DisconnectAsync() => Task.CompletedTask;
		public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds) => Task.FromResult(Enumerable.Empty<InAppBillingProduct>());

		public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
		{
			lock (_Purchases) return Task.FromResult<IEnumerable<InAppBillingPurchase>>(_Purchases[itemType].ToList());
		}

		/// <summary>
		/// History here is the current purchase list, so a purchase removed by ConsumePurchaseAsync
		/// drops out of it too, where Play's purchase history still reports a product after it is
		/// consumed.
		/// </summary>
		public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesHistoryAsync(ItemType itemType) => GetPurchasesAsync(itemType);

		public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null) =>
			Task.FromException<InAppBillingPurchase>(new InAppBillingPurchaseException(PurchaseError.BillingUnavailable));

		public Task<InAppBillingPurchase> UpgradePurchasedSubscriptionAsync(string newProductId, string purchaseTokenOfOriginalSubscription, SubscriptionProrationMode prorationMode = SubscriptionProrationMode.ImmediateWithTimeProration) =>
			Task.FromException<InAppBillingPurchase>(new InAppBillingPurchaseException(PurchaseError.BillingUnavailable));

		/// <summary>
		/// Every identifier is answered as not finalized, even one belonging to a purchase a test
		/// has set, where the plugin acknowledges the purchase with the store.
		/// </summary>
		public Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier) =>
			Task.FromResult(transactionIdentifier.Select(id => (id, false)));

		public Task<bool> ConsumePurchaseAsync(string productId, string transactionIdentifier)
		{
			lock (_Purchases)
			{
				return Task.FromResult(_Purchases.Values.Any(list => list.RemoveAll(p => p.ProductId == productId && p.TransactionIdentifier == transactionIdentifier) > 0));
			}
		}
	}
}
