/*
 * Writes and reads a soft key mask record: base header bytes, then a background colour, an
 * object-link count and a macro count, followed by the object links and then the macro references.
 * BinarySize and AppendBinaryData follow that layout when writing. GetBinarySizeFrom reads the two
 * counts to find the record length, and DeserializeFrom uses that length to turn a short buffer
 * into an error object before it reads any field. The trailing lists are handed to the base
 * OverwriteWith.
 */
using System;
using System.Collections.Generic;


namespace Aid.IsoNetwork.VT.Objects
{
	public class SoftKeyMask : VTObjectWithObjectLinks
	{
		#region Public Constants

		public new const string ObjectTypeName = "SoftKeyMask";

		/// <summary>
		/// Six bytes: offsets 0 to 2 come from the base header, background colour at 3, object
		/// count at 4, macro count at 5.
		/// </summary>
		public new const int BinarySizeOfFixedArea = 6;

		public const int DataPositionOfNumberOfObjectsToFollow = 4;
		public const int DataPositionOfNumberOfMacrosToFollow = 5;

		#endregion

		#region Constructors

		public SoftKeyMask() : base(VTObjectType.SoftKeyMask)
		{ }

		#endregion
		#region Public Properties

		public byte BackgroundColour { get; set; }

		#endregion

		#region Public implementation

		public override int BinarySize
		{
			get
			{
				return BinarySizeOfFixedArea + ObjectLinkList.BinarySize + MacroList.BinarySize;
			}
		}
	
		public override void AppendBinaryData(List<byte> binaryData)
		{
			base.AppendBinaryData(binaryData);

			VTObjectPool.AppendBinaryData(binaryData, BackgroundColour, 1);
			// Both counts are written before either list, at offsets 4 and 5, where
			// GetBinarySizeFrom reads them back.
			VTObjectPool.AppendBinaryData(binaryData, NumberOfObjectsToFollow, 1);
			VTObjectPool.AppendBinaryData(binaryData, NumberOfMacrosToFollow, 1);
			ObjectLinkList.AppendBinaryData(binaryData);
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

			// This guarantees that both count bytes at offsets 4 and 5 exist before they are read.
			if ((binaryData.Length - startIndex) < BinarySizeOfFixedArea)
			{
				throw new ArgumentOutOfRangeException();
			}

			int numberOfObjectsToFollow = binaryData[startIndex + DataPositionOfNumberOfObjectsToFollow];
			int numberOfMacrosToFollow = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];

			// For example, 2 links and 1 macro give 6 + 2 × ObjectLink.BinarySize +
			// MacroReference.BinarySize.
			return BinarySizeOfFixedArea + (numberOfObjectsToFollow * ObjectLink.BinarySize) + (numberOfMacrosToFollow * MacroReference.BinarySize);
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

			// A declared size that overruns the buffer is reported through validationResultList
			// rather than thrown.
			if (binarySize > (binaryData.Length - startIndex))
			{
				return new VTErrorObject((binaryData.Length - startIndex), VTErrorObjectErrorType.ObjectSizeError, ObjectTypeName, startIndex, validationResultList);
			}

			if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (byte)VTObjectType.SoftKeyMask)
			{
				throw new ArgumentException();
			}

			SoftKeyMask softKeyMask = new SoftKeyMask
			{
				BackgroundColour = binaryData[startIndex + 3]
			};

			int numberOfObjectsToFollow = binaryData[startIndex + DataPositionOfNumberOfObjectsToFollow];
			int numberOfMacrosToFollow = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];

			// The macro list starts right after the object links, at 6 + objects ×
			// ObjectLink.BinarySize.
			softKeyMask.OverwriteWith(binaryData, startIndex, numberOfObjectsToFollow, BinarySizeOfFixedArea, numberOfMacrosToFollow, BinarySizeOfFixedArea + (numberOfObjectsToFollow * ObjectLink.BinarySize), validationResultList);

			return softKeyMask;
		}

		#endregion
	}
}
