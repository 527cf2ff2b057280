/*
 * Tracks the user's paid plan on Android through Plugin.InAppBilling and keeps a small encrypted
 * key/value store in a private app file. Init must run first: it binds the Context, loads the
 * store into T and drops a stored "P" entry that fails Cep. StartAsync then connects, reduces the
 * active subscriptions and in-app items to one purchase each with HigherPurchase, records the
 * winner in PurchasedItem and fills ProductInfoMap before raising StatusUpdated.
 * PurchasePaidItemAsync buys or upgrades and raises Buying, then CanselPurchase or Purchased.
 * GetPlanStage, GetPurchaseInfo and GetIapPlanType all read PurchasedItem.
 */
using Android.App;
using Android.Content;
using Aid.AgriBusConnect;
using Plugin.InAppBilling;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Aid.Utility;

namespace Aid.AgriBusNavi
{
	public class IapManager
	{
		#region Fields

		/// <summary>
		/// Payload of the Purchased event: the product id that was requested and the token kept
		/// after the purchase was finalized.
		/// </summary>
		public class PurchaseEventArgs : EventArgs
		{
			public string subscriptionId;
			public string token;
		}

		/// <summary>
		/// PurchasePaidItemAsync maps each caught billing error to one of these values and stores
		/// it in IapErrCodeEnum before raising CanselPurchase.
		/// </summary>
		public enum IapErrCode
		{
			NotLogin,
			InAppBillingPurchaseException,
			UserCanceled, AppStoreUnavailable, BillingUnavailable, PaymentInvalid, PaymentNotAllowed,
			OtherException,
			NotInAppBillingPurchaseException,
		}

		public enum PlanType { Yearly, Monthly }

		/// <summary>
		/// Product ids grouped by tier. isCollectSubscription and HigherPurchase work only through
		/// membership in these arrays, so a new product id is ignored until it is added to one of
		/// them.
		/// </summary>
		public static readonly string[] StandardPlans = new string[]
		{
			ConnectStandardSubscriptionProductId2020Year, ConnectStandardSubscriptionProductId2020Month, ConnectStandardSubscriptionProductId2016,
		};
		private const string ConnectStandardSubscriptionProductId2020Year = "premium_subscription_1_year_2020_0001";
		private const string ConnectStandardSubscriptionProductId2020Month = "premium_subscription_1_month_2020_0001";
		private const string ConnectStandardSubscriptionProductId2016 = "premium_subscription_1_year_2016_0001";
		public static readonly string[] PlusPlans = new string[]
		{
			ConnectPlusSubscriptionProductId2023Year,
		};
		public const string ConnectPlusSubscriptionProductId2023Year = "premium_subscription_1_year_2023_0001";
		public static readonly string[] ProfessionalPlans = new string[]
		{
			ConnectProfessionalSubscriptionProductId2023Year, ConnectProfessionalDiscountOfferSubscriptionProductId2023Year,
		};
		public const string ConnectProfessionalSubscriptionProductId2023Year = "professional_subscription_1_year_2023_01";
		public const string ConnectProfessionalDiscountOfferSubscriptionProductId2023Year = "professional_subscription_1_year_2023_02";
		public static readonly string[] RemoveAdsItems = new string[]
		{
			RemoveAdsSeasonTicketProductId2023,
		};
		public const string RemoveAdsSeasonTicketProductId2023 = "in_app_item_remove_ads_2023_0001";
		/// <summary>
		/// 93 days; a remove-ads ticket bought longer ago than this is consumed instead of
		/// activated.
		/// </summary>
		private const int DaysForSeasonTicket = 31 * 3;

