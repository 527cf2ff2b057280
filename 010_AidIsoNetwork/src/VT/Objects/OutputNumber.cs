using System;
using System.Collections.Generic;


namespace Aid.IsoNetwork.VT.Objects
{
	/// <summary>
	/// Display object showing an unsigned raw value as a scaled number; its wire form is a 29-byte
	/// fixed area followed by the macro references.
	/// </summary>
	public class OutputNumber : VTObjectWithMacros
	{
		#region Public Constants

		public const string ObjectTypeName = "OutputNumber";

		public const string DefaultFormatString = "{0}";

		/// <summary>
		/// Bytes before the macro list: the 3-byte header from the base class plus 26 bytes of
		/// attributes, ending with the macro count.
		/// </summary>
		public const int BinarySizeOfFixedArea = 29;

		public const byte MinOptions = 0;
		public const byte MaxOptions = 15;
		public const byte DefaultOptions = 0;

		public const byte MinNumOfDecimals = 0;
		public const byte MaxNumOfDecimals = 7;
		public const byte DefaultNumOfDecimals = 0;

		public const byte MinFormat = 0;
		public const byte MaxFormat = 1;
		public const byte DefaultFormat = 0;

		public const byte MinJustification = 0;
		public const byte MaxJustification = 15;
		public const byte DefaultJustification = 0;

		/// <summary>
		/// Offset of the macro count byte, counted from the object start; it is the last byte of
		/// the fixed area.
		/// </summary>
		public const int DataPositionOfNumberOfMacrosToFollow = 28;

		#endregion

		#region Private Values

		private byte numOfDecimals = DefaultNumOfDecimals;

		private OutputNumberFormat format;

		/// <summary>
		/// 65535 is refused by the setter, so the default must differ from it.
		/// </summary>
		private UInt16 fontAttributes = VTObjectPool.DefaultObjectID;

		#endregion

		#region Public Properties

		/// <summary>
		/// The 'Offset' attribute shall contain a zero-relative variable integer value indicating the relationship between
		/// the 'Value' attribute and the zero value against which the relationship shall be calculated.
		/// </summary>
		public int Offset { get; set; } = 0;

		/// <summary>
		/// The 'Scale' attribute shall contain a zero-relative variable float number value indicating the size of units of
		/// the value in relationship to the SI defined physical system of units.
		/// </summary>
		public float Scale { get; set; } = 1.0f;

		/// <summary>
		/// The format string used for getting <see cref="ScaledValueString"/>.
		/// The format string changes according to <see cref="Format"/> and <see cref="NumOfDecimals"/>.
		/// </summary>
		public string ScaledValueFormatString { get; private set; } = DefaultFormatString;

		/// <summary>
		/// Justification properties
		/// </summary>
		public Justification Justification { get; } = new Justification();

		#endregion

		#region Constructors

		public OutputNumber() : base(VTObjectType.OutputNumber)
		{ }

		#endregion

		#region Public Properties

		/// <summary>
		/// The 'Width' attribute shall contain an unsigned integer value indicating the width of the OutputNumber's
		/// area on the display in pixels. This value shall be given in non-negative pixels (1 bit/pixel if black
		/// and white
		/// </summary>
		public UInt16 Width { get; set; }

		/// <summary>
		/// The 'Height' attribute shall contain an unsigned integer value indicating the height of the OutputNumber's area on the display in
		/// pixels. This value shall be given in non-negative pixels (1 bit/pixel if black and white).
		/// </summary>
		public UInt16 Height { get; set; }

		public byte BackgroundColour { get; set; }

		/// <summary>
		/// The 'FontAttributes' references a font attributes object that contains the 'Font type', 'Font Colour', 'Font Size', 
		/// and other font attributes that apply to this OutputNumber object.
		/// </summary>
		public UInt16 FontAttributes
		{
			get
			{
				return fontAttributes;
			}
			set
			{
				// 65535 is rejected here, so the reader replaces out-of-range values with 65534
				// before assigning.
				if (VTObjectPool.NullObjectID == value)
				{
					throw new ArgumentOutOfRangeException();
				}

				fontAttributes = value;
			}
		}

		public OutputNumberOptions Options { get; set; }

		public UInt16 VariableReference { get; set; }

		public UInt32 Value { get; set; }

		public OutputNumberFormat Format
		{
			get
			{
				return format;
			}
			set
			{
				format = value;
				UpdateFormat();
			}
		}

		/// <summary>
		/// The 'NumOfDecimals' attribute shall contain an unsigned integer value indicating the number of digits
		/// that shall be displayed to the right of the determined numeric delimiter, if any.
		/// </summary>
		public byte NumOfDecimals
		{
			get
			{
				return numOfDecimals;
			}
			set
			{
				// Only the upper bound is checked because a byte can never go below
				// MinNumOfDecimals.
				if (MaxNumOfDecimals < value)
				{
					throw new InvalidOperationException();
				}
				numOfDecimals = value;

				// The format string depends on NumOfDecimals, so it is rebuilt on every change.
				// The Format setter rebuilds it as well.
				UpdateFormat();
			}
		}

		public double ScaledValue
		{
			get
			{
				// Offset is added before scaling: Value 100, Offset -50, Scale 0.5 gives 25.0.
				return (Value + Offset) * (double)Scale;
			}
			set
			{
				// With a zero scale the value cannot be recovered, so the assignment is ignored
				// and Value keeps its old content.
				if (0 != Scale)
				{
					// Inverse of the getter: 25.0 / 0.5 - (-50) = 100. Results outside the UInt32
					// range do not fit the cast.
					Value = (UInt32)((value / Scale) - Offset);
				}
			}
		}

		public string ScaledValueString
		{
			get
			{
				return string.Format(ScaledValueFormatString, ScaledValue);
			}
		}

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

