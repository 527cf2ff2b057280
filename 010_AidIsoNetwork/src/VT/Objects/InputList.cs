/*
 * Models the InputList VT object and converts it to and from its binary form: a 13-byte fixed
 * area, then a run of object links, then a run of macro references. AppendBinaryData writes the
 * fields in the same order and at the same offsets that DeserializeFrom reads them, after the base
 * has written the bytes before offset 3. DeserializeFrom first asks GetBinarySizeFrom for the
 * total size, which comes from the one-byte counts at offsets 10 and 12. It builds the object only
 * when that many bytes remain; otherwise it returns a VTErrorObject covering the rest of the
 * array.
 */
using System;
using System.Collections.Generic;

namespace Aid.IsoNetwork.VT.Objects
{
    /// <summary>
    /// VTオブジェクト - InputList(オブジェクト数およびマクロ数の定義にたった1つの文字しか使用できないのでオブジェクトへのポインターが使用できません。すべてのリスト内のオブジェクトでこれらのフィールド内の最大数は254個です。)
    /// </summary>
    public class InputList : VTObjectWithObjectLinks
    {
        /// <summary>
        /// VTオブジェクト名
        /// </summary>
        public const string ObjectTypeName = "InputList";
        /// <summary>
        /// バイナリサイズ - 固定領域
        /// </summary>
        public const int BinarySizeOfFixedArea = 13;

        /// <summary>
        /// オプションの最小値
        /// </summary>
        public const byte MinOptions = 0;
        /// <summary>
        /// オプションの最大値
        /// </summary>
        public const byte MaxOptions = 3;
        /// <summary>
        /// オプションのデフォルト値
        /// </summary>
        public const byte DefaultOptions = 0;

        /// <summary>
        /// データ位置 - Number of Objects to follow
        /// </summary>
        public const int DataPositionOfNumberOfObjectsToFollow = 10;
        /// <summary>
        /// データ位置 - Number of Macros to follow
        /// </summary>
        public const int DataPositionOfNumberOfMacrosToFollow = 12;

        /// <summary>
        /// Fixes the object type to InputList. DeserializeFrom accepts only data whose type byte
        /// equals this enum value.
        /// </summary>
        public InputList() : base(VTObjectType.InputList)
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
        /// 現在のリスト項目の値に設定される変数の参照ID
        /// </summary>
        public ushort VariableReference
        {
            get;
            set;
        }

        /// <summary>
        /// 現在のリスト項目の値
        /// </summary>
        public ushort Value
        {
            get;
            set;
        }

        /// <summary>
        /// オプション
        /// </summary>
        public InputListOptions Options
        {
            get;
            set;
        } = default(InputListOptions);

        /// <summary>
        /// バイナリサイズ
        /// </summary>
        public override int BinarySize
        {
            // The fixed area plus whatever the link and macro lists report for themselves, so the
            // size follows the lists' current contents rather than any count read from data.
            get { return (BinarySizeOfFixedArea + ObjectLinkList.BinarySize + MacroList.BinarySize); }
        }

        /// <summary>
        /// バイナリデータを追加
        /// </summary>
        /// <param name="binaryData"></param>
        public override void AppendBinaryData(List<byte> binaryData)
        {
            base.AppendBinaryData(binaryData);
            // Offsets: width 3-4, height 5-6, variable reference 7-8, value 9, item count 10,
            // options 11, macro count 12. The links start at 13, which matches
            // BinarySizeOfFixedArea.
            VTObjectPool.AppendBinaryData(binaryData, Width, 2);
            VTObjectPool.AppendBinaryData(binaryData, Height, 2);
            VTObjectPool.AppendBinaryData(binaryData, VariableReference, 2);
            VTObjectPool.AppendBinaryData(binaryData, Value, 1);
            VTObjectPool.AppendBinaryData(binaryData, NumberOfObjectsToFollow, 1);
            VTObjectPool.AppendBinaryData(binaryData, (byte)Options, 1);
            VTObjectPool.AppendBinaryData(binaryData, NumberOfMacrosToFollow, 1);
            ObjectLinkList.AppendBinaryData(binaryData);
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
            // Both counts lie inside the fixed area, so at least 13 bytes must remain. A shorter
            // tail throws rather than yielding an error object.
            if (binaryData.Length - startIndex < BinarySizeOfFixedArea) { throw new ArgumentOutOfRangeException(); }

            // The counts are single bytes, so each is at most 255 entries. For example, 3 items
            // and 1 macro give 13 + 3 × ObjectLink.BinarySize + 1 × MacroReference.BinarySize.
            int numberOfListItems = binaryData[startIndex + DataPositionOfNumberOfObjectsToFollow];
            int numberOfMacros = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];
            return (BinarySizeOfFixedArea + (numberOfListItems * ObjectLink.BinarySize) + (numberOfMacros * MacroReference.BinarySize));
        }

        /// <summary>
        /// バイナリデータから
        /// </summary>
        /// <param name="binaryData"></param>
        /// <param name="startIndex"></param>
        /// <param name="validationResultList"></param>
        /// <returns></returns>
        public static VTObject DeserializeFrom(byte[] binaryData, int startIndex, List<ValidationResult> validationResultList)
        {
            if (binaryData == null) { throw new ArgumentNullException(); }
            if (startIndex < 0 || binaryData.Length <= startIndex) { throw new ArgumentOutOfRangeException(); }

            // GetBinarySizeFrom throws when fewer than 13 bytes remain. A tail that holds the
            // fixed area but not the declared lists goes to the error object below.
            if (GetBinarySizeFrom(binaryData, startIndex) <= (binaryData.Length - startIndex))
            {
                // A wrong type byte throws instead of producing an error object.
                if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (byte)VTObjectType.InputList) { throw new ArgumentException(); }

                var obj = new InputList();
                obj.Width = VTObjectPool.GetUshortFrom(binaryData, startIndex + 3, 2);
                obj.Height = VTObjectPool.GetUshortFrom(binaryData, startIndex + 5, 2);
                obj.VariableReference = VTObjectPool.GetUshortFrom(binaryData, startIndex + 7, 2);
                // Value is read from one byte here, matching the single byte written for it.
                obj.Value = binaryData[startIndex + 9];
                // Options is read with its 0–3 range and default, a field label and the validation
                // list.
                obj.Options = (InputListOptions)VTObjectPool.GetByteFrom(binaryData, startIndex + 11, MinOptions, MaxOptions, DefaultOptions, obj, "InputList.Options", validationResultList);
                int numberOfListItems = binaryData[startIndex + DataPositionOfNumberOfObjectsToFollow];
                int numberOfMacros = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];

                // Hands the base the link count with the offset where links begin (13), and the
                // macro count with the offset just past the links, e.g. 13 + 2 ×
                // ObjectLink.BinarySize for two items.
                obj.OverwriteWith(binaryData, startIndex, numberOfListItems, BinarySizeOfFixedArea, numberOfMacros, BinarySizeOfFixedArea + (numberOfListItems * ObjectLink.BinarySize), validationResultList);
                return obj;
            }
            else
            {
                // The error object is sized to all bytes from startIndex to the end of the array.
                return new VTErrorObject(binaryData.Length - startIndex, VTErrorObjectErrorType.ObjectSizeError, ObjectTypeName, startIndex, validationResultList);
            }
        }
    }
}
