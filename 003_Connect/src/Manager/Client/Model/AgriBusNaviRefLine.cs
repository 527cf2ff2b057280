using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// AgriBusNaviRefLine
    /// </summary>
    [DataContract]
    public partial class AgriBusNaviRefLine
    {
    }
}
