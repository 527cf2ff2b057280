/*
 * Describes a meter gauge and converts it to and from bytes: a 21-byte fixed area followed by
 * macro references. It keeps only a width and three colours for its frame. Its start and end
 * angles are limited to 0–180 by their setters, and DeserializeFrom assigns through those setters.
 * AppendBinaryData and DeserializeFrom share one byte order. GetBinarySizeFrom reads the macro
 * count at offset 20 to size the record before parsing, and OverwriteWith takes the macro part.
 */
using System;
using System.Collections.Generic;

namespace Aid.IsoNetwork.VT.Objects
{
    /// <summary>
    /// 測定を定義する出力ゲージオブジェクト
    /// </summary>
    public class OutputMeter : VTObjectWithMacros
    {
        /// <summary>
        /// オブジェクトタイプ名称
        /// </summary>
        public const string ObjectTypeName = "Meter";

        /// <summary>
        /// 固定部分のバイナリサイズ
        /// </summary>
        public const int BinarySizeOfFixedArea = 21;

        /// <summary>
        /// Optionsの最小値
        /// </summary>
        public const byte MinOptions = 0x00;
        /// <summary>
        /// Optionsの最大値
        /// </summary>
        public const byte MaxOptions = 0x0F;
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
        public const int DataPositionOfNumberOfMacrosToFollow = 20;

        /// <summary>
        /// 開始角度のフィールド
        /// </summary>
        private byte startAngle;

        /// <summary>
        /// 終了角度のフィールド
        /// </summary>
        private byte endAngle = MaxAngle;

        /// <summary>
        /// 接続した変数への参照のデフォルト値
        /// </summary>
        public UInt16 VariableReference { get; set; } = VTObjectPool.NullObjectID;

        /// <summary>
        /// デフォルトエンストラクタ
        /// </summary>
        public OutputMeter()
                : base(VTObjectType.OutputMeter)
        {
        }

        /// <summary>
        /// ピクセル単位のオブジェクト幅
        /// </summary>
        public UInt16 Width { get; set; }

        /// <summary>
        /// 針の色
        /// </summary>
        public byte NeedleColour { get; set; }

        /// <summary>
        /// 枠の色
        /// </summary>
        public byte BorderColour { get; set; }

        /// <summary>
        /// ゲージ円弧及び目盛りの色
        /// </summary>
        public byte ArcAndTickColour { get; set; }

        /// <summary>
        /// 配置方向指定ビットを含むビットフィールド
        /// </summary>
        public OutputMeterOptions Options { get; set; }
        
        /// <summary>
        /// 目盛りの数
        /// </summary>
        public byte NumberOfTicks { get; set; }
        
        /// <summary>
        /// ゲージ描画物の開始角度
        /// </summary>
        public byte StartAngle
        {
            get
            {
                return this.startAngle;
            }
            set
            {
                // Accepts 0 through MaxAngle (180); for example, 181 throws
                // ArgumentOutOfRangeException. The backing field starts at 0.
                if ((value < 0) || (MaxAngle < value))
                {
                    throw new ArgumentOutOfRangeException();
                }

                this.startAngle = value;
            }
        }
        
        /// <summary>
        /// ゲージ描画物の終了角度
        /// </summary>
        public byte EndAngle
        {
            get
            {
                return this.endAngle;
            }
            set
            {
                // The same 0–180 rule applies as for StartAngle. The field starts at 180, and
                // nothing orders EndAngle relative to StartAngle.
                if ((value < 0) || (MaxAngle < value))
                {
                    throw new ArgumentOutOfRangeException();
                }

                this.endAngle = value;
            }
        }

        /// <summary>
        /// 最小値
        /// </summary>
        public UInt16 MinValue { get; set; }

