/*
 * Describes an elliptical output shape and converts it to and from bytes: a 15-byte fixed area
 * followed by macro references. EllipseType takes one of four values (0–3). The line and fill
 * attributes are object IDs, and the line reference refuses the null ID through its setter. Both
 * angles are limited to 0–180 by their setters, and DeserializeFrom assigns through those setters
 * too. AppendBinaryData and DeserializeFrom share one byte layout, and GetBinarySizeFrom reads the
 * macro count at offset 14 to confirm the whole record is present before anything is parsed.
 */
using System;
using System.Collections.Generic;

namespace Aid.IsoNetwork.VT.Objects
{
    /// <summary>
    /// 円・弧・扇形を定義する出力プリミティブオブジェクト
    /// </summary>
    public class OutputEllipse : VTObjectWithMacros
    {
        /// <summary>
        /// オブジェクトタイプ名称
        /// </summary>
        public const string ObjectTypeName = "Ellipse";

        /// <summary>
        /// 固定部分のバイナリサイズ
        /// </summary>
        public const int BinarySizeOfFixedArea = 15;

        /// <summary>
        /// 楕円のタイプの最小値
        /// </summary>
        public const byte MinEllipseType = 0;
        /// <summary>
        /// 楕円のタイプの最大値
        /// </summary>
        public const byte MaxEllipseType = 3;
        /// <summary>
        /// 楕円のタイプの既定値
        /// </summary>
        public const byte DefaultEllipseType = 0;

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
        public const int DataPositionOfNumberOfMacrosToFollow = 14;

        /// <summary>
        /// 線描画属性オブジェクトへの参照のデフォルト値
        /// </summary>
        private UInt16 lineAttributes = VTObjectPool.DefaultObjectID;

        /// <summary>
        /// 塗りつぶし属性オブジェクトへの参照
        /// </summary>
        public UInt16 FillAttributes { get; set; } = VTObjectPool.NullObjectID;

        /// <summary>
        /// 開始角度のフィールド
        /// </summary>
        private byte startAngle;

        /// <summary>
        /// 終了角度のフィールド
        /// </summary>
        private byte endAngle = MaxAngle;

        /// <summary>
        /// デフォルトエンストラクタ
        /// </summary>
        public OutputEllipse()
                : base(VTObjectType.OutputEllipse)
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
                // The setter never stores NullObjectID, and the backing field starts at
                // DefaultObjectID. FillAttributes, by contrast, has no such check and starts at
                // NullObjectID.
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
        /// 閉じられるのか→ 開放／閉鎖／セグメント／セクション
        /// </summary>
        public OutputEllipseType EllipseType { get; set; }

        /// <summary>
        /// 0～180°
        /// </summary>
        public byte StartAngle
        {
            get
            {
                return this.startAngle;
            }
            set
            {
                // Accepts 0 through MaxAngle (180). For example, 180 is stored, while 181 throws
                // ArgumentOutOfRangeException.
                if ((value < 0) || (MaxAngle < value))
                {
                    throw new ArgumentOutOfRangeException();
                }

                this.startAngle = value;
            }
        }

        /// <summary>
        /// 0～180°
        /// </summary>
        public byte EndAngle
        {
            get
            {
                return this.endAngle;
            }
            set
            {
                // The same 0–180 rule applies here as for StartAngle. Nothing requires EndAngle to
                // be greater than StartAngle. The field starts at 180, so a new instance spans 0
                // to 180.
                if ((value < 0) || (MaxAngle < value))
                {
                    throw new ArgumentOutOfRangeException();
                }

                this.endAngle = value;
            }
        }

