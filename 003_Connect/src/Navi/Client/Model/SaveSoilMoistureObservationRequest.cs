using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;

namespace Connect.Navi.Client.Model {
    /// <summary>
    /// Soil moisture observation to update.
    /// </summary>
    [DataContract]
    public class SaveSoilMoistureObservationRequest :  IEquatable<SaveSoilMoistureObservationRequest>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SaveSoilMoistureObservationRequest" /> class.
        /// </summary>
        /// <param name="drainage">drainage.</param>
        /// <param name="placeId">placeId.</param>
        /// <param name="placeType">placeType.</param>
        public SaveSoilMoistureObservationRequest(string drainage = null, string placeId = null, string placeType = null)
        {
            // Values are stored unchecked. Any of them left null is omitted when the object is
            // serialized to JSON.
            this.Drainage = drainage;
            this.PlaceId = placeId;
            this.PlaceType = placeType;
        }
        
        /// <summary>
        /// Gets or Sets Drainage
        /// </summary>
        [DataMember(Name="drainage", EmitDefaultValue=false)]
        public string Drainage { get; set; }

        /// <summary>
        /// Gets or Sets PlaceId
        /// </summary>
        [DataMember(Name="placeId", EmitDefaultValue=false)]
        public string PlaceId { get; set; }

        /// <summary>
        /// Gets or Sets PlaceType
        /// </summary>
        [DataMember(Name="placeType", EmitDefaultValue=false)]
        public string PlaceType { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // A null field prints as an empty value after its label, so it looks the same as an
            // empty string.
            var sb = new StringBuilder();
            sb.Append("class SaveSoilMoistureObservationRequest {\n");
            sb.Append("  Drainage: ").Append(Drainage).Append("\n");
            sb.Append("  PlaceId: ").Append(PlaceId).Append("\n");
            sb.Append("  PlaceType: ").Append(PlaceType).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Null properties are dropped from the output because EmitDefaultValue is false.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // An object of another type turns into null through the cast and so returns false.
            return this.Equals(input as SaveSoilMoistureObservationRequest);
        }

        /// <summary>
        /// Returns true if SaveSoilMoistureObservationRequest instances are equal
        /// </summary>
        /// <param name="input">Instance of SaveSoilMoistureObservationRequest to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(SaveSoilMoistureObservationRequest input)
        {
            if (input == null)
                return false;

            // Two null fields match. Otherwise, the comparison is ordinal and case-sensitive.
            return 
                (
                    this.Drainage == input.Drainage ||
                    (this.Drainage != null &&
                    this.Drainage.Equals(input.Drainage))
                ) && 
                (
                    this.PlaceId == input.PlaceId ||
                    (this.PlaceId != null &&
                    this.PlaceId.Equals(input.PlaceId))
                ) && 
                (
                    this.PlaceType == input.PlaceType ||
                    (this.PlaceType != null &&
                    this.PlaceType.Equals(input.PlaceType))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // Wrapping on overflow is intended. A checked build would otherwise throw here.
            unchecked // Overflow is fine, just wrap
            {
                // With all three fields null, the hash is 41. Null fields are skipped, which keeps
                // the hash consistent with Equals.
                int hashCode = 41;
                if (this.Drainage != null)
                    hashCode = hashCode * 59 + this.Drainage.GetHashCode();
                if (this.PlaceId != null)
                    hashCode = hashCode * 59 + this.PlaceId.GetHashCode();
                if (this.PlaceType != null)
                    hashCode = hashCode * 59 + this.PlaceType.GetHashCode();
                return hashCode;
            }
        }

    }
}
