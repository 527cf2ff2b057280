using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// CreateSubscriptionResponse
    /// </summary>
    [DataContract]
    public partial class CreateSubscriptionResponse
    {
    }
}
