using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// UploadIconImageResult
    /// </summary>
    [DataContract]
    public partial class UploadIconImageResult
    {
    }
}
