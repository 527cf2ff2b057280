using System;
using System.Collections.Generic;

namespace Aid.IsoNetwork.VT.Objects {
    /// <summary>
    /// A VT object of type "ExtendedInputAttributes".
    /// </summary>
    public class ExtendedInputAttributes : VTObject {

        /// <summary>
        /// A structure representing a character range within a code plane.
        /// <para>The first character value in the range SHALL be less than or equal to the last character value in the range.</para>
        /// </summary>
        public struct CharacterRange {
            /// <summary>
            /// The size of the serialized object in bytes.
            /// </summary>
            public const int BinarySize = 4;

            /// <summary>
            /// The first UCS encoding of a character referenced by the range.
            /// </summary>
            public ushort FirstCharacter { get; set; }
            /// <summary>
            /// The last UCS encoding of a character referenced by the range.
            /// </summary>
            public ushort LastCharacter { get; set; }


            /// <summary>
            /// Constructor for a character range.
            /// </summary>
            /// <param name="firstCharacter">The first UCS encoding of a character referenced by the range.</param>
            /// <param name="lastCharacter">The last UCS encoding of a character referenced by the range.</param>
            public CharacterRange(ushort firstCharacter, ushort lastCharacter) {
                // First is not checked against Last here or during import. Callers must keep First
                // less than or equal to Last.
                FirstCharacter = firstCharacter;
                LastCharacter = lastCharacter;
            }


            /// <summary>
            /// Appends a binary serialization of the current character range in client ordering to the list of bytes for further export.
            /// </summary>
            /// <param name="binaryData">The list of bytes with which the serialized data should be appended.</param>
            public void AppendBinaryData(List<byte> binaryData) {
                VTObjectPool.AppendBinaryData(binaryData, FirstCharacter, 2);
                VTObjectPool.AppendBinaryData(binaryData, LastCharacter, 2);
            }


            /// <summary>
            /// Deserializes and constructs a character range from binary data given in client ordering in a 
            /// certain range. If the deserialized ans constructed object is invalid adds a validation results
            /// to the list.
            /// </summary>
            /// <param name="binaryData">The byte array in which the binary data should be.</param>
            /// <param name="startIndex">The index from which inside the byte array the binary data should be.</param>
            /// <param name="validationResultList">The list to which new appearing validation results should be added.</param>
            /// <returns>The deserialized character range.</returns>
            /// <exception cref="ArgumentNullException">Is thrown when no binary data passed to read from.</exception>
            /// <exception cref="ArgumentOutOfRangeException">Is thrown when the range defined by startIndex and length is out of range.</exception>
            public static CharacterRange DeserializeFrom(byte[] binaryData, int startIndex, List<ValidationResult> validationResultList) {
                if (binaryData == null) {
                    throw new ArgumentNullException();
                }
                // All 4 bytes must be available: two 2-byte character values.
                if (startIndex < 0 || startIndex >= binaryData.Length || binaryData.Length - startIndex < BinarySize) {
                    throw new ArgumentOutOfRangeException();
                }

                // First character at offset 0 and last at offset 2, each 2 bytes in client
                // ordering.
                ushort firstCharacter = VTObjectPool.GetUshortFrom(binaryData, startIndex, 2);
                ushort lastCharacter = VTObjectPool.GetUshortFrom(binaryData, startIndex + 2, 2);
                return new CharacterRange(firstCharacter, lastCharacter);
            }
        }

        /// <summary>
        /// A code plane object.
        /// </summary>
        public class CodePlane {
            /// <summary>
            /// The plane number of the code plane to be described.
            /// </summary>
            public byte Number { get; set; }


            /// <summary>
            /// The number of character ranges which should be in the serialization.
            /// </summary>
            public byte NumberOfCharacterRanges {
                get {
                    return (byte)CharacterRanges.Count;
                }
            }

            /// <summary>
            /// The size of the data contained in the serialized content without the header.
            /// </summary>
            public int BinarySize {
                get {
                    // A plane number (1) and range count (1), then 4 bytes per range. For example,
                    // 3 ranges give 2 + 12 = 14.
                    return 2 + NumberOfCharacterRanges * CharacterRange.BinarySize;
                }
            }


