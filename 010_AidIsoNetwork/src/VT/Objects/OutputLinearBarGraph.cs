/*
 * Describes a linear bar graph and converts it to and from bytes: a 24-byte fixed area followed by
 * macro references. The layout is similar to the arched graph, but it has no angles or bar width,
 * and a tick count takes their place, so its offsets differ. AppendBinaryData writes the fields in
 * the order DeserializeFrom reads them. GetBinarySizeFrom reads the macro count at offset 23 to
 * learn the full length. DeserializeFrom checks that length against the buffer, then parses the
 * fields and hands the macro part to OverwriteWith.
 */
using System;
using System.Collections.Generic;

namespace Aid.IsoNetwork.VT.Objects
{
    /// <summary>
    /// リニアゲージを定義する出力ゲージオブジェクト
    /// </summary>
    public class OutputLinearBarGraph : VTObjectWithMacros
    {
        /// <summary>
        /// オブジェクトタイプ名称
        /// </summary>
        public const string ObjectTypeName = "LinearBarGraph";

        /// <summary>
        /// 固定部分のバイナリサイズ
        /// </summary>
        public const int BinarySizeOfFixedArea = 24;

        /// <summary>
        /// Optionsの最小値
        /// </summary>
        public const byte MinOptions = 0x00;
        /// <summary>
        /// Optionsの最大値
        /// </summary>
        public const byte MaxOptions = 0x3F;
        /// <summary>
        /// Optionsの既定値
        /// </summary>
        public const byte DefaultOptions = 0x00;

        /// <summary>
        /// バイナリデータ中のマクロ数の位置
        /// </summary>
        public const int DataPositionOfNumberOfMacrosToFollow = 23;

        /// <summary>
        /// デフォルトエンストラクタ
        /// </summary>
        public OutputLinearBarGraph()
                : base(VTObjectType.OutputLinearBarGraph)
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
        /// ゲージバーの色
        /// </summary>
        public byte Colour { get; set; }
        
        /// <summary>
        /// 目標値バーの色
        /// </summary>
        public byte TargetLineColour { get; set; }
        
        /// <summary>
        /// 配置方向指定ビットを含むビットフィールド
        /// </summary>
        public OutputLinearBarGraphOptions Options { get; set; }
        
        /// <summary>
        /// 目印の個数
        /// </summary>
        public byte NumOfTicks { get; set; }
        
        /// <summary>
        /// 最小値
        /// </summary>
        public UInt16 MinValue { get; set; }

        /// <summary>
        /// 最大値
        /// </summary>
        public UInt16 MaxValue { get; set; }

        /// <summary>
        /// 変数参照
        /// </summary>
        public UInt16 ValiableReference { get; set; }
        
        /// <summary>
        /// 値
        /// </summary>
        public UInt16 Value { get; set; }
        
        /// <summary>
        /// 目標値変数参照
        /// </summary>
        public UInt16 TargetValueReference { get; set; }
        
        /// <summary>
        /// 目標値
        /// </summary>
        public UInt16 TargetValue { get; set; }
        
        /// <summary>
        /// バイナリサイズ
        /// </summary>
        public override int BinarySize
        {
            get
            {
                // The 21 bytes written after the base part plus the 3 leading bytes give the
                // 24-byte fixed area; MacroList adds the rest.
                return BinarySizeOfFixedArea + MacroList.BinarySize;
            }
        }

