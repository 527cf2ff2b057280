/*
 * Describes a straight line object and converts it to and from bytes: an 11-byte fixed area
 * followed by macro references. The Direction byte selects one of two OutputLineDirection values
 * (0 or 1). LineAttributes holds an object ID that its setter will not let be the null ID.
 * DeserializeFrom first makes sure the whole record fits, using the macro count at offset 10. It
 * then reads each field at the offset AppendBinaryData writes it to and passes the macro part to
 * OverwriteWith.
 */
using System;
using System.Collections.Generic;

namespace Aid.IsoNetwork.VT.Objects
{
    /// <summary>
    /// 線分を定義する出力プリミティブオブジェクト
    /// </summary>
    public class OutputLine : VTObjectWithMacros
    {
        /// <summary>
        /// オブジェクトタイプ名称
        /// </summary>
        public const string ObjectTypeName = "Line";

        /// <summary>
        /// 固定部分のバイナリサイズ
        /// </summary>
        public const int BinarySizeOfFixedArea = 11;

        /// <summary>
        /// 線方向の最小値
        /// </summary>
        public const byte MinLineDirection = 0;
        /// <summary>
        /// 線方向の最大値
        /// </summary>
        public const byte MaxLineDirection = 1;
        /// <summary>
        /// 線方向の既定値
        /// </summary>
        public const byte DefaultLineDirection = 0;

        /// <summary>
        /// バイナリデータ中のマクロ数の位置
        /// </summary>
        public const int DataPositionOfNumberOfMacrosToFollow = 10;

        /// <summary>
        /// 線描画属性オブジェクトへの参照のデフォルト値
        /// </summary>
        private UInt16 lineAttributes = VTObjectPool.DefaultObjectID;

        /// <summary>
        /// デフォルトエンストラクタ
        /// </summary>
        public OutputLine()
                : base(VTObjectType.OutputLine)
        {
        }

        /// <summary>
        /// 線描画属性オブジェクトへの参照
        /// </summary>
        public UInt16 LineAttributes
        {
            get
            {
                return this.lineAttributes;
            }
            set
            {
                // Rejecting NullObjectID means the stored reference is never the null ID; the
                // field starts at DefaultObjectID.
                if (value == VTObjectPool.NullObjectID)
                {
                    throw new ArgumentOutOfRangeException();
                }

                this.lineAttributes = value;
            }
        }

        /// <summary>
        /// ピクセル単位のオブジェクト幅
        /// </summary>
        public UInt16 Width { get; set; }

        /// <summary>
        /// ピクセル単位のオブジェクト高さ
        /// </summary>
        public UInt16 Height { get; set; }

        /// <summary>
        /// 下がっているのか←→上がっているのか
        /// </summary>
        public OutputLineDirection Direction { get; set; }

        /// <summary>
        /// バイナリサイズ
        /// </summary>
        public override int BinarySize
        {
            get
            {
                // The 8 bytes written after the base part plus the 3 leading bytes make the
                // 11-byte fixed area.
                return BinarySizeOfFixedArea + this.MacroList.BinarySize;
            }
        }

        /// <summary>
        /// 与えられた<see cref="System.Collections.Generic.List{T}"/>コレクションに対して、このインスタンスの内容を直列化するシリアル化バイナリデータを追加する
        /// </summary>
        /// <param name="binaryData">このインスタンスの内容の、直列化されたバイナリデータに追加する<see cref="System.Collections.Generic.List{T}"/>コレクションパラメーター</param>
        public override void AppendBinaryData(List<byte> binaryData)
        {
            base.AppendBinaryData(binaryData);
            // LineAttributes sits at offset 3, Width at 5 and Height at 7, the same offsets
            // DeserializeFrom reads.
            VTObjectPool.AppendBinaryData(binaryData, this.LineAttributes, 2);
            VTObjectPool.AppendBinaryData(binaryData, this.Width, 2);
            VTObjectPool.AppendBinaryData(binaryData, this.Height, 2);
            // Direction is narrowed to one byte at offset 9. The macro count follows at offset 10,
            // the last fixed byte.
            VTObjectPool.AppendBinaryData(binaryData, (byte)this.Direction, 1);
            VTObjectPool.AppendBinaryData(binaryData, this.NumberOfMacrosToFollow, 1);
            MacroList.AppendBinaryData(binaryData);
        }

