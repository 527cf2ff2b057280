using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Aid.IsoNetwork.VT.Objects {
    /// <summary>
    /// A VT object of type "Container".
    /// </summary>
    public class Container : VTObjectWithPlacedObjectLinks {
        /// <summary>
        /// The name of the object type without whitespaces so it can be used as Enum name.
        /// </summary>
        public const string ObjectTypeName = "Container";

        /// <summary>
        /// The size of the binary serialization without children, macros and list.
        /// </summary>
        public const int BinarySizeOfFixedArea = 10;


        /// <summary>
        /// The offset of the index in the binary serialization where the <see cref="NumberOfObjectsToFollow"/> is exported.
        /// </summary>
        public const int DataPositionOfNumberOfObjectsToFollow = 8;

        /// <summary>
        /// The offset of the index in the binary serialization where the <see cref="NumberOfMacrosToFollow"/> is exported.
        /// </summary>
        public const int DataPositionOfNumberOfMacrosToFollow = 9;


        #region Constructor

        /// <summary>
        /// Constructor of an object of this type.
        /// </summary>
        public Container() : base(VTObjectType.Container) {
        }

        #endregion


        #region Object Specific Properties

        /// <summary>
        /// The width in pixel of the visisble container area. If it is lower than the size of the contained objects, the
        /// display should provide scrolling capabilities (unless the object is hidden). It is also possible that the
        /// container may not be scrollable and just overlap the Data Mask.
        /// </summary>
        public ushort Width { get; set; }

        /// <summary>
        /// The height in pixel of the visisble container area. If it is lower than the size of the contained objects, the
        /// display should provide scrolling capabilities (unless the object is hidden). It is also possible that the
        /// container may not be scrollable and just overlap the Data Mask.
        /// </summary>
        public ushort Height { get; set; }

        /// <summary>
        /// Whether or not the container is hidden.
        /// </summary>
        public bool Hidden { get; set; }
        #endregion

        #region Object Specific Properties

        /// <summary>
        /// The size of the data contained in the serialized content without the header. If the list for object declarations
        /// are empty this object is invalid.
        /// </summary>
        public override int BinarySize {
            // The fixed area is 10 bytes: three leading bytes with the type at offset 2, then
            // width (2), height (2), hidden (1) and the two counts (1 each). The two lists follow
            // it.
            get {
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
            // The field order written here must match the offsets read in DeserializeFrom and the
            // DataPosition constants. Changing it breaks round-tripping.
            base.AppendBinaryData(binaryData);
            VTObjectPool.AppendBinaryData(binaryData, Width, 2);
            VTObjectPool.AppendBinaryData(binaryData, Height, 2);
            VTObjectPool.AppendBinaryData(binaryData, Hidden);

            // Each count is written as a single byte, so each list can describe at most 255
            // entries.
            VTObjectPool.AppendBinaryData(binaryData, NumberOfObjectsToFollow, 1);
            VTObjectPool.AppendBinaryData(binaryData, NumberOfMacrosToFollow, 1);

            // Objects come before macros. DeserializeFrom depends on this when it computes the
            // macro offset as BinarySizeOfFixedArea + numberOfObjects * 6.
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

            // This check must come before the count bytes at offsets 8 and 9 are read, or a short
            // array would throw IndexOutOfRangeException instead.
            if (binaryData.Length - startIndex < BinarySizeOfFixedArea) {
                throw new ArgumentOutOfRangeException();
            }
            int numberOfObjects = binaryData[startIndex + DataPositionOfNumberOfObjectsToFollow];
            int numberOfMacros = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];
            // Each placed object entry takes 6 bytes. For example, 2 objects and 1 macro give 10 +
            // 12 + MacroReference.BinarySize.
            return BinarySizeOfFixedArea + (numberOfObjects * PlacedObjectLink.BinarySize) + (numberOfMacros * MacroReference.BinarySize);
        }

        /// <summary>
        /// Deserializes and constructs a Container object from a byte array given in client ordering in a 
        /// certain range. If the deserialized object is invalid or in case of an error an ErrorObject is 
        /// instead returned.
        /// </summary>
        /// <param name="binaryData">The byte array in which the binary data should be.</param>
        /// <param name="startIndex">The index from which inside the byte array the binary data should be.</param>
        /// <param name="validationResultList">The list to which new appearing validation results should be added.</param>
        /// <returns>If correctly deserialized, the deserialized Container object, otherwise an ErrorObject.</returns>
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

            // GetBinarySizeFrom throws if fewer than 10 bytes remain. It only returns normally
            // when the counts can be read, and this comparison then checks that the lists fit as
            // well.
            if (GetBinarySizeFrom(binaryData, startIndex) <= (binaryData.Length - startIndex)) {
                // The type is checked only after the size check, so a truncated buffer gives an
                // error object rather than ArgumentException.
                if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (int)VTObjectType.Container) {
                    throw new ArgumentException();
                }

                Container obj = new Container();
                obj.Width = VTObjectPool.GetUshortFrom(binaryData, startIndex + 3, 2);
                obj.Height = VTObjectPool.GetUshortFrom(binaryData, startIndex + 5, 2);
                // A Hidden byte that is not a valid boolean is recorded in validationResultList
                // and read as false. The import continues.
                obj.Hidden = VTObjectPool.GetBoolFrom(binaryData, startIndex + 7, false, obj, "Container.Hidden", validationResultList);

                int numberOfObjects = binaryData[startIndex + DataPositionOfNumberOfObjectsToFollow];

                int numberOfMacros = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];


                // The object list starts right after the fixed area, and the macro list starts
                // after numberOfObjects six-byte entries.
                obj.OverwriteWith(binaryData, startIndex, numberOfObjects, BinarySizeOfFixedArea,
                                  numberOfMacros, BinarySizeOfFixedArea + numberOfObjects * PlacedObjectLink.BinarySize,
                                  validationResultList);
                return obj;
            }

            // The error object covers the whole remaining buffer, because the real extent of this
            // object cannot be trusted.
            return new VTErrorObject(binaryData.Length - startIndex,
                                     VTErrorObjectErrorType.ObjectSizeError,
                                     ObjectTypeName,
                                     startIndex,
                                     validationResultList);
        }

        #endregion
    }
}
