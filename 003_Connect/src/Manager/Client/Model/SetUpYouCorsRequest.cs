using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// SetUpYouCorsRequest
    /// </summary>
    [DataContract]
    public partial class SetUpYouCorsRequest
    {
    }
}
