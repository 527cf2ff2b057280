using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// UpdateSubscriptionRequest
    /// </summary>
    [DataContract]
    public partial class UpdateSubscriptionRequest
    {
    }
}
