/*
 * Models the InputNumber VT object: a numeric field with a value range, an offset, a scale and a
 * display format, serialized as a 38-byte fixed area followed by macro references. The Value,
 * MinValue and MaxValue setters clamp instead of throwing, while FontAttributes and NumOfDecimals
 * throw on values they refuse. ScaledValue converts between the raw unsigned value and a real
 * number using Offset and Scale. ScaledValueString renders that number through a format string,
 * which UpdateFormat rebuilds whenever Format or NumOfDecimals changes. AppendBinaryData and
 * DeserializeFrom share one byte layout, and DeserializeFrom uses GetBinarySizeFrom to decide
 * whether the data is complete.
 */
using System;
using System.Collections.Generic;

namespace Aid.IsoNetwork.VT.Objects
{
    /// <summary>
    /// VTオブジェクト - InputNumber
    /// フォント属性オブジェクトによって定義されているフォントに表示されるよう指定された背景色の上に入力番号の値が表示されます。入力番号オブジェクトの幅と高さの属性によって定義されている周囲のボックスは、背景色属性値の色で塗りつぶされます。0xFFFFのフォント属性ビットの組み合わせによって「フォント属性が無効となりアジャストを指定」をすると、フォント、スタイル、フォント色とサイズの属性を含むすべてのフォント属性アジャストが無効になります。透過的な属性ビットが設定されていると、入力番号オブジェクトの背景色は透明になり、その下の既存のピクセルが見えるようになります。
    /// </summary>
    public class InputNumber : VTObjectWithMacros
    {
        public const string ObjectTypeName = "InputNumber";

        /// <summary>
        /// Composite format that ScaledValueString uses until Format or NumOfDecimals is set. It
        /// prints the scaled value with default formatting.
        /// </summary>
        public const string DefaultFormatString = "{0}";

        /// <summary>
        /// バイナリサイズ - 固定領域
        /// </summary>
        public const int BinarySizeOfFixedArea = 38;
        /// <summary>
        /// オプションの最小値
        /// </summary>
        public const byte MinOptions = 0;
        /// <summary>
        /// オプションの最大値
        /// </summary>
        public const byte MaxOptions = 15;
        /// <summary>
        /// オプションのデフォルト値
        /// </summary>
        public const byte DefaultOptions = 0;

        /// <summary>
        /// 小数値の最小値
        /// </summary>
        public const byte MinNumOfDecimals = 0;
        /// <summary>
        /// 小数値の最大値
        /// </summary>
        public const byte MaxNumOfDecimals = 7;
        /// <summary>
        /// 小数値のデフォルト値
        /// </summary>
        public const byte DefaultNumOfDecimals = 0;

        /// <summary>
        /// フォーマットの最小値
        /// </summary>
        public const byte MinFormat = 0;
        /// <summary>
        /// フォーマットの最大値
        /// </summary>
        public const byte MaxFormat = 1;
        /// <summary>
        /// フォーマットのデフォルト値
        /// </summary>
        public const byte DefaultFormat = 0;

        /// <summary>
        /// 水平及び垂直方向の位置合わせの最小値
        /// </summary>
        public const byte MinJustification = 0;
        /// <summary>
        /// 水平及び垂直方向の位置合わせの最大値
        /// </summary>
        public const byte MaxJustification = 15;
        /// <summary>
        /// 水平及び垂直方向の位置合わせのデフォルト値
        /// </summary>
        public const byte DefaultJustification = 0;

        /// <summary>
        /// オプション2の最小値
        /// </summary>
        public const byte MinOptions2 = 0;
        /// <summary>
        /// オプション2の最大値
        /// </summary>
        public const byte MaxOptions2 = 3;
        /// <summary>
        /// オプション2のデフォルト値
        /// </summary>
        public const byte DefaultOptions2 = 0;

        /// <summary>
        /// データ位置 - Number of Macros to follow
        /// </summary>
        public const int DataPositionOfNumberOfMacrosToFollow = 37;

        /// <summary>
        /// 数値の最小値
        /// </summary>
        private uint numberMinValue = 0;
        /// <summary>
        /// 数値最大値
        /// </summary>
        private uint numberMaxValue = uint.MaxValue;
        /// <summary>
        /// 数値オフセット
        /// </summary>
        private int numberOffset = 0;

        /// <summary>
        /// 文字列スケールの基になるスケール（デフォルト1.0）
        /// </summary>
        public float Scale { get; set; } = 1.0f;
        /// <summary>
        /// スケールが1.0以外であった時に出力する文字列フォーマット（デフォルト "{0}"）
        /// </summary>
        public string ScaledValueFormatString { get; private set; } = DefaultFormatString;

