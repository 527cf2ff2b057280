/*
 * Holds a box as four nullable sides, east, north, south and west, in a data contract; a side left
 * null is omitted when serialized, since each member sets EmitDefaultValue to false.
 */
using System;
using System.Runtime.Serialization;

namespace Connect.Navi.Client.Model
{
    /// <summary>
    /// BoundingBox
    /// </summary>
    [DataContract]
    public partial class BoundingBox
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BoundingBox" /> class.
        /// </summary>
        public BoundingBox(double? east = default(double?), double? north = default(double?), double? south = default(double?), double? west = default(double?))
        {
            // Every argument defaults to null, so new BoundingBox(north: 2.5) sets one side and
            // leaves the other three unset.
            this.East = east;
            this.North = north;
            this.South = south;
            this.West = west;
        }

        [DataMember(Name="east", EmitDefaultValue=false)]
        public double? East { get; set; }

        [DataMember(Name="north", EmitDefaultValue=false)]
        public double? North { get; set; }

        [DataMember(Name="south", EmitDefaultValue=false)]
        public double? South { get; set; }

        [DataMember(Name="west", EmitDefaultValue=false)]
        public double? West { get; set; }
    }
}
