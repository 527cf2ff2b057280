using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// UpdateIconRequest
    /// </summary>
    [DataContract]
    public partial class UpdateIconRequest
    {
    }
}
