using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// ConfirmRequest
    /// </summary>
    [DataContract]
    public partial class ConfirmRequest
    {
    }
}
