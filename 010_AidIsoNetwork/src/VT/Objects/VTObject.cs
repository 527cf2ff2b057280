using System;
using System.Collections.Generic;

namespace Aid.IsoNetwork.VT.Objects
{
	/// <summary>
	/// VT オブジェクトの基本クラス．
	/// オブジェクトは共通ヘッダを有し，その後にオブジェクトごとのフィールドが続く．
	/// </summary>
	public abstract class VTObject
	{
        public const string ObjectTypeName = "Object";

        /// <summary>
        /// オブジェクトタイプ ID の位置（2 バイトのオブジェクト ID の次）．
        /// </summary>
        public const int DataPositionOfObjectTypeID = 2;
        
        /// <summary>
        /// オブジェクト自身の ID．最大 65534．デフォルトは 65534．
        /// </summary>
        public int ObjectID
        {
            get { return this.objectID; }
            set
            {
                // 65535 is rejected because IDs must stay at 65534 or below; negative IDs are
                // allowed only for VTErrorObject.
                if (value == VTObjectPool.NullObjectID)
                {
                    throw new ArgumentOutOfRangeException();
                }
                if (value < 0 && this.GetType() != typeof(VTErrorObject)) // VTErrorObject は負の値の ID が使用される
                {
                    throw new ArgumentOutOfRangeException();
                }
                this.objectID = value;
            }
        }
        
		/// <summary>
		/// オブジェクトのサイズ
		/// </summary>
		public abstract int BinarySize
        {
            get;
        }

        /// <summary>
        /// オブジェクトタイプの ID．
        /// </summary>
        public short ObjectTypeID
		{
			get { return (short)this.ObjectType; }
		}

		/// <summary>
		/// VTObject が属するオブジェクトの種類．
		/// </summary>
		public VTObjectType ObjectType
		{
			get;
			private set;
		}

        /// <summary>
        /// オブジェクト自身の ID．最大 65534．デフォルトは 65534．
        /// </summary>
        private int objectID = VTObjectPool.DefaultObjectID;

        /// <summary>
        /// コンストラクタ．
        /// </summary>
        /// <param name="objectType">特定のオブジェクトが初期化されたときに与えられるオブジェクトタイプ．</param>
        protected VTObject(VTObjectType objectType)
		{
			this.ObjectType = objectType;
		}

		/// <summary>
		/// オブジェクトの内容をバイナリデータへシリアライズするときに使用する内部メソッド．
		/// </summary>
		/// <param name="binaryData">オブジェクトから変換されたバイナリデータの追加先</param>
		public virtual void AppendBinaryData(List<byte> binaryData)
		{
			if (binaryData == null)
			{
				throw new ArgumentException();
			}
			// Header layout: 2-byte object ID, then 1-byte object type, so type-specific fields
			// start at offset 3.
			VTObjectPool.AppendBinaryData(binaryData, this.ObjectID, 2);
			VTObjectPool.AppendBinaryData(binaryData, this.ObjectTypeID, 1);
		}

        /// <summary>
        /// バイナリデータのシリアライズされた要素を実際のオブジェクトとして復元するときに使用する内部メソッド．
        /// </summary>
        /// <param name="binaryData">シリアライズされた要素．</param>
        /// <param name="startIndex">binaryData におけるシリアライズされた要素の開始位置．</param>
        /// <param name="validationResultList">オブジェクトの復元中に検出した問題の挿入先．</param>
        protected void OverwriteWith(byte[] binaryData, int startIndex, List<ValidationResult> validationResultList)
		{
			if (binaryData == null)
			{
				throw new ArgumentNullException();
			}
			// At least 4 bytes must remain from startIndex, not just the 3 header bytes.
			if (binaryData.Length <= startIndex + 3)
			{
				throw new ArgumentOutOfRangeException();
			}
			// The type byte is checked before the ID is read, so a mismatched object throws
			// instead of being partly restored.
			if (binaryData[startIndex + DataPositionOfObjectTypeID] != this.ObjectTypeID)
			{
				// 有効な VT オブジェクトではない
				throw new ArgumentException();
			}
            // 指定されたオブジェクト ID を復元する
            this.ObjectID = VTObjectPool.GetUshortFrom(binaryData, startIndex, 2, VTObjectPool.MinObjectID, VTObjectPool.MaxObjectID, VTObjectPool.DefaultObjectID, this, ObjectTypeName, validationResultList);
        }
	}
}
