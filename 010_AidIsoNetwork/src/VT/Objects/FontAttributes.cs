using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Aid.IsoNetwork.VT.Objects {
    /// <summary>
    /// A VT object of type "FontAttributes".
    /// </summary>
    public class FontAttributes : VTObjectWithMacros {
        /// <summary>
        /// The name of the object type without whitespaces so it can be used as Enum name.
        /// </summary>
        public const string ObjectTypeName = "FontAttributes";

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
        public FontAttributes() : base(VTObjectType.FontAttributes) {
        }
        #endregion


        #region Object Specific Properties

        /// <summary>
        /// The colour of the foreground colour with which the data shall be drawn - the text.
        /// </summary>
        public byte FontColour { get; set; }

        /// <summary>
        /// The size of the used font. The size is converted from dots to pixels at rendering. If the specified size is not 
        /// available the client should scale. Note: Font sizes in unit of point (1/72 inch) differs between Microsoft 
        /// Windows and X Window in (normally) 0.8 points = 1 pixel. 
        /// </summary>
        public byte FontSize { get; set; }

        /// <summary>
        /// The type of the font. 
        /// </summary>
        public FontAttributeFontType FontType { get; set; }

        /// <summary>
        /// The flags describing the font style and the style of possible characters added to the string databicase invers etc.
        /// </summary>
        public FontAtributesFontStyle FontStyle { get; set; }

        /// <summary>
        /// The size of the data contained in the serialized content without the header. If the list for object declarations
        /// are empty this object is invalid.
        /// </summary>
        public override int BinarySize {
            get {
                // The fixed area is 8 bytes: three leading bytes, colour, size, type, style (1
                // each) and macro count (1).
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
            // The write order must match the import offsets 3 to 7. Type and style are written as
            // single bytes, so their enum values must fit in a byte.
            base.AppendBinaryData(binaryData);
            VTObjectPool.AppendBinaryData(binaryData, FontColour, 1);
            VTObjectPool.AppendBinaryData(binaryData, FontSize, 1);
            VTObjectPool.AppendBinaryData(binaryData, (byte)FontType, 1);
            VTObjectPool.AppendBinaryData(binaryData, (byte)FontStyle, 1);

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
            if (binaryData.Length - startIndex < FontAttributes.BinarySizeOfFixedArea) {
                throw new ArgumentOutOfRangeException();
            }
            int numberOfMacros = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];
            // For example, with no macros the size is exactly 8.
            return FontAttributes.BinarySizeOfFixedArea + (numberOfMacros * MacroReference.BinarySize);
        }

        /// <summary>
        /// Deserializes and constructs a FontAttributes object from a byte array given in client ordering in a 
        /// certain range. If the deserialized object is invalid or in case of an error an ErrorObject is 
        /// instead returned.
        /// </summary>
        /// <param name="binaryData">The byte array in which the binary data should be.</param>
        /// <param name="startIndex">The index from which inside the byte array the binary data should be.</param>
        /// <param name="validationResultList">The list to which new appearing validation results should be added.</param>
        /// <returns>If correctly deserialized, the deserialized FontAttributes object, otherwise an ErrorObject.</returns>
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

            // A macro list extending beyond the buffer yields an error object.
            if (GetBinarySizeFrom(binaryData, startIndex) <= (binaryData.Length - startIndex)) {
                if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (int)VTObjectType.FontAttributes) {
                    throw new ArgumentException();
                }

                // Font type and style are cast from raw bytes without validation, so undefined
                // values are kept as they are.
                FontAttributes obj = new FontAttributes() {
                    FontColour = binaryData[startIndex + 3],
                    FontSize = binaryData[startIndex + 4],
                    FontType = (FontAttributeFontType)binaryData[startIndex + 5],
                    FontStyle = (FontAtributesFontStyle)binaryData[startIndex + 6]
                };

                int numberOfMacros = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];


                // The macro list begins at offset 8.
                obj.OverwriteWith(binaryData, startIndex, numberOfMacros, FontAttributes.BinarySizeOfFixedArea, validationResultList);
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
