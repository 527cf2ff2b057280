/*
 * Loads the parts of a shapefile into one object. The coordinate system text and the attribute
 * table are read from their own streams. LoadShapesFrom reads the main shape stream into memory,
 * parses its 100-byte header and then walks the records in order. Each record starts with an
 * 8-byte big-endian header giving a number and a length in 16-bit words. Its content begins with a
 * little-endian shape type, which picks the element class that parses the record from the shared
 * buffer. The three loaders do not depend on each other, and ShapeCollection is never cleared
 * here, so loading shapes twice appends to it.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Aid.GeoInfo.ArcShape
{
	[Serializable]
	public class ArcShape
	{
		#region プロパティ

		public ArcShapeFileHeader Header
		{
			get;
			private set;
		}

		public ArcShapeCoordinateSystem CoordinateSystem
		{
			get;
			private set;
		}

		public List<ArcShapeElement> ShapeCollection { get; } = new List<ArcShapeElement>();
		public dBase Attribute { get; } = new dBase();

		#endregion
		#region メソッド
		#region Shapeファイルのロード
		/// <summary>
		/// ArcShapeCoordinateSystem.From reads the stream through a StreamReader that it disposes,
		/// so the caller's stream is closed afterwards; CoordinateSystem becomes null when the
		/// header is not recognised.
		/// </summary>
		public void LoadCoordinateSystemFrom(Stream stream)
		{
			CoordinateSystem = ArcShapeCoordinateSystem.From(stream);
		}

		public void LoadAttributeFrom(Stream stream)
		{
			Attribute.LoadFrom(stream);
		}

		/// <summary>
		/// Shapeファイルのロード処理を行う
		/// </summary>
		/// <param name="stream">Shapeファイルのストリーム</param>
		public void LoadShapesFrom(Stream stream)
		{
			// 全体データを読みこむ
			byte[] allBuffer;
			// The whole stream is copied in 32 KB chunks so that every record can be addressed by
			// an absolute byte offset into one array; the source stream is left open.
			using (var ms = new MemoryStream())
			{
				var data = new byte[32768];
				int size;
				while ((size = stream.Read(data, 0, data.Length)) > 0)
				{
					ms.Write(data, 0, size);
				}
				allBuffer = ms.ToArray();
			}

			var total = 0;

			Header = ArcShapeFileHeader.FromBuffer(allBuffer);
			// total is the absolute offset of the next record, so the first record starts right
			// after the 100-byte header.
			total += ArcShapeFileHeader.HeaderSize;

			// A NullShape file is treated as having no records, so ShapeCollection stays as it
			// was.
			if (Header.ShapeType == ArcShapeType.NullShape)
			{
				return;
			}

			// FileLength comes from the header and is already in bytes; for example, a header-only
			// file of 50 words gives 100 and the loop never runs.
			while (total < Header.FileLength)
			{
				ArcShapeElement shapeElement = null;
				// Attribute Record Header
				var offset = total;
				var number = ByteBufferHandler.ReadInt32ByBigEndian(allBuffer, ref offset);
				// The length counts 16-bit words and excludes the 8-byte record header; for
				// example, 10 words gives 20 content bytes. The long cast keeps the bounds sum
				// from overflowing int before the record is checked against the buffer.
				var length = ByteBufferHandler.ReadInt32ByBigEndian(allBuffer, ref offset) * 2;
				if (length < 0 || (long)total + BytesOfHeaderLength + length > allBuffer.Length)
				{
					throw new InvalidOperationException("バッファサイズが合いません。");
				}
				total += BytesOfHeaderLength;

				// Shape Type
				offset = total;
				// The content offset passed to each element constructor points at this type field,
				// not past it.
				var shapeType = (ArcShapeType)ByteBufferHandler.ReadInt32(allBuffer, ref offset);
				switch (shapeType)
				{
					case ArcShapeType.Point:
						shapeElement = new ArcPointShape(allBuffer, total, length);
						break;
					case ArcShapeType.PointM:
						shapeElement = new ArcPointMShape(allBuffer, total, length);
						break;
					case ArcShapeType.PointZ:
						shapeElement = new ArcPointZShape(allBuffer, total, length);
						break;
					case ArcShapeType.PolyLine:
						shapeElement = new ArcPolyLineShape(allBuffer, total, length);
						break;
					case ArcShapeType.PolyLineM:
						shapeElement = new ArcPolyLineMShape(allBuffer, total, length);
						break;
					case ArcShapeType.PolyLineZ:
						shapeElement = new ArcPolyLineZShape(allBuffer, total, length);
						break;
					case ArcShapeType.Polygon:
						shapeElement = new ArcPolygonShape(allBuffer, total, length);
						break;
					case ArcShapeType.PolygonM:
						shapeElement = new ArcPolygonMShape(allBuffer, total, length);
						break;
					case ArcShapeType.PolygonZ:
						shapeElement = new ArcPolygonZShape(allBuffer, total, length);
						break;
					case ArcShapeType.MultiPoint:
						shapeElement = new ArcMultiPointShape(allBuffer, total, length);
						break;
					case ArcShapeType.MultiPointM:
						shapeElement = new ArcMultiPointMShape(allBuffer, total, length);
						break;
					case ArcShapeType.MultiPointZ:
						shapeElement = new ArcMultiPointZShape(allBuffer, total, length);
						break;
					case ArcShapeType.MultiPatch:
						shapeElement = new ArcMultiPatchShape(allBuffer, total, length);
						break;
				}
				// An unknown shape type is skipped, but total still advances by length, so the
				// next record stays aligned.
				if (shapeElement != null)
				{
					ShapeCollection.Add(shapeElement);
				}
				total += length;
			}
		}
		#endregion

		/// <summary>
		/// Size of a record header: two 4-byte big-endian ints, the record number and the content
		/// length.
		/// </summary>
		private const int BytesOfHeaderLength = 8;

		#endregion
	}

	#region テンプレート

	public class ArcShapeFIleHandlerTemplate
	{
		#region メソッド

		public void LoadFrom(string fileName)
		{
		}

		#endregion
	}
	#endregion
}