		/// <summary>
		/// Name of the encrypted store, opened with OpenFileInput and OpenFileOutput in the app's
		/// private file area.
		/// </summary>
		private const string Fn = "iap.crp";
		/// <summary>
		/// Maps a product id to its PlanEnum tier and reports whether the id is known. Null, empty
		/// and unknown ids give Free and false, so callers can pass a missing ProductId directly.
		/// </summary>
		private bool isCollectSubscription(string subscriptionId, out PlanEnum plan)
		{
			if (string.IsNullOrEmpty(subscriptionId))
			{
				plan = PlanEnum.Free;
				return false;
			}
			foreach (string sku in ProfessionalPlans)
			{
				if (sku.Equals(subscriptionId))
				{
					plan = PlanEnum.Professional;
					return true;
				}
			}
			foreach (string sku in PlusPlans)
			{
				if (sku.Equals(subscriptionId))
				{
					plan = PlanEnum.PlusPlan;
					return true;
				}
			}
			foreach (string sku in StandardPlans)
			{
				if (sku.Equals(subscriptionId))
				{
					plan = PlanEnum.Standard;
					return true;
				}
			}
			foreach (string sku in RemoveAdsItems)
			{
				if (sku.Equals(subscriptionId))
				{
					plan = PlanEnum.RemovedAd;
					return true;
				}
			}
			plan = PlanEnum.Free;
			return false;
		}

		/// <summary>
		/// Free when no purchase has been activated, because a null ProductId falls into the
		/// empty-id case.
		/// </summary>
		public PlanEnum GetPlanStage()
		{
			PlanEnum plan;
			isCollectSubscription(this.PurchasedItem?.ProductId, out plan);
			return plan;
		}

		/// <summary>
		/// Returns whichever purchase ranks higher in the order Professional, Plus, Standard,
		/// remove-ads, and keeps purchase1 on a tie. For example, Plus against Standard gives the
		/// Plus item, Plus against Professional gives the Professional item, and an unknown
		/// purchase1 always yields purchase2.
		/// </summary>
		private InAppBillingPurchase HigherPurchase(InAppBillingPurchase purchase1, InAppBillingPurchase purchase2)
		{
			if (ProfessionalPlans.Contains(purchase1.ProductId))
			{
				return purchase1;
			}
			if (PlusPlans.Contains(purchase1.ProductId) && !ProfessionalPlans.Contains(purchase2.ProductId))
			{
				return purchase1;
			}
			else if (StandardPlans.Contains(purchase1.ProductId) && !ProfessionalPlans.Contains(purchase2.ProductId) && !PlusPlans.Contains(purchase2.ProductId))
			{
				return purchase1;
			}
			if (RemoveAdsItems.Contains(purchase1.ProductId) && !ProfessionalPlans.Contains(purchase2.ProductId) && !PlusPlans.Contains(purchase2.ProductId) && !StandardPlans.Contains(purchase2.ProductId))
			{
				return purchase1;
			}
			return purchase2;
		}

		private Context Context { get; set; }
		private InAppBillingPurchase PurchasedItem { get; set; }
		private IEnumerable<InAppBillingPurchase> SubscriptionPurchasesHistory { get; set; }
		private IEnumerable<InAppBillingPurchase> InAppPurchasesHistory { get; set; }
		/// <summary>
		/// Pwiv and Fwiv are set only by Cep. Pciv becomes true once an activation succeeds and
		/// nothing in this class clears it.
		/// </summary>
		public bool Pwiv { get; private set; }
		public bool Pciv { get; private set; }
		public bool Fwiv { get; private set; }
		/// <summary>
		/// Stays false until StartAsync gets past the connection step.
		/// </summary>
		public bool Available { get; private set; }
		public event EventHandler<EventArgs> StatusUpdated;
		public event EventHandler<PurchaseEventArgs> Purchased;
		public event EventHandler<EventArgs> Buying;
		public event EventHandler<EventArgs> CanselPurchase;
		public IapErrCode IapErrCodeEnum { get; set; }

		#endregion

		public IapManager()
		{

		}

		/// <summary>
		/// Store product details keyed by product id, filled by StartAsync for each id the store
		/// returns.
		/// </summary>
		public Dictionary<string, InAppBillingProduct> ProductInfoMap = new Dictionary<string, InAppBillingProduct>();
		/// <summary>
		/// Validate reads T, so the file has to be loaded first.
		/// </summary>
		public void Init(Context c)
		{
			this.Context = c;
			this.Liapf();
			Validate();
		}
		/// <summary>
		/// Removing an invalid "P" here changes only the in-memory map; the file is rewritten only
		/// by Siapf.
		/// </summary>
		private void Validate()
		{
			if (this.T.ContainsKey("P") && !Cep(this.T["P"]))
			{
				Dt("P");
			}
		}

