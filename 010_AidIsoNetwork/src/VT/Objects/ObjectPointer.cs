/*
 * Models the ObjectPointer VT object, a fixed 5-byte record whose only field is the 16-bit ID of
 * the referenced object. The ID is stored and serialized as given; nothing here resolves it or
 * tests it for the null values. AppendBinaryData writes it at offset 3, and DeserializeFrom reads
 * it from there.
 */
using System;
using System.Collections.Generic;

namespace Aid.IsoNetwork.VT.Objects
{
    /// <summary>
    /// VTオブジェクト - ObjectPointer オブジェクト
    /// ポインタは、常に単一の16ビットのオブジェクトID値を含みます。オブジェクトIDは現在のワーキングセットによって使用されている他のオブジェクト内の0または0xFFFF以外で一意の16ビットの識別子です。 VTは、オブジェクトIDが無効であるポインタを検出するか、またはポインタが無効化している場合はNULLオブジェクトとして扱います。オブジェクトポインタが常にポインタオブジェクトのアドレスに呼ばれています。しかし、オブジェクトポインターは、その記帳されたローケーションを超えるオブジェクトを参照する推測できるプロパティを持つべきではありません。 0または0xFFFFに設定されたオブジェクトIDを持っているポインタは、表示されていない意味はNULLを指定します。そのため、ポインタオブジェクトがOOHでマークされている場合、VTは表示しません。
    /// </summary>
    public class ObjectPointer : VTObject
    {
        public const string ObjectTypeName = "ObjectPointer";

        /// <summary>
        /// バイナリサイズ - 固定領域
        /// </summary>
        public const int BinarySizeOfFixedArea = 5;


        /// <summary>
        /// Fixes the type to ObjectPointer, the value DeserializeFrom requires in the type byte.
        /// </summary>
        public ObjectPointer() : base(VTObjectType.ObjectPointer)
        {
        }

        /// <summary>
        /// 一致するオブジェクトID
        /// </summary>
        public ushort Value
        {
            get;
            set;
        }

        /// <summary>
        /// バイナリサイズ
        /// </summary>
        public override int BinarySize
        {
            // Constant, since the record has no variable part.
            get { return BinarySizeOfFixedArea; }
        }

        /// <summary>
        /// バイナリデータに追加
        /// </summary>
        /// <param name="binaryData"></param>
        public override void AppendBinaryData(List<byte> binaryData)
        {
            base.AppendBinaryData(binaryData);
            // Two bytes at offsets 3-4 complete the 5-byte record.
            VTObjectPool.AppendBinaryData(binaryData, Value, 2);
        }

        /// <summary>
        /// バイナリデータからバイナリサイズを取得
        /// </summary>
        /// <param name="binaryData"></param>
        /// <param name="startIndex"></param>
        /// <returns></returns>
        public static int GetBinarySizeFrom(byte[] binaryData, int startIndex)
        {
            if (binaryData == null) { throw new ArgumentNullException(); }
            if (startIndex < 0 || binaryData.Length <= startIndex) { throw new ArgumentOutOfRangeException(); }
            // Fewer than 5 remaining bytes throws; otherwise the size is always 5, whatever the
            // data holds.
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
                // A different type byte throws ArgumentException rather than producing an error
                // object.
                if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (byte)VTObjectType.ObjectPointer) { throw new ArgumentException(); }

                var obj = new ObjectPointer();
                // GetUshortFrom reads the ID from offsets 3-4.
                obj.Value = VTObjectPool.GetUshortFrom(binaryData, startIndex + 3, 2);
                // No list information is passed, as the record has none.
                obj.OverwriteWith(binaryData, startIndex, validationResultList);
                return obj;
            }
            else
            {
                // The error object covers all bytes from startIndex onward.
                return new VTErrorObject(binaryData.Length - startIndex, VTErrorObjectErrorType.ObjectSizeError, ObjectTypeName, startIndex, validationResultList);
            }
        }

    }
}
