using System;
using System.Collections.Generic;


namespace Aid.IsoNetwork.VT.Objects
{
	/// <summary>
	/// Polygon display object; its wire form is a 14-byte fixed area, then 4 bytes per point, then
	/// the macro references.
	/// </summary>
	public class OutputPolygon : VTObjectWithPoints
	{
		#region Public Constants

		public const string ObjectTypeName = "Polygon";

		public const int BinarySizeOfFixedArea = 14;

		public const byte MinPolygonType = 0;
		public const byte MaxPolygonType = 3;
		public const byte DefaultPolygonType = 0;

		/// <summary>
		/// Both counts sit at the end of the fixed area, points first, so the point list comes
		/// before the macro list on the wire.
		/// </summary>
		public const int DataPositionOfNumberOfPointsToFollow = 12;
		public const int DataPositionOfNumberOfMacrosToFollow = 13;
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

		public OutputPolygon() : base(VTObjectType.OutputPolygon)
		{ }

		#endregion

		#region Public Properties

		/// <summary>
		/// The 'Width' attribute shall contain an unsigned integer value indicating the width of the OutputPolygon's area on the display in
		/// pixels. This value shall be given in non-negative pixels (1 bit/pixel if black and white).
		/// –It shall be the width of the rectangle that bounds all points of the polygon outline.
		/// –Width shall be an even number.
		/// </summary>
		public UInt16 Width { get; set; }

		/// <summary>
		/// The 'Height' attribute shall contain an unsigned integer value indicating the height of the OutputPolygon's area on the display in
		/// pixels. This value shall be given in non-negative pixels (1 bit/pixel if black and white).
		/// –It shall be the height of the rectangle that bounds all points of the polygon outline.
		/// –Height shall be an even number.
		/// </summary>
		public UInt16 Height { get; set; }

		/// <summary>
		/// The 'LineAttributes' references a LineAttributes object that contains the colour, width and line art attributes for the line. This
		/// attribute shall reference a Line Attributes Object.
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

		public OutputPolygonType PolygonType { get; set; }

		#endregion

		#region Public implementation

		public override int BinarySize
		{
			get
			{
				// Must equal the bytes that AppendBinaryData writes, since pool offsets depend on
				// it.
				return BinarySizeOfFixedArea + PointList.BinarySize + MacroList.BinarySize;
			}
		}

		public override void AppendBinaryData(List<byte> binaryData)
		{
			base.AppendBinaryData(binaryData);

			VTObjectPool.AppendBinaryData(binaryData, Width, 2);
			VTObjectPool.AppendBinaryData(binaryData, Height, 2);
			VTObjectPool.AppendBinaryData(binaryData, LineAttributes, 2);
			VTObjectPool.AppendBinaryData(binaryData, FillAttributes, 2);
			VTObjectPool.AppendBinaryData(binaryData, (byte)PolygonType, 1);
			// The point count is written as one byte, so at most 255 points fit.
			VTObjectPool.AppendBinaryData(binaryData, NumberOfPoints, 1);
			VTObjectPool.AppendBinaryData(binaryData, NumberOfMacrosToFollow, 1);
			PointList.AppendBinaryData(binaryData);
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

			int numberOfPointsToFollow = binaryData[startIndex + DataPositionOfNumberOfPointsToFollow];
			int numberOfMacrosToFollow = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];

			// Each point takes 4 bytes: 3 points and 1 macro give 14 + 12 +
			// MacroReference.BinarySize.
			return BinarySizeOfFixedArea + numberOfPointsToFollow * Point.BinarySize + numberOfMacrosToFollow * MacroReference.BinarySize;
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
				return new VTErrorObject((binaryData.Length - startIndex), VTErrorObjectErrorType.ObjectSizeError, ObjectTypeName, startIndex, validationResultList);
			}

			if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (byte)VTObjectType.OutputPolygon)
			{
				throw new ArgumentException();
			}

			OutputPolygon outputPolygon = new OutputPolygon();

			outputPolygon.Width = VTObjectPool.GetUshortFrom(binaryData, startIndex + 3, 2);
			outputPolygon.Height = VTObjectPool.GetUshortFrom(binaryData, startIndex + 5, 2);
			outputPolygon.LineAttributes = VTObjectPool.GetUshortFrom(binaryData, startIndex + 7, 2, VTObjectPool.MinObjectID, VTObjectPool.MaxObjectID, VTObjectPool.DefaultObjectID, outputPolygon, "Polygon.LineAttributes", validationResultList);
			outputPolygon.FillAttributes = VTObjectPool.GetUshortFrom(binaryData, startIndex + 9, 2);
			outputPolygon.PolygonType = (OutputPolygonType)VTObjectPool.GetByteFrom(binaryData, startIndex + 11, MinPolygonType, MaxPolygonType, DefaultPolygonType, outputPolygon, "Polygon.PolygonType", validationResultList);

			int numberOfPointsToFollow = binaryData[startIndex + DataPositionOfNumberOfPointsToFollow];

			// Fewer than three points is only recorded as an error; the polygon is still built and
			// returned.
			if (3 > numberOfPointsToFollow)
			{
				validationResultList.Add(new ValidationResult(outputPolygon, ValidationResult.ResultType.ObjectRuleError, ".NumberOfPoints", $"At least three (3) points shall be listed."));
			}

			int numberOfMacrosToFollow = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];

			// The macro list starts after the points, at 14 + 4 * points.
			outputPolygon.OverwriteWith(binaryData, startIndex, numberOfPointsToFollow, BinarySizeOfFixedArea, numberOfMacrosToFollow,
				BinarySizeOfFixedArea + numberOfPointsToFollow * Point.BinarySize, validationResultList);

			return outputPolygon;
		}

		#endregion
	}
}