		/// <summary>
		/// Encrypts the entered value with fixed keys and compares the result in Cep. A match is
		/// stored under "P", a mismatch removes "P", and in both cases the whole map is saved.
		/// </summary>
		public void Cp(string p)
		{
			var ep = CryptUtility.EncryptString(p, "dmhkysyd", "iyhknhrshc");

			if (Cep(ep))
			{
				Ut("P", ep);
			}
			else
			{
				Dt("P");
			}
			this.Siapf();
		}
		/// <summary>
		/// Sets Pwiv or Fwiv for the two accepted values and returns true when either flag is now
		/// set. A match on the first value leaves Fwiv unchanged.
		/// </summary>
		private bool Cep(string ep)
		{
			if (ep == "xF2N3KVbbeEflQh1wnb5Fg==")
			{
				this.Pwiv = true;
			}
			else if (ep == "k8H8tRI7en48P6u1gDvSsA==")
			{
				this.Fwiv = true;
			}
			else
			{
				this.Pwiv = false;
				this.Fwiv = false;
			}
			return this.Pwiv || this.Fwiv;
		}

		/// <summary>
		/// Decrypted key/value pairs loaded from the store; "P" is the only key this class reads or
		/// writes.
		/// </summary>
		public Dictionary<string, string> T { get; private set; } = new Dictionary<string, string>();
		private string Gt(string k)
		{
			if (this.T.ContainsKey(k))
			{
				return this.T[k];
			}
			return null;
		}
		private void Ut(string k, string v)
		{
			if (this.T.ContainsKey(k))
			{
				this.T[k] = v;
			}
			else
			{
				this.T.Add(k, v);
			}
		}
		private void Dt(string k)
		{
			if (this.T.ContainsKey(k))
			{
				this.T.Remove(k);
			}
		}
		/// <summary>
		/// Reads the store as pairs of lines, value first and key second, and decrypts both with
		/// passphrases derived from the package name, the AndroidId setting and a running counter.
		/// </summary>
		private void Liapf()
		{
			try
			{

				using (Stream s = this.Context.OpenFileInput(IapManager.Fn))
				{
					using (TextReader r = new StreamReader(s))
					{
						// The counter advances by 15 per pair, so each entry's passphrases depend
						// on its position; Siapf starts from the same value and advances the same
						// way, which keeps reads in step with writes.
						int _c = 0xE5;
						while (true)
						{
							string cuf = r.ReadLine();
							if (cuf == null)
							{
								break;
							}
							// A trailing value line with no key line ends the read without adding
							// it.
							string cuv = r.ReadLine();
							if (cuv == null)
							{
								break;
							}
							string _value = string.Empty;
							string _key = string.Empty;
							string _passphrase1 = CryptUtility.EncryptString(this.Context.ApplicationInfo.PackageName.ToUpper(), string.Format("A1420{0}{1}idA", _c, Android.Provider.Settings.Secure.AndroidId).ToLower(), string.Format("chykhs{0}ch", _c + 413).ToUpper());
							_c += 8;
							string _passphrase2 = CryptUtility.EncryptString(string.Format("ysyk{0}{1}hmdy", _c + 8101, Android.Provider.Settings.Secure.AndroidId).ToUpper(), string.Format("Adi{0}0241A", _c + 25).ToLower(), string.Format("hc{0}shkyhc", _c + 423).ToUpper());
							_c += 7;
							_value = CryptUtility.DecryptString(cuf, _passphrase1, _passphrase2);
							_key = CryptUtility.DecryptString(cuv, _passphrase1, _passphrase2);
							// Add throws on a duplicate key, which sends control to the general
							// catch below.
							this.T.Add(_key, _value);
						}
					}
					s.Close();
				}
			}
			catch (Java.IO.FileNotFoundException)
			{
				// A missing file is replaced by an empty one, so the next load simply reads
				// nothing.
				try
				{
					using (Stream s = this.Context.OpenFileOutput(IapManager.Fn, FileCreationMode.Private))
					{
						s.Close();
					}
				}
				catch (Exception ex)
				{
					Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
				}
			}
			catch (Exception ex)
			{
				Android.Util.Log.Debug(GetType().Name, ex.Message);
				Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
				// Any other failure, such as a line that does not decrypt, is logged and the file
				// is recreated empty; pairs already added to T stay in memory.
				try
				{
					using (Stream s = this.Context.OpenFileOutput(IapManager.Fn, FileCreationMode.Private))
					{
						s.Close();
					}
				}
				catch (Exception ex2)
				{
					Microsoft.AppCenter.Crashes.Crashes.TrackError(ex2);
				}
			}
		}
		/// <summary>
		/// Rewrites the whole store from T, replacing the previous contents.
		/// </summary>
		private void Siapf()
		{
			try
			{

				using (Stream s = this.Context.OpenFileOutput(IapManager.Fn, FileCreationMode.Private))
				{
					using (TextWriter r = new StreamWriter(s))
					{
						int _c = 0xE5;
						foreach (var v in T)
						{
							// Entries with a null value are skipped without advancing the counter,
							// so the written pairs still line up with the passphrases Liapf
							// derives for them.
							if (v.Value != null)
							{
								string _passphrase1 = CryptUtility.EncryptString(this.Context.ApplicationInfo.PackageName.ToUpper(), string.Format("A1420{0}{1}idA", _c, Android.Provider.Settings.Secure.AndroidId).ToLower(), string.Format("chykhs{0}ch", _c + 413).ToUpper());
								_c += 8;
								string _passphrase2 = CryptUtility.EncryptString(string.Format("ysyk{0}{1}hmdy", _c + 8101, Android.Provider.Settings.Secure.AndroidId).ToUpper(), string.Format("Adi{0}0241A", _c + 25).ToLower(), string.Format("hc{0}shkyhc", _c + 423).ToUpper());
								_c += 7;
								// Value line first, then key line, the order Liapf expects.
								r.WriteLine(CryptUtility.EncryptString(v.Value, _passphrase1, _passphrase2));
								r.WriteLine(CryptUtility.EncryptString(v.Key, _passphrase1, _passphrase2));
							}
						}
					}
					s.Close();
				}
			}
			catch (Exception ex)
			{
				Android.Util.Log.Debug(GetType().Name, ex.Message);
				Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
			}
		}

