using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// GetSubscriptionPurchaseResponse
    /// </summary>
    [DataContract]
    public partial class GetSubscriptionPurchaseResponse
    {
    }
}
