/*
 * Holds one store purchase. Its string fields default to empty rather than null, so mapping them
 * never meets null unless a caller sets it. Purchased is true on every instance except the ones
 * NotPurchased creates.
 */
using System;

namespace Aid.AgriBusConnect
{
    public class PurchaseInfo
    {
        public string PackageName { get; set; } = string.Empty;

        public string OrderId { get; set; } = string.Empty;

        public string ProductId { get; set; } = string.Empty;

        public string DeveloperPayload { get; set; } = string.Empty;

        public string PurchaseToken { get; set; } = string.Empty;

        public DateTime PurchaseDateTimeUtc { get; set; }

        public long PurchaseTime { get; set; }

        public int PurchaseState { get; set; }

        public bool Purchased { get; private set; } = true;

        /// <summary>
        /// Returns a new blank instance each time it is read, so changing one result never affects
        /// another.
        /// </summary>
        public static PurchaseInfo NotPurchased
        {
            get
            {
                return new PurchaseInfo()
                {
                    Purchased = false
                };
            }
        }
    }
}
