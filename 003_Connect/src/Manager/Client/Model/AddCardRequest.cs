using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// AddCardRequest
    /// </summary>
    [DataContract]
    public partial class AddCardRequest
    {
    }
}