            /// <summary>
            /// Appends the binary serialization of the current code plane in client ordering to the list of bytes for further export.
            /// </summary>
            /// <param name="binaryData">The list of bytes with which the serialized data should be appended.</param>
            public void AppendBinaryData(List<byte> binaryData) {
                // The range count byte comes from the list size. It must directly precede the
                // ranges so GetBinarySizeFrom can read it at offset 1.
                VTObjectPool.AppendBinaryData(binaryData, Number, 1);
                VTObjectPool.AppendBinaryData(binaryData, NumberOfCharacterRanges, 1);

                foreach (CharacterRange characterRange in CharacterRanges) {
                    characterRange.AppendBinaryData(binaryData);
                }
            }


            /// <summary>
            /// Returns the binary size of the serialization in client ordering which is located at a specified 
            /// index within a byte array by looking at the data indices <see cref="BinarySize"/>.
            /// </summary>
            /// <param name="binaryData">The byte array in which the binary data should be.</param>
            /// <param name="startIndex">The index from which inside the byte array the binary data should be.</param>
            /// <returns>The size in bytes which the serialization has.</returns>
            public static int GetBinarySizeFrom(byte[] binaryData, int startIndex) {
                if (binaryData == null) {
                    throw new ArgumentNullException();
                }
                // Two bytes are needed so that the range count at offset 1 can be read.
                if (startIndex < 0 || binaryData.Length - startIndex < 2) {
                    throw new ArgumentOutOfRangeException();
                }
                byte numberOfCharacterRanges = binaryData[startIndex + 1];
                return 2 + (numberOfCharacterRanges * CharacterRange.BinarySize);
            }

            /// <summary>
            /// Deserializes and constructs a code plane from binary data given in client ordering in a 
            /// certain range. If the deserialized ans constructed object is invalid adds a validation results
            /// to the list.
            /// </summary>
            /// <param name="binaryData">The byte array in which the binary data should be.</param>
            /// <param name="startIndex">The index from which inside the byte array the binary data should be.</param>
            /// <param name="validationResultList">The list to which new appearing validation results should be added.</param>
            /// <exception cref="ArgumentNullException">Is thrown when no binary data passed to read from.</exception>
            /// <exception cref="ArgumentOutOfRangeException">Is thrown when the range defined by startIndex and length is out of range.</exception>
            public static CodePlane DeserializeFrom(byte[] binaryData, int startIndex, List<ValidationResult> validationResultList) {
                if (binaryData == null) {
                    throw new ArgumentNullException();
                }
                if (startIndex < 0 || startIndex >= binaryData.Length) {
                    throw new ArgumentOutOfRangeException();
                }
                // The whole code plane, including all ranges, must lie inside the buffer before
                // any range is read.
                if (binaryData.Length - startIndex < GetBinarySizeFrom(binaryData, startIndex)) {
                    throw new ArgumentOutOfRangeException();
                }

                CodePlane obj = new CodePlane {
                    Number = binaryData[startIndex]
                };

                byte numberOfCharacterRanges = binaryData[startIndex + 1];
                // Ranges are packed back to back, 4 bytes each, starting 2 bytes after the plane
                // start.
                for (int i = 0; i < numberOfCharacterRanges; ++i) {
                    obj.CharacterRanges.Add(CharacterRange.DeserializeFrom(binaryData, startIndex + 2 + (i * CharacterRange.BinarySize), validationResultList));
                }
                return obj;
            }

            /// <summary>
            /// A list of ranges of unicode characters with plane number in which the
            /// unicode character lies. The length in bytes needed to code the plane number ranges
            /// depends on the number of planas of the character encoding used.
            /// </summary>
            public List<CharacterRange> CharacterRanges { get; } = new List<CharacterRange>();

            /// <summary>
            /// Constructor of a code plane object.
            /// </summary>
            public CodePlane() {
            }
        }


        /// <summary>
        /// The name of the object type without whitespaces so it can be used as Enum name.
        /// </summary>
        public const string ObjectTypeName = "ExtendedInputAttributes";

        /// <summary>
        /// The size of the binary serialization without children, macros and list.
        /// </summary>
        public const int BinarySizeOfFixedArea = 5;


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


        #region Constructor

        /// <summary>
        /// Constructor of an object of this type.
        /// </summary>
        public ExtendedInputAttributes() : base(VTObjectType.ExtendedInputAttributes) {
        }

        #endregion


        #region Object Specific Properties

        /// <summary>
        /// The type of validation a working set has to use for text input fields.
        /// </summary>
        public InputAttributesValidationType ValidationType { get; set; }

        /// <summary>
        /// The number of code planes which should be in the serialization
        /// </summary>
        public byte NumOfCodePlanesToFollow {
            get {
                return (byte)CodePlanes.Count;
            }
        }

