using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// DeleteSubscriptionResponse
    /// </summary>
    [DataContract]
    public partial class DeleteSubscriptionResponse
    {
    }
}
