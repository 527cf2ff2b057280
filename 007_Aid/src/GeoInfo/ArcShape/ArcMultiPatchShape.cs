/*
 * Reads a shape record of parts, a type code per part, XY points, a Z block and an optional M
 * block from a byte buffer into the inherited bounds, part and point collections. Every block is
 * checked against contentsLength before it is read, so a short record stops partway and keeps
 * whatever was already loaded. Min, Max and each point are ArcPointZ because the Z loader in the
 * base class casts them to that type.
 */
using System;

namespace Aid.GeoInfo.ArcShape
{
	[Serializable]
	public class ArcMultiPatchShape : ArcMultiPointShape
	{
		/// <summary>
		/// Record layout: a 4-byte integer at offset 0, the 32-byte XY range at 4, the part count
		/// at 36, the point count at 40, and part data from 44.
		/// </summary>
		protected const int HeaderSize = 44;
		protected const int NumOfPartsPosition = 36;
		protected const int NumOfPointsPosition = 40;

		public ArcMultiPatchShape()
		{
			this.Min = new ArcPointZ();
			this.Max = new ArcPointZ();
		}

		public ArcMultiPatchShape(byte[] buffer, int bufferCursor, int contentsLength)
		{
			this.Min = new ArcPointZ();
			this.Max = new ArcPointZ();
			// Min and Max have to be ArcPointZ before loading, since the Z loader casts them.
			this.LoadFromBuffer(buffer, bufferCursor, contentsLength);
		}

		public override ArcPoint CreateArcPoint()
		{
			return new ArcPointZ();
		}

		protected override ArcPoint CreateArcPointFromBuffer(byte[] buffer, int bufferCursor)
		{
			ArcPointZ item = new ArcPointZ();
			// The points hold X and Y only; Z and the optional M come from their own blocks.
			item.LoadXYFromBuffer(buffer, bufferCursor);
			return item;
		}

		protected override void LoadFromBuffer(byte[] buffer, int bufferCursor, int contentsLength)
		{
			if (contentsLength < ArcMultiPatchShape.HeaderSize)
				return;

			this.LoadXYMinMaxFromBuffer(buffer, bufferCursor + ArcShapeElement.IntegerSize, this.Min, this.Max);

			int numOfParts = this.LoadNumOfParts(buffer, bufferCursor + ArcMultiPatchShape.NumOfPartsPosition);
			int numOfPoints = this.LoadNumOfPoints(buffer, bufferCursor + ArcMultiPatchShape.NumOfPointsPosition);
			// A zero or negative count leaves only the XY bounds loaded.
			if (numOfParts <= 0 || numOfPoints <= 0)
				return;

			// This is the offset of the Z block: the header, then 8 bytes per part for index and
			// type, then 16 per point for X and Y. With 2 parts and 3 points it is 44 + 16 + 48 =
			// 108. It is computed in long so large counts cannot wrap before the comparison.
			long zMinMaxLength = (long)ArcMultiPatchShape.HeaderSize
				+ (long)(ArcShapeElement.PartIndexSize + ArcShapeElement.PartTypeSize) * numOfParts
				+ (long)ArcShapeElement.DoubleSize * 2 * numOfPoints;

			if (zMinMaxLength > contentsLength)
				return;

			int zMinMaxPosition = (int)zMinMaxLength;

			int cursor = bufferCursor + ArcMultiPatchShape.HeaderSize;
			this.LoadPartIndexCollectionFromBuffer(buffer, cursor, numOfParts);

			int position = cursor + ArcShapeElement.PartIndexSize * numOfParts;
			this.LoadPartTypeCollectionFromBuffer(buffer, position, numOfParts);

			position = position + ArcShapeElement.PartTypeSize * numOfParts;
			this.LoadArcPointCollectionFromBuffer(buffer, position, numOfPoints);

			// The Z block is a 16-byte range plus 8 bytes per point, so with 3 points the M block
			// starts at 108 + 16 + 24 = 148.
			long mMinMaxLength = (long)zMinMaxPosition + ArcShapeElement.ZMinMaxSize + (long)ArcShapeElement.DoubleSize * numOfPoints;
			if (mMinMaxLength > contentsLength)
				return;

			int mMinMaxPosition = (int)mMinMaxLength;

			cursor = bufferCursor + zMinMaxPosition;
			this.LoadZMinMaxAndZCollectionFromBuffer(buffer, cursor, numOfPoints);

			// The M block must also fit, at 16 bytes of range plus 8 per point (188 in the
			// example); otherwise the shape keeps Z without M.
			if ((long)mMinMaxPosition + ArcShapeElement.ZMinMaxSize + (long)ArcShapeElement.DoubleSize * numOfPoints > contentsLength)
				return;

			cursor = bufferCursor + mMinMaxPosition;
			this.LoadMMinMaxAndMCollectionFromBuffer(buffer, cursor, numOfPoints);
		}
	}
}
