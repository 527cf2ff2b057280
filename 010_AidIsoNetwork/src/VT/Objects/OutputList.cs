/*
 * Describes a list container that carries object links and macro references after a 12-byte fixed
 * area. It has two counts, object links at offset 10 and macros at offset 11, and the two variable
 * lists follow the fixed area in that order. GetBinarySizeFrom multiplies each count by its entry
 * size. DeserializeFrom uses that total to check the buffer, reads the fixed fields, and hands
 * both counts and their start offsets to OverwriteWith.
 */
using System;
using System.Collections.Generic;

namespace Aid.IsoNetwork.VT.Objects
{
    /// <summary>
    /// リスト出力要素を定義するコンテナオブジェクト
    /// </summary>
    public class OutputList : VTObjectWithObjectLinks
    {
        /// <summary>
        /// オブジェクトタイプ名称
        /// </summary>
        public const string ObjectTypeName = "OutputList";

        /// <summary>
        /// 固定部分のバイナリサイズ
        /// </summary>
        public const int BinarySizeOfFixedArea = 12;

        /// <summary>
        /// バイナリデータ中のオブジェクトリンク数の位置
        /// </summary>
        public const int DataPositionOfNumberOfObjectsToFollow = 10;

        /// <summary>
        /// バイナリデータ中のマクロ数の位置
        /// </summary>
        public const int DataPositionOfNumberOfMacrosToFollow = 11;

        /// <summary>
        /// デフォルトエンストラクタ
        /// </summary>
        public OutputList()
                : base(VTObjectType.OutputList)
        {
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
        /// 変数参照
        /// </summary>
        public UInt16 VariableReference { get; set; }

        /// <summary>
        /// 値
        /// </summary>
        public UInt16 Value { get; set; }

        /// <summary>
        /// バイナリサイズ
        /// </summary>
        public override int BinarySize
        {
            get
            {
                // The object links and the macros both add to the size, in the order
                // AppendBinaryData writes them.
                return BinarySizeOfFixedArea + this.ObjectLinkList.BinarySize + this.MacroList.BinarySize;
            }
        }

        /// <summary>
        /// 与えられた<see cref="System.Collections.Generic.List{T}"/>コレクションに対して、このインスタンスの内容を直列化するシリアル化バイナリデータを追加する
        /// </summary>
        /// <param name="binaryData">このインスタンスの内容の、直列化されたバイナリデータに追加する<see cref="System.Collections.Generic.List{T}"/>コレクションパラメーター</param>
        public override void AppendBinaryData(List<byte> binaryData)
        {
            base.AppendBinaryData(binaryData);
            VTObjectPool.AppendBinaryData(binaryData, Width, 2);
            VTObjectPool.AppendBinaryData(binaryData, Height, 2);
            VTObjectPool.AppendBinaryData(binaryData, VariableReference, 2);
            // Value is a UInt16 property but takes one byte here, at offset 9.
            VTObjectPool.AppendBinaryData(binaryData, Value, 1);
            // The two counts sit at offsets 10 and 11. The object links are written before the
            // macros, so the macro part begins after all link entries.
            VTObjectPool.AppendBinaryData(binaryData, NumberOfObjectsToFollow, 1);
            VTObjectPool.AppendBinaryData(binaryData, NumberOfMacrosToFollow, 1);
            ObjectLinkList.AppendBinaryData(binaryData);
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
            if ((binaryData.Length - startIndex) < OutputList.BinarySizeOfFixedArea)
            {
                throw new ArgumentOutOfRangeException();
            }

            // Both counts are read from the fixed area, which is why all 12 bytes must be present
            // first.
            int numberOfObjectLinksToFollow = binaryData[startIndex + OutputList.DataPositionOfNumberOfObjectsToFollow];
            int numberOfMacrosToFollow = binaryData[startIndex + OutputList.DataPositionOfNumberOfMacrosToFollow];

            // Example: 2 links and 1 macro give 12 + 2 × ObjectLink.BinarySize +
            // MacroReference.BinarySize.
            return OutputList.BinarySizeOfFixedArea + (numberOfObjectLinksToFollow * ObjectLink.BinarySize) + (numberOfMacrosToFollow * MacroReference.BinarySize);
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

            // Data shorter than 12 bytes throws inside GetBinarySizeFrom. Links or macros that run
            // past the buffer return a VTErrorObject spanning the remaining bytes.
            if (OutputList.GetBinarySizeFrom(binaryData, startIndex) > (binaryData.Length - startIndex))
            {
                return new VTErrorObject(binaryData.Length - startIndex, VTErrorObjectErrorType.ObjectSizeError, OutputList.ObjectTypeName, startIndex, validationResultList);
            }

            // This runs after the size check; a wrong type ID throws ArgumentException.
            if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (byte)VTObjectType.OutputList)
            {
                throw new ArgumentException();
            }

            // Value is read back from the single byte at offset 9, so a restored Value is always
            // 0–255. The other fields come from two-byte reads at offsets 3, 5 and 7.
            OutputList outputList = new OutputList()
            {
                Width = VTObjectPool.GetUshortFrom(binaryData, startIndex + 3, 2),
                Height = VTObjectPool.GetUshortFrom(binaryData, startIndex + 5, 2),
                VariableReference = VTObjectPool.GetUshortFrom(binaryData, startIndex + 7, 2),
                Value = binaryData[startIndex + 9]
            };

            int numberOfObjectLinksToFollow = binaryData[startIndex + OutputList.DataPositionOfNumberOfObjectsToFollow];
            int numberOfMacrosToFollow = binaryData[startIndex + OutputList.DataPositionOfNumberOfMacrosToFollow];

            // The links start at offset 12. The macros start after them, at 12 plus the link count
            // times ObjectLink.BinarySize; with 2 links that is 12 + 2 × ObjectLink.BinarySize.
            outputList.OverwriteWith(
                binaryData, startIndex,
                numberOfObjectLinksToFollow, OutputList.BinarySizeOfFixedArea,
                numberOfMacrosToFollow, OutputList.BinarySizeOfFixedArea + (numberOfObjectLinksToFollow * ObjectLink.BinarySize), validationResultList);

            return outputList;
        }
    }
}
