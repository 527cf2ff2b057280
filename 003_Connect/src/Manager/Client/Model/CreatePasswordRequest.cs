using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// CreatePasswordRequest
    /// </summary>
    [DataContract]
    public partial class CreatePasswordRequest
    {
    }
}
