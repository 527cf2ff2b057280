using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// ActivateSimRequest
    /// </summary>
    [DataContract]
    public partial class ActivateSimRequest
    {
    }
}
