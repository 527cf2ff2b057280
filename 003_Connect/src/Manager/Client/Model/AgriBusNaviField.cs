using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// AgriBusNaviField
    /// </summary>
    [DataContract]
    public partial class AgriBusNaviField
    {
    }
}
