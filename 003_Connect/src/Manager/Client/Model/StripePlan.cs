using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// StripePlan
    /// </summary>
    [DataContract]
    public partial class StripePlan
    {
    }
}
