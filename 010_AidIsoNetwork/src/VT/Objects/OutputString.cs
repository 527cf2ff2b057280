using System;
using System.Collections.Generic;


namespace Aid.IsoNetwork.VT.Objects
{
	/// <summary>
	/// Text display object; its wire form is 16 bytes, then the string bytes, then the macro count
	/// and macro references.
	/// </summary>
	public class OutputString : VTObjectWithMacros
	{
		#region Public Constants

		public const string ObjectTypeName = "OutputString";

		/// <summary>
		/// The fixed area is the 16-byte core plus the macro count byte that follows the string.
		/// </summary>
		public const int BinarySizeOfFixedArea = 17;

		public const byte MinOptions = 0;
		public const byte MaxOptions = 7;
		public const byte DefaultOptions = 0;

		public const byte MinJustification = 0;
		public const byte MaxJustification = 15;
		public const byte DefaultJustification = 0;

		/// <summary>
		/// The string bytes start here, right after the 2-byte length at offset 14.
		/// </summary>
		public const int BinarySizeOfCoreFixedArea = 16;
		public const int DataPositionOfLengthOfValue = 14;

		#endregion

		#region Private Values

		/// <summary>
		/// 65535 is refused by the setter, so the default must differ from it.
		/// </summary>
		private UInt16 fontAttributes = VTObjectPool.DefaultObjectID;
		private string stringValue = string.Empty;

		#endregion

		#region Public Properties

		public Justification Justification { get; private set; } = new Justification();

		#endregion

		#region Constructors

		public OutputString() : base(VTObjectType.OutputString)
		{ }

		#endregion

		#region Public Properties

		/// <summary>
		/// The 'Width' attribute shall contain an unsigned integer value indicating the width of the OutputString's area
		/// on the display in pixels This value shall be given in non-negative pixels (1 bit/pixel if black and white).
		/// </summary>
		public UInt16 Width { get; set; }

		/// <summary>
		/// The 'Height' attribute shall contain an unsigned integer value indicating the height of the OutputString's area
		/// an the display in pixels. This value shall be given in non-negative pixels (1 bit/pixel if black and white).
		/// </summary>
		public UInt16 Height { get; set; }

		public byte BackgroundColour { get; set; }

		/// <summary>
		/// The 'FontAttributes' references a Font Attributes Object that contains the 'Font type', 'Font Colour', 'Font Size' and other font
		/// attributes that apply to this OutputString object.
		/// </summary>
		public UInt16 FontAttributes
		{
			get
			{
				return fontAttributes;
			}
			set
			{
				if (VTObjectPool.NullObjectID == value)
				{
					throw new ArgumentOutOfRangeException();
				}

				fontAttributes = value;
			}
		}

		public OutputStringOptions Options { get; set; }

		public UInt16 VariableReference { get; set; }

		/// <summary>
		/// The encoded length of Value, kept by the Value setter; the reader then sets the length
		/// read from the data, so BinarySize steps over the bytes actually read.
		/// </summary>
		public UInt16 Length { get; set; }

		/// <summary>
		/// The value of the string.
		/// </summary>
		/// <remarks>
		/// The maximum value shall be 65 535 ASCII code characters or equivalents.
		/// When a longer string value is set, the leading characters are truncated.
		/// </remarks>
		public string Value
		{
			get
			{
				return stringValue;
			}
			set
			{
				string stringToBeSet = value;

				// Characters are dropped from the front until the encoded size fits the 2-byte
				// length field. Each pass re-encodes the whole string.
				while (65535 < VTObjectPool.Encoding.GetByteCount(stringToBeSet))
				{
					stringToBeSet = stringToBeSet.Substring(1, stringToBeSet.Length - 1);
				}

				stringValue = stringToBeSet;
				Length = (UInt16)VTObjectPool.Encoding.GetByteCount(stringToBeSet);
			}
		}

		#endregion

		#region Public implementation

		public override int BinarySize
		{
			get
			{
				return BinarySizeOfFixedArea + Length + MacroList.BinarySize;
			}
		}

