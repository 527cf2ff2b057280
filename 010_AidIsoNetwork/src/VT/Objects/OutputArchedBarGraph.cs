/*
 * Holds the settings of an arched bar graph and converts them to and from bytes: a 27-byte fixed
 * area followed by macro references. AppendBinaryData writes the fields in a set order after the
 * base part, and DeserializeFrom reads them back from matching offsets, so the two methods and the
 * offset constants must change together. GetBinarySizeFrom needs only the macro count byte at
 * offset 26 to know the record length. DeserializeFrom uses that length to choose between parsing
 * and returning a VTErrorObject, then passes the macro part to the inherited OverwriteWith.
 */
using System;
using System.Collections.Generic;

namespace Aid.IsoNetwork.VT.Objects
{
    /// <summary>
    /// アーチ状ゲージを定義する出力ゲージオブジェクト
    /// </summary>
    public class OutputArchedBarGraph : VTObjectWithMacros
    {
        /// <summary>
        /// オブジェクトタイプ名称
        /// </summary>
        public const string ObjectTypeName = "ArchedBarGraph";

        /// <summary>
        /// 固定部分のバイナリサイズ
        /// </summary>
        public const int BinarySizeOfFixedArea = 27;

        /// <summary>
        /// Optionsの最小値
        /// </summary>
        public const byte MinOptions = 0x00;
        /// <summary>
        /// Optionsの最大値
        /// </summary>
        public const byte MaxOptions = 0x1F;
        /// <summary>
        /// Optionsの既定値
        /// </summary>
        public const byte DefaultOptions = 0x00;

        /// <summary>
        /// 角度の最小値（０度）
        /// </summary>
        public const byte MinAngle = 0;
        /// <summary>
        /// 角度の最大値（１８０度）
        /// </summary>
        public const byte MaxAngle = 180;

        /// <summary>
        /// バイナリデータ中のマクロ数の位置
        /// </summary>
        public const int DataPositionOfNumberOfMacrosToFollow = 26;

        /// <summary>
        /// デフォルトエンストラクタ
        /// </summary>
        public OutputArchedBarGraph()
                : base(VTObjectType.OutputArchedBarGraph)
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
        public OutputArchedBarGraphOptions Options { get; set; }

        /// <summary>
        /// ゲージの開始角度
        /// </summary>
        public byte StartAngle { get; set; }
        
        /// <summary>
        /// ゲージの終了角度
        /// </summary>
        public byte EndAngle { get; set; }
        
