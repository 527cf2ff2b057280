using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// WebMarkersInfo
    /// </summary>
    [DataContract]
    public partial class WebMarkersInfo
    {
    }
}
