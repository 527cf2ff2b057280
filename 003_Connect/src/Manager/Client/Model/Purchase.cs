using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// Purchase
    /// </summary>
    [DataContract]
    public partial class Purchase
    {
    }
}
