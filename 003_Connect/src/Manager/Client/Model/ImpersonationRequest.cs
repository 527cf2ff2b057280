using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// ImpersonationRequest
    /// </summary>
    [DataContract]
    public partial class ImpersonationRequest
    {
    }
}
