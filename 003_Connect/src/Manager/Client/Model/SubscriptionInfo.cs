using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// SubscriptionInfo
    /// </summary>
    [DataContract]
    public partial class SubscriptionInfo
    {
    }
}