		/// <summary>
		/// Connects, activates existing purchases and caches product details, and always
		/// disconnects afterwards.
		/// </summary>
		public async Task StartAsync()
		{

			var billing = CrossInAppBilling.Current;
			try
			{
				var connected = await billing.ConnectAsync(true);
				if (!connected)
				{
					// Returning here skips the lines after finally, so Available stays false and
					// StatusUpdated is not raised.
					return;
				}

				//check purchases
				var purchases = await billing.GetPurchasesAsync(ItemType.Subscription);
				var paiditems = await billing.GetPurchasesAsync(ItemType.InAppPurchase);

				SubscriptionPurchasesHistory = await billing.GetPurchasesHistoryAsync(ItemType.Subscription);

				// Runs only when at least one purchase has a known id. The fold then reduces the
				// list to the single highest-ranked purchase.
				if (purchases?.Any(p => isCollectSubscription(p.ProductId, out _)) == true)
				{
					InAppBillingPurchase currentPurchase = null;
					foreach (InAppBillingPurchase p in purchases)
					{
						// On the first pass currentPurchase is p itself, so HigherPurchase
						// compares p with p and keeps it.
						currentPurchase ??= p;
						currentPurchase = HigherPurchase(currentPurchase, p);
					}
					if (ActivateSubscriptionPurchasedItem(currentPurchase))
					{
						Android.Util.Log.Info("Aid.IapManager", $"Purchased Subscription found: {currentPurchase}");
					}
				}
				if (paiditems?.Any(p => isCollectSubscription(p.ProductId, out _)) == true)
				{
					InAppBillingPurchase currentPurchase = null;
					foreach (InAppBillingPurchase p in paiditems)
					{
						currentPurchase ??= p;
						currentPurchase = HigherPurchase(currentPurchase, p);
					}
					if (ActivateInAppPurchasedItem(currentPurchase))
					{
						Android.Util.Log.Info("Aid.IapManager", $"Purchased Item found: {currentPurchase}");
					}
				}

				// Each id is added with Add, so the map must not already hold it. A second entry
				// for the same id, for example from a repeated StartAsync, throws into the general
				// catch and skips the lookups that follow.
				var products = await CrossInAppBilling.Current.GetProductInfoAsync(ItemType.Subscription, ConnectPlusSubscriptionProductId2023Year);
				if (products != null && products.Any())
				{
					foreach (var a in products)
					{
						ProductInfoMap.Add(ConnectPlusSubscriptionProductId2023Year, a);
					}
				}
				var productsProfessionalYear = await CrossInAppBilling.Current.GetProductInfoAsync(ItemType.Subscription, ConnectProfessionalSubscriptionProductId2023Year);
				var productsPromotion = await CrossInAppBilling.Current.GetProductInfoAsync(ItemType.Subscription, ConnectProfessionalDiscountOfferSubscriptionProductId2023Year);
				if (productsProfessionalYear != null && productsProfessionalYear.Any())
				{
					foreach (var a in productsProfessionalYear)
					{
						ProductInfoMap.Add(ConnectProfessionalSubscriptionProductId2023Year, a);
					}
				}
				if (productsPromotion != null && productsPromotion.Any())
				{
					foreach (var a in productsPromotion)
					{
						ProductInfoMap.Add(ConnectProfessionalDiscountOfferSubscriptionProductId2023Year, a);
					}
				}
				var productsStandard = await CrossInAppBilling.Current.GetProductInfoAsync(ItemType.Subscription, ConnectStandardSubscriptionProductId2020Year);
				if (productsStandard != null && productsStandard.Any())
				{
					foreach (var a in productsStandard)
					{
						ProductInfoMap.Add(ConnectStandardSubscriptionProductId2020Year, a);
					}
				}
				var productsMonth = await CrossInAppBilling.Current.GetProductInfoAsync(ItemType.Subscription, ConnectStandardSubscriptionProductId2020Month);
				if (productsMonth != null && productsMonth.Any())
				{
					foreach (var a in productsMonth)
					{
						ProductInfoMap.Add(ConnectStandardSubscriptionProductId2020Month, a);
					}
				}

				var products2016 = await CrossInAppBilling.Current.GetProductInfoAsync(ItemType.Subscription, ConnectStandardSubscriptionProductId2016);
				if (products2016 != null && products2016.Any())
				{
					foreach (var a in products2016)
					{
						ProductInfoMap.Add(ConnectStandardSubscriptionProductId2016, a);
					}
				}

				var productsRemoveAd = await CrossInAppBilling.Current.GetProductInfoAsync(ItemType.InAppPurchase, RemoveAdsSeasonTicketProductId2023);
				if (productsRemoveAd != null && productsRemoveAd.Any())
				{
					foreach (var a in productsRemoveAd)
					{
						ProductInfoMap.Add(RemoveAdsSeasonTicketProductId2023, a);
					}
				}
			}
			catch (InAppBillingPurchaseException purchaseEx)
			{
				// Only the message text depends on the error; nothing else in this catch changes
				// state.
				string message = string.Empty;
				switch (purchaseEx.PurchaseError)
				{
					case PurchaseError.AppStoreUnavailable:
						message = "Currently the app store seems to be unavailble. Try again later.";
						break;

					case PurchaseError.BillingUnavailable:
						message = "Billing seems to be unavailable, please try again later.";
						break;

					case PurchaseError.PaymentInvalid:
						message = "Payment seems to be invalid, please try again.";
						break;

					case PurchaseError.PaymentNotAllowed:
						message = "Payment does not seem to be enabled/allowed, please try again.";
						break;
					default:
						message = purchaseEx.ToString();
						break;
				}

				if (!string.IsNullOrWhiteSpace(message))
				{
					Android.Util.Log.Info("Aid.IapManager", $"InAppBillingPurchaseException: {message}");
				}
			}
			catch (Exception ex)
			{
				Android.Util.Log.Info("Aid.IapManager", $"Exception: {ex}");
			}
			finally
			{
				await billing.DisconnectAsync();
			}
			// Reached after a successful run or a caught exception, so Available means the check
			// finished, not that anything was bought.
			this.Available = true;
			StatusUpdated?.Invoke(this, new EventArgs());
		}
		public void Stop()
		{

		}