        /// <summary>
        /// 指定したバイナリデータの指定位置から始まる、このオブジェクトの直列化バイナリデータのバイナリサイズを返す。
        /// </summary>
        /// <param name="binaryData">バイナリデータ</param>
        /// <param name="startIndex">検査を開始するバイナリデータ位置</param>
        /// <returns>直列化バイナリデータのバイナリサイズ</returns>
        public static new int GetBinarySizeFrom(byte[] binaryData, int startIndex)
        {
            if (binaryData == null)
            {
                throw new ArgumentNullException();
            }
            if ((startIndex < 0) || (binaryData.Length <= startIndex))
            {
                throw new ArgumentOutOfRangeException();
            }
            // All 11 fixed bytes must be present so that offset 10 can be read; otherwise this
            // throws.
            if ((binaryData.Length - startIndex) < OutputLine.BinarySizeOfFixedArea)
            {
                throw new ArgumentOutOfRangeException();
            }

            int numberOfMacrosToFollow = binaryData[startIndex + OutputLine.DataPositionOfNumberOfMacrosToFollow];

            // With no macros the record is exactly 11 bytes, and each macro adds
            // MacroReference.BinarySize.
            return OutputLine.BinarySizeOfFixedArea + (numberOfMacrosToFollow * MacroReference.BinarySize);

        }

        /// <summary>
        /// バイナリデータの指定位置から始まるシリアル化バイナリデータをパースして新しい<see cref="VTObject"/>を返す。
        /// シリアル化バイナリデータの長さが指定バイナリデータの有効長を超過する場合、
        /// 戻り値のオブジェクト型は<see cref="VTObjectType.Error"/>となる。
        /// </summary>
        /// <param name="binaryData">シリアル化バイナリデータを含むバイナリデータ</param>
        /// <param name="startIndex">シリアル化バイナリデータのパースを開始する位置</param>
        /// <param name="validationResultList">検証結果リスト</param>
        /// <returns>オブジェクトタイプに応じた<see cref="VTObject"/></returns>
        public static VTObject DeserializeFrom(byte[] binaryData, int startIndex, List<ValidationResult> validationResultList)
        {
            if (binaryData == null)
            {
                throw new ArgumentNullException();
            }
            if ((startIndex < 0) || (binaryData.Length <= startIndex))
            {
                throw new ArgumentOutOfRangeException();
            }

            // The explicit length test runs first and short-circuits. A buffer shorter than 11
            // bytes therefore returns a VTErrorObject here instead of reaching GetBinarySizeFrom,
            // which would throw for it.
            if (((binaryData.Length - startIndex) < OutputLine.BinarySizeOfFixedArea)
                || (OutputLine.GetBinarySizeFrom(binaryData, startIndex) > (binaryData.Length - startIndex)))
            {
                return new VTErrorObject(binaryData.Length - startIndex, VTErrorObjectErrorType.ObjectSizeError, OutputLine.ObjectTypeName, startIndex, validationResultList);
            }

            // This is checked only once the size fits; a mismatch throws ArgumentException.
            if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (byte)VTObjectType.OutputLine)
            {
                throw new ArgumentException();
            }

            OutputLine outputLine = new OutputLine();
            // The value is assigned through the LineAttributes setter, so a NullObjectID result
            // from GetUshortFrom raises ArgumentOutOfRangeException.
            outputLine.LineAttributes = VTObjectPool.GetUshortFrom(binaryData, startIndex + 3, 2, VTObjectPool.MinObjectID, VTObjectPool.MaxObjectID, VTObjectPool.DefaultObjectID, outputLine, "Line.LineAttributes", validationResultList);
            outputLine.Width = VTObjectPool.GetUshortFrom(binaryData, startIndex + 5, 2);
            outputLine.Height = VTObjectPool.GetUshortFrom(binaryData, startIndex + 7, 2);
            // Direction is limited to 0–1 by the arguments given to GetByteFrom, with 0 as its
            // default.
            outputLine.Direction = (OutputLineDirection)VTObjectPool.GetByteFrom(binaryData, startIndex + 9, OutputLine.MinLineDirection, OutputLine.MaxLineDirection
                , OutputLine.DefaultLineDirection, outputLine, "Line.Direction", validationResultList);

            int numberOfMacrosToFollow = binaryData[startIndex + OutputLine.DataPositionOfNumberOfMacrosToFollow];

            // The macro entries begin at offset 11, right after the count byte.
            outputLine.OverwriteWith(binaryData, startIndex,
                numberOfMacrosToFollow, OutputLine.BinarySizeOfFixedArea, validationResultList);

            return outputLine;
        }
    }
}
