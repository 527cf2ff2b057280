using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Aid.IsoNetwork.VT.Objects {
    /// <summary>
    /// A VT object of type "DataMask".
    /// </summary>
    public class DataMask : VTObjectWithPlacedObjectLinks {
        /// <summary>
        /// The name of the object type without whitespaces so it can be used as Enum name.
        /// </summary>
        public const string ObjectTypeName = "DataMask";

        /// <summary>
        /// The size of the binary serialization without children, macros and list.
        /// </summary>
        public const int BinarySizeOfFixedArea = 8;


        /// <summary>
        /// The offset of the index in the binary serialization where the <see cref="NumberOfObjectsToFollow"/> is exported.
        /// </summary>
        public const int DataPositionOfNumberOfObjectsToFollow = 6;

        /// <summary>
        /// The offset of the index in the binary serialization where the <see cref="NumberOfMacrosToFollow"/> is exported.
        /// </summary>
        public const int DataPositionOfNumberOfMacrosToFollow = 7;


        #region Constructor

        /// <summary>
        /// Constructor of an object of this type.
        /// </summary>
        public DataMask() : base(VTObjectType.DataMask) {
        }

        #endregion


        #region Object Specific Properties

        /// <summary>
        /// The background colour in which the data mask should be drawn first.
        /// </summary>
        public byte BackgroundColour { get; set; }

        /// <summary>
        /// The linked <see cref="SoftKeyMask"/> object.
        /// </summary>
        public ushort SoftKeyMask { get; set; }
        #endregion


        #region Object Specific Properties

        /// <summary>
        /// The size of the data contained in the serialized content without the header. If the list for object declarations
        /// are empty this object is invalid.
        /// </summary>
        public override int BinarySize {
            get {
                // The fixed area is 8 bytes: three leading bytes, background colour (1), soft key
                // mask reference (2) and the two counts.
                return BinarySizeOfFixedArea + ObjectList.BinarySize + MacroList.BinarySize;
            }
        }

        #endregion


        #region Export

        /// <summary>
        /// Appends the binary serialization of the current object in client ordering to the lsit of bytes for further export.
        /// Doesn't affect the header of the object.
        /// </summary>
        /// <param name="binaryData">The list of bytes with which the serialized data should be appended.</param>
        public override void AppendBinaryData(List<byte> binaryData) {
            // The write order must match the read offsets: colour at 3, soft key mask at 4, counts
            // at 6 and 7.
            base.AppendBinaryData(binaryData);
            VTObjectPool.AppendBinaryData(binaryData, BackgroundColour, 1);
            VTObjectPool.AppendBinaryData(binaryData, this.SoftKeyMask, 2);

            // Each count is one byte, so each list can hold at most 255 entries.
            VTObjectPool.AppendBinaryData(binaryData, NumberOfObjectsToFollow, 1);
            VTObjectPool.AppendBinaryData(binaryData, NumberOfMacrosToFollow, 1);

            // Objects are written before macros. The import places the macro list at 8 +
            // numberOfObjects * 6.
            ObjectList.AppendBinaryData(binaryData);
            MacroList.AppendBinaryData(binaryData);
        }

        #endregion


        #region Import

        /// <summary>
        /// Returns the size in bytes which this object should have in the binary serialization in client ordering looking at
        /// the data indices <see cref="DataPositionOfNumberOfMacrosToFollow"/>, <see cref="DataPositionOfNumberOfObjectsToFollow"/>.
        /// Dosn't include the header of the object.
        /// </summary>
        /// <param name="binaryData">The byte array in which the binary data should be.</param>
        /// <param name="startIndex">The index from which inside the byte array the binary data should be.</param>
        /// <returns>The size in bytes which this object should have in the serialization.</returns>
        /// <exception cref="ArgumentNullException">Is thrown when no binary data passed to read from.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Is thrown when the startIndex is out of range or the remaining binary data is
        /// not sufficient for a valid value.</exception>
        [SuppressMessage("Style", "IDE0019:Verwendung des Musters für den Typabgleich", Justification = "Mustervergleich ist schwerer lesbar.")]
        public static new int GetBinarySizeFrom(byte[] binaryData, int startIndex) {
            if (binaryData == null) {
                throw new ArgumentNullException();
            }
            if (startIndex < 0 || startIndex >= binaryData.Length) {
                throw new ArgumentOutOfRangeException();
            }

            // The fixed area must be present before the count bytes at offsets 6 and 7 can be
            // read.
            if (binaryData.Length - startIndex < DataMask.BinarySizeOfFixedArea) {
                throw new ArgumentOutOfRangeException();
            }
            int numberOfObjects = binaryData[startIndex + DataPositionOfNumberOfObjectsToFollow];
            int numberOfMacros = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];
            // Each placed object entry takes 6 bytes. For example, 3 objects and no macros give 8
            // + 18 = 26.
            return BinarySizeOfFixedArea + (numberOfObjects * PlacedObjectLink.BinarySize) + (numberOfMacros * MacroReference.BinarySize);
        }

        /// <summary>
        /// Deserializes and constructs a DataMask object from a byte array given in client ordering in a 
        /// certain range. If the deserialized object is invalid or in case of an error an ErrorObject is 
        /// instead returned.
        /// </summary>
        /// <param name="binaryData">The byte array in which the binary data should be.</param>
        /// <param name="startIndex">The index from which inside the byte array the binary data should be.</param>
        /// <param name="validationResultList">The list to which new appearing validation results should be added.</param>
        /// <returns>If correctly deserialized, the deserialized DataMask object, otherwise an ErrorObject.</returns>
        /// <exception cref="ArgumentNullException">Is thrown when no binary data passed to read from.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Is thrown when the range defined by startIndex and length is out of range.</exception>
        /// <exception cref="ArgumentException">Is thrown when at the startIndex doesn't start an object of this type.</exception>
        public static new VTObject DeserializeFrom(byte[] binaryData, int startIndex, List<ValidationResult> validationResultList) {
            if (binaryData == null) {
                throw new ArgumentNullException();
            }
            if (startIndex < 0 || startIndex >= binaryData.Length) {
                throw new ArgumentOutOfRangeException();
            }

            // If the declared lists run past the end of the buffer, an error object is returned
            // instead of a partial mask.
            if (GetBinarySizeFrom(binaryData, startIndex) <= (binaryData.Length - startIndex)) {
                // The type byte is checked only once the size is known to fit.
                if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (int)VTObjectType.DataMask) {
                    throw new ArgumentException();
                }

                DataMask obj = new DataMask() {
                    BackgroundColour = binaryData[startIndex + 3],
                    SoftKeyMask = VTObjectPool.GetUshortFrom(binaryData, startIndex + 4, 2)
                };

                int numberOfObjects = binaryData[startIndex + DataPositionOfNumberOfObjectsToFollow];

                int numberOfMacros = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];


                // The object list begins at offset 8, and the macro list begins after all object
                // entries.
                obj.OverwriteWith(binaryData, startIndex, numberOfObjects, BinarySizeOfFixedArea,
                                  numberOfMacros, BinarySizeOfFixedArea + numberOfObjects * PlacedObjectLink.BinarySize,
                                  validationResultList);
                return obj;
            }

            return new VTErrorObject(binaryData.Length - startIndex,
                                     VTErrorObjectErrorType.ObjectSizeError,
                                     ObjectTypeName,
                                     startIndex,
                                     validationResultList);
        }

        #endregion
    }
}
