/*
 * Models a VT string variable object whose text is held in VTObjectPool.Encoding and capped at
 * 65535 encoded bytes. Its binary form is the common 3-byte header from VTObject, a 2-byte byte
 * length and the text with no terminator. GetBinarySizeFrom reads that length to size the object
 * before DeserializeFrom decodes it. When the declared size runs past the end of the data, the
 * object is replaced by a VTErrorObject that covers the rest of the data and records a validation
 * result.
 */
using System;
using System.Collections.Generic;

namespace Aid.IsoNetwork.VT.Objects
{
	public class StringVariable : VTObject
	{
        public const string ObjectTypeName = "StringVariable";
		public const int BinarySizeOfFixedArea = 5;

        private string stringValue = string.Empty;

		public StringVariable() :
			base(VTObjectType.StringVariable)
		{

		}

        /// <summary>
        /// This counts encoded bytes, not characters. The Value setter caps the text, so the count
        /// fits the 2-byte length field.
        /// </summary>
        public ushort Length
        {
            get { return (ushort)(VTObjectPool.Encoding.GetByteCount(stringValue)); }
        }

        public string Value
        {
            get { return stringValue; }
            // Characters are dropped from the front, so the end of the text survives. A string one
            // byte over the cap loses its first character and is then checked again.
            set
            {
                string str = value;
                while (65535 < VTObjectPool.Encoding.GetByteCount(str))
                {
                    // StringSize が 65535 を超える場合、先頭文字を除いて合計が 65535 以下になるまで先頭の文字を削除する。
                    str = str.Substring(1, str.Length - 1);
                }
                this.stringValue = str;
            }
        }

        /// <summary>
        /// Five fixed bytes plus the text, so a 4-byte string gives 9.
        /// </summary>
        public override int BinarySize
        {
            get { return BinarySizeOfFixedArea + this.Length; }
        }

        public override void AppendBinaryData(List<byte> binaryData)
        {
            base.AppendBinaryData(binaryData);
            // The byte length goes out in 2 bytes, followed by the raw text bytes with no
            // terminator. This matches what GetBinarySizeFrom and DeserializeFrom read back.
            VTObjectPool.AppendBinaryData(binaryData, this.Length, 2);
            byte[] stringBytes = VTObjectPool.Encoding.GetBytes(this.Value);
            VTObjectPool.AppendBinaryData(binaryData, stringBytes, 0, stringBytes.Length);
        }

		public static int GetBinarySizeFrom(byte[] binaryData, int startIndex)
		{
			if (binaryData == null)
			{
				throw new ArgumentNullException();
			}
			if (startIndex < 0 || binaryData.Length <= startIndex)
			{
				throw new ArgumentOutOfRangeException();
			}
			if (binaryData.Length - startIndex < BinarySizeOfFixedArea)
			{
				throw new ArgumentOutOfRangeException();
			}
			// The length sits at offset 3, right after the 2-byte ID and the 1-byte type. A length
			// of 4 gives a size of 9.
			ushort length = VTObjectPool.GetUshortFrom(binaryData, startIndex + 5 - 2, 2);
			// Whether the text fits in the remaining data is left to the caller, which compares
			// the result against the remaining length.
			return BinarySizeOfFixedArea + length;
		}

		public static VTObject DeserializeFrom(byte[] binaryData, int startIndex, List<ValidationResult> validationResultList)
		{
			if (binaryData == null)
			{
				throw new ArgumentNullException();
			}
			if (startIndex < 0 || binaryData.Length <= startIndex)
			{
				throw new ArgumentOutOfRangeException();
			}
			// The whole object must fit in the bytes from startIndex to the end. Otherwise the
			// error branch below is taken instead of reading past the array.
			if (StringVariable.GetBinarySizeFrom(binaryData, startIndex) <= binaryData.Length - startIndex)
			{
                if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (byte)VTObjectType.StringVariable)
                {
                    // 有効な VT オブジェクトではない
                    throw new ArgumentException();
                }
                var obj = new StringVariable();
                // String この文字の長さ．スペース文字であってもこの領域(文字数)に数える．
                ushort length = VTObjectPool.GetUshortFrom(binaryData, startIndex + 3, 2);
                // StringSize で示すサイズまでの文字列．文字列の最後にヌル文字は挿入しない．
                string s = VTObjectPool.Encoding.GetString(binaryData, startIndex + BinarySizeOfFixedArea, length);
                // The text is set before OverwriteWith, which then checks the type byte again and
                // restores the object ID from the header.
                obj.Value = s;
                obj.OverwriteWith(binaryData, startIndex, validationResultList);
                return obj;
            }

			// エラーオブジェクトを作成して返す
			return new VTErrorObject(binaryData.Length - startIndex, VTErrorObjectErrorType.ObjectSizeError, ObjectTypeName, startIndex, validationResultList);
		}
	}

}
