/*
 * Models the LineAttributes VT object (a line colour, a width in pixels and a 16-bit line art
 * value, followed by macro references) and converts it to and from its binary form.
 * DeserializeFrom asks GetBinarySizeFrom for the full size before reading anything beyond the
 * fixed area. When the declared macros run past the data, it returns an error object instead.
 */
using System;
using System.Collections.Generic;

namespace Aid.IsoNetwork.VT.Objects
{
    /// <summary>
    /// VTオブジェクト - LineAttributes
    /// 描画に必要な属性設定
    /// </summary>
    public class LineAttributes : VTObjectWithMacros
    {
        public const string ObjectTypeName = "LineAttributes";

        /// <summary>
        /// バイナリサイズ固定領域
        /// </summary>
        public const int BinarySizeOfFixedArea = 8;

        /// <summary>
        /// データ位置 - Number of Macros to follow
        /// </summary>
        public const int DataPositionOfNumberOfMacrosToFollow = 7;

        public LineAttributes() : base(VTObjectType.LineAttributes)
        {
        }

        /// <summary>
        /// 線色
        /// </summary>
        public byte LineColour
        {
            get;
            set;
        }

        /// <summary>
        /// 線の幅（ピクセル）
        /// </summary>
        public byte LineWidth
        {
            get;
            set;
        }

        /// <summary>
        /// 線アート
        /// </summary>
        public ushort LineArt
        {
            get;
            set;
        }

        /// <summary>
        /// バイナリサイズ
        /// </summary>
        public override int BinarySize
        {
            // BinarySizeOfFixedArea is 8 bytes: 3 header bytes, colour, width, the
            // 2-byte line art and the macro count.
            get { return (BinarySizeOfFixedArea + MacroList.BinarySize); }
        }

        /// <summary>
        /// バイナリデータに追加
        /// </summary>
        /// <param name="binaryData"></param>
        public override void AppendBinaryData(List<byte> binaryData)
        {
            base.AppendBinaryData(binaryData);
            // Colour goes at offset 3, width at 4, line art at 5-6 and the macro count at 7, the
            // offsets DeserializeFrom reads.
            VTObjectPool.AppendBinaryData(binaryData, LineColour, 1);
            VTObjectPool.AppendBinaryData(binaryData, LineWidth, 1);
            VTObjectPool.AppendBinaryData(binaryData, LineArt, 2);
            VTObjectPool.AppendBinaryData(binaryData, NumberOfMacrosToFollow, 1);
            MacroList.AppendBinaryData(binaryData);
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
            // Every field, including the macro count, lies in the fixed area, so fewer than 8
            // remaining bytes throws.
            if (binaryData.Length - startIndex < BinarySizeOfFixedArea) { throw new ArgumentOutOfRangeException(); }

            int numberOfMacros = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];
            // For example, 3 macros give 8 + 3 × MacroReference.BinarySize.
            return (BinarySizeOfFixedArea + (numberOfMacros * MacroReference.BinarySize));
        }

        public static VTObject DeserializeFrom(byte[] binaryData, int startIndex, List<ValidationResult> validationResultList)
        {
            if (binaryData == null) { throw new ArgumentNullException(); }
            if (startIndex < 0 || binaryData.Length <= startIndex) { throw new ArgumentOutOfRangeException(); }

            if (GetBinarySizeFrom(binaryData, startIndex) <= (binaryData.Length - startIndex))
            {
                // A wrong type byte throws ArgumentException; only a size shortfall becomes an
                // error object.
                if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (byte)VTObjectType.LineAttributes) { throw new ArgumentException(); }

                var obj = new LineAttributes();
                obj.LineColour = binaryData[startIndex + 3];
                obj.LineWidth = binaryData[startIndex + 4];
                // Line art is a two-byte value read with GetUshortFrom.
                obj.LineArt = VTObjectPool.GetUshortFrom(binaryData, startIndex + 5, 2);
                int numberOfMacros = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];

                // The macros follow the 8-byte fixed area.
                obj.OverwriteWith(binaryData, startIndex, numberOfMacros, BinarySizeOfFixedArea, validationResultList);
                return obj;
            }
            else
            {
                // The error object spans all bytes from startIndex to the end.
                return new VTErrorObject(binaryData.Length - startIndex, VTErrorObjectErrorType.ObjectSizeError, ObjectTypeName, startIndex, validationResultList);
            }
        }
    }
}