		/// <summary>
		/// Counts only history entries whose State is not Purchased. It returns false when the
		/// history was never loaded or is empty.
		/// </summary>
		public bool IsPurchasedBefore(string productId)
		{
			if (this.SubscriptionPurchasesHistory == null)
			{
				return false;
			}
			int countItem = this.SubscriptionPurchasesHistory.Count();
			if (countItem < 1)
			{
				return false;
			}
			foreach (var item in SubscriptionPurchasesHistory)
			{
				if (item.State != PurchaseState.Purchased)
				{
					if (item.ProductId == productId)
						return true;
				}
			}
			return false;
		}
		private string PurchasedToken { get; set; }


		/// <summary>
		/// Compares the new purchase with any PurchasedItem already held, so a later lower-tier
		/// item does not replace a higher one.
		/// </summary>
		private bool ActivateSubscriptionPurchasedItem(InAppBillingPurchase purchase)
		{
			if (purchase == null)
			{
				return false;
			}
			bool activateResult = false;
			if (isCollectSubscription(purchase.ProductId, out _))
			{
				var p = HigherPurchase(PurchasedItem ?? purchase, purchase);
				PurchasedItem = p;
				PurchasedToken = p.PurchaseToken;
				activateResult = true;
				Pciv = true;
			}
			return activateResult;
		}
		private bool ActivateInAppPurchasedItem(InAppBillingPurchase purchase)
		{
			if (purchase == null)
			{
				return false;
			}
			bool activateResult = false;
			if (isCollectSubscription(purchase.ProductId, out _))
			{
				// For example, a ticket bought 100 days ago exceeds 93 days. It is consumed and
				// not activated, so the plan stays as before.
				var elapsedTime = DateTime.UtcNow - purchase.TransactionDateUtc;
				if (purchase.ProductId == RemoveAdsSeasonTicketProductId2023 && (elapsedTime.TotalDays > DaysForSeasonTicket))
				{
					// The consume call runs in the background without being awaited, and its
					// result is discarded.
					_ = Task.Run(async () =>
					{
						await CrossInAppBilling.Current.ConsumePurchaseAsync(purchase.ProductId, purchase.TransactionIdentifier);
					}
					);
					return false;
				}
				var p = HigherPurchase(PurchasedItem ?? purchase, purchase);
				PurchasedItem = p;
				PurchasedToken = p.PurchaseToken;
				activateResult = true;
				Pciv = true;
			}
			return activateResult;
		}

