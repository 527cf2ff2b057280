/*
 * Couples an object ID with a Point position and serializes the pair as six bytes: two for the ID
 * followed by four for the Point. The ObjectID setter rejects VTObjectPool.NullObjectID and is
 * used by both constructors and by DeserializeFrom, which fills a new instance field by field.
 */
using System;
using System.Collections.Generic;
using Aid.IsoNetwork.VT.Objects;

namespace Aid.IsoNetwork.VT
{
    public class PlacedObjectLink
    {
        /// <summary>
        /// Two ID bytes plus Point.BinarySize; this value must stay in step with what
        /// AppendBinaryData writes.
        /// </summary>
        public const int BinarySize = 6;

        private UInt16 objectID;

        public PlacedObjectLink(UInt16 objectID, Int16 x, Int16 y)
        {
            ObjectID = objectID;
            this.Point = new Point(x, y);
        }

        public PlacedObjectLink()
        {
            this.ObjectID = 0;
            this.Point = new Point();
        }

        public UInt16 ObjectID
        {
            get {
                return this.objectID;
            }

            set {
                if (value == VTObjectPool.NullObjectID)
                {
                    throw new ArgumentOutOfRangeException();
                }
                else
                {
                    this.objectID = value;
                }
            }
        }

        public Point Point
        {
            get;
            set;
        }

        public void AppendBinaryData(List<byte> binaryData)
        {
            VTObjectPool.AppendBinaryData(binaryData, this.ObjectID, 2);
            this.Point.AppendBinaryData(binaryData);
        }

        /// <summary>
        /// Returns null when fewer than six bytes remain from startIndex, so Point.OverwriteWith,
        /// which throws on a short read, is only reached with enough data.
        /// </summary>
        public static PlacedObjectLink DeserializeFrom(byte[] binaryData, int startIndex, VTObject vtObject, List<ValidationResult> validationResultList)
        {
            if (binaryData == null)
            {
                throw new ArgumentException();
            }
            else if (startIndex < 0 || binaryData.Length <= startIndex)
            {
                throw new ArgumentOutOfRangeException();
            }
            else if (PlacedObjectLink.BinarySize <= binaryData.Length - startIndex)
            {
                // ok enough binary data left for deserialization

                PlacedObjectLink placedObjectLink = new PlacedObjectLink();

                placedObjectLink.ObjectID = VTObjectPool.GetUshortFrom(
                    binaryData, startIndex, 2, VTObjectPool.MinObjectID, VTObjectPool.MaxObjectID, VTObjectPool.DefaultObjectID,
                    vtObject, "VTPlacedObjectLink.ObjectID", validationResultList
                );

                // Writes into the Point created by the default constructor rather than allocating
                // one. For example, startIndex 10 puts the ID at bytes 10-11, X at 12-13 and Y at
                // 14-15.
                Point.OverwriteWith(binaryData, startIndex + 2, placedObjectLink.Point);

                return placedObjectLink;
            }
            else
            {
                // not enough binary data at startIndex for deserialization
                return null;
            }
        }
    }
}