        /// <summary>
        /// ピクセル単位のバー幅
        /// </summary>
        public UInt16 BarGraphWidth { get; set; }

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
                // Must equal the byte count AppendBinaryData produces. The fields written after
                // the base part take 24 bytes, and with the 3 bytes before offset 3 they make the
                // fixed 27; MacroList adds the rest.
                return BinarySizeOfFixedArea + MacroList.BinarySize;
            }
        }

        /// <summary>
        /// 与えられた<see cref="System.Collections.Generic.List{T}"/>コレクションに対して、このインスタンスの内容を直列化するシリアル化バイナリデータを追加する
        /// </summary>
        /// <param name="binaryData">このインスタンスの内容の、直列化されたバイナリデータに追加する<see cref="System.Collections.Generic.List{T}"/>コレクションパラメーター</param>
        public override void AppendBinaryData(List<byte> binaryData)
        {
            // The base part comes first. DeserializeFrom expects Width at offset 3, so the base
            // output must fill exactly offsets 0–2 for every offset below to line up.
            base.AppendBinaryData(binaryData);
            VTObjectPool.AppendBinaryData(binaryData, Width, 2);
            VTObjectPool.AppendBinaryData(binaryData, Height, 2);
            // The single-byte fields fill offsets 7 to 11 in this order: Colour, TargetLineColour,
            // Options, StartAngle, EndAngle. Options is narrowed to a byte here and cast back to
            // the enum on read.
            VTObjectPool.AppendBinaryData(binaryData, Colour, 1);
            VTObjectPool.AppendBinaryData(binaryData, TargetLineColour, 1);
            VTObjectPool.AppendBinaryData(binaryData, (byte)Options, 1);
            VTObjectPool.AppendBinaryData(binaryData, StartAngle, 1);
            VTObjectPool.AppendBinaryData(binaryData, EndAngle, 1);
            // The seven two-byte values from BarGraphWidth through TargetValue fill offsets 12–25.
            // Reordering any of them shifts every offset used in DeserializeFrom.
            VTObjectPool.AppendBinaryData(binaryData, BarGraphWidth, 2);
            VTObjectPool.AppendBinaryData(binaryData, MinValue, 2);
            VTObjectPool.AppendBinaryData(binaryData, MaxValue, 2);
            VTObjectPool.AppendBinaryData(binaryData, ValiableReference, 2);
            VTObjectPool.AppendBinaryData(binaryData, Value, 2);
            VTObjectPool.AppendBinaryData(binaryData, TargetValueReference, 2);
            VTObjectPool.AppendBinaryData(binaryData, TargetValue, 2);
            // The count lands at offset 26, the last byte of the fixed area. GetBinarySizeFrom
            // reads only this byte to size the record, so it must come before the macro entries
            // written next.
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
            // An empty array always fails here, because any startIndex is then at or past Length.
            if ((startIndex < 0) || (binaryData.Length <= startIndex))
            {
                throw new ArgumentOutOfRangeException();
            }
            // The count byte at offset 26 must be readable, so the whole 27-byte fixed area has to
            // remain. If it does not, this throws instead of returning a size.
            if ((binaryData.Length - startIndex) < OutputArchedBarGraph.BinarySizeOfFixedArea)
            {
                throw new ArgumentOutOfRangeException();
            }

            int numberOfMacrosToFollow = binaryData[startIndex + OutputArchedBarGraph.DataPositionOfNumberOfMacrosToFollow];

            // The size comes from the count alone, without checking that the macro bytes exist.
            // For example, a count of 3 gives 27 + 3 × MacroReference.BinarySize, which may run
            // past the array; DeserializeFrom compares it with the remaining length.
            return OutputArchedBarGraph.BinarySizeOfFixedArea + (numberOfMacrosToFollow * MacroReference.BinarySize);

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

            // GetBinarySizeFrom runs first, so data shorter than the 27-byte fixed area throws
            // ArgumentOutOfRangeException from there. Only a complete fixed area whose macros
            // overrun the buffer reaches the VTErrorObject branch, which is sized to all remaining
            // bytes.
            if (OutputArchedBarGraph.GetBinarySizeFrom(binaryData, startIndex) > (binaryData.Length - startIndex))
            {
                return new VTErrorObject(binaryData.Length - startIndex, VTErrorObjectErrorType.ObjectSizeError, OutputArchedBarGraph.ObjectTypeName, startIndex, validationResultList);
            }

            // The type ID is checked only after the size test. A record that fits but carries
            // another type ID throws ArgumentException, while a too-long record of any type
            // returns the error object.
            if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (byte)VTObjectType.OutputArchedBarGraph)
            {
                throw new ArgumentException();
            }

            OutputArchedBarGraph outputArchedBarGraph = new OutputArchedBarGraph();
            outputArchedBarGraph.Width = VTObjectPool.GetUshortFrom(binaryData, startIndex + 3, 2);
            outputArchedBarGraph.Height = VTObjectPool.GetUshortFrom(binaryData, startIndex + 5, 2);
            // Colour bytes are copied as read; no range is applied to them here.
            outputArchedBarGraph.Colour = binaryData[startIndex + 7];
            outputArchedBarGraph.TargetLineColour = binaryData[startIndex + 8];
            // Only Options is passed to GetByteFrom, together with the range 0x00–0x1F,
            // DefaultOptions, the label "ArchedBarGraph.Options" and validationResultList.
            outputArchedBarGraph.Options = (OutputArchedBarGraphOptions)VTObjectPool.GetByteFrom(binaryData, startIndex + 9, OutputArchedBarGraph.MinOptions, OutputArchedBarGraph.MaxOptions
                , OutputArchedBarGraph.DefaultOptions, outputArchedBarGraph, "ArchedBarGraph.Options", validationResultList);
            // The angles are stored raw. These auto-properties have no setter check, unlike those
            // in OutputEllipse and OutputMeter, so a byte above MaxAngle read from the stream is
            // kept.
            outputArchedBarGraph.StartAngle = binaryData[startIndex + 10];
            outputArchedBarGraph.EndAngle = binaryData[startIndex + 11];
            outputArchedBarGraph.BarGraphWidth = VTObjectPool.GetUshortFrom(binaryData, startIndex + 12, 2);
            outputArchedBarGraph.MinValue = VTObjectPool.GetUshortFrom(binaryData, startIndex + 14, 2);
            outputArchedBarGraph.MaxValue = VTObjectPool.GetUshortFrom(binaryData, startIndex + 16, 2);
            outputArchedBarGraph.ValiableReference = VTObjectPool.GetUshortFrom(binaryData, startIndex + 18, 2);
            outputArchedBarGraph.Value = VTObjectPool.GetUshortFrom(binaryData, startIndex + 20, 2);
            outputArchedBarGraph.TargetValueReference = VTObjectPool.GetUshortFrom(binaryData, startIndex + 22, 2);
            outputArchedBarGraph.TargetValue = VTObjectPool.GetUshortFrom(binaryData, startIndex + 24, 2);

            // This is read again from the offset GetBinarySizeFrom used, so it equals the count
            // already checked against the buffer length.
            int numberOfMacrosToFollow = binaryData[startIndex + OutputArchedBarGraph.DataPositionOfNumberOfMacrosToFollow];

            // The fixed-area size 27 is passed as the offset where the macro entries begin,
            // matching AppendBinaryData, which writes MacroList right after the count byte.
            outputArchedBarGraph.OverwriteWith(binaryData, startIndex,
                numberOfMacrosToFollow, OutputArchedBarGraph.BinarySizeOfFixedArea, validationResultList);

            return outputArchedBarGraph;
        }
    }
}
