using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Aid.IsoNetwork.VT.Objects {
    /// <summary>
    /// A VT object of type "InputBoolean".
    /// </summary>
    public class InputBoolean : VTObjectWithMacros {
        /// <summary>
        /// The name of the object type without whitespaces so it can be used as Enum name.
        /// </summary>
        public const string ObjectTypeName = "InputBoolean";

        /// <summary>
        /// The size of the binary serialization without children, macros and list.
        /// </summary>
        public const int BinarySizeOfFixedArea = 13;


        /// <summary>
        /// The offset of the index in the binary serialization where the <see cref="NumberOfMacrosToFollow"/> is exported.
        /// </summary>
        public const int DataPositionOfNumberOfMacrosToFollow = 12;


        /// <summary>
        /// Starts at 0xFFFE rather than 0, so a new object has the null value described on
        /// ForegroundColour until a colour is set.
        /// </summary>
        private ushort foregroundColour = 0xFFFE;


        #region Constructor

        /// <summary>
        /// Constructor of an object of this type.
        /// </summary>
        public InputBoolean() : base(VTObjectType.InputBoolean) {
        }

        #endregion


        #region Object Specific Properties

        /// <summary>
        /// The colour in which the data mask should be drawn first.
        /// </summary>
        public byte BackgroundColour { get; set; }

        /// <summary>
        /// The width in pixel of one of the two checkboxes in the edit field.
        /// </summary>
        public ushort Width { get; set; }

        /// <summary>
        /// The colour in which the mark should be drawn. 65535=transparent. Null=0xFFFE.
        /// </summary>
        public ushort ForegroundColour {
            get {
                return foregroundColour;
            }
            set {
                // Every value is valid: 0xFFFF means transparent and 0xFFFE means null.
                foregroundColour = value;
            }
        }

        /// <summary>
        /// An optional string variable which should be linked to this input boolean.
        /// </summary>
        public ushort VariableReference { get; set; }

        /// <summary>
        /// The value. The value 0xFF or 255 indicates an invalid state.
        /// </summary>
        public byte Value { get; set; }

        /// <summary>
        /// Whether the input field is enabled for user input at runtime.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// The size of the data contained in the serialized content without the header.
        /// </summary>
        public override int BinarySize {
            get {
                // The fixed area is 13 bytes: three leading bytes, background (1), width (2),
                // foreground (2), variable reference (2), value (1), enabled (1) and macro count
                // (1).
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
            // The write order must match the import offsets 3 to 12.
            base.AppendBinaryData(binaryData);
            VTObjectPool.AppendBinaryData(binaryData, BackgroundColour, 1);
            VTObjectPool.AppendBinaryData(binaryData, Width, 2);
            VTObjectPool.AppendBinaryData(binaryData, ForegroundColour, 2);
            VTObjectPool.AppendBinaryData(binaryData, VariableReference, 2);
            VTObjectPool.AppendBinaryData(binaryData, Value, 1);
            VTObjectPool.AppendBinaryData(binaryData, Enabled);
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

            // The fixed area must be present before the macro count at offset 12 is read.
            if (binaryData.Length - startIndex < BinarySizeOfFixedArea) {
                throw new ArgumentOutOfRangeException();
            }
            int numberOfMacros = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];
            // For example, 2 macros give 13 + 2 * MacroReference.BinarySize.
            return BinarySizeOfFixedArea + (numberOfMacros * MacroReference.BinarySize);
        }

        /// <summary>
        /// Deserializes and constructs a InputBoolean object from a byte array given in client ordering in a 
        /// certain range. If the deserialized object is invalid or in case of an error an ErrorObject is 
        /// instead returned.
        /// </summary>
        /// <param name="binaryData">The byte array in which the binary data should be.</param>
        /// <param name="startIndex">The index from which inside the byte array the binary data should be.</param>
        /// <param name="validationResultList">The list to which new appearing validation results should be added.</param>
        /// <returns>If correctly deserialized, the deserialized InputBoolean object, otherwise an ErrorObject.</returns>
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

            // A macro list running past the end of the buffer yields an error object.
            if (GetBinarySizeFrom(binaryData, startIndex) <= (binaryData.Length - startIndex)) {
                if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (int)VTObjectType.InputBoolean) {
                    throw new ArgumentException();
                }

                InputBoolean obj = new InputBoolean();
                obj.BackgroundColour = binaryData[startIndex + 3];
                obj.Width = VTObjectPool.GetUshortFrom(binaryData, startIndex + 4, 2);
                // Allowed range is 0..0xFFFF with default 0xFFFE; 0xFFFF means transparent.
                obj.ForegroundColour = VTObjectPool.GetUshortFrom(binaryData,
                                                                  startIndex + 6,
                                                                  2,
                                                                  (ushort)0x0,
                                                                  (ushort)0xFFFF,
                                                                  (ushort)0xFFFE,
                                                                  obj,
                                                                  $"{InputBoolean.ObjectTypeName}.ForegroundColour",
                                                                  validationResultList);
                obj.VariableReference = VTObjectPool.GetUshortFrom(binaryData, startIndex + 8, 2);
                // The raw byte is kept as is, including 0xFF.
                obj.Value = binaryData[startIndex + 10];
                // An Enabled byte that is not a valid boolean is recorded in validationResultList
                // and read as false.
                obj.Enabled = VTObjectPool.GetBoolFrom(binaryData, startIndex + 11, false, obj, "InputBoolean.Enabled", validationResultList);

                int numberOfMacros = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];


                // The macro list starts right after the 13-byte fixed area.
                obj.OverwriteWith(binaryData, startIndex, numberOfMacros, InputBoolean.BinarySizeOfFixedArea,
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
