using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;

namespace Connect.Navi.Client.Model {
    /// <summary>
    /// Save task Filter Response.
    /// </summary>
    [DataContract]
    public class SaveTaskFilterResponse :  IEquatable<SaveTaskFilterResponse>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SaveTaskFilterResponse" /> class.
        /// </summary>
        /// <param name="filterName">Filter Name.</param>
        public SaveTaskFilterResponse(string filterName = null)
        {
            // A null name is kept as it is and is left out of the serialized JSON.
            this.FilterName = filterName;
        }
        
        /// <summary>
        /// Filter Name
        /// </summary>
        /// <value>Filter Name</value>
        [DataMember(Name="filterName", EmitDefaultValue=false)]
        public string FilterName { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("class SaveTaskFilterResponse {\n");
            sb.Append("  FilterName: ").Append(FilterName).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // The JSON is indented. The method is virtual, so a subclass can change the output
            // format.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            return this.Equals(input as SaveTaskFilterResponse);
        }

        /// <summary>
        /// Returns true if SaveTaskFilterResponse instances are equal
        /// </summary>
        /// <param name="input">Instance of SaveTaskFilterResponse to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(SaveTaskFilterResponse input)
        {
            if (input == null)
                return false;

            // Two null names count as equal. Otherwise, the comparison is ordinal and
            // case-sensitive.
            return 
                (
                    this.FilterName == input.FilterName ||
                    (this.FilterName != null &&
                    this.FilterName.Equals(input.FilterName))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                // A null name gives 41. Otherwise, the hash is 41 * 59 + the name's hash, which is
                // 2419 plus that hash, wrapped on overflow. String hashes may change between
                // processes, so this value must not be persisted.
                int hashCode = 41;
                if (this.FilterName != null)
                    hashCode = hashCode * 59 + this.FilterName.GetHashCode();
                return hashCode;
            }
        }

    }
}
