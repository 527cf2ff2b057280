/*
 * Carries one plan identifier under the wire name planId, which is omitted from the output while
 * it is null.
 */
using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// Purchase
    /// </summary>
    [DataContract]
    public partial class Purchase
    {
        [DataMember(Name="planId", EmitDefaultValue=false)]
        public string PlanId { get; set; }
    }
}
