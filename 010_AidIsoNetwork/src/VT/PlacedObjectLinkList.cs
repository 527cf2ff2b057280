/*
 * Holds an ordered list of PlacedObjectLink entries laid out back to back, six bytes each, with no
 * count. DeserializeFrom builds a new list and OverwriteWith refills an existing one. Both rely on
 * a caller-supplied entry count, check that size times six bytes remain after startIndex, and
 * decode each entry at that stride, passing vtObject and the result list through.
 */
using System;
using System.Collections.Generic;
using Aid.IsoNetwork.VT.Objects;

namespace Aid.IsoNetwork.VT
{
    public class PlacedObjectLinkList
    {
        private List<PlacedObjectLink> contents = new List<PlacedObjectLink>();

        public List<PlacedObjectLink> Contents
        {
            get {
                return this.contents;
            }
        }

        public int BinarySize
        {
            get {
                // For example, 2 entries serialize to 12 bytes.
                return this.contents.Count * PlacedObjectLink.BinarySize;
            }
        }

        public void AppendBinaryData(List<byte> binaryData)
        {
            foreach(PlacedObjectLink placedObjectLink in this.Contents)
            {
                placedObjectLink.AppendBinaryData(binaryData);
            }
        }

        /// <summary>
        /// There is no MaxSize here. A negative size gives a negative requirement, passes the
        /// length check, and returns an empty list.
        /// </summary>
        public static PlacedObjectLinkList DeserializeFrom(byte[] binaryData, int startIndex, int size, VTObject vtObject, List<ValidationResult> validationResultList)
        {
            if (binaryData == null)
            {
                throw new ArgumentException();
            }
            else if (startIndex < 0 || binaryData.Length <= startIndex)
            {
                throw new ArgumentOutOfRangeException();
            }
            else
            {
                int requiredBinaryDataSize = size * PlacedObjectLink.BinarySize;

                // For example, size 2 needs 12 bytes, so a 15-byte array accepts startIndex 3 but
                // throws at startIndex 4.
                if (binaryData.Length - startIndex < requiredBinaryDataSize)
                {
                    throw new ArgumentOutOfRangeException();
                }
                else
                {
                    PlacedObjectLinkList list = new PlacedObjectLinkList();

                    for (int i=0; i<size; i++)
                    {
                        PlacedObjectLink placedObjectLink = PlacedObjectLink.DeserializeFrom(binaryData, startIndex + (i * PlacedObjectLink.BinarySize), vtObject, validationResultList);

                        if (placedObjectLink == null)
                        {
                            // A short read here surfaces as ArgumentException rather than
                            // VTEngineException.
                            throw new ArgumentException();
                        }
                        else
                        {
                            list.Contents.Add(placedObjectLink);
                        }
                    }

                    return list;
                }
            }
        }

        /// <summary>
        /// Refills the given list in place, keeping its identity.
        /// </summary>
        public static void OverwriteWith(byte[] binaryData, int startIndex, int size, PlacedObjectLinkList list, VTObject vtObject, List<ValidationResult> validationResultList)
        {
            if (binaryData == null)
            {
                throw new ArgumentException();
            }
            else if (startIndex < 0 || binaryData.Length <= startIndex)
            {
                throw new ArgumentOutOfRangeException();
            }
            else if (list == null)
            {
                throw new ArgumentException();
            }
            else
            {
                int requiredBinaryDataSize = size * PlacedObjectLink.BinarySize;

                if (binaryData.Length - startIndex < requiredBinaryDataSize)
                {
                    throw new ArgumentOutOfRangeException();
                }
                else
                {
                    // Only reached after every check, so a throwing call keeps the old contents.
                    list.Contents.Clear();

                    for (int i=0; i<size; i++)
                    {
                        PlacedObjectLink placedObjectLink = PlacedObjectLink.DeserializeFrom(binaryData, startIndex + (i * PlacedObjectLink.BinarySize), vtObject, validationResultList);

                        if (placedObjectLink == null)
                        {
                            break;
                        }
                        else
                        {
                            list.Contents.Add(placedObjectLink);
                        }
                    }
                }
            }
        }
    }
}
