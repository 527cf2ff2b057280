using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// SubscriptionRequestInfo
    /// </summary>
    [DataContract]
    public partial class SubscriptionRequestInfo
    {
    }
}
