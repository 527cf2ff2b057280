using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// SimpleSignUpConfirmRequest
    /// </summary>
    [DataContract]
    public partial class SimpleSignUpConfirmRequest
    {
    }
}
