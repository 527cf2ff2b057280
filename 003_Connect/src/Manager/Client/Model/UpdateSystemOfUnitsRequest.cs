/*
 * Carries one optional choice between Metric and Imperial units, written as its EnumMember string
 * through StringEnumConverter.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// UpdateSystemOfUnitsRequest
    /// </summary>
    [DataContract]
    public partial class UpdateSystemOfUnitsRequest
    {
        /// <summary>
        /// Defines SystemOfUnits
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum SystemOfUnitsEnum
        {
            /// <summary>
            /// The Value strings match the member names, so the JSON carries exactly Metric or
            /// Imperial.
            /// </summary>
            [EnumMember(Value = "Metric")]
            Metric,
            [EnumMember(Value = "Imperial")]
            Imperial,
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateSystemOfUnitsRequest" /> class.
        /// </summary>
        public UpdateSystemOfUnitsRequest(SystemOfUnitsEnum? systemOfUnits = default(SystemOfUnitsEnum?))
        {
            // Because the property is nullable, Metric (enum value 0) is still written. Only a
            // null choice leaves the request with no systemOfUnits field.
            this.SystemOfUnits = systemOfUnits;
        }

        [DataMember(Name="systemOfUnits", EmitDefaultValue=false)]
        public SystemOfUnitsEnum? SystemOfUnits { get; set; }
    }
}