        /// <summary>
        /// 小数値
        /// </summary>
        private byte numOfDecimals = DefaultNumOfDecimals;

        /// <summary>
        /// Read and written only through the Format property, whose setter rebuilds the format
        /// string.
        /// </summary>
        private InputNumberFormat format;

        /// <summary>
        /// Starts at 0xFFFE, the largest value the FontAttributes setter accepts, because 0xFFFF is
        /// refused there.
        /// </summary>
        private ushort fontAttributes = ushort.MaxValue - 1;
        /// <summary>
        /// 数値
        /// </summary>
        private uint numberValue = int.MaxValue;
        /// <summary>
        /// Created once and exposed read-only. Callers and DeserializeFrom change it through its
        /// Value.
        /// </summary>
        private Justification justification = new Justification();

        public InputNumber() : base(VTObjectType.InputNumber)
        {
        }

        /// <summary>
        /// VTオブジェクトの幅
        /// </summary>
        public ushort Width
        {
            get;
            set;
        }

        /// <summary>
        /// VTオブジェクトの高さ
        /// </summary>
        public ushort Height
        {
            get;
            set;
        }

        /// <summary>
        /// VTオブジェクトのが属する背景色
        /// </summary>
        public byte BackgroundColour
        {
            get;
            set;
        }

        /// <summary>
        /// フォントの属性
        /// </summary>
        public ushort FontAttributes
        {
            get { return fontAttributes; }
            set
            {
                if (value == ushort.MaxValue) { throw new ArgumentOutOfRangeException(); }
                fontAttributes = value;
            }
        }

        /// <summary> 
        /// オプション
        /// </summary> 
        public InputNumberOptions Options
        {
            get;
            set;
        } = default(InputNumberOptions);

        /// <summary>
        /// 入力番号オブジェクトに表示される変数値を表す変数参照値
        /// </summary>
        public ushort VariableReference
        {
            get;
            set;
        }

        /// <summary>
        /// 変数値(VariableReferenceが設定されているときは、この属性のデータは無視されます)
        /// </summary> 
        public uint Value
        {
            get { return numberValue; }
            set
            {
                // Clamps into [MinValue, MaxValue] rather than throwing: with a range of 10–50,
                // assigning 5 stores 10 and assigning 80 stores 50. Changing the range later does
                // not re-clamp a value already stored.
                if (value < numberMinValue) { numberValue = numberMinValue; }
                else if (numberMaxValue < value) { numberValue = numberMaxValue; }
                else { numberValue = value; }
            }
        }

        /// <summary>
        /// 許容される最小値
        /// </summary>
        public uint MinValue
        {
            get { return numberMinValue; }
            set
            {
                // A requested minimum above the current maximum is set equal to the maximum, so
                // MinValue never passes MaxValue; e.g. with max 50, a request of 70 makes the
                // minimum 50.
                if (numberMaxValue < value) { numberMinValue = numberMaxValue; }
                else { numberMinValue = value; }
            }
        }

        /// <summary>
        /// 許容される最大値
        /// </summary>
        public uint MaxValue
        {
            get { return numberMaxValue; }
            set
            {
                // Mirror of the MinValue rule: a maximum below the current minimum is raised to
                // it; e.g. with min 10, a request of 5 makes the maximum 10.
                if (value < numberMinValue) { numberMaxValue = numberMinValue; }
                else { numberMaxValue = value; }
            }
        }

        /// <summary>
        /// 符号付き値のオフセット（入力値にオフセットではなく）
        /// </summary> 
        public int Offset
        {
            get { return numberOffset; }
            set { numberOffset = value; }
        }

        /// <summary>
        /// 表示する番号のフォーマット
        /// </summary>
        public InputNumberFormat Format
        {
            get { return format; }
            set
            {
                format = value;
                UpdateFormat();
            }
        }

        /// <summary>
        /// フォーマットが0の場合の小数点表示（この属性の値が0でフォーマットが1の場合、小数点は表示されません）
        /// </summary>
        public byte NumOfDecimals
        {
            get { return numOfDecimals; }
            set
            {
                // Values above 7 throw InvalidOperationException rather than being clamped.
                if (MaxNumOfDecimals < value) { throw new System.InvalidOperationException(); }
                numOfDecimals = value;
                // The format string depends on both Format and NumOfDecimals; the Format setter
                // rebuilds it as well.
                UpdateFormat();
            }
        }

