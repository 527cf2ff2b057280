using System;
using System.Collections.Generic;

namespace Aid.IsoNetwork.VT.Objects {
    /// <summary>
    /// A VT object of type "GraphicsContext".
    /// </summary>
    public class GraphicsContext : VTObject {
        /// <summary>
        /// The name of the object type without whitespaces so it can be used as Enum name.
        /// </summary>
        public const string ObjectTypeName = "GraphicsContext";

        /// <summary>
        /// The size of the binary serialization without children, macros and list.
        /// </summary>
        public const int BinarySizeOfFixedArea = 34;


        #region Constructor

        /// <summary>
        /// Constructor of an object of this type.
        /// </summary>
        public GraphicsContext() : base(VTObjectType.GraphicsContext) {
        }

        #endregion


        #region Object Specific Properties

        /// <summary>
        /// The viewport width of the viewport in units - the region-of-interest width.
        /// </summary>
        public short ViewPortWidth { get; set; }

        /// <summary>
        /// The viewport height of the viewport in units - the region-of-interest height.
        /// </summary>
        public short ViewPortHeight { get; set; }

        /// <summary>
        /// The viewport horizontal position of the viewport in units - the left border of the region-of-interest.
        /// </summary>
        public short ViewPortX { get; set; }

        /// <summary>
        /// The viewport vertical position of the viewport in units - the upper border of the region-of-interest.
        /// </summary>
        public short ViewPortY { get; set; }

        /// <summary>
        /// The width in pixel of the canvas to display.
        /// </summary>
        public short CanvasWidth { get; set; }

        /// <summary>
        /// The height in pixel of the canvas to display.
        /// </summary>
        public short CanvasHeight { get; set; }

        /// <summary>
        /// The zoom factor of the displayed object. The value zero and negative values are illegal.
        /// A value lower therefore one is a de-zoom or minify of the displayed screen. The value one
        /// corresponds to 100%. A value greater than one is a zoom or magnification. Magnification
        /// and zoom are equal in this definition.
        /// </summary>
        public float ViewPortZoom { get; set; }


        /// <summary>
        /// The horizontal X-value of the graphics cursor position.
        /// </summary>
        public short GraphicsCursorX { get; set; }

        /// <summary>
        /// The vertical Y-value of the graphics cursor position.
        /// </summary>
        public short GraphicsCursorY { get; set; }


        /// <summary>
        /// The foreground colour to use for outlines etc. when drawings on the canvas.
        /// </summary>
        public byte ForegroundColour { get; set; }

        /// <summary>
        /// The background colour to use for outlines etc. when drawings on the canvas.
        /// </summary>
        public byte BackgroundColour { get; set; }


        /// <summary>
        /// The font attribute object to use for the text drawing on the canvas. Null = 0xFFFF.
        /// </summary>
        public ushort FontAttributeObject { get; set; }

        /// <summary>
        /// The font attribute object to use for drawing lines and curves on the canvas. Null = 0xFFFF.
        /// </summary>
        public ushort LineAttributeObject { get; set; }

        /// <summary>
        /// The font attribute object to use for filled areas on the canvas. Null = 0xFFFF.
        /// </summary>
        public ushort FillAttributeObject { get; set; }


        /// <summary>
        /// The format of the contained picture. See section "Graphic Data". Contains also some bits for future use.
        /// </summary>
        public GraphicsObjectFormat Format { get; set; }

        /// <summary>
        /// Options for Graphics Contexts.
        /// </summary>
        public GraphicsContextOptions Options { get; set; }

        /// <summary>
        /// The colour that is legal for transparent areas of line art. This colour shall not be used for a visible colour in other areas in the same art work. 
        /// </summary>
        public byte TransparencyColour { get; set; }


