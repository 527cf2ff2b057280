/*
 * Extends the macro-carrying VT object with a PointList for object types whose binary form holds a
 * point list. OverwriteWith restores the header and macros through the base layer and then reads
 * the points from their offset when there are any. NumberOfPoints reports the list's count as a
 * single byte.
 */
using System;
using System.Collections.Generic;

namespace Aid.IsoNetwork.VT.Objects
{
    /// <summary>
    /// ポイントリストを開始位置に持つオブジェクト．マクロも持つ．
    /// </summary>
    public abstract class VTObjectWithPoints : VTObjectWithMacros
    {
        /// <summary>
        /// 点の数
        /// </summary>
        public byte NumberOfPoints
        {
            get { return (byte)this.PointList.Contents.Count; }
        }

        /// <summary>
        /// ポイントリスト
        /// </summary>
        public PointList PointList
        {
            get;
            private set;
        } = new PointList();

        /// <summary>
        /// コンストラクタ．
        /// </summary>
        /// <param name="objectType">初期化されたオブジェクトに与えられるオブジェクトタイプ．</param>
        protected VTObjectWithPoints(VTObjectType objectType) :
            base(objectType)
        {
        }

        /// <summary>
        /// バイナリデータのシリアライズされた要素を実際のオブジェクトとして復元するときに使用する内部メソッド．
        /// </summary>
        /// <param name="binaryData">シリアライズされた要素．</param>
        /// <param name="startIndex">binaryData におけるシリアライズされた要素の開始位置．</param>
        /// <param name="numberOfPoints">オブジェクト内に保存されているポイントの数</param>
        /// <param name="offsetOfPoints">startIndex から起算したポイントリストのデータの開始位置．</param>
        /// <param name="numberOfMacrosToFollow">オブジェクト内に保存されているマクロの数</param>
        /// <param name="offsetOfMacros">startIndex から起算したマクロリストのデータの開始位置．</param>
        /// <param name="validationResultList">オブジェクトの復元中に検出した問題の挿入先．</param>
        protected void OverwriteWith(byte[] binaryData, int startIndex, int numberOfPoints, int offsetOfPoints, int numberOfMacrosToFollow, int offsetOfMacros, List<ValidationResult> validationResultList)
        {
            if (binaryData == null)
            {
                throw new ArgumentNullException();
            }
            // Macros are read before points here, but each read uses its own offset from
            // startIndex. The order in the data is set by the offsets the caller passes, not by
            // this call order.
            this.OverwriteWith(binaryData, startIndex, numberOfMacrosToFollow, offsetOfMacros, validationResultList);

            if (0 < numberOfPoints)
            {
                // The object itself is passed with the list. With zero points nothing is read.
                PointList.OverwriteWith(binaryData, startIndex + offsetOfPoints, numberOfPoints, this.PointList, this, validationResultList);
            }
        }
    }
}
