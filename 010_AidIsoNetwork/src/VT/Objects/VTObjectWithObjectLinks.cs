/*
 * Extends the macro-carrying VT object with an ObjectLinkList, so subclasses get one object list
 * and one macro list. Its OverwriteWith overload runs the macro layer first, which also restores
 * the common header, and then reads the object links from their own offset.
 * NumberOfObjectsToFollow reports the list's current count as a byte for serialization.
 */
using System;
using System.Collections.Generic;

namespace Aid.IsoNetwork.VT.Objects
{
	/// <summary>
	/// オブジェクトリンクリストを開始位置に持つオブジェクト．マクロも持つ．
	/// </summary>
	public abstract class VTObjectWithObjectLinks : VTObjectWithMacros, IObjectLinkContainer
	{
        /// <summary>
        /// オブジェクトリストの中にあるオブジェクトの数
        /// </summary>
        public byte NumberOfObjectsToFollow
        {
            get { return (byte)this.ObjectLinkList.Contents.Count; }
        }

        /// <summary>
        /// オブジェクトリスト
        /// </summary>
        public ObjectLinkList ObjectLinkList
        {
            get;
            private set;
        } = new ObjectLinkList();

        /// <summary>
        /// コンストラクタ．
        /// </summary>
        /// <param name="objectType">初期化されたオブジェクトに与えられるオブジェクトタイプ．</param>
        protected VTObjectWithObjectLinks(VTObjectType objectType) :
			base(objectType)
		{
		}

		/// <summary>
		/// バイナリデータのシリアライズされた要素を実際のオブジェクトとして復元するときに使用する内部メソッド．
		/// </summary>
		/// <param name="binaryData">シリアライズされた要素．</param>
		/// <param name="startIndex">binaryData におけるシリアライズされた要素の開始位置．</param>
		/// <param name="numberOfObjectsToFollow">オブジェクト内に保存されているオブジェクトの数</param>
		/// <param name="offsetOfObjects">startIndex から起算したオブジェクトリストのデータの開始位置．</param>
		/// <param name="numberOfMacrosToFollow">オブジェクト内に保存されているマクロの数</param>
		/// <param name="offsetOfMacros">startIndex から起算したマクロリストのデータの開始位置．</param>
		/// <param name="validationResultList">オブジェクトの復元中に検出した問題の挿入先．</param>
		protected void OverwriteWith(byte[] binaryData, int startIndex, int numberOfObjectsToFollow, int offsetOfObjects, int numberOfMacrosToFollow, int offsetOfMacros, List<ValidationResult> validationResultList)
		{
			if (binaryData == null)
			{
				throw new ArgumentNullException();
			}
			// Header and macros come first, so the type byte is checked before any object links
			// are read.
			this.OverwriteWith(binaryData, startIndex, numberOfMacrosToFollow, offsetOfMacros, validationResultList);

			if (0 < numberOfObjectsToFollow)
			{
				// The container itself is passed along with the list. Links are read only when the
				// count is positive.
				ObjectLinkList.OverwriteWith(binaryData, startIndex + offsetOfObjects, numberOfObjectsToFollow, this.ObjectLinkList, this, validationResultList);
			}

			return;
		}
	}
}
