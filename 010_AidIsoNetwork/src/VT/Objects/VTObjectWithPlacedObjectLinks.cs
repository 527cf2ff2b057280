/*
 * Extends the macro-carrying VT object with a PlacedObjectLinkList, a list whose entries are
 * PlacedObjectLink items. OverwriteWith restores the header and macros through the base layer
 * first and then reads the placed links from their offset. NumberOfObjectsToFollow gives the
 * list's current count as one byte for the count field that subclasses such as WorkingSet write.
 */
using System;
using System.Collections.Generic;

namespace Aid.IsoNetwork.VT.Objects
{
	/// <summary>
	/// オブジェクトリンクリストを開始位置に持つオブジェクト．マクロも持つ．
	/// </summary>
	public abstract class VTObjectWithPlacedObjectLinks : VTObjectWithMacros, IPlacedObjectLinkContainer
	{
        /// <summary>
        /// オブジェクトリストの中にあるオブジェクトの数
        /// </summary>
        public byte NumberOfObjectsToFollow
        {
            get { return (byte)this.ObjectList.Contents.Count; }
        }

        /// <summary>
        /// オブジェクトリスト
        /// </summary>
        public PlacedObjectLinkList ObjectList
        {
            get;
            private set;
        } = new PlacedObjectLinkList();

        /// <summary>
        /// コンストラクタ．
        /// </summary>
        /// <param name="objectType">初期化されたオブジェクトに与えられるオブジェクトタイプ．</param>
        protected VTObjectWithPlacedObjectLinks(VTObjectType objectType) :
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
			// The base call checks the type byte and restores the object ID before any list bytes
			// are read.
			this.OverwriteWith(binaryData, startIndex, numberOfMacrosToFollow, offsetOfMacros, validationResultList);

			if (0 < numberOfObjectsToFollow)
			{
				// A count of zero skips the read, so an object with no placed links reads nothing
				// at offsetOfObjects.
				PlacedObjectLinkList.OverwriteWith(binaryData, startIndex + offsetOfObjects, numberOfObjectsToFollow, this.ObjectList, this, validationResultList);
			}

			return;
		}
	}
}
