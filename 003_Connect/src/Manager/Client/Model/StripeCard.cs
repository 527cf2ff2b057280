using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// StripeCard
    /// </summary>
    [DataContract]
    public partial class StripeCard
    {
    }
}
