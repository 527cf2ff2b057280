/*
 * Models the InputString VT object, whose binary form has a variable-length text value in the
 * middle: a 17-byte core, the encoded string, an enabled flag, a macro count and the macro
 * references. The length field is one byte, so AppendBinaryData writes at most 255 encoded bytes
 * of Value, and BinarySize applies the same cap so the two agree. GetBinarySizeFrom must read the
 * string length first to find where the macro count lies. DeserializeFrom uses that length to
 * place the enabled flag, the macro count and the macros. Value and Length are measured with
 * VTObjectPool.Encoding, so byte counts, not character counts, govern every size.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Aid.IsoNetwork.VT.Objects
{
    /// <summary>
    /// VTオブジェクト - InputString
    /// フォント属性オブジェクトによって定義されているフォントに表示されるよう指定された背景色の上に文字列の値が表示されます。入力文字列オブジェクトの幅と高さの属性によって定義されている周囲のボックスは、背景色属性値の色で塗りつぶされます。0xFFFFのフォント属性ビットの組み合わせによって「フォント属性が無効となりアジャストを指定」をすると、フォント、スタイル、フォント色とサイズの属性を含むすべてのフォント属性アジャストが無効になります。透過的な属性ビットが設定されていると、入力文字列オブジェクトの背景色は透明になり、その下の既存のピクセルが見えるようになります。
    /// </summary>
    public class InputString : VTObjectWithMacros
    {
        public const string ObjectTypeName = "InputString";

        /// <summary>
        /// バイナリサイズ - 固定領域
        /// </summary>
        public const int BinarySizeOfFixedArea = 19;

        /// <summary>
        /// オプションの最小値
        /// </summary>
        public const byte MinOptions = 0;
        /// <summary>
        /// オプションの最大値
        /// </summary>
        public const byte MaxOptions = 7;
        /// <summary>
        /// オプションのデフォルト値
        /// </summary>
        public const byte DefaultOptions = 0;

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
        /// バイナリサイズ - コア固定領域
        /// </summary>
        public const int BinarySizeOfCoreFixedArea = 17;

        /// <summary>
        /// データ位置 - Length Of Value
        /// </summary>
        public const int DataPositionOfLengthOfValue = 16;

        /// <summary>
        /// Backing store for Value. The setter is its only writer and keeps it within 65535 encoded
        /// bytes.
        /// </summary>
        private string stringValue;
        /// <summary>
        /// Starts at 0xFFFE, the largest value the FontAttributes setter accepts.
        /// </summary>
        private ushort fontAttributes = ushort.MaxValue - 1;
        private Justification justification = new Justification();

        /// <summary>
        /// Created once. DeserializeFrom and AppendBinaryData both use this instance's Value for
        /// the justification byte at offset 15.
        /// </summary>
        public Justification Justification { get; } = new Justification();

        public InputString() : base(VTObjectType.InputString)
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
        /// 背景色
        /// </summary>
        public byte BackgroundColour
        {
            get;
            set;
        }

        /// <summary>
        /// 424の規格と互換性を保つためフォント属性または0xFFFEやリファレンス属性としての0xFFFFの定義。フォント属性または0xFFFEやリファレンス属性としての0xFFFFの定義
        /// </summary>
        public ushort FontAttributes
        {
            get { return fontAttributes; }
            set
            {
                // 0xFFFF throws, which matches the 0..0xFFFE range the deserializer uses for this
                // field.
                if (value == ushort.MaxValue) { throw new ArgumentOutOfRangeException(); }
                fontAttributes = value;
            }
        }

        /// <summary>
        /// 入力属性オブジェクトへの参照
        /// </summary> 
        public ushort InputAttributes
        {
            get;
            set;
        }

        /// <summary>
        /// オプション
        /// </summary> 
        public InputStringOptions Options
        {
            get;
            set;
        }

        /// <summary>
        /// 入力文字列オブジェクトに表示される文字列値を表す文字列変数オブジェクトへの参照
        /// </summary>
        public ushort VariableReference
        {
            get;
            set;
        }

        /// <summary>
        /// 文字列長
        /// </summary>
        public ushort Length
        {
            // A byte count under VTObjectPool.Encoding, not a character count. The Value setter
            // keeps it at or below 65535, so the ushort cast cannot wrap.
            get { return (ushort)VTObjectPool.Encoding.GetByteCount(Value); }
        }

        /// <summary>
        /// 文字列値（この属性で定義される文字列はNULL文字で終了している必要はなく、直ちにマクロに続きます。文字列の長さは属性の長さによって確定します。）
        /// </summary>
        public string Value
        {
            get { return stringValue; }
            set
            {
                var str = value;
                // Drops characters from the front, one per pass, until the encoded size fits in
                // 65535 bytes, so the end of the string is kept. With a one-byte-per-character
                // encoding, a 65537-character string loses its first two characters.
                while (ushort.MaxValue < VTObjectPool.Encoding.GetByteCount(str)) { str = str.Substring(1, str.Length - 1); }
                stringValue = str;
            }
        }

        /// <summary>
        /// 文字列値を有効にするか（特定の用途では、入力データを受け入れない手形の指標が必要な場合があります。有効フラグは0でオペレーターを拒否するか、1でオペレーターの編集を可能にする）
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// バイナリサイズ
        /// </summary>
        public override int BinarySize
        {
            // Caps the value at 255 bytes, as AppendBinaryData does. A value that encodes to 300
            // bytes counts as 19 + 255 + MacroList.BinarySize.
            get { return (BinarySizeOfFixedArea + Math.Min((int)Length, byte.MaxValue) + MacroList.BinarySize); }
        }

        /// <summary>
        /// バイナリデータに追加
        /// </summary>
        /// <param name="binaryData"></param>
        public override void AppendBinaryData(List<byte> binaryData)
        {
            base.AppendBinaryData(binaryData);
            // Offsets: width 3-4, height 5-6, background 7, font attributes 8-9, input attributes
            // 10-11, options 12, variable reference 13-14, justification 15, length 16, string
            // from 17, then the enabled byte and the macro count.
            VTObjectPool.AppendBinaryData(binaryData, Width, 2);
            VTObjectPool.AppendBinaryData(binaryData, Height, 2);
            VTObjectPool.AppendBinaryData(binaryData, BackgroundColour, 1);
            VTObjectPool.AppendBinaryData(binaryData, FontAttributes, 2);
            VTObjectPool.AppendBinaryData(binaryData, InputAttributes, 2);
            VTObjectPool.AppendBinaryData(binaryData, (byte)Options, 1);
            VTObjectPool.AppendBinaryData(binaryData, VariableReference, 2);
            VTObjectPool.AppendBinaryData(binaryData, Justification.Value, 1);
            // The length is written as one byte, while Value can encode to up to 65535 bytes; only
            // the first 255 encoded bytes are written, so the length and the content stay consistent.
            var buffer = VTObjectPool.Encoding.GetBytes(Value);
            byte writtenLength = (byte)Math.Min(buffer.Length, byte.MaxValue);
            VTObjectPool.AppendBinaryData(binaryData, writtenLength, 1);
            VTObjectPool.AppendBinaryData(binaryData, buffer, 0, writtenLength);// Length
            // The enabled byte and the macro count follow the string directly, at 17 + length and
            // 18 + length, which is where DeserializeFrom expects them.
            VTObjectPool.AppendBinaryData(binaryData, Enabled);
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
            if (binaryData.Length - startIndex < BinarySizeOfFixedArea) { throw new ArgumentOutOfRangeException(); }

            // The macro count's position depends on the string length. With length 10 it sits at
            // startIndex + 28, so the next check confirms that byte exists before it is read.
            int lengthOfValue = binaryData[startIndex + DataPositionOfLengthOfValue];
            if (binaryData.Length <= (startIndex + BinarySizeOfCoreFixedArea + lengthOfValue + 1)) { throw new ArgumentOutOfRangeException(); }
            int numberOfMacros = binaryData[startIndex + BinarySizeOfCoreFixedArea + lengthOfValue + 1];
            // For example, length 10 and 2 macros give 19 + 10 + 2 × MacroReference.BinarySize.
            return (BinarySizeOfFixedArea + lengthOfValue + (numberOfMacros * MacroReference.BinarySize));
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

            // Reaching here means the length and macro count bytes were in range. A tail too short
            // for the declared macros becomes an error object.
            if (GetBinarySizeFrom(binaryData, startIndex) <= (binaryData.Length - startIndex))
            {
                if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (byte)VTObjectType.InputString) { throw new ArgumentException(); }

                var obj = new InputString();
                obj.Width = VTObjectPool.GetUshortFrom(binaryData, startIndex + 3, 2);
                obj.Height = VTObjectPool.GetUshortFrom(binaryData, startIndex + 5, 2);
                obj.BackgroundColour = binaryData[startIndex + 7];
                obj.FontAttributes = VTObjectPool.GetUshortFrom(binaryData, startIndex + 8, 2, ushort.MinValue, (ushort.MaxValue - 1), (ushort.MaxValue - 1), obj, "InputString.FontAttributes", validationResultList);
                obj.InputAttributes = VTObjectPool.GetUshortFrom(binaryData, startIndex + 10, 2);
                obj.Options = (InputStringOptions)VTObjectPool.GetByteFrom(binaryData, startIndex + 12, MinOptions, MaxOptions, DefaultOptions, obj, "InputString.Options", validationResultList);
                obj.VariableReference = VTObjectPool.GetUshortFrom(binaryData, startIndex + 13, 2);
                // The justification is written into the existing instance held by the read-only
                // property.
                obj.Justification.Value = VTObjectPool.GetByteFrom(binaryData, startIndex + 15, MinJustification, MaxJustification, DefaultJustification, obj, "InputString.Justification", validationResultList);
                byte valueLength = binaryData[startIndex + DataPositionOfLengthOfValue];
                // Decodes exactly valueLength bytes. That is at most 255, so the Value setter's
                // 65535-byte trim never applies here.
                obj.Value = VTObjectPool.Encoding.GetString(binaryData, startIndex + BinarySizeOfCoreFixedArea, valueLength);
                // GetBoolFrom reads the enabled flag with false as its default and also receives
                // the validation list.
                obj.Enabled = VTObjectPool.GetBoolFrom(binaryData, startIndex + BinarySizeOfCoreFixedArea + valueLength, false, obj, "InputString.Enabled", validationResultList);
                int numberOfMacros = binaryData[startIndex + BinarySizeOfCoreFixedArea + valueLength + 1];

                // The macros start at 19 + valueLength, just after the macro count byte.
                obj.OverwriteWith(binaryData, startIndex, numberOfMacros, BinarySizeOfFixedArea + valueLength, validationResultList);
                return obj;
            }
            else
            {
                return new VTErrorObject(binaryData.Length - startIndex, VTErrorObjectErrorType.ObjectSizeError, ObjectTypeName, startIndex, validationResultList);
            }
        }
    }
}