			VTObjectPool.AppendBinaryData(binaryData, Width, 2);
			VTObjectPool.AppendBinaryData(binaryData, Height, 2);
			VTObjectPool.AppendBinaryData(binaryData, BackgroundColour, 1);
			VTObjectPool.AppendBinaryData(binaryData, FontAttributes, 2);
			VTObjectPool.AppendBinaryData(binaryData, (byte)Options, 1);
			VTObjectPool.AppendBinaryData(binaryData, VariableReference, 2);
			// Field order and widths here must match the offsets read back in DeserializeFrom.
			VTObjectPool.AppendBinaryData(binaryData, Value, 4);
			VTObjectPool.AppendBinaryData(binaryData, Offset, 4);
			// Scale is written without a width argument; the reader takes 4 bytes at offset 21.
			VTObjectPool.AppendBinaryData(binaryData, Scale);
			VTObjectPool.AppendBinaryData(binaryData, NumOfDecimals, 1);
			VTObjectPool.AppendBinaryData(binaryData, (byte)Format, 1);
			VTObjectPool.AppendBinaryData(binaryData, Justification.Value, 1);
			VTObjectPool.AppendBinaryData(binaryData, NumberOfMacrosToFollow, 1);
			MacroList.AppendBinaryData(binaryData);
		}

		#endregion

		#region Private implementation

		private void UpdateFormat()
		{
			// The format string is built from pieces: fixed point with 2 decimals gives
			// "{0:0.00}", and exponential with 3 gives "{0:G3}".
			string formatString = "{0";

			if (OutputNumberFormat.UseFixedFormatDecimalDisplay == Format)
			{
				formatString += ":0";

				// The decimal point is added only when at least one decimal is wanted, so 0
				// decimals gives "{0:0}".
				if (0 < NumOfDecimals)
				{
					formatString += ".";
				}

				for (int index = 0; index < NumOfDecimals; ++index)
				{
					formatString += "0";
				}

				formatString += "}";
			}
			else if (OutputNumberFormat.UseExponentialFormat == Format)
			{
				// "}}}" in this format call produces one literal closing brace.
				formatString += string.Format(":G{0}}}", NumOfDecimals);
			}

			ScaledValueFormatString = formatString;
		}

		#endregion

		#region Public static methods

		/// <summary>
		/// Reads only the fixed area and the macro count. It throws when fewer than 29 bytes
		/// remain, so a too-short object never reaches the size check in DeserializeFrom.
		/// </summary>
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

			// A count of n adds n macro references: with 2 macros the size is 29 + 2 *
			// MacroReference.BinarySize.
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

			// A truncated object yields an error object covering the rest of the buffer, not an
			// exception, so pool parsing can report it and go on.
			if (binarySize > (binaryData.Length - startIndex))
			{
				return new VTErrorObject((binaryData.Length - startIndex), VTErrorObjectErrorType.ObjectSizeError, ObjectTypeName, startIndex, validationResultList);
			}

			// Byte 2 holds the object type; bytes 0–1 come before it in the header.
			if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (byte)VTObjectType.OutputNumber)
			{
				throw new ArgumentException();
			}

			OutputNumber outputNumber = new OutputNumber();

			outputNumber.Width = VTObjectPool.GetUshortFrom(binaryData, startIndex + 3, 2);
			outputNumber.Height = VTObjectPool.GetUshortFrom(binaryData, startIndex + 5, 2);
			outputNumber.BackgroundColour = binaryData[startIndex + 7];
			// Out-of-range values fall back to 65534 and are recorded in validationResultList, so
			// the setter never sees 65535.
			outputNumber.FontAttributes = VTObjectPool.GetUshortFrom(binaryData, startIndex + 8, 2, VTObjectPool.MinObjectID, VTObjectPool.MaxObjectID, VTObjectPool.DefaultObjectID, outputNumber, "OutputNumber.FontAttributes", validationResultList);
			outputNumber.Options = (OutputNumberOptions)VTObjectPool.GetByteFrom(binaryData, startIndex + 10, MinOptions, MaxOptions, DefaultOptions, outputNumber, "OutputNumber.Options", validationResultList);
			outputNumber.VariableReference = VTObjectPool.GetUshortFrom(binaryData, startIndex + 11, 2);
			outputNumber.Value = VTObjectPool.GetUintFrom(binaryData, startIndex + 13, 4);
			outputNumber.Offset = VTObjectPool.GetIntFrom(binaryData, startIndex + 17, 4);
			outputNumber.Scale = VTObjectPool.GetFloatFrom(binaryData, startIndex + 21, 4);
			// NumOfDecimals is set before Format, so UpdateFormat runs while Format still holds
			// its default. Setting Format then rebuilds the format string for the read format.
			outputNumber.NumOfDecimals = VTObjectPool.GetByteFrom(binaryData, startIndex + 25, MinNumOfDecimals, MaxNumOfDecimals, DefaultNumOfDecimals, outputNumber, "OutputNumber.NumOfDecimals", validationResultList);
			outputNumber.Format = (OutputNumberFormat)VTObjectPool.GetByteFrom(binaryData, startIndex + 26, MinFormat, MaxFormat, DefaultFormat, outputNumber, "OutputNumber.Format", validationResultList);
			outputNumber.Justification.Value = VTObjectPool.GetByteFrom(binaryData, startIndex + 27, MinJustification, MaxJustification, DefaultJustification, outputNumber, "OutputNumber.Justification", validationResultList);

			int numberOfMacrosToFollow = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];

			// Reads the macro references that follow the fixed area.
			outputNumber.OverwriteWith(binaryData, startIndex, numberOfMacrosToFollow, BinarySizeOfFixedArea, validationResultList);

			return outputNumber;
		}

		#endregion
	}
}
