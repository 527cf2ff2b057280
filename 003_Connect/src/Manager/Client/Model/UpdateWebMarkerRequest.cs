using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// UpdateWebMarkerRequest
    /// </summary>
    [DataContract]
    public partial class UpdateWebMarkerRequest
    {
    }
}
