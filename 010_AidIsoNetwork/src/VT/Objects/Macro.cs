/*
 * Models the Macro VT object, which holds a raw command byte sequence preceded by a two-byte
 * length. BinarySize and AppendBinaryData derive the length from Command's current count.
 * DeserializeFrom fills Command from the count it reads, after GetBinarySizeFrom confirms that all
 * the bytes are present.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Aid.IsoNetwork.VT.Objects
{
    /// <summary>
    /// VTオブジェクト - Macro
    /// フォーマットされたマクロの列を持っています。呼び出されたとき、この列はデータストリームに挿入されます。マクロは、ターゲットに送信された際にのみ有効なシーケンスを許容します。マクロは自身のオブジェクトを持たず、他のオブジェクトメモリー領域への読み取り又は書き込み処理をできません。マクロはオブジェクトリストよりオブジェクトオブジェクトとマクロオブジェクトへの参照でリンクされる必要があります。マクロは他のマクロ又はコンテンションを呼び出すことができません。マクロからの参照はありません。マクロの最大長は65535バイトです。
    /// </summary>
    public class Macro : VTObject
    {
        public const string ObjectTypeName = "Macro";

        /// <summary>
        /// バイナリサイズ - 固定領域
        /// </summary>
        public const int BinarySizeOfFixedArea = 5;

        /// <summary>
        /// Created once and never replaced. DeserializeFrom clears it before copying the command
        /// bytes in.
        /// </summary>
        public List<byte> Command { get; } = new List<byte>();

        public Macro() : base(VTObjectType.Macro)
        {
        }

        /// <summary>
        /// Commandの書くだデータ
        /// </summary>
        public ushort NumOfBytes
        {
            // The count is taken from Command on every call.
            get { return (ushort)Command.Count; }
        }

        /// <summary>
        /// バイナリサイズ
        /// </summary>
        public override int BinarySize
        {
            // For example, 4 command bytes give 5 + 4 = 9.
            get { return (BinarySizeOfFixedArea + NumOfBytes); }
        }

        /// <summary>
        /// バイナリデータに追加
        /// </summary>
        /// <param name="binaryData"></param>
        public override void AppendBinaryData(List<byte> binaryData)
        {
            base.AppendBinaryData(binaryData);
            // The 2-byte count at offset 3 is followed by the command bytes.
            VTObjectPool.AppendBinaryData(binaryData, NumOfBytes, 2);
            // Writes the first NumOfBytes bytes of an array copy of Command, matching the count
            // written just before.
            VTObjectPool.AppendBinaryData(binaryData, Command.ToArray(), 0, NumOfBytes);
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

            // The 2-byte count at offset 3 gives the command length, so a count of 4 means 9 bytes
            // in all and a count of 0 gives 5.
            ushort numberOfBytesToFollow = VTObjectPool.GetUshortFrom(binaryData, startIndex + 3, 2);
            return (BinarySizeOfFixedArea + numberOfBytesToFollow);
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
                // The type byte must be Macro; otherwise ArgumentException is thrown.
                if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (byte)VTObjectType.Macro) { throw new ArgumentException(); }

                var obj = new Macro();
                ushort numberOfBytesToFollow = VTObjectPool.GetUshortFrom(binaryData, startIndex + 3, 2);
                obj.Command.Clear();
                // Copies the command bytes one at a time from offset 5 onward. The size check
                // above guarantees they all lie inside the array.
                for (int i = 0; i < numberOfBytesToFollow; i++)
                {
                    obj.Command.Add(binaryData[startIndex + BinarySizeOfFixedArea + i]);
                }
                // No list counts or offsets are passed, since this object has no object or macro
                // lists.
                obj.OverwriteWith(binaryData, startIndex, validationResultList);
                return obj;
            }
            else
            {
                return new VTErrorObject(binaryData.Length - startIndex, VTErrorObjectErrorType.ObjectSizeError, ObjectTypeName, startIndex, validationResultList);
            }
        }
    }
}
