using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Aid.IsoNetwork.VT.Objects {
    /// <summary>
    /// A VT object of type "FillAttributes".
    /// </summary>
    public class FillAttributes : VTObjectWithMacros {
        /// <summary>
        /// The name of the object type without whitespaces so it can be used as Enum name.
        /// </summary>
        public const string ObjectTypeName = "FillAttributes";

        /// <summary>
        /// The size of the binary serialization without children, macros and list.
        /// </summary>
        public const int BinarySizeOfFixedArea = 8;


        /// <summary>
        /// The offset of the index in the binary serialization where the <see cref="NumberOfMacrosToFollow"/> is exported.
        /// </summary>
        public const int DataPositionOfNumberOfMacrosToFollow = 7;


        #region Constructor

        /// <summary>
        /// Constructor of an object of this type.
        /// </summary>
        public FillAttributes() : base(VTObjectType.FillAttributes) {
        }

        #endregion


        #region Object Specific Properties

        /// <summary>
        /// Defines what to use as source for the area-fill pattern.
        /// </summary>
        public FillAttributesFillType FillType { get; set; }

        /// <summary>
        /// The colour to be used to fill areas, patterns object or the filled ellipse.
        /// </summary>
        public byte FillColour { get; set; }

        /// <summary>
        /// The pattern to use as area-fill. If Fill Type is not defined as a type 3 (pattern object), this value shall be ignored.
        /// </summary>
        public ushort FillPattern { get; set; }

        /// <summary>
        /// The size of the data contained in the serialized content without the header.
        /// </summary>
        public override int BinarySize {
            get {
                // The fixed area is 8 bytes: three leading bytes, fill type (1), fill colour (1),
                // fill pattern reference (2) and macro count (1).
                return BinarySizeOfFixedArea + MacroList.BinarySize;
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
            // The write order must match the import offsets: type 3, colour 4, pattern 5..6, macro
            // count 7.
            base.AppendBinaryData(binaryData);
            VTObjectPool.AppendBinaryData(binaryData, (byte)FillType, 1);
            VTObjectPool.AppendBinaryData(binaryData, FillColour, 1);
            VTObjectPool.AppendBinaryData(binaryData, FillPattern, 2);

            // The macro count is a single byte, so at most 255 macros are described.
            VTObjectPool.AppendBinaryData(binaryData, NumberOfMacrosToFollow, 1);

            MacroList.AppendBinaryData(binaryData);
        }

        #endregion


        #region Import

        /// <summary>
        /// Returns the size in bytes which this object should have in the binary serialization in client ordering looking at
        /// the data index <see cref="DataPositionOfNumberOfMacrosToFollow"/>. Dosn't include the header of the object.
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

            // The fixed area must be present before the macro count at offset 7 is read.
            if (binaryData.Length - startIndex < FillAttributes.BinarySizeOfFixedArea) {
                throw new ArgumentOutOfRangeException();
            }
            int numberOfMacros = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];
            // For example, 2 macros give 8 + 2 * MacroReference.BinarySize.
            return FillAttributes.BinarySizeOfFixedArea + (numberOfMacros * MacroReference.BinarySize);
        }

        /// <summary>
        /// Deserializes and constructs a FillAttributes object from a byte array given in client ordering in a 
        /// certain range. If the deserialized object is invalid or in case of an error an ErrorObject is 
        /// instead returned.
        /// </summary>
        /// <param name="binaryData">The byte array in which the binary data should be.</param>
        /// <param name="startIndex">The index from which inside the byte array the binary data should be.</param>
        /// <param name="validationResultList">The list to which new appearing validation results should be added.</param>
        /// <returns>If correctly deserialized, the deserialized FillAttributes object, otherwise an ErrorObject.</returns>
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

            // A macro list that runs past the end of the buffer yields an error object instead of
            // a partial object.
            if (GetBinarySizeFrom(binaryData, startIndex) <= (binaryData.Length - startIndex)) {
                if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (int)VTObjectType.FillAttributes) {
                    throw new ArgumentException();
                }

                // The fill type is cast straight from the byte without a range check, so undefined
                // enum values pass through unchanged.
                FillAttributes obj = new FillAttributes() {
                    FillType = (FillAttributesFillType)binaryData[startIndex + 3],
                    FillColour = binaryData[startIndex + 4],
                    FillPattern = VTObjectPool.GetUshortFrom(binaryData, startIndex + 5, 2)
                };

                int numberOfMacros = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];


                // The macro list starts right after the 8-byte fixed area.
                obj.OverwriteWith(binaryData, startIndex, numberOfMacros, FillAttributes.BinarySizeOfFixedArea, validationResultList);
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