		public override void AppendBinaryData(List<byte> binaryData)
		{
			base.AppendBinaryData(binaryData);

			VTObjectPool.AppendBinaryData(binaryData, Width, 2);
			VTObjectPool.AppendBinaryData(binaryData, Height, 2);
			VTObjectPool.AppendBinaryData(binaryData, BackgroundColour, 1);
			VTObjectPool.AppendBinaryData(binaryData, FontAttributes, 2);
			VTObjectPool.AppendBinaryData(binaryData, (byte)Options, 1);
			VTObjectPool.AppendBinaryData(binaryData, VariableReference, 2);
			VTObjectPool.AppendBinaryData(binaryData, Justification.Value, 1);

			// The length field is written from the encoded bytes, not from the Length property.
			byte[] valueBuffer = VTObjectPool.Encoding.GetBytes(Value);

			VTObjectPool.AppendBinaryData(binaryData, (UInt16)valueBuffer.Length, 2);
			VTObjectPool.AppendBinaryData(binaryData, valueBuffer, 0, valueBuffer.Length);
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

			UInt16 lengthOfValue = VTObjectPool.GetUshortFrom(binaryData, startIndex + DataPositionOfLengthOfValue, 2);

			// The macro count byte sits after the string, so its position must fall inside the
			// buffer: with length 5 it is at start + 21.
			if (binaryData.Length <= (startIndex + BinarySizeOfCoreFixedArea + lengthOfValue))
			{
				throw new ArgumentOutOfRangeException();
			}

			int numberOfMacrosToFollow = binaryData[startIndex + BinarySizeOfCoreFixedArea + lengthOfValue];

			// With length 5 and no macros the size is 17 + 5 = 22.
			return BinarySizeOfFixedArea + lengthOfValue + (numberOfMacrosToFollow * MacroReference.BinarySize);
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

			if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (byte)VTObjectType.OutputString)
			{
				throw new ArgumentException();
			}

			OutputString outputString = new OutputString();

			outputString.Width = VTObjectPool.GetUshortFrom(binaryData, startIndex + 3, 2);
			outputString.Height = VTObjectPool.GetUshortFrom(binaryData, startIndex + 5, 2);
			outputString.BackgroundColour = binaryData[startIndex + 7];
			outputString.FontAttributes = VTObjectPool.GetUshortFrom(binaryData, startIndex + 8, 2, VTObjectPool.MinObjectID, VTObjectPool.MaxObjectID, VTObjectPool.DefaultObjectID, outputString, "OutputString.FontAttributes", validationResultList);
			outputString.Options = (OutputStringOptions)VTObjectPool.GetByteFrom(binaryData, startIndex + 10, MinOptions, MaxOptions, DefaultOptions, outputString, "OutputString.Options", validationResultList);
			outputString.VariableReference = VTObjectPool.GetUshortFrom(binaryData, startIndex + 11, 2);
			outputString.Justification.Value = VTObjectPool.GetByteFrom(binaryData, startIndex + 13, MinJustification, MaxJustification, DefaultJustification, outputString, "OutputString.Justification", validationResultList);

			UInt16 lengthOfValue = VTObjectPool.GetUshortFrom(binaryData, startIndex + DataPositionOfLengthOfValue, 2);

			// Reads lengthOfValue bytes after the core area using the pool encoding.
			string stringValue = VTObjectPool.Encoding.GetString(binaryData, startIndex + BinarySizeOfCoreFixedArea, lengthOfValue);

			// The setter may shorten the string, but Length keeps the wire value.
			outputString.Value = stringValue;
			outputString.Length = lengthOfValue;

			int numberOfMacrosToFollow = binaryData[startIndex + BinarySizeOfCoreFixedArea + lengthOfValue];

			// The macro list starts after the string and its count byte, at 17 + lengthOfValue.
			outputString.OverwriteWith(binaryData, startIndex, numberOfMacrosToFollow, BinarySizeOfFixedArea + lengthOfValue, validationResultList);

			return outputString;
		}

		#endregion
	}
}
