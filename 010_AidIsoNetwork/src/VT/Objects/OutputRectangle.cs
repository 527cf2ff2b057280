using System;
using System.Collections.Generic;


namespace Aid.IsoNetwork.VT.Objects
{
	/// <summary>
	/// Rectangle display object; its wire form is a 13-byte fixed area followed by the macro
	/// references.
	/// </summary>
	public class OutputRectangle : VTObjectWithMacros
	{
		#region Public Constants

		public const string ObjectTypeName = "Rectangle";

		public const int BinarySizeOfFixedArea = 13;

		public const byte MinLineSuppression = 0;
		public const byte MaxLineSuppression = 15;
		public const byte DefaultLineSuppression = 0;

		public const int DataPositionOfNumberOfMacrosToFollow = 12;

		#endregion

		#region Private Values

		/// <summary>
		/// 65535 is refused by the setter, so the default must differ from it.
		/// </summary>
		private UInt16 lineAttributes = VTObjectPool.DefaultObjectID;

		#endregion

		#region Public Properties

		/// <summary>
		/// Unlike LineAttributes, FillAttributes accepts 65535.
		/// </summary>
		public UInt16 FillAttributes { get; set; } = VTObjectPool.NullObjectID;

		#endregion

		#region Constructors

		public OutputRectangle() : base(VTObjectType.OutputRectangle)
		{ }

		#endregion

		#region Public Properties

		/// <summary>
		/// The 'LineAttributes' references a Line Attributes Object that defines line colour, line width and line type 
		/// to draw the rectangle edges. This attribute shall reference a Line Attributes Object.
		/// </summary>
		public UInt16 LineAttributes
		{
			get
			{
				return lineAttributes;
			}
			set
			{
				if (VTObjectPool.NullObjectID == value)
				{
					throw new ArgumentOutOfRangeException();
				}

				lineAttributes = value;
			}
		}

		/// <summary>
		/// The 'Width' attribute shall contain an unsigned integer value indicating the width of the Rectangle's area on the display in
		///pixels. This value shall be given in non-negative pixels (1 bit/pixel if black and white).
		///–Width shall be an even number.
		/// </summary>
		public UInt16 Width { get; set; }

		/// <summary>
		/// The 'Height' attribute shall contain an unsigned integer value indicating the height of the Rectangle's area on the display in
		/// pixels. This value shall be given in non-negative pixels (1 bit/pixel if black and white).
		/// –Height shall be an even number.
		/// </summary>
		public UInt16 Height { get; set; }

		public OutputRectangleLineSuppressions LineSuppression { get; set; }

		#endregion

		#region Public implementation

		public override int BinarySize
		{
			get
			{
				return BinarySizeOfFixedArea + MacroList.BinarySize;
			}
		}

		public override void AppendBinaryData(List<byte> binaryData)
		{
			base.AppendBinaryData(binaryData);

			// Unlike the other objects, LineAttributes comes first here, before Width and Height;
			// the reader uses the same order.
			VTObjectPool.AppendBinaryData(binaryData, LineAttributes, 2);
			VTObjectPool.AppendBinaryData(binaryData, Width, 2);
			VTObjectPool.AppendBinaryData(binaryData, Height, 2);
			VTObjectPool.AppendBinaryData(binaryData, (byte)LineSuppression, 1);
			VTObjectPool.AppendBinaryData(binaryData, FillAttributes, 2);
			VTObjectPool.AppendBinaryData(binaryData, NumberOfMacrosToFollow, 1);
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

			// With 2 macros the size is 13 + 2 * MacroReference.BinarySize.
			int numberOfMacrosToFollow = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];

			return BinarySizeOfFixedArea + (numberOfMacrosToFollow * MacroReference.BinarySize);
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

			if (binarySize > (binaryData.Length - startIndex))
			{
				// A truncated object yields an error object covering the rest of the buffer, so
				// parsing can go on.
				return new VTErrorObject((binaryData.Length - startIndex), VTErrorObjectErrorType.ObjectSizeError, ObjectTypeName, startIndex, validationResultList);
			}

			if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (byte)VTObjectType.OutputRectangle)
			{
				throw new ArgumentException();
			}

			OutputRectangle outputRectangle = new OutputRectangle();

			// Out-of-range values fall back to 65534 and are recorded, so the setter never throws
			// on read.
			outputRectangle.LineAttributes = VTObjectPool.GetUshortFrom(binaryData, startIndex + 3, 2, VTObjectPool.MinObjectID, VTObjectPool.MaxObjectID, VTObjectPool.DefaultObjectID, outputRectangle, "Rectangle.LineAttributes", validationResultList);
			outputRectangle.Width = VTObjectPool.GetUshortFrom(binaryData, startIndex + 5, 2);
			outputRectangle.Height = VTObjectPool.GetUshortFrom(binaryData, startIndex + 7, 2);
			outputRectangle.LineSuppression = (OutputRectangleLineSuppressions)VTObjectPool.GetByteFrom(binaryData, startIndex + 9, MinLineSuppression, MaxLineSuppression, DefaultLineSuppression, outputRectangle, "Rectangle.LineSuppression", validationResultList);
			outputRectangle.FillAttributes = VTObjectPool.GetUshortFrom(binaryData, startIndex + 10, 2);

			int numberOfMacrosToFollow = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];

			outputRectangle.OverwriteWith(binaryData, startIndex, numberOfMacrosToFollow, BinarySizeOfFixedArea, validationResultList);

			return outputRectangle;
		}

		#endregion
	}
}
