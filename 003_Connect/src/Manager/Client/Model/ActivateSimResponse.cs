using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// ActivateSimResponse
    /// </summary>
    [DataContract]
    public partial class ActivateSimResponse
    {
    }
}