		/// <summary>
		/// Consumes the activated item by its transaction id and returns the store's result. It
		/// returns false when nothing is activated, when the connection fails, or on any exception,
		/// which is swallowed.
		/// </summary>
		public async Task<bool> ConsumePurchaseForce()
		{
			if (PurchasedItem == null)
			{
				return false;
			}

			bool consumedResult = false;
			var billing = CrossInAppBilling.Current;
			try
			{
				var connected = await billing.ConnectAsync(true);
				if (connected)
				{
					consumedResult = await CrossInAppBilling.Current.ConsumePurchaseAsync(PurchasedItem.ProductId, PurchasedItem.TransactionIdentifier);
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				await billing.DisconnectAsync();
			}
			return consumedResult;
		}

		/// <summary>
		/// With upgrade false, or with no saved token, this makes a plain purchase. Otherwise it
		/// upgrades the subscription behind PurchasedToken with ImmediateWithoutProration.
		/// </summary>
		public async Task PurchasePaidItemAsync(string productId, bool upgrade = false, ItemType itemType = ItemType.Subscription)
		{
			var billing = CrossInAppBilling.Current;
			bool acknowledge = false;
			try
			{

				var connected = await billing.ConnectAsync(true);
				if (!connected)
				{
					return;
				}
				// Buying is raised only after the connection succeeds.
				Buying?.Invoke(this, new EventArgs());

				//try to purchase item
				var purchase = !upgrade ? await CrossInAppBilling.Current.PurchaseAsync(productId, itemType) :
								 PurchasedToken == null ? await CrossInAppBilling.Current.PurchaseAsync(productId, itemType) :
								 await CrossInAppBilling.Current.UpgradePurchasedSubscriptionAsync(productId, PurchasedToken,
									 SubscriptionProrationMode.ImmediateWithoutProration);

				if (!string.IsNullOrEmpty(purchase.PurchaseToken))
				{
					//Purchase token is returned if billed successfully
					var finalizedPurchases = await CrossInAppBilling.Current.FinalizePurchaseAsync(purchase.TransactionIdentifier);
					// The purchase counts as acknowledged when any finalize result reports
					// success.
					foreach (var p in finalizedPurchases)
					{
						if (p.Item2)
						{
							// successful operation
							acknowledge = true;
						}
					}
					// Only the token is updated here; PurchasedItem, and so GetPlanStage, changes
					// only through StartAsync's activation.
					PurchasedToken = purchase.PurchaseToken;
				}
			}
			catch (InAppBillingPurchaseException purchaseEx)
			{
				string message = string.Empty;
				switch (purchaseEx.PurchaseError)
				{
					case PurchaseError.AppStoreUnavailable:
						IapErrCodeEnum = IapErrCode.AppStoreUnavailable;
						message = "Currently the app store seems to be unavailble. Try again later.";
						break;

					case PurchaseError.BillingUnavailable:
						IapErrCodeEnum = IapErrCode.BillingUnavailable;
						message = "Billing seems to be unavailable, please try again later.";

						break;

					case PurchaseError.PaymentInvalid:
						IapErrCodeEnum = IapErrCode.PaymentInvalid;
						message = "Payment seems to be invalid, please try again.";

						break;

					case PurchaseError.PaymentNotAllowed:
						IapErrCodeEnum = IapErrCode.PaymentNotAllowed;
						message = "Payment does not seem to be enabled/allowed, please try again.";

						break;

					case PurchaseError.UserCancelled:
						IapErrCodeEnum = IapErrCode.UserCanceled;
						message = "User Canceled";
						break;
					default:
						IapErrCodeEnum = IapErrCode.OtherException;
						message = purchaseEx.ToString();
						break;
				}
				// Cancellation is signalled for every billing error, not only when the user
				// cancels.
				CanselPurchase?.Invoke(this, new EventArgs());
				if (!string.IsNullOrWhiteSpace(message))
				{
					Android.Util.Log.Info("Aid.IapManager", $"InAppBillingPurchaseException: {message}");
				}
			}
			catch (Exception ex)
			{
				Android.Util.Log.Info("Aid.IapManager", $"Exception" + ex);
				IapErrCodeEnum = IapErrCode.NotInAppBillingPurchaseException;
				CanselPurchase?.Invoke(this, new EventArgs());
			}
			finally
			{
				//Disconnect
				await billing.DisconnectAsync();
			}
			// Purchased is raised only after the disconnect, and only when finalization succeeded.
			if (acknowledge)
			{
				var args = new PurchaseEventArgs();
				args.subscriptionId = productId;
				args.token = PurchasedToken;
				Purchased?.Invoke(this, args);
			}
		}


		/// <summary>
		/// Copies the activated purchase into a PurchaseInfo, or returns PurchaseInfo.NotPurchased
		/// when none exists.
		/// </summary>
		public PurchaseInfo GetPurchaseInfo()
		{
			if (this.PurchasedItem == null)
			{
				return PurchaseInfo.NotPurchased;
			}
			PurchaseInfo currentPurchase = new PurchaseInfo()
			{
				PackageName = Context.ApplicationInfo.PackageName,
				ProductId = this.PurchasedItem.ProductId,
				OrderId = this.PurchasedItem.Id,
				PurchaseToken = this.PurchasedItem.PurchaseToken,
				DeveloperPayload = this.PurchasedItem.Payload,
				PurchaseState = (int)this.PurchasedItem.State,
				PurchaseDateTimeUtc = this.PurchasedItem.TransactionDateUtc,
			};
			// Milliseconds since 1970-01-01; a purchase at 1970-01-01 00:00:01 gives 1000.
			currentPurchase.PurchaseTime = (long)(currentPurchase.PurchaseDateTimeUtc - new DateTime(1970, 1, 1)).TotalMilliseconds;
			return currentPurchase;

		}
		/// <summary>
		/// Yearly by default, including when nothing is purchased; only the 2020 monthly Standard
		/// id yields Monthly.
		/// </summary>
		public PlanType GetIapPlanType()
		{
			if (this.PurchasedItem == null)
			{
				return PlanType.Yearly;
			}
			if (this.PurchasedItem.ProductId == ConnectStandardSubscriptionProductId2020Month)
			{
				return PlanType.Monthly;
			}
			return PlanType.Yearly;
		}

	}
}