        /// <summary>
        /// 整数に対してスケーリング値を乗算した実数表記値を設定・取得
        /// </summary>
        public double ScaledValue
        {
            // Value + Offset is a uint plus an int, which C# evaluates as a long, so a negative
            // Offset can take the sum below zero without wrapping. For example, Value 100, Offset
            // -20 and Scale 0.5 give 80 × 0.5 = 40.
            get { return ((double)(Value + Offset) * Scale); }
            // Inverts the getter: 40 with Scale 0.5 and Offset -20 gives 80 + 20 = 100. A zero
            // Scale leaves Value unchanged instead of dividing by zero, and the result passes
            // through the Value setter, so it is clamped to the range.
            set { if (Scale != 0.0f) { Value = (uint)((value / Scale) - Offset); } }
        }

        /// <summary>
        /// ScaledValueからstring取得（formatスタティックフィールドの設定にしたがう）
        /// </summary>
        public string ScaledValueString
        {
            // Formats the scaled value with the current ScaledValueFormatString and the current
            // culture, e.g. 40 with "{0:0.00}" gives "40.00".
            get { return string.Format(ScaledValueFormatString, ScaledValue); }
        }

        /// <summary>
        /// 水平及び垂直方向の位置合わせ
        /// </summary>
        public Justification Justification
        {
            get { return justification; }
        }

        /// <summary>
        /// オプション2
        /// </summary>
        public InputNumberOptions2 Options2
        {
            get;
            set;
        } = default(InputNumberOptions2);

        /// <summary>
        /// バイナリサイズ
        /// </summary>
        public override int BinarySize
        {
            // The fixed area plus the macro list's own size; only the macros vary in length.
            get { return BinarySizeOfFixedArea + MacroList.BinarySize; }
        }

        /// <summary>
        /// バイナリデータに追加
        /// </summary>
        /// <param name="binaryData"></param>
        public override void AppendBinaryData(List<byte> binaryData)
        {
            base.AppendBinaryData(binaryData);
            // Offsets: width 3-4, height 5-6, background 7, font attributes 8-9, options 10,
            // variable reference 11-12, value 13-16, minimum 17-20, maximum 21-24, offset 25-28,
            // scale 29-32, decimals 33, format 34, justification 35, options2 36, macro count 37.
            // The macros start at 38.
            VTObjectPool.AppendBinaryData(binaryData, Width, 2);
            VTObjectPool.AppendBinaryData(binaryData, Height, 2);
            VTObjectPool.AppendBinaryData(binaryData, BackgroundColour, 1);
            VTObjectPool.AppendBinaryData(binaryData, FontAttributes, 2);
            VTObjectPool.AppendBinaryData(binaryData, (byte)Options, 1);
            VTObjectPool.AppendBinaryData(binaryData, VariableReference, 2);
            VTObjectPool.AppendBinaryData(binaryData, Value, 4);
            VTObjectPool.AppendBinaryData(binaryData, MinValue, 4);
            VTObjectPool.AppendBinaryData(binaryData, MaxValue, 4);
            VTObjectPool.AppendBinaryData(binaryData, Offset, 4);
            // Scale uses the float overload and fills the four bytes at 29, which DeserializeFrom
            // reads with GetFloatFrom.
            VTObjectPool.AppendBinaryData(binaryData, Scale);
            VTObjectPool.AppendBinaryData(binaryData, NumOfDecimals, 1);
            VTObjectPool.AppendBinaryData(binaryData, (byte)Format, 1);
            VTObjectPool.AppendBinaryData(binaryData, Justification.Value, 1);
            VTObjectPool.AppendBinaryData(binaryData, (byte)Options2, 1);
            VTObjectPool.AppendBinaryData(binaryData, NumberOfMacrosToFollow, 1);
            MacroList.AppendBinaryData(binaryData);
        }

