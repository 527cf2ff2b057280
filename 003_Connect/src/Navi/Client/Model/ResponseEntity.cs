using System;
using System.Runtime.Serialization;

namespace Connect.Navi.Client.Model
{
    /// <summary>
    /// ResponseEntity
    /// </summary>
    [DataContract]
    public partial class ResponseEntity
    {
    }
}
