using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Aid.IsoNetwork.VT.Objects {
    /// <summary>
    /// A VT object of type "InputAttributes".
    /// </summary>
    public class InputAttributes : VTObjectWithMacros {
        /// <summary>
        /// The name of the object type without whitespaces so it can be used as Enum name.
        /// </summary>
        public const string ObjectTypeName = "InputAttributes";

        /// <summary>
        /// The size of the binary serialization without children, macros and list.
        /// </summary>
        public const int BinarySizeOfFixedArea = 6;

        /// <summary>
        /// The size of the core binary serialization without children, macros, list and optional string value.
        /// </summary>
        public const int BinarySizeOfCoreFixedArea = 5;


        /// <summary>
        /// The offset of the index in the binary serialization where the <see cref="Length"/> is exported.
        /// </summary>
        public const int DataPositionOfLengthOfValue = 5;


        /// <summary>
        /// The minimum value of <see cref="ValidationType"/>.
        /// </summary>
        public const int MinValidationType = 0;

        /// <summary>
        /// The maximum value of <see cref="ValidationType"/>.
        /// </summary>
        public const int MaxValidationType = 1;


        /// <summary>
        /// The default value of <see cref="ValidationType"/>.
        /// </summary>
        public const int DefaultValidationType = 0;

        /// <summary>
        /// Starts empty, so Length is 0 and the serialization has no string bytes until a value is
        /// set.
        /// </summary>
        private string validationString = string.Empty;


        #region Constructor

        /// <summary>
        /// Constructor of an object of this type.
        /// </summary>
        public InputAttributes() : base(VTObjectType.InputAttributes) {
        }

        #endregion


        #region Object Specific Properties

        /// <summary>
        /// The type of validation a working set has to use for text input fields.
        /// </summary>
        public InputAttributesValidationType ValidationType { get; set; }

        /// <summary>
        /// The length of the string after the <see cref="ValidationString"/> member representing the character length.
        /// </summary>
        public byte Length {
            get {
                // The cast to byte cannot lose data, because the ValidationString setter keeps the
                // encoded size at or below 255.
                return (byte)VTObjectPool.Encoding.GetByteCount(ValidationString);
            }
        }

        /// <summary>
        /// The definition of the list of characters with which an input filed has to restricted.
        /// Sets truncated strings but ignores strings longer than 255 bytes.
        /// </summary>
        public string ValidationString {
            get {
                return validationString;
            }

            set {
                string tmp = value;
                // Characters are dropped from the front until the encoded form fits in 255 bytes,
                // so the end of the string is the part kept. A null value is not handled here.
                while (VTObjectPool.Encoding.GetByteCount(tmp) > byte.MaxValue) {
                    tmp = tmp.Substring(1, tmp.Length - 1);
                }
                validationString = tmp;
            }
        }

        /// <summary>
        /// The size of the data contained in the serialized content without the header. If the list for object declarations
        /// are empty this object is invalid.
        /// </summary>
        public override int BinarySize {
            get {
                // The size grows by the encoded string length. Length is a byte count, not a
                // character count.
                return BinarySizeOfFixedArea + Length + MacroList.BinarySize;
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
            base.AppendBinaryData(binaryData);
            // The write order must match the import: type at offset 3, length at 4, string bytes
            // from 5, then the macro count directly after the string.
            VTObjectPool.AppendBinaryData(binaryData, (byte)ValidationType, 1);
            VTObjectPool.AppendBinaryData(binaryData, Length, 1);
            byte[] bytes = VTObjectPool.Encoding.GetBytes(ValidationString);
            VTObjectPool.AppendBinaryData(binaryData, bytes, 0, bytes.Length);
            // The macro count position depends on the string length, which is why there is no
            // fixed DataPosition constant for it.
            VTObjectPool.AppendBinaryData(binaryData, NumberOfMacrosToFollow, 1);

            MacroList.AppendBinaryData(binaryData);
        }

        #endregion


        #region Import

        /// <summary>
        /// Returns the size in bytes which this object should have in the binary serialization in client ordering looking at
        /// the data index <see cref="DataPositionOfLengthOfValue"/> and the actual size of the value string contained. 
        /// Dosn't include the header of the object.
        /// </summary>
        /// <param name="binaryData">The byte array in which the binary data should be.</param>
        /// <param name="startIndex">The index from which inside the byte array the binary data should be.</param>
        /// <returns>The size in bytes which this object should have in the serialization.</returns>
        /// <exception cref="ArgumentNullException">Is thrown when no binary data passed to read from.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Is thrown when the startIndex is out of range or the remaining binary data is
        /// not sufficient for a valid value or the datastructure contained is not an valid serialization.</exception>
        [SuppressMessage("Style", "IDE0019:Verwendung des Musters für den Typabgleich", Justification = "Mustervergleich ist schwerer lesbar.")]
        public static new int GetBinarySizeFrom(byte[] binaryData, int startIndex) {
            if (binaryData == null) {
                throw new ArgumentNullException();
            }
            if (startIndex < 0 || startIndex >= binaryData.Length) {
                throw new ArgumentOutOfRangeException();
            }

            // At least the fixed area must be present before the length byte at offset 4 is read.
            if (binaryData.Length - startIndex < BinarySizeOfFixedArea) {
                throw new ArgumentOutOfRangeException();
            }

            // Reads the one-byte string length.
            ushort validationStringLength = VTObjectPool.GetUshortFrom(binaryData, startIndex + 4, 1);
            // Checks that the macro count byte following the string lies inside the buffer before
            // it is read. For example, length 10 requires startIndex + 15 to be a valid index.
            if (binaryData.Length <= startIndex + DataPositionOfLengthOfValue + validationStringLength) {
                throw new ArgumentOutOfRangeException();
            }
            int numberOfMacros = binaryData[startIndex + DataPositionOfLengthOfValue + validationStringLength];
            // For example, a 10-byte string and 1 macro give 6 + 10 + MacroReference.BinarySize.
            return BinarySizeOfFixedArea + validationStringLength + (numberOfMacros * MacroReference.BinarySize);
        }

        /// <summary>
        /// Deserializes and constructs a InputAttributes object from a byte array given in client ordering in a 
        /// certain range. If the deserialized object is invalid or in case of an error an ErrorObject is 
        /// instead returned.
        /// </summary>
        /// <param name="binaryData">The byte array in which the binary data should be.</param>
        /// <param name="startIndex">The index from which inside the byte array the binary data should be.</param>
        /// <param name="validationResultList">The list to which new appearing validation results should be added.</param>
        /// <returns>If correctly deserialized, the deserialized InputAttributes object, otherwise an ErrorObject.</returns>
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

            if (GetBinarySizeFrom(binaryData, startIndex) <= (binaryData.Length - startIndex)) {
                if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (int)VTObjectType.InputAttributes) {
                    throw new ArgumentException();
                }

                InputAttributes obj = new InputAttributes();
                // A validation type outside 0..1 is reported and replaced by the default 0.
                obj.ValidationType = (InputAttributesValidationType)VTObjectPool.GetByteFrom(binaryData,
                                                                                             startIndex + 3,
                                                                                             MinValidationType,
                                                                                             MaxValidationType,
                                                                                             DefaultValidationType,
                                                                                             obj,
                                                                                             $"{InputAttributes.ObjectTypeName}.ValidationType",
                                                                                             validationResultList);

                byte validationStringLength = (byte)VTObjectPool.GetUshortFrom(binaryData, startIndex + 4, 1);
                // The string is decoded with the same pool encoding used on export, so the byte
                // length round-trips.
                obj.ValidationString = VTObjectPool.Encoding.GetString(binaryData, startIndex + 5, validationStringLength);

                // The macro count sits directly after the string bytes.
                int numberOfMacros = binaryData[startIndex + 5 + validationStringLength];


                // The macro list starts after the fixed area and the string.
                obj.OverwriteWith(binaryData, startIndex, numberOfMacros,
                                  BinarySizeOfFixedArea + validationStringLength, validationResultList);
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
