using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// AndroidPurchases
    /// </summary>
    [DataContract]
    public partial class AndroidPurchases
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AndroidPurchases" /> class.
        /// </summary>
        public AndroidPurchases(AndroidPurchase standardPlan = default(AndroidPurchase))
        {
            this.StandardPlan = standardPlan;
        }

        [DataMember(Name="standardPlan", EmitDefaultValue=false)]
        public AndroidPurchase StandardPlan { get; set; }
    }
}
