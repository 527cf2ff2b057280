using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// UnsubscribeResponse
    /// </summary>
    [DataContract]
    public partial class UnsubscribeResponse
    {
    }
}
