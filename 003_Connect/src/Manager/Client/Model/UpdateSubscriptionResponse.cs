using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// UpdateSubscriptionResponse
    /// </summary>
    [DataContract]
    public partial class UpdateSubscriptionResponse
    {
    }
}