        /// <summary>
        /// スケーリングフォーマット文字列を更新
        /// </summary>
        private void UpdateFormat()
        {
            var str = "{0";
            if (Format == InputNumberFormat.UseFixedFormatDecimalDisplay)
            {
                // Fixed decimal format: a 0 digit placeholder plus one 0 per decimal, so 2
                // decimals give "{0:0.00}" and 0 decimals give "{0:0}".
                str += ":0";
                // make decimal format
                if (0 < NumOfDecimals) { str += "."; }
                for (int i = 0; i < NumOfDecimals; i++) { str += "0"; }
                // end of scale format
                str += "}";
            }
            else if (Format == InputNumberFormat.UseExponentialFormat)
            {
                // ex {0:G4} - mantissa format = G(general)
                str += String.Format(":G{0}}}", NumOfDecimals);
            }

            // Stored for ScaledValueString. For example, the exponential format with 4 decimals
            // yields "{0:G4}", because the escaped "}}" in the builder call emits one closing
            // brace.
            ScaledValueFormatString = str;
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
            if (binaryData.Length - startIndex < BinarySizeOfFixedArea) { throw new ArgumentOutOfRangeException(); }

            // The macro count sits in the last byte of the fixed area, so the size check above
            // guarantees it can be read; e.g. 2 macros give 38 + 2 × MacroReference.BinarySize.
            int numberOfMacros = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];
            return (BinarySizeOfFixedArea + (numberOfMacros * MacroReference.BinarySize));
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

            // Data that holds the fixed area but not all the declared macros yields an error
            // object. Shorter data throws in GetBinarySizeFrom.
            if (GetBinarySizeFrom(binaryData, startIndex) <= (binaryData.Length - startIndex))
            {
                if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (byte)VTObjectType.InputNumber) { throw new ArgumentException(); }

                var obj = new InputNumber();
                obj.Width = VTObjectPool.GetUshortFrom(binaryData, startIndex + 3, 2);
                obj.Height = VTObjectPool.GetUshortFrom(binaryData, startIndex + 5, 2);
                obj.BackgroundColour = binaryData[startIndex + 7];
                // Read with range 0..0xFFFE and default 0xFFFE, the same bound the setter enforces
                // by refusing 0xFFFF.
                obj.FontAttributes = VTObjectPool.GetUshortFrom(binaryData, startIndex + 8, 2, ushort.MinValue, (ushort.MaxValue - 1), (ushort.MaxValue - 1), obj, "InputNumber.FontAttributes", validationResultList);
                obj.Options = (InputNumberOptions)VTObjectPool.GetByteFrom(binaryData, startIndex + 10, MinOptions, MaxOptions, DefaultOptions, obj, "InputNumber.Options", validationResultList);
                obj.VariableReference = VTObjectPool.GetUshortFrom(binaryData, startIndex + 11, 2);
                // Value is assigned while MinValue and MaxValue still hold 0 and uint.MaxValue. It
                // is therefore stored as read and not clamped to the range decoded next.
                obj.Value = VTObjectPool.GetUintFrom(binaryData, startIndex + 13, 4);
                // The minimum is set before the maximum. If the data holds minimum 50 and maximum
                // 10, MinValue becomes 50, and the MaxValue setter then raises the maximum to 50.
                obj.MinValue = VTObjectPool.GetUintFrom(binaryData, startIndex + 17, 4);
                obj.MaxValue = VTObjectPool.GetUintFrom(binaryData, startIndex + 21, 4);
                obj.Offset = VTObjectPool.GetIntFrom(binaryData, startIndex + 25, 4);
                obj.Scale = VTObjectPool.GetFloatFrom(binaryData, startIndex + 29, 4);
                // Read with the same 0–7 range the setter enforces. NumOfDecimals is set before
                // Format and each setter calls UpdateFormat, so the second call builds the string
                // from both final values.
                obj.NumOfDecimals = VTObjectPool.GetByteFrom(binaryData, startIndex + 33, MinNumOfDecimals, MaxNumOfDecimals, DefaultNumOfDecimals, obj, "InputNumber.NumOfDecimals", validationResultList);
                obj.Format = (InputNumberFormat)VTObjectPool.GetByteFrom(binaryData, startIndex + 34, MinFormat, MaxFormat, DefaultFormat, obj, "InputNumber.Format", validationResultList);
                obj.Justification.Value = VTObjectPool.GetByteFrom(binaryData, startIndex + 35, MinJustification, MaxJustification, DefaultJustification, obj, "InputNumber.Justification", validationResultList);
                obj.Options2 = (InputNumberOptions2)VTObjectPool.GetByteFrom(binaryData, startIndex + 36, MinOptions2, MaxOptions2, DefaultOptions2, obj, "InputNumber.Options2", validationResultList);
                int numberOfMacros = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];

                // The macros start right after the 38-byte fixed area.
                obj.OverwriteWith(binaryData, startIndex, numberOfMacros, BinarySizeOfFixedArea, validationResultList);
                return obj;
            }
            else
            {
                // The error object covers every remaining byte from startIndex.
                return new VTErrorObject(binaryData.Length - startIndex, VTErrorObjectErrorType.ObjectSizeError, ObjectTypeName, startIndex, validationResultList);
            }
        }
    }
}
