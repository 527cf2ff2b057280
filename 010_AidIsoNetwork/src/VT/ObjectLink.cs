/*
 * Wraps a single object ID as a link that serializes to exactly two bytes. The ObjectID setter
 * rejects VTObjectPool.NullObjectID, and both constructors and DeserializeFrom assign through that
 * setter, so an ObjectLink can never hold that value.
 */
using System;
using System.Collections.Generic;
using Aid.IsoNetwork.VT.Objects;

namespace Aid.IsoNetwork.VT
{
    public class ObjectLink
    {
        public const int BinarySize = 2;

        private UInt16 objectID;

        public ObjectLink(UInt16 objectID)
        {
            ObjectID = objectID;
        }

        public ObjectLink()
        {
            // Goes through the setter, so the NullObjectID check also applies to this initial 0.
            this.ObjectID = 0;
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

        public void AppendBinaryData(List<byte> binaryData)
        {
            // Writes the ID with a width of BinarySize, the same two bytes DeserializeFrom reads
            // back.
            VTObjectPool.AppendBinaryData(binaryData, this.ObjectID, ObjectLink.BinarySize);
        }

        /// <summary>
        /// Returns null when fewer than two bytes follow startIndex. Otherwise it takes the value
        /// from VTObjectPool.GetUshortFrom, called with the ID range, a default, vtObject and a
        /// property name, and assigns it through the setter, so a NullObjectID result throws.
        /// </summary>
        public static ObjectLink DeserializeFrom(byte[] binaryData, int startIndex, VTObject vtObject, List<ValidationResult> validationResultList)
        {
            if (binaryData == null)
            {
                throw new ArgumentException();
            }
            else if (startIndex < 0 || binaryData.Length <= startIndex)
            {
                throw new ArgumentOutOfRangeException();
            }
            else if (ObjectLink.BinarySize <= binaryData.Length - startIndex)
            {
                // ok enough binary data left for deserialization

                return new ObjectLink() {
                    ObjectID = VTObjectPool.GetUshortFrom(
                        binaryData, startIndex, ObjectLink.BinarySize, VTObjectPool.MinObjectID, VTObjectPool.MaxObjectID, VTObjectPool.DefaultObjectID,
                        vtObject, "VTObjectLink.ObjectID", validationResultList
                    )
                };
            }
            else
            {
                // not enough binary data at startIndex for deserialization
                return null;
            }
        }
    }
}