        /// <summary>
        /// The size of the data contained in the serialized content without the header.
        /// </summary>
        public override int BinarySize {
            get {
                // Code plane sizes are variable, so the total is summed over every plane.
                int codePlanesLength = 0;
                for (int i = 0; i < NumOfCodePlanesToFollow; ++i) {
                    codePlanesLength += CodePlanes[i].BinarySize;
                }
                // Five fixed bytes: three leading bytes, validation type (1) and code plane count
                // (1).
                return BinarySizeOfFixedArea + codePlanesLength;
            }
        }

        #endregion


        /// <summary>
        /// A list of code planes with ranges of unicode characters.
        /// </summary>
        public List<CodePlane> CodePlanes { get; } = new List<CodePlane>();

        #region Export

        /// <summary>
        /// Appends the binary serialization of the current object in client ordering to the lsit of bytes for further export.
        /// Doesn't affect the header of the object.
        /// </summary>
        /// <param name="binaryData">The list of bytes with which the serialized data should be appended.</param>
        public override void AppendBinaryData(List<byte> binaryData) {
            base.AppendBinaryData(binaryData);
            // The write order must match the import: validation type at offset 3, plane count at
            // 4, planes from 5.
            VTObjectPool.AppendBinaryData(binaryData, (byte)ValidationType, 1);
            VTObjectPool.AppendBinaryData(binaryData, NumOfCodePlanesToFollow, 1);
            for (int i = 0; i < NumOfCodePlanesToFollow; ++i) {
                CodePlanes[i].AppendBinaryData(binaryData);
            }
        }

        #endregion


        #region Import

        /// <summary>
        /// Deserializes and constructs a ExtendedInputAttributes object from a byte array given in client ordering in a 
        /// certain range. If the deserialized object is invalid or in case of an error an ErrorObject is 
        /// instead returned.
        /// </summary>
        /// <param name="binaryData">The byte array in which the binary data should be.</param>
        /// <param name="startIndex">The index from which inside the byte array the binary data should be.</param>
        /// <param name="validationResultList">The list to which new appearing validation results should be added.</param>
        /// <returns>If correctly deserialized, the deserialized ExtendedInputAttributes object, otherwise an ErrorObject.</returns>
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

            // Only the fixed area is checked here. The code planes are length-checked one by one
            // in the loop below, because their total size is not known up front.
            if (binaryData.Length - startIndex < BinarySizeOfFixedArea) {
                throw new ArgumentOutOfRangeException();
            }

            if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (int)VTObjectType.ExtendedInputAttributes) {
                throw new ArgumentException();
            }

            ExtendedInputAttributes obj = new ExtendedInputAttributes();
            // A validation type outside 0..1 is reported and replaced by the default 0.
            obj.ValidationType = (InputAttributesValidationType)VTObjectPool.GetByteFrom(binaryData,
                                                                                         startIndex + 3,
                                                                                         MinValidationType,
                                                                                         MaxValidationType,
                                                                                         DefaultValidationType,
                                                                                         obj,
                                                                                         $"{ExtendedInputAttributes.ObjectTypeName}.ValidationType",
                                                                                         validationResultList);

            // Reads the single count byte at offset 4.
            byte numOfCodePlanesToFollow = (byte)VTObjectPool.GetUshortFrom(binaryData, startIndex + 4, 1);
            int dataPosCurrent = startIndex + BinarySizeOfFixedArea;
            for (int i = 0; i < numOfCodePlanesToFollow; ++i) {
                // The range count of the next plane can only be read if 2 bytes remain, so this is
                // checked before asking for the plane size. A plane that runs past the buffer
                // yields a size error object.
                if (binaryData.Length - dataPosCurrent < 2 ||
                    binaryData.Length - dataPosCurrent < CodePlane.GetBinarySizeFrom(binaryData, dataPosCurrent)) {
                    return new VTErrorObject(binaryData.Length - startIndex,
                                             VTErrorObjectErrorType.ObjectSizeError,
                                             ObjectTypeName,
                                             startIndex,
                                             validationResultList);
                }
                // The cursor advances by the size declared in the data, so each plane starts where
                // the previous one ended.
                int codePlaneLength = CodePlane.GetBinarySizeFrom(binaryData, dataPosCurrent);
                obj.CodePlanes.Add(CodePlane.DeserializeFrom(binaryData, dataPosCurrent, validationResultList));
                dataPosCurrent += codePlaneLength;
            }

            // This overload takes no list counts, since this type has no object or macro lists.
            obj.OverwriteWith(binaryData, startIndex, validationResultList);
            return obj;
        }

        #endregion
    }
}