        /// <summary>
        /// 最大値
        /// </summary>
        public UInt16 MaxValue { get; set; }
        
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
                // The 18 bytes written after the base part plus the 3 leading bytes give 21;
                // MacroList adds the rest.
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
            // There is no Height field, so the colour bytes begin at offset 5, directly after the
            // two-byte Width at 3.
            VTObjectPool.AppendBinaryData(binaryData, Width, 2);
            VTObjectPool.AppendBinaryData(binaryData, NeedleColour, 1);
            VTObjectPool.AppendBinaryData(binaryData, BorderColour, 1);
            VTObjectPool.AppendBinaryData(binaryData, ArcAndTickColour, 1);
            // Options (offset 8), NumberOfTicks (9), StartAngle (10) and EndAngle (11) are single
            // bytes.
            VTObjectPool.AppendBinaryData(binaryData, (byte)Options, 1);
            VTObjectPool.AppendBinaryData(binaryData, NumberOfTicks, 1);
            VTObjectPool.AppendBinaryData(binaryData, StartAngle, 1);
            VTObjectPool.AppendBinaryData(binaryData, EndAngle, 1);
            // The two-byte values fill offsets 12–19: MinValue, MaxValue, VariableReference,
            // Value.
            VTObjectPool.AppendBinaryData(binaryData, MinValue, 2);
            VTObjectPool.AppendBinaryData(binaryData, MaxValue, 2);
            // VariableReference is declared near the top of the class but is written here after
            // MaxValue. The stream order, not the declaration order, fixes its offset of 16. Its
            // initial value is NullObjectID.
            VTObjectPool.AppendBinaryData(binaryData, VariableReference, 2);
            VTObjectPool.AppendBinaryData(binaryData, Value, 2);
            // The count at offset 20 closes the fixed area.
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
            // Fewer than 21 remaining bytes throws, because offset 20 would be out of reach.
            if ((binaryData.Length - startIndex) < OutputMeter.BinarySizeOfFixedArea)
            {
                throw new ArgumentOutOfRangeException();
            }

            int numberOfMacrosToFollow = binaryData[startIndex + OutputMeter.DataPositionOfNumberOfMacrosToFollow];

            // Example: a count of 4 gives 21 + 4 × MacroReference.BinarySize.
            return OutputMeter.BinarySizeOfFixedArea + (numberOfMacrosToFollow * MacroReference.BinarySize);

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

            // A buffer shorter than 21 bytes throws inside GetBinarySizeFrom. Only overrunning
            // macro data returns the VTErrorObject.
            if (OutputMeter.GetBinarySizeFrom(binaryData, startIndex) > (binaryData.Length - startIndex))
            {
                return new VTErrorObject(binaryData.Length - startIndex, VTErrorObjectErrorType.ObjectSizeError, OutputMeter.ObjectTypeName, startIndex, validationResultList);
            }

            // This runs after the size check; a wrong type ID throws ArgumentException.
            if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (byte)VTObjectType.OutputMeter)
            {
                throw new ArgumentException();
            }

            OutputMeter outputMeter = new OutputMeter();
            outputMeter.Width = VTObjectPool.GetUshortFrom(binaryData, startIndex + 3, 2);
            // The three colour bytes at 5–7 and the tick count at 9 are copied as read.
            outputMeter.NeedleColour = binaryData[startIndex + 5];
            outputMeter.BorderColour = binaryData[startIndex + 6];
            outputMeter.ArcAndTickColour = binaryData[startIndex + 7];
            // Options is given the range 0x00–0x0F, narrower than either bar graph's, along with
            // DefaultOptions and a label for validationResultList.
            outputMeter.Options = (OutputMeterOptions)VTObjectPool.GetByteFrom(binaryData, startIndex + 8, OutputMeter.MinOptions, OutputMeter.MaxOptions
                , OutputMeter.DefaultOptions, outputMeter, "Meter.Options", validationResultList);
            outputMeter.NumberOfTicks = binaryData[startIndex + 9];
            // The angles go through GetByteFrom with the 0–180 range and defaults of MinAngle for
            // the start and MaxAngle for the end. The results are assigned through the
            // range-checked setters.
            outputMeter.StartAngle = VTObjectPool.GetByteFrom(binaryData, startIndex + 10, OutputMeter.MinAngle, OutputMeter.MaxAngle
                , OutputMeter.MinAngle, outputMeter, "Meter.StartAngle", validationResultList);
            outputMeter.EndAngle = VTObjectPool.GetByteFrom(binaryData, startIndex + 11, OutputMeter.MinAngle, OutputMeter.MaxAngle
                , OutputMeter.MaxAngle, outputMeter, "Meter.EndAngle", validationResultList);
            // MinValue, MaxValue and Value are stored without comparing them to each other.
            outputMeter.MinValue = VTObjectPool.GetUshortFrom(binaryData, startIndex + 12, 2);
            outputMeter.MaxValue = VTObjectPool.GetUshortFrom(binaryData, startIndex + 14, 2);
            outputMeter.VariableReference = VTObjectPool.GetUshortFrom(binaryData, startIndex + 16, 2);
            outputMeter.Value = VTObjectPool.GetUshortFrom(binaryData, startIndex + 18, 2);

            int numberOfMacrosToFollow = binaryData[startIndex + OutputMeter.DataPositionOfNumberOfMacrosToFollow];

            // The macro entries begin right after the 21-byte fixed area.
            outputMeter.OverwriteWith(binaryData, startIndex,
                numberOfMacrosToFollow, OutputMeter.BinarySizeOfFixedArea, validationResultList);

            return outputMeter;
        }
    }
}
