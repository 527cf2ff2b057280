/*
 * Keeps an ordered list of Point values and converts it to and from consecutive four-byte X/Y
 * pairs without a count prefix. DeserializeFrom creates a new list and OverwriteWith refills one
 * in place. Both take the count from the caller, check the remaining bytes, and decode each Point
 * at a four-byte stride through Point.DeserializeFrom.
 */
using System;
using System.Collections.Generic;
using Aid.IsoNetwork.VT.Objects;

namespace Aid.IsoNetwork.VT
{
    public class PointList
    {
        private List<Point> contents = new List<Point>();

        public List<Point> Contents
        {
            get {
                return this.contents;
            }
        }

        public int BinarySize
        {
            get {
                // For example, 3 points serialize to 12 bytes.
                return this.contents.Count * Point.BinarySize;
            }
        }

        public void AppendBinaryData(List<byte> binaryData)
        {
            foreach(Point point in this.Contents)
            {
                point.AppendBinaryData(binaryData);
            }
        }

        /// <summary>
        /// size has no upper bound. A negative value makes the requirement negative, so the check
        /// passes and an empty list is returned.
        /// </summary>
        public static PointList DeserializeFrom(byte[] binaryData, int startIndex, int size, VTObject vtObject, List<ValidationResult> validationResultList)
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
                int requiredBinaryDataSize = size * Point.BinarySize;

                // For example, size 5 needs 20 bytes; startIndex 4 in a 23-byte array leaves 19,
                // so this throws.
                if (binaryData.Length - startIndex < requiredBinaryDataSize)
                {
                    throw new ArgumentOutOfRangeException();
                }
                else
                {
                    PointList list = new PointList();

                    for (int i=0; i<size; i++)
                    {
                        Point point = Point.DeserializeFrom(binaryData, startIndex + (i * Point.BinarySize));

                        if (point == null)
                        {
                            // A short read fails the whole call with ArgumentException.
                            throw new ArgumentException();
                        }
                        else
                        {
                            list.Contents.Add(point);
                        }
                    }

                    return list;
                }
            }
        }

        /// <summary>
        /// Writes into the caller's list, so existing references to it see the new points.
        /// </summary>
        public static void OverwriteWith(byte[] binaryData, int startIndex, int size, PointList list, VTObject vtObject, List<ValidationResult> validationResultList)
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
                int requiredBinaryDataSize = size * Point.BinarySize;

                if (binaryData.Length - startIndex < requiredBinaryDataSize)
                {
                    throw new ArgumentOutOfRangeException();
                }
                else
                {
                    // Reached only once all checks pass, so a throwing call leaves the old points
                    // in place.
                    list.Contents.Clear();

                    for (int i=0; i<size; i++)
                    {
                        Point point = Point.DeserializeFrom(binaryData, startIndex + (i * Point.BinarySize));

                        if (point == null)
                        {
                            break;
                        }
                        else
                        {
                            list.Contents.Add(point);
                        }
                    }
                }
            }
        }
    }
}
