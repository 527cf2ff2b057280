/*
 * Holds a two-byte language code and moves it between string, byte and binary-stream forms.
 * Strings are lowercased and encoded through VTObjectPool.Encoding, while the byte constructor and
 * DeserializeFrom take raw bytes as given, with no lowercasing. DeserializeFrom first builds a
 * default instance and then overwrites its bytes through Value.
 */
using System;
using System.Collections.Generic;

namespace Aid.IsoNetwork.VT
{
    public class LanguageCode
    {
        public const string DefaultLanguageCode = "en";

        /// <summary>
        /// Serves both as the required string length in the string constructor and as the byte
        /// count DeserializeFrom needs to find after startIndex.
        /// </summary>
        public static int BinarySize = 2;

        private byte[] languageCode = new byte[2];

        public LanguageCode(string languageCode)
        {
            if (string.IsNullOrEmpty(languageCode))
            {
                throw new ArgumentException();
            }
            else if (languageCode.Length != BinarySize)
            {
                throw new ArgumentException();
            }
            else
            {
                // we convert to lower case, as required by ISO.
                // see vt-specification: 47 (III.7)
                languageCode = languageCode.ToLower();
                // Only the first two encoded bytes are kept, whatever else the encoding produces.
                byte[] encoded = VTObjectPool.Encoding.GetBytes(languageCode);
                this.languageCode[0] = encoded[0];
                this.languageCode[1] = encoded[1];
            }
        }

        public LanguageCode(byte firstByte, byte secondByte)
        {
            this.languageCode[0] = firstByte;
            this.languageCode[1] = secondByte;
        }

        public LanguageCode()
            : this(DefaultLanguageCode)
        {
        }

        /// <summary>
        /// Returns the backing array itself, so writes through Value change this instance;
        /// DeserializeFrom relies on that.
        /// </summary>
        public byte[] Value
        {
            get {
                return languageCode;
            }
        }

        public void AppendBinaryData(List<byte> binaryData)
        {
            binaryData.Add(Value[0]);
            binaryData.Add(Value[1]);
        }

        /// <summary>
        /// Returns null rather than throwing when fewer than two bytes remain after startIndex, for
        /// example a three-byte array with startIndex 2. An index outside the array throws instead.
        /// </summary>
        public static LanguageCode DeserializeFrom(byte[] binaryData, int startIndex, List<ValidationResult> resultList)
        {
            if (binaryData == null)
            {
                throw new ArgumentException();
            }
            else if (startIndex < 0 || binaryData.Length <= startIndex)
            {
                throw new ArgumentOutOfRangeException();
            }
            else if (LanguageCode.BinarySize <= binaryData.Length - startIndex)
            {
                // ok enough binary data left for deserialization

                LanguageCode code = new LanguageCode();
                code.Value[0] = binaryData[startIndex];
                code.Value[1] = binaryData[startIndex + 1];

                return code;
            }
            else
            {
                // not enough binary data at startIndex for deserialization
                return null;
            }
        }
    }
}
