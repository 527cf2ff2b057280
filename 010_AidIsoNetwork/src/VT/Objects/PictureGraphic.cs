using System;
using System.Collections.Generic;


namespace Aid.IsoNetwork.VT.Objects
{
	/// <summary>
	/// Bitmap display object; its wire form is a 17-byte fixed area, then the raw pixel bytes, then
	/// the macro references.
	/// </summary>
	public class PictureGraphic : VTObjectWithMacros
	{
		#region Public Constants

		public const string ObjectTypeName = "PictureGraphicObject";

		public const int BinarySizeOfFixedArea = 17;

		public const byte MinOptions = 0;
		public const byte MaxOptions = 7;
		public const byte DefaultOptions = 0;

		public const byte MinJustification = 0;
		public const byte MaxJustification = 15;
		public const byte DefaultJustification = 0;

		/// <summary>
		/// The raw data length is a 4-byte field, wider than the other lengths.
		/// </summary>
		public const int DataPositionOfLengthOfRawData = 12;
		/// <summary>
		/// The macro count sits at the end of the fixed area, but on the wire its macro references
		/// come after the raw data.
		/// </summary>
		public const int DataPositionOfNumberOfMacrosToFollow = 16;

		#endregion

		#region Constructors

		public PictureGraphic() : base(VTObjectType.PictureGraphic)
		{ }

		#endregion

		#region Public Properties

		/// <summary>
		/// Number of bytes encoded horizontally
		/// The 'Width' attribute shall contain a value indicating the number of (byte) units encoded in this picture
		/// graphic object. This shall be the number of units encoded horizontally.
		/// </summary>
		public UInt16 Width { get; set; }

		/// <summary>
		/// The ‘ActualWidth’ attribute specifies the number of columns of pixels to be displayed when this Picture
		/// Graphic is rendered. The picture data is stretched or compressed horizontally when it is rendered
		/// according to the value of this attribute.
		/// </summary>
		public UInt16 ActualWidth { get; set; }

		/// <summary>
		/// The ‘ActualHeight’ attribute specifies the number of scan lines to be displayed when this Picture Graphic
		/// is rendered. The picture data is stretched or compressed vertically when it is rendered according to the
		/// value of this attribute.
		/// </summary>
		public UInt16 ActualHeight { get; set; }

		/// <summary>
		/// The 'Format' attribute shall indicate the way encoding is done on the pixel value encoded.
		/// • 0 – 1 bit per pixel monochrome (less than 3 bits/pixel indicate monochrome colour graphic);
		/// • 1 – 4 bits per pixel colour graphic;
		/// • 2 – 8 bits per pixel colour graphic.
		/// </summary>
		public GraphicsObjectFormat Format { get; set; }

		public PictureGraphicObjectOptions Options { get; set; }

		/// <summary>
		/// The 'TransparencyColour' attribute shall indicate the colour number of the colour that is omitted to be
		/// displayed when this graphics object is rendered. A value of 255 indicates that no transparency colour
		/// is defined.
		/// </summary>
		public byte TransparencyColour { get; set; }

		/// <summary>
		/// The 'NumberOfBytesInRawData' attribute shall indicate the size in bytes of the 'RawData'.
		/// </summary>
		public UInt32 NumberOfBytesInRawData
		{
			get
			{
				// A null RawData counts as zero bytes, so serialisation writes an empty picture.
				if (null == RawData)
				{
					return 0;
				}

				return (UInt32)RawData.Length;
			}
		}

		/// <summary>
		/// The 'RawData' attribute shall contain the pixel data in a raw format determined by the 'Format' attribute.
		/// </summary>
		public byte[] RawData { get; set; }

		/// <summary>
		/// The cache of BitmapSource object created from the raw data.
		/// </summary>
		public object CachedBitmap { get; set; }

		#endregion

		#region Public implementation

		public override int BinarySize
		{
			get
			{
				return BinarySizeOfFixedArea + ((int)NumberOfBytesInRawData) + MacroList.BinarySize;
			}
		}

		public override void AppendBinaryData(List<byte> binaryData)
		{
			base.AppendBinaryData(binaryData);

			VTObjectPool.AppendBinaryData(binaryData, Width, 2);
			VTObjectPool.AppendBinaryData(binaryData, ActualWidth, 2);
			VTObjectPool.AppendBinaryData(binaryData, ActualHeight, 2);
			VTObjectPool.AppendBinaryData(binaryData, (byte)Format, 1);
			VTObjectPool.AppendBinaryData(binaryData, (byte)Options, 1);
			VTObjectPool.AppendBinaryData(binaryData, TransparencyColour, 1);
			VTObjectPool.AppendBinaryData(binaryData, NumberOfBytesInRawData, 4);
			VTObjectPool.AppendBinaryData(binaryData, NumberOfMacrosToFollow, 1);

			// With RawData null, the length field written above is 0 and no pixel bytes follow.
			if (null != RawData)
			{
				VTObjectPool.AppendBinaryData(binaryData, RawData, 0, RawData.Length);
			}

			MacroList.AppendBinaryData(binaryData);
		}

