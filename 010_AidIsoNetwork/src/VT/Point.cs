/*
 * Represents a signed 16-bit X/Y pair stored as four bytes, X then Y, each read and written with a
 * width of 2 through VTObjectPool helpers. DeserializeFrom returns a new Point, or null on a short
 * buffer. OverwriteWith updates an existing Point and throws on a short buffer; PlacedObjectLink
 * uses it to fill its own Point.
 */
using System;
using System.Collections.Generic;

namespace Aid.IsoNetwork.VT
{
    public class Point
    {
        private static Point zero = new Point(0, 0);

        public const int BinarySize = 4;

        /// <summary>
        /// Returns one shared instance on every call, and X and Y are settable, so all callers see
        /// whatever values that instance holds.
        /// </summary>
        public static Point Zero {
            get {
                return zero;
            }
        }

        public Point(Int16 x, Int16 y)
        {
            X = x;
            Y = y;
        }

        public Point()
        {
            X = 0;
            Y = 0;
        }

        public Int16 X
        {
            get;
            set;
        }

        public Int16 Y
        {
            get;
            set;
        }

        public void AppendBinaryData(List<byte> binaryData)
        {
            VTObjectPool.AppendBinaryData(binaryData, this.X, 2);
            VTObjectPool.AppendBinaryData(binaryData, this.Y, 2);
        }

        /// <summary>
        /// For example, with startIndex 6, X comes from bytes 6-7 and Y from bytes 8-9. A 9-byte
        /// array yields null, since only 3 bytes remain.
        /// </summary>
        public static Point DeserializeFrom(byte[] binaryData, int startIndex)
        {
            if (binaryData == null)
            {
                throw new ArgumentException();
            }
            else if (startIndex < 0 || binaryData.Length <= startIndex)
            {
                throw new ArgumentOutOfRangeException();
            }
            else if (Point.BinarySize <= binaryData.Length - startIndex)
            {
                // ok enough binary data left for deserialization

                Int16 x = VTObjectPool.GetShortFrom(binaryData, startIndex, 2);
                Int16 y = VTObjectPool.GetShortFrom(binaryData, startIndex + 2, 2);

                return new Point(x, y);
            }
            else
            {
                // not enough binary data at startIndex for deserialization
                return null;
            }
        }

        /// <summary>
        /// All checks run before any write, so a failing call leaves point unchanged.
        /// </summary>
        public static void OverwriteWith(byte[] binaryData, int startIndex, Point point)
        {
            if (binaryData == null)
            {
                throw new ArgumentException();
            }
            else if (startIndex < 0 || binaryData.Length <= startIndex)
            {
                throw new ArgumentOutOfRangeException();
            }
            else if (point == null)
            {
                throw new ArgumentException();
            }
            else if (Point.BinarySize <= binaryData.Length - startIndex)
            {
                // ok enough binary data left for deserialization

                Int16 x = VTObjectPool.GetShortFrom(binaryData, startIndex, 2);
                Int16 y = VTObjectPool.GetShortFrom(binaryData, startIndex + 2, 2);

                point.X = x;
                point.Y = y;
            }
            else
            {
                // Where DeserializeFrom returns null, this method throws, since it has no return
                // value to signal the failure with.
                throw new ArgumentOutOfRangeException();
            }
        }
    }
}