        /// <summary>
        /// 与えられた<see cref="System.Collections.Generic.List{T}"/>コレクションに対して、このインスタンスの内容を直列化するシリアル化バイナリデータを追加する
        /// </summary>
        /// <param name="binaryData">このインスタンスの内容の、直列化されたバイナリデータに追加する<see cref="System.Collections.Generic.List{T}"/>コレクションパラメーター</param>
        public override void AppendBinaryData(List<byte> binaryData)
        {
            base.AppendBinaryData(binaryData);
            // Width sits at offset 3 and Height at 5. Then come single bytes at 7–10 in this
            // order: Colour, TargetLineColour, Options, NumOfTicks.
            VTObjectPool.AppendBinaryData(binaryData, Width, 2);
            VTObjectPool.AppendBinaryData(binaryData, Height, 2);
            VTObjectPool.AppendBinaryData(binaryData, Colour, 1);
            VTObjectPool.AppendBinaryData(binaryData, TargetLineColour, 1);
            VTObjectPool.AppendBinaryData(binaryData, (byte)Options, 1);
            VTObjectPool.AppendBinaryData(binaryData, NumOfTicks, 1);
            // The six two-byte values from MinValue to TargetValue fill offsets 11–22. Moving one
            // changes every later offset in DeserializeFrom.
            VTObjectPool.AppendBinaryData(binaryData, MinValue, 2);
            VTObjectPool.AppendBinaryData(binaryData, MaxValue, 2);
            VTObjectPool.AppendBinaryData(binaryData, ValiableReference, 2);
            VTObjectPool.AppendBinaryData(binaryData, Value, 2);
            VTObjectPool.AppendBinaryData(binaryData, TargetValueReference, 2);
            VTObjectPool.AppendBinaryData(binaryData, TargetValue, 2);
            // The count at offset 23 closes the fixed area. GetBinarySizeFrom relies on it sitting
            // there.
            VTObjectPool.AppendBinaryData(binaryData, NumberOfMacrosToFollow, 1);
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
            // Fewer than 24 remaining bytes throws, because offset 23 would be out of reach.
            if ((binaryData.Length - startIndex) < OutputLinearBarGraph.BinarySizeOfFixedArea)
            {
                throw new ArgumentOutOfRangeException();
            }

            int numberOfMacrosToFollow = binaryData[startIndex + OutputLinearBarGraph.DataPositionOfNumberOfMacrosToFollow];

            // Example: a count of 1 gives 24 + MacroReference.BinarySize; a count of 0 gives 24.
            return OutputLinearBarGraph.BinarySizeOfFixedArea + (numberOfMacrosToFollow * MacroReference.BinarySize);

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

            // A buffer shorter than 24 bytes throws inside GetBinarySizeFrom. Only a complete
            // fixed area with too few macro bytes returns a VTErrorObject covering the remaining
            // data.
            if (OutputLinearBarGraph.GetBinarySizeFrom(binaryData, startIndex) > (binaryData.Length - startIndex))
            {
                return new VTErrorObject(binaryData.Length - startIndex, VTErrorObjectErrorType.ObjectSizeError, OutputLinearBarGraph.ObjectTypeName, startIndex, validationResultList);
            }

            // The type check follows the size check; a mismatch throws ArgumentException.
            if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (byte)VTObjectType.OutputLinearBarGraph)
            {
                throw new ArgumentException();
            }

            OutputLinearBarGraph outputLinearBarGraph = new OutputLinearBarGraph();
            outputLinearBarGraph.Width = VTObjectPool.GetUshortFrom(binaryData, startIndex + 3, 2);
            outputLinearBarGraph.Height = VTObjectPool.GetUshortFrom(binaryData, startIndex + 5, 2);
            outputLinearBarGraph.Colour = binaryData[startIndex + 7];
            outputLinearBarGraph.TargetLineColour = binaryData[startIndex + 8];
            // Options is given the range 0x00–0x3F, one bit wider than the arched graph's 0x1F,
            // plus DefaultOptions and a label for validationResultList.
            outputLinearBarGraph.Options = (OutputLinearBarGraphOptions)VTObjectPool.GetByteFrom(binaryData, startIndex + 9, OutputLinearBarGraph.MinOptions, OutputLinearBarGraph.MaxOptions
                , OutputLinearBarGraph.DefaultOptions, outputLinearBarGraph, "LinearBarGraph.Options", validationResultList);
            // The tick count is copied as read with no range applied; the colour bytes above are
            // copied the same way.
            outputLinearBarGraph.NumOfTicks = binaryData[startIndex + 10];
            outputLinearBarGraph.MinValue = VTObjectPool.GetUshortFrom(binaryData, startIndex + 11, 2);
            outputLinearBarGraph.MaxValue = VTObjectPool.GetUshortFrom(binaryData, startIndex + 13, 2);
            outputLinearBarGraph.ValiableReference = VTObjectPool.GetUshortFrom(binaryData, startIndex + 15, 2);
            outputLinearBarGraph.Value = VTObjectPool.GetUshortFrom(binaryData, startIndex + 17, 2);
            outputLinearBarGraph.TargetValueReference = VTObjectPool.GetUshortFrom(binaryData, startIndex + 19, 2);
            outputLinearBarGraph.TargetValue = VTObjectPool.GetUshortFrom(binaryData, startIndex + 21, 2);

            // This is read again from the same offset GetBinarySizeFrom used, so it matches the
            // size already checked.
            int numberOfMacrosToFollow = binaryData[startIndex + OutputLinearBarGraph.DataPositionOfNumberOfMacrosToFollow];

            // The macro entries start right after the 24-byte fixed area.
            outputLinearBarGraph.OverwriteWith(binaryData, startIndex,
                numberOfMacrosToFollow, OutputLinearBarGraph.BinarySizeOfFixedArea, validationResultList);

            return outputLinearBarGraph;
        }
    }
}
