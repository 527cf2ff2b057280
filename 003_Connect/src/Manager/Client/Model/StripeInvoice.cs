using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// StripeInvoice
    /// </summary>
    [DataContract]
    public partial class StripeInvoice
    {
    }
}