        /// <summary>
        /// バイナリサイズ
        /// </summary>
        public override int BinarySize
        {
            get
            {
                // The 12 bytes written after the base part plus the 3 leading bytes make the
                // 15-byte fixed area; MacroList adds the rest.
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
            // LineAttributes comes first, at offset 3, ahead of Width (5) and Height (7).
            // DeserializeFrom reads the same order: the type at 9, the angles at 10 and 11,
            // FillAttributes at 12 and the macro count at 14.
            VTObjectPool.AppendBinaryData(binaryData, this.LineAttributes, 2);
            VTObjectPool.AppendBinaryData(binaryData, Width, 2);
            VTObjectPool.AppendBinaryData(binaryData, Height, 2);
            VTObjectPool.AppendBinaryData(binaryData, (byte)this.EllipseType, 1);
            VTObjectPool.AppendBinaryData(binaryData, StartAngle, 1);
            VTObjectPool.AppendBinaryData(binaryData, EndAngle, 1);
            VTObjectPool.AppendBinaryData(binaryData, FillAttributes, 2);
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
            // Fewer than 15 remaining bytes throws, since the count at offset 14 could not be
            // read.
            if ((binaryData.Length - startIndex) < OutputEllipse.BinarySizeOfFixedArea)
            {
                throw new ArgumentOutOfRangeException();
            }

            int numberOfMacrosToFollow = binaryData[startIndex + OutputEllipse.DataPositionOfNumberOfMacrosToFollow];

            // Example: a count byte of 2 yields 15 + 2 × MacroReference.BinarySize, whether or not
            // that many bytes follow.
            return OutputEllipse.BinarySizeOfFixedArea + (numberOfMacrosToFollow * MacroReference.BinarySize);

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

            // A buffer shorter than the fixed area throws inside GetBinarySizeFrom. A complete
            // fixed area whose macros overrun the buffer returns a VTErrorObject that spans the
            // rest of the data.
            if (OutputEllipse.GetBinarySizeFrom(binaryData, startIndex) > (binaryData.Length - startIndex))
            {
                return new VTErrorObject(binaryData.Length - startIndex, VTErrorObjectErrorType.ObjectSizeError, OutputEllipse.ObjectTypeName, startIndex, validationResultList);
            }

            // This runs after the size test, so a wrong type ID throws ArgumentException only when
            // the record length fits.
            if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (byte)VTObjectType.OutputEllipse)
            {
                throw new ArgumentException();
            }

            OutputEllipse outputEllipse = new OutputEllipse();
            // The value is assigned through the property, so the setter's null-ID check applies to
            // whatever GetUshortFrom returns. GetUshortFrom receives the MinObjectID–MaxObjectID
            // range, DefaultObjectID and a label for validationResultList.
            outputEllipse.LineAttributes = VTObjectPool.GetUshortFrom(binaryData, startIndex + 3, 2, VTObjectPool.MinObjectID, VTObjectPool.MaxObjectID, VTObjectPool.DefaultObjectID, outputEllipse, "Ellipse.LineAttributes", validationResultList);
            outputEllipse.Width = VTObjectPool.GetUshortFrom(binaryData, startIndex + 5, 2);
            outputEllipse.Height = VTObjectPool.GetUshortFrom(binaryData, startIndex + 7, 2);
            outputEllipse.EllipseType = (OutputEllipseType)VTObjectPool.GetByteFrom(binaryData, startIndex + 9, OutputEllipse.MinEllipseType, OutputEllipse.MaxEllipseType
                , OutputEllipse.DefaultEllipseType, outputEllipse, "Ellipse.EllipseType", validationResultList);
            // Both angles go through GetByteFrom with the 0–180 range. The defaults differ:
            // MinAngle for the start and MaxAngle for the end, the same as the fields' initial
            // values. The result then passes the property's own range check.
            outputEllipse.StartAngle = VTObjectPool.GetByteFrom(binaryData, startIndex + 10, OutputEllipse.MinAngle, OutputEllipse.MaxAngle
                , OutputEllipse.MinAngle, outputEllipse, "Ellipse.StartAngle", validationResultList);
            outputEllipse.EndAngle = VTObjectPool.GetByteFrom(binaryData, startIndex + 11, OutputEllipse.MinAngle, OutputEllipse.MaxAngle
                , OutputEllipse.MaxAngle, outputEllipse, "Ellipse.EndAngle", validationResultList);
            // FillAttributes is read with no range arguments, so NullObjectID from the stream is
            // kept.
            outputEllipse.FillAttributes = VTObjectPool.GetUshortFrom(binaryData, startIndex + 12, 2);

            int numberOfMacrosToFollow = binaryData[startIndex + OutputEllipse.DataPositionOfNumberOfMacrosToFollow];

            // The macro entries start right after the 15-byte fixed area, where AppendBinaryData
            // places them.
            outputEllipse.OverwriteWith(binaryData, startIndex,
                numberOfMacrosToFollow, OutputEllipse.BinarySizeOfFixedArea, validationResultList);

            return outputEllipse;
        }
    }
}
