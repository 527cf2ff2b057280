/*
 * Keeps an ordered list of LanguageCode entries and converts it to and from a packed run of
 * two-byte codes with no count prefix. CreateFrom builds a new list, while OverwriteWith refills a
 * caller's list in place. Both take the entry count from the caller, validate it against MaxSize
 * and the bytes left, and then decode each entry at a fixed two-byte stride.
 */
using System;
using System.Collections.Generic;

namespace Aid.IsoNetwork.VT
{
    public class LanguageCodeList
    {
        public List<LanguageCode> Contents
        {
            get {
                return this.contents;
            }
        }

        /// <summary>
        /// Upper bound for the size argument accepted by CreateFrom and OverwriteWith; adding to
        /// Contents directly is not limited by it.
        /// </summary>
        public static int MaxSize = 255;

        private List<LanguageCode> contents = new List<LanguageCode>();

        public int BinarySize
        {
            get {
                // Byte length AppendBinaryData will write, so three codes give 6.
                return this.contents.Count * LanguageCode.BinarySize;
            }
        }

        public void AppendBinaryData(List<byte> binaryData)
        {
            foreach(LanguageCode languageCode in this.Contents)
            {
                languageCode.AppendBinaryData(binaryData);
            }
        }

        /// <summary>
        /// startIndex must lie inside the array even when size is 0, so an empty array always
        /// throws.
        /// </summary>
        public static LanguageCodeList CreateFrom(byte[] binaryData, int startIndex, int size,  List<ValidationResult> validationResultList)
        {
            if (binaryData == null)
            {
                throw new ArgumentException();
            }
            else if (startIndex < 0 || binaryData.Length <= startIndex)
            {
                throw new ArgumentOutOfRangeException();
            }
            else if (size < 0 || LanguageCodeList.MaxSize < size)
            {
                throw new ArgumentOutOfRangeException();
            }
            else
            {
                int requiredBinaryDataSize = size * LanguageCode.BinarySize;

                // Checked up front. For example, size 4 needs 8 bytes, so an array of 10 with
                // startIndex 3 (7 left) throws before any entry is read.
                if (binaryData.Length - startIndex < requiredBinaryDataSize)
                {
                    throw new ArgumentOutOfRangeException();
                }
                else
                {
                    LanguageCodeList list = new LanguageCodeList();

                    for (int i=0; i<size; i++)
                    {
                        LanguageCode languageCode = LanguageCode.DeserializeFrom(binaryData, startIndex + (i * LanguageCode.BinarySize), validationResultList);

                        if (languageCode == null)
                        {
                            // A null entry would mean too few bytes at that offset; here it aborts
                            // the whole call rather than returning a partial list.
                            throw new VTEngineException();
                        }
                        else
                        {
                            list.Contents.Add(languageCode);
                        }
                    }

                    return list;
                }
            }
        }

        public static void OverwriteWith(byte[] binaryData, int startIndex, int size, LanguageCodeList list, List<ValidationResult> validationResultList)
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
            else if (size < 0 || LanguageCodeList.MaxSize < size)
            {
                throw new ArgumentOutOfRangeException();
            }
            else
            {
                int requiredBinaryDataSize = size * LanguageCode.BinarySize;

                if (binaryData.Length - startIndex < requiredBinaryDataSize)
                {
                    throw new ArgumentOutOfRangeException();
                }
                else
                {
                    // Clearing happens only after all argument checks pass, so a call that throws
                    // leaves the list unchanged. Once cleared, the old entries are gone even if
                    // decoding stops early.
                    list.Contents.Clear();

                    for (int i=0; i<size; i++)
                    {
                        LanguageCode languageCode = LanguageCode.DeserializeFrom(binaryData, startIndex + (i * LanguageCode.BinarySize), validationResultList);

                        if (languageCode == null)
                        {
                            break;
                        }
                        else
                        {
                            list.Contents.Add(languageCode);
                        }
                    }
                }
            }
        }
    }
}
