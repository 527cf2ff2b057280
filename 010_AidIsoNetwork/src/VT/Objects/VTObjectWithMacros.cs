/*
 * Adds a macro reference list to the VT object base for object types whose binary form carries
 * macros. NumberOfMacrosToFollow is taken from the list's current count and cast to one byte. The
 * OverwriteWith overload first restores the common header through VTObject and then fills the
 * macro list from the given offset. Derived classes call it with the macro count and offset that
 * they read from their fixed area.
 */
using System;
using System.Collections.Generic;

namespace Aid.IsoNetwork.VT.Objects
{
	/// <summary>
	/// マクロリストを開始位置に持つオブジェクト．
	/// </summary>
	public abstract class VTObjectWithMacros : VTObject, IMacroContainer
	{
        /// <summary>
        /// マクロの数
        /// </summary>
        public byte NumberOfMacrosToFollow
        {
            // The count is cast to a byte to match its one-byte field in the binary form.
            get { return (byte)this.MacroList.Contents.Count; }
        }

        /// <summary>
        /// マクロリスト
        /// </summary>
        public MacroReferenceList MacroList
        {
            get;
            private set;
        } = new MacroReferenceList();

        /// <summary>
        /// コンストラクタ．
        /// </summary>
        /// <param name="objectType">特定のオブジェクトが初期化されたときに与えられるオブジェクトタイプ．</param>
        protected VTObjectWithMacros(VTObjectType objectType) :
			base(objectType)
		{
		}

        /// <summary>
        /// バイナリデータのシリアライズされた要素を実際のオブジェクトとして復元するときに使用する内部メソッド．
        /// </summary>
        /// <param name="binaryData">シリアライズされた要素．</param>
        /// <param name="startIndex">binaryData におけるシリアライズされた要素の開始位置．</param>
        /// <param name="numberOfMacrosToFollow">オブジェクト内に保存されているマクロの数</param>
        /// <param name="offsetOfMacros">startIndex から起算したマクロのデータの開始位置．</param>
        /// <param name="validationResultList">オブジェクトの復元中に検出した問題の挿入先．</param>
        protected void OverwriteWith(byte[] binaryData, int startIndex, int numberOfMacrosToFollow, int offsetOfMacros, List<ValidationResult> validationResultList)
        {
            if (binaryData == null)
            {
                throw new ArgumentNullException();
            }
            // startIndex から共通ヘッダ(VTOject 共通部分)を解析する
            this.OverwriteWith(binaryData, startIndex, validationResultList);
            // マクロのデータを取得する
            if (0 < numberOfMacrosToFollow)
            {
                // The macro list is read only when the count is positive. An object with no macros
                // therefore reads no bytes at that offset, even when the offset lies at the end of
                // the data.
                MacroReferenceList.OverwriteWith(binaryData, startIndex + offsetOfMacros, numberOfMacrosToFollow, this.MacroList, validationResultList);
            }
        }
    }
}
