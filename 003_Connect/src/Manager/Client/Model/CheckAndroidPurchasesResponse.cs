using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// CheckAndroidPurchasesResponse
    /// </summary>
    [DataContract]
    public partial class CheckAndroidPurchasesResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CheckAndroidPurchasesResponse" /> class.
        /// </summary>
        public CheckAndroidPurchasesResponse(bool? planWillBeUpdated = default(bool?))
        {
            this.PlanWillBeUpdated = planWillBeUpdated;
        }

        [DataMember(Name="planWillBeUpdated", EmitDefaultValue=false)]
        public bool? PlanWillBeUpdated { get; set; }
    }
}
