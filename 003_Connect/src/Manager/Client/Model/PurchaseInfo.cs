/*
 * Describes purchase state: the billing vendor and plan as nullable enums, a start time kept as
 * plain text, and a list of Purchase entries. Each enum is written as its EnumMember string, and
 * each property is left out of the output while it is null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// PurchaseInfo
    /// </summary>
    [DataContract]
    public partial class PurchaseInfo
    {
        /// <summary>
        /// Defines BillingVendor
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum BillingVendorEnum
        {
            /// <summary>
            /// The JSON text comes from EnumMember, so a C# member can be renamed without changing
            /// the JSON, but editing a Value string changes what is sent and read.
            /// </summary>
            [EnumMember(Value = "Google")]
            Google,
            [EnumMember(Value = "Stripe")]
            Stripe,
        }

        /// <summary>
        /// Defines Plan
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum PlanEnum
        {
            [EnumMember(Value = "Free")]
            Free,
            [EnumMember(Value = "Standard")]
            Standard,
            [EnumMember(Value = "FreeTrial")]
            FreeTrial,
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PurchaseInfo" /> class.
        /// </summary>
        public PurchaseInfo(BillingVendorEnum? billingVendor = default(BillingVendorEnum?), PlanEnum? plan = default(PlanEnum?), string planStartedAt = default(string))
        {
            this.BillingVendor = billingVendor;
            this.Plan = plan;
            this.PlanStartedAt = planStartedAt;
        }

        [DataMember(Name="billingVendor", EmitDefaultValue=false)]
        public BillingVendorEnum? BillingVendor { get; set; }

        [DataMember(Name="plan", EmitDefaultValue=false)]
        public PlanEnum? Plan { get; set; }

        [DataMember(Name="planStartedAt", EmitDefaultValue=false)]
        public string PlanStartedAt { get; set; }

        /// <summary>
        /// Purchases has no constructor parameter, so it stays null, and absent from the output,
        /// until it is assigned or filled by deserialization.
        /// </summary>
        [DataMember(Name="purchases", EmitDefaultValue=false)]
        public List<Purchase> Purchases { get; set; }
    }
}
