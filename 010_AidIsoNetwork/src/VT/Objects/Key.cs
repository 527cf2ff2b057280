/*
 * Models the Key VT object: a background colour and a key code, followed by placed object links
 * and macro references. The fixed area is 7 bytes, with the two list counts at offsets 5 and 6.
 * GetBinarySizeFrom multiplies those counts by the entry sizes of PlacedObjectLink and
 * MacroReference to get the full size. DeserializeFrom checks that size against the remaining
 * data, then reads the fields and passes the base the offsets of both lists.
 */
using System;
using System.Collections.Generic;

namespace Aid.IsoNetwork.VT.Objects
{
    /// <summary>
    /// VTオブジェクト - Key
    /// キーオブジェクトは、このオブジェクトに指定された背景色で塗りつぶされ、幅と高さの属性で指定されたサイズの長方形のボックスを表示します。バックグラウンドでのカラーセレクションのボタン押下のために透過的なフラグが存在しません。キーオブジェクトは、VTによって外部データストレージを使用してOEMは、主配布メモリの容量を増やすことができます。
    /// </summary>
    public class Key : VTObjectWithPlacedObjectLinks
    {
        public const string ObjectTypeName = "Key";
        /// <summary>
        /// バイナリサイズ - 固定領域
        /// </summary>
        public const int BinarySizeOfFixedArea = 7;

        /// <summary>
        /// キーコードの最小値
        /// </summary>
        public const byte MinKeyCode = 1;
        /// <summary>
        /// キーコードの最大値
        /// </summary>
        public const byte MaxKeyCode = 255;
        /// <summary>
        /// キーコードのデフォルト値
        /// </summary>
        public const byte DefaultKeyCode = 255;

        /// <summary>
        /// データ位置 - Number of Objects to follow
        /// </summary>
        public const int DataPositionOfNumberOfObjectsToFollow = 5;
        /// <summary>
        /// データ位置 - Number of Macros to follow
        /// </summary>
        public const int DataPositionOfNumberOfMacrosToFollow = 6;

        /// <summary>
        /// Starts at 255, which is the deserializer's default and the top of the accepted range.
        /// </summary>
        private byte keyCode = DefaultKeyCode;

        public Key() : base(VTObjectType.Key)
        {
        }

        /// <summary>
        /// VTオブジェクトが属する背景色
        /// </summary>
        public byte BackgroundColour
        {
            get;
            set;
        }

        /// <summary>
        /// 選択するときに作業セットに送信されるキーコード
        /// </summary>
        public byte KeyCode
        {
            get { return keyCode; }
            set
            {
                // Only 0 is refused, since a byte cannot exceed MaxKeyCode 255; 0 throws rather
                // than being clamped.
                if (value < MinKeyCode) { throw new ArgumentOutOfRangeException(); }
                keyCode = value;
            }
        }

        public override int BinarySize
        {
            // Uses the sizes the object and macro lists report, not counts read from data.
            get { return BinarySizeOfFixedArea + ObjectList.BinarySize + MacroList.BinarySize; }
        }

        public override void AppendBinaryData(List<byte> binaryData)
        {
            base.AppendBinaryData(binaryData);
            // Offsets 3 to 6 hold the background colour, key code, object count and macro count.
            // The placed links start at 7.
            VTObjectPool.AppendBinaryData(binaryData, BackgroundColour, 1);
            VTObjectPool.AppendBinaryData(binaryData, KeyCode, 1);
            VTObjectPool.AppendBinaryData(binaryData, NumberOfObjectsToFollow, 1);
            VTObjectPool.AppendBinaryData(binaryData, NumberOfMacrosToFollow, 1);
            ObjectList.AppendBinaryData(binaryData);
            MacroList.AppendBinaryData(binaryData);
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
            if (binaryData.Length - startIndex < BinarySizeOfFixedArea) { throw new ArgumentOutOfRangeException(); }

            // For example, 2 objects and 1 macro give 7 + 2 × PlacedObjectLink.BinarySize +
            // MacroReference.BinarySize.
            int numberOfObjects = binaryData[startIndex + DataPositionOfNumberOfObjectsToFollow];
            int numberOfMacros = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];
            return (BinarySizeOfFixedArea + (numberOfObjects * PlacedObjectLink.BinarySize) + (numberOfMacros * MacroReference.BinarySize));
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
                if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (byte)VTObjectType.Key) { throw new ArgumentException(); }

                var obj = new Key();
                obj.BackgroundColour = binaryData[startIndex + 3];
                // Read with range 1–255 and default 255, the same bounds KeyCode enforces, along
                // with the validation list.
                obj.KeyCode = VTObjectPool.GetByteFrom(binaryData, startIndex + 4, MinKeyCode, MaxKeyCode, DefaultKeyCode, obj, "Key.KeyCode", validationResultList);
                int numberOfObjects = binaryData[startIndex + DataPositionOfNumberOfObjectsToFollow];
                int numberOfMacros = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];

                // The links start at offset 7 and the macros just after them, at 7 + objects ×
                // PlacedObjectLink.BinarySize.
                obj.OverwriteWith(binaryData, startIndex, numberOfObjects, BinarySizeOfFixedArea, numberOfMacros, BinarySizeOfFixedArea + (numberOfObjects * PlacedObjectLink.BinarySize), validationResultList);
                return obj;
            }
            else
            {
                // A declared size larger than the remaining bytes yields an error object for those
                // bytes. Fewer than 7 remaining bytes throws earlier.
                return new VTErrorObject(binaryData.Length - startIndex, VTErrorObjectErrorType.ObjectSizeError, ObjectTypeName, startIndex, validationResultList);
            }
        }
    }
}
