/*
 * Holds one Android purchase record, nested in AndroidPurchases under standardPlan, and is written
 * to JSON under the camel-case names its DataMember attributes give.
 */
using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// AndroidPurchase
    /// </summary>
    [DataContract]
    public partial class AndroidPurchase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AndroidPurchase" /> class.
        /// </summary>
        public AndroidPurchase(string developerPayload = default(string), string orderId = default(string), string packageName = default(string), string productId = default(string), int? purchaseState = default(int?), long? purchaseTime = default(long?), string purchaseToken = default(string))
        {
            // Every constructor parameter is optional, so a record can be built with only the
            // fields known; unset ones stay null and EmitDefaultValue=false drops them from the
            // JSON.
            this.DeveloperPayload = developerPayload;
            this.OrderId = orderId;
            this.PackageName = packageName;
            this.ProductId = productId;
            this.PurchaseState = purchaseState;
            this.PurchaseTime = purchaseTime;
            this.PurchaseToken = purchaseToken;
        }

        [DataMember(Name="developerPayload", EmitDefaultValue=false)]
        public string DeveloperPayload { get; set; }

        [DataMember(Name="orderId", EmitDefaultValue=false)]
        public string OrderId { get; set; }

        [DataMember(Name="packageName", EmitDefaultValue=false)]
        public string PackageName { get; set; }

        [DataMember(Name="productId", EmitDefaultValue=false)]
        public string ProductId { get; set; }

        /// <summary>
        /// Nullable, so an absent state is omitted rather than sent as 0; a set value of 0 differs
        /// from null and is written.
        /// </summary>
        [DataMember(Name="purchaseState", EmitDefaultValue=false)]
        public int? PurchaseState { get; set; }

        [DataMember(Name="purchaseTime", EmitDefaultValue=false)]
        public long? PurchaseTime { get; set; }

        [DataMember(Name="purchaseToken", EmitDefaultValue=false)]
        public string PurchaseToken { get; set; }
    }
}
