using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// CreateSubscriptionRequest
    /// </summary>
    [DataContract]
    public partial class CreateSubscriptionRequest
    {
    }
}