		#endregion

		#region Public static methods

		public static int GetBinarySizeFrom(byte[] binaryData, int startIndex)
		{
			if (null == binaryData)
			{
				throw new ArgumentNullException();
			}

			if ((0 > startIndex) || (binaryData.Length <= startIndex))
			{
				throw new ArgumentOutOfRangeException();
			}

			if ((binaryData.Length - startIndex) < BinarySizeOfFixedArea)
			{
				throw new ArgumentOutOfRangeException();
			}

			UInt32 rawDataLength = VTObjectPool.GetUintFrom(binaryData, startIndex + DataPositionOfLengthOfRawData, 4);
			int numberOfMacrosToFollow = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];

			// Computed in long because a 4-byte length near UInt32.MaxValue would overflow int.
			long binarySize = BinarySizeOfFixedArea + (long)rawDataLength + ((long)numberOfMacrosToFollow * MacroReference.BinarySize);

			// The size is capped at int.MaxValue, so an oversized length is caught by the size
			// check and not wrapped into a negative value.
			return (int)Math.Min(binarySize, (long)int.MaxValue);
		}

		public static new VTObject DeserializeFrom(byte[] binaryData, int startIndex, List<ValidationResult> validationResultList)
		{
			if (null == binaryData)
			{
				throw new ArgumentNullException();
			}

			if ((0 > startIndex) || (binaryData.Length <= startIndex))
			{
				throw new ArgumentOutOfRangeException();
			}

			int binarySize = GetBinarySizeFrom(binaryData, startIndex);

			// This check guarantees that the raw data copy below stays inside the buffer.
			if (binarySize > (binaryData.Length - startIndex))
			{
				return new VTErrorObject((binaryData.Length - startIndex), VTErrorObjectErrorType.ObjectSizeError, ObjectTypeName, startIndex, validationResultList);
			}

			if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (byte)VTObjectType.PictureGraphic)
			{
				throw new ArgumentException();
			}

			PictureGraphic pictureGraphicObject = new PictureGraphic();

			pictureGraphicObject.Width = VTObjectPool.GetUshortFrom(binaryData, startIndex + 3, 2);
			pictureGraphicObject.ActualWidth = VTObjectPool.GetUshortFrom(binaryData, startIndex + 5, 2);
			pictureGraphicObject.ActualHeight = VTObjectPool.GetUshortFrom(binaryData, startIndex + 7, 2);
			// Values 0–7 are accepted here. Failures are recorded under the name
			// "PictureGraphicObject.Options".
			pictureGraphicObject.Format = (GraphicsObjectFormat)VTObjectPool.GetByteFrom(binaryData, startIndex + 9, 0, 7, 0, pictureGraphicObject, "PictureGraphicObject.Options", validationResultList);
			pictureGraphicObject.Options = (PictureGraphicObjectOptions)VTObjectPool.GetByteFrom(binaryData, startIndex + 10, MinOptions, MaxOptions, DefaultOptions, pictureGraphicObject, "PictureGraphicObject.Options", validationResultList);
			pictureGraphicObject.TransparencyColour = binaryData[startIndex + 11];

			UInt32 rawDataLength = VTObjectPool.GetUintFrom(binaryData, startIndex + DataPositionOfLengthOfRawData, 4);

			int numberOfMacrosToFollow = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];

			// Allocated only after the size check, so rawDataLength is at most the remaining
			// buffer length.
			pictureGraphicObject.RawData = new byte[rawDataLength];

			for (int rawDataIndex = 0; rawDataIndex < rawDataLength; ++rawDataIndex)
			{
				pictureGraphicObject.RawData[rawDataIndex] = binaryData[startIndex + BinarySizeOfFixedArea + rawDataIndex];
			}

			// The macro list starts after the raw data, at 17 + rawDataLength.
			pictureGraphicObject.OverwriteWith(binaryData, startIndex, numberOfMacrosToFollow, BinarySizeOfFixedArea + (int)rawDataLength, validationResultList);

			return pictureGraphicObject;
		}

		#endregion
	}
}
