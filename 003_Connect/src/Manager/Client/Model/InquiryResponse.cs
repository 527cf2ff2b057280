using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// InquiryResponse
    /// </summary>
    [DataContract]
    public partial class InquiryResponse
    {
    }
}
