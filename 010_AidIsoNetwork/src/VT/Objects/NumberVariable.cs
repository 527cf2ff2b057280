/*
 * Models the NumberVariable VT object, a fixed 7-byte record that carries one unsigned 32-bit
 * value after the header bytes. AppendBinaryData writes the value at offset 3, and DeserializeFrom
 * reads it back from there after checking the type byte.
 */
using System;
using System.Collections.Generic;

namespace Aid.IsoNetwork.VT.Objects
{
    /// <summary>
    /// VTオブジェクト - NumberVariable
    /// アプリケーションまたはユーザーによって値が定義されているデータオブジェクトです。
    /// </summary>
    public class NumberVariable : VTObject
    {
        public const string ObjectTypeName = "NumberVariable";

        /// <summary>
        /// バイナリサイズ - 固定領域
        /// </summary>
        public const int BinarySizeOfFixedArea = 7;

        public NumberVariable() : base(VTObjectType.NumberVariable)
        {
        }

        /// <summary>
        /// この変数の値
        /// </summary>
        public uint Value
        {
            // No range is enforced; any uint is stored and written as given.
            get;
            set;
        }

        /// <summary>
        /// バイナリサイズ
        /// </summary>
        public override int BinarySize
        {
            // The size never varies, since the record has no lists.
            get { return BinarySizeOfFixedArea; }
        }

        /// <summary>
        /// バイナリデータに追加
        /// </summary>
        /// <param name="binaryData"></param>
        public override void AppendBinaryData(List<byte> binaryData)
        {
            base.AppendBinaryData(binaryData);
            // Four bytes at offsets 3-6 make up the rest of the 7-byte size.
            VTObjectPool.AppendBinaryData(binaryData, Value, 4);
        }

        /// <summary>
        /// バイナリサイズを取得
        /// </summary>
        /// <param name="binaryData"></param>
        /// <param name="startIndex"></param>
        /// <returns></returns>
        public static int GetBinarySizeFrom(byte[] binaryData, int startIndex)
        {
            if (binaryData == null) { throw new ArgumentNullException(); }
            if (startIndex < 0 || binaryData.Length <= startIndex) { throw new ArgumentOutOfRangeException(); }
            // Fewer than 7 remaining bytes throws. The returned size does not depend on the data.
            if (binaryData.Length - startIndex < BinarySizeOfFixedArea) { throw new ArgumentOutOfRangeException(); }

            return BinarySizeOfFixedArea;
        }

        /// <summary>
        /// バイナリデータからデシリアライズ
        /// </summary>
        /// <param name="binaryData"></param>
        /// <param name="startIndex"></param>
        /// <param name="validationResultList"></param>
        /// <returns></returns>
        public static VTObject DeserializeFrom(byte[] binaryData, int startIndex, List<ValidationResult> validationResultList)
        {
            if (binaryData == null) { throw new ArgumentNullException(); }
            if (startIndex < 0 || binaryData.Length <= startIndex) { throw new ArgumentOutOfRangeException(); }

            if (GetBinarySizeFrom(binaryData, startIndex) <= (binaryData.Length - startIndex))
            {
                // A type byte other than NumberVariable throws ArgumentException.
                if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (byte)VTObjectType.NumberVariable) { throw new ArgumentException(); }

                var obj = new NumberVariable();
                // GetUintFrom reads the four value bytes starting at offset 3.
                obj.Value = VTObjectPool.GetUintFrom(binaryData, startIndex + 3, 4);
                // No list counts are passed, since this object carries no macros or links.
                obj.OverwriteWith(binaryData, startIndex, validationResultList);
                return obj;
            }
            else
            {
                return new VTErrorObject(binaryData.Length - startIndex, VTErrorObjectErrorType.ObjectSizeError, ObjectTypeName, startIndex, validationResultList);
            }
        }

    }
}
