/*
 * Builds an inquiry body from a message and a type taken from TypeEnum.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// InquiryRequest
    /// </summary>
    [DataContract]
    public partial class InquiryRequest
    {
        /// <summary>
        /// Defines Type
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum TypeEnum
        {
            /// <summary>
            /// StringEnumConverter writes the EnumMember value, so Type = _1 is sent as "type":
            /// "1", a string, and not the number 1.
            /// </summary>
            [EnumMember(Value = "1")]
            _1 = 1,
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InquiryRequest" /> class.
        /// </summary>
        public InquiryRequest(string message = default(string), TypeEnum? type = default(TypeEnum?))
        {
            this.Message = message;
            this.Type = type;
        }

        [DataMember(Name="message", EmitDefaultValue=false)]
        public string Message { get; set; }

        /// <summary>
        /// Nullable, so a null Type is omitted from the JSON.
        /// </summary>
        [DataMember(Name="type", EmitDefaultValue=false)]
        public TypeEnum? Type { get; set; }
    }
}