        /// <summary>
        /// The size of the data contained in the serialized content without the header.
        /// </summary>
        public override int BinarySize {
            get {
                // This object has no lists, so its size is always the 34-byte fixed area.
                return BinarySizeOfFixedArea;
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
            // The field order and widths must match the import offsets. The layout is: three
            // leading bytes, six 2-byte shorts (3..14), zoom (15..18), cursor X and Y (19..22),
            // two colours (23, 24), three 2-byte references (25..30), then format, options and
            // transparency colour (31..33), for 34 bytes in total.
            base.AppendBinaryData(binaryData);
            VTObjectPool.AppendBinaryData(binaryData, ViewPortWidth, 2);
            VTObjectPool.AppendBinaryData(binaryData, ViewPortHeight, 2);
            VTObjectPool.AppendBinaryData(binaryData, ViewPortX, 2);
            VTObjectPool.AppendBinaryData(binaryData, ViewPortY, 2);
            VTObjectPool.AppendBinaryData(binaryData, CanvasWidth, 2);
            VTObjectPool.AppendBinaryData(binaryData, CanvasHeight, 2);
            // Zoom is written without a width argument. The import expects it to occupy the 4
            // bytes at offsets 15..18, since the cursor starts at 19.
            VTObjectPool.AppendBinaryData(binaryData, ViewPortZoom);
            VTObjectPool.AppendBinaryData(binaryData, GraphicsCursorX, 2);
            VTObjectPool.AppendBinaryData(binaryData, GraphicsCursorY, 2);
            VTObjectPool.AppendBinaryData(binaryData, ForegroundColour);
            VTObjectPool.AppendBinaryData(binaryData, BackgroundColour);
            VTObjectPool.AppendBinaryData(binaryData, FontAttributeObject, 2);
            VTObjectPool.AppendBinaryData(binaryData, LineAttributeObject, 2);
            VTObjectPool.AppendBinaryData(binaryData, FillAttributeObject, 2);
            VTObjectPool.AppendBinaryData(binaryData, (byte)Format);
            VTObjectPool.AppendBinaryData(binaryData, (byte)Options);
            VTObjectPool.AppendBinaryData(binaryData, TransparencyColour);
        }

        #endregion


        #region Import

        /// <summary>
        /// Returns the size in bytes which this object should have in the binary serialization in client ordering looking at the data indices. 
        /// Dosn't include the header of the object.
        /// </summary>
        /// <param name="binaryData">The byte array in which the binary data should be.</param>
        /// <param name="startIndex">The index from which inside the byte array the binary data should be.</param>
        /// <returns>The size in bytes which this object should have in the serialization.</returns>
        /// <exception cref="ArgumentNullException">Is thrown when no binary data passed to read from.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Is thrown when the startIndex is out of range or the remaining binary data is
        /// not sufficient for a valid value.</exception>
        public static new int GetBinarySizeFrom(byte[] binaryData, int startIndex) {
            if (binaryData == null) {
                throw new ArgumentNullException();
            }
            if (startIndex < 0 || startIndex >= binaryData.Length) {
                throw new ArgumentOutOfRangeException();
            }

            if (binaryData.Length - startIndex < GraphicsContext.BinarySizeOfFixedArea) {
                throw new ArgumentOutOfRangeException();
            }
            // The size does not depend on the content, so only its availability is checked.
            return GraphicsContext.BinarySizeOfFixedArea;
        }

        /// <summary>
        /// Deserializes and constructs a GraphicsContext object from a byte array given in client ordering in a 
        /// certain range. If the deserialized object is invalid or in case of an error an ErrorObject is 
        /// instead returned.
        /// </summary>
        /// <param name="binaryData">The byte array in which the binary data should be.</param>
        /// <param name="startIndex">The index from which inside the byte array the binary data should be.</param>
        /// <param name="validationResultList">The list to which new appearing validation results should be added.</param>
        /// <returns>If correctly deserialized, the deserialized GraphicsContext object, otherwise an ErrorObject.</returns>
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
                // The type is checked only after the 34 bytes are known to be present, so every
                // offset read below is within bounds.
                if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (int)VTObjectType.GraphicsContext) {
                    throw new ArgumentException();
                }

                // None of the values are range-checked. Zoom values of zero or below and undefined
                // format or option bits are taken as they stand.
                GraphicsContext obj = new GraphicsContext() {
                    ViewPortWidth = VTObjectPool.GetShortFrom(binaryData, startIndex + 3, 2),
                    ViewPortHeight = VTObjectPool.GetShortFrom(binaryData, startIndex + 5, 2),
                    ViewPortX = VTObjectPool.GetShortFrom(binaryData, startIndex + 7, 2),
                    ViewPortY = VTObjectPool.GetShortFrom(binaryData, startIndex + 9, 2),
                    CanvasWidth = VTObjectPool.GetShortFrom(binaryData, startIndex + 11, 2),
                    CanvasHeight = VTObjectPool.GetShortFrom(binaryData, startIndex + 13, 2),
                    ViewPortZoom = VTObjectPool.GetFloatFrom(binaryData, startIndex + 15, 4),
                    GraphicsCursorX = VTObjectPool.GetShortFrom(binaryData, startIndex + 19, 2),
                    GraphicsCursorY = VTObjectPool.GetShortFrom(binaryData, startIndex + 21, 2),
                    ForegroundColour = binaryData[startIndex + 23],
                    BackgroundColour = binaryData[startIndex + 24],
                    FontAttributeObject = VTObjectPool.GetUshortFrom(binaryData, startIndex + 25, 2),
                    LineAttributeObject = VTObjectPool.GetUshortFrom(binaryData, startIndex + 27, 2),
                    FillAttributeObject = VTObjectPool.GetUshortFrom(binaryData, startIndex + 29, 2),
                    Format = (GraphicsObjectFormat)binaryData[startIndex + 31],
                    Options = (GraphicsContextOptions)binaryData[startIndex + 32],
                    TransparencyColour = binaryData[startIndex + 33],
                };

                // This overload takes no list counts, since there are no macros or child objects.
                obj.OverwriteWith(binaryData, startIndex, validationResultList);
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
