/*
 * Holds an ordered list of MacroReference entries and packs them back to back, two bytes each,
 * without a count. DeserializeFrom returns a fresh list and OverwriteWith refills an existing one.
 * In both, the caller supplies the entry count, which is range-checked against MaxSize and against
 * the bytes remaining before entries are read at a two-byte stride.
 */
using System;
using System.Collections.Generic;

namespace Aid.IsoNetwork.VT
{
    public class MacroReferenceList
    {
        /// <summary>
        /// Limit on the size argument of both decoding methods; Contents itself can hold more.
        /// </summary>
        public static int MaxSize = 255;

        private List<MacroReference> contents = new List<MacroReference>();

        public List<MacroReference> Contents
        {
            get {
                return this.contents;
            }
        }

        public int BinarySize
        {
            get {
                // Equals the number of bytes AppendBinaryData adds, so 4 references give 8.
                return this.contents.Count * MacroReference.BinarySize;
            }
        }

        public void AppendBinaryData(List<byte> binaryData)
        {
            foreach(MacroReference macroReference in this.Contents)
            {
                macroReference.AppendBinaryData(binaryData);
            }
        }

        /// <summary>
        /// An empty array, or a startIndex at or past its end, throws even when size is 0.
        /// </summary>
        public static MacroReferenceList DeserializeFrom(byte[] binaryData, int startIndex, int size,  List<ValidationResult> validationResultList)
        {
            if (binaryData == null)
            {
                throw new ArgumentException();
            }
            else if (startIndex < 0 || binaryData.Length <= startIndex)
            {
                throw new ArgumentOutOfRangeException();
            }
            else if (size < 0 || MacroReferenceList.MaxSize < size)
            {
                throw new ArgumentOutOfRangeException();
            }
            else
            {
                int requiredBinaryDataSize = size * MacroReference.BinarySize;

                // For example, size 3 needs 6 bytes; startIndex 5 in a 10-byte array leaves 5, so
                // this throws before anything is decoded.
                if (binaryData.Length - startIndex < requiredBinaryDataSize)
                {
                    throw new ArgumentOutOfRangeException();
                }
                else
                {
                    MacroReferenceList list = new MacroReferenceList();

                    for (int i=0; i<size; i++)
                    {
                        MacroReference macroReference = MacroReference.DeserializeFrom(binaryData, startIndex + (i * MacroReference.BinarySize), validationResultList);

                        if (macroReference == null)
                        {
                            // Turns a short read into an exception instead of a truncated list.
                            throw new VTEngineException();
                        }
                        else
                        {
                            list.Contents.Add(macroReference);
                        }
                    }

                    return list;
                }
            }
        }

        /// <summary>
        /// Same checks and layout as DeserializeFrom, but the results go into the supplied list,
        /// whose instance is kept.
        /// </summary>
        public static void OverwriteWith(byte[] binaryData, int startIndex, int size, MacroReferenceList list, List<ValidationResult> validationResultList)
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
            else if (size < 0 || MacroReferenceList.MaxSize < size)
            {
                throw new ArgumentOutOfRangeException();
            }
            else
            {
                int requiredBinaryDataSize = size * MacroReference.BinarySize;

                if (binaryData.Length - startIndex < requiredBinaryDataSize)
                {
                    throw new ArgumentOutOfRangeException();
                }
                else
                {
                    // Reached only after every check passes, so a throwing call leaves the old
                    // entries. After this point they are discarded.
                    list.Contents.Clear();

                    for (int i=0; i<size; i++)
                    {
                        MacroReference macroReference = MacroReference.DeserializeFrom(binaryData, startIndex + (i * MacroReference.BinarySize), validationResultList);

                        if (macroReference == null)
                        {
                            break;
                        }
                        else
                        {
                            list.Contents.Add(macroReference);
                        }
                    }
                }
            }
        }
    }
}
