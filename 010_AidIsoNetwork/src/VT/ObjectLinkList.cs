/*
 * Keeps an ordered list of ObjectLink entries and converts it to and from consecutive two-byte IDs
 * with no count prefix. DeserializeFrom creates a new list and OverwriteWith refills one in place.
 * Both take the entry count from the caller, confirm enough bytes remain, and decode each link at
 * a two-byte stride, passing vtObject and the result list to every ObjectLink.DeserializeFrom
 * call.
 */
using System;
using System.Collections.Generic;
using Aid.IsoNetwork.VT.Objects;

namespace Aid.IsoNetwork.VT
{
    public class ObjectLinkList
    {
        private List<ObjectLink> contents = new List<ObjectLink>();

        public List<ObjectLink> Contents
        {
            get {
                return this.contents;
            }
        }

        public int BinarySize
        {
            get {
                // Byte count AppendBinaryData produces, so 5 links give 10.
                return this.contents.Count * ObjectLink.BinarySize;
            }
        }

        public void AppendBinaryData(List<byte> binaryData)
        {
            foreach(ObjectLink objectLink in this.Contents)
            {
                objectLink.AppendBinaryData(binaryData);
            }
        }

        /// <summary>
        /// size has no upper limit here. A negative size makes the requirement negative, passes the
        /// length check, and yields an empty list.
        /// </summary>
        public static ObjectLinkList DeserializeFrom(byte[] binaryData, int startIndex, int size, VTObject vtObject, List<ValidationResult> validationResultList)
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
                int requiredBinaryDataSize = size * ObjectLink.BinarySize;

                // For example, size 3 needs 6 bytes, so startIndex 8 in a 12-byte array (4 left)
                // throws.
                if (binaryData.Length - startIndex < requiredBinaryDataSize)
                {
                    throw new ArgumentOutOfRangeException();
                }
                else
                {
                    ObjectLinkList list = new ObjectLinkList();

                    for (int i=0; i<size; i++)
                    {
                        ObjectLink objectLink = ObjectLink.DeserializeFrom(binaryData, startIndex + (i * ObjectLink.BinarySize), vtObject, validationResultList);

                        if (objectLink == null)
                        {
                            // Any short read aborts the whole list with an exception.
                            throw new VTEngineException();
                        }
                        else
                        {
                            list.Contents.Add(objectLink);
                        }
                    }

                    return list;
                }
            }
        }

        /// <summary>
        /// Fills the caller's list rather than replacing it, so references held elsewhere see the
        /// new links.
        /// </summary>
        public static void OverwriteWith(byte[] binaryData, int startIndex, int size, ObjectLinkList list, VTObject vtObject, List<ValidationResult> validationResultList)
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
                int requiredBinaryDataSize = size * ObjectLink.BinarySize;

                if (binaryData.Length - startIndex < requiredBinaryDataSize)
                {
                    throw new ArgumentOutOfRangeException();
                }
                else
                {
                    // Runs only after all checks pass, so a throwing call leaves the list as it
                    // was.
                    list.Contents.Clear();

                    for (int i=0; i<size; i++)
                    {
                        ObjectLink objectLink = ObjectLink.DeserializeFrom(binaryData, startIndex + (i * ObjectLink.BinarySize), vtObject, validationResultList);

                        if (objectLink == null)
                        {
                            break;
                        }
                        else
                        {
                            list.Contents.Add(objectLink);
                        }
                    }
                }
            }
        }
    }
}
