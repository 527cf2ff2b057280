/*
 * Models the VT working set object: a 10-byte fixed area, then placed object links, macro
 * references and language codes, in that order. AppendBinaryData writes the fields and lists in
 * exactly the order that GetBinarySizeFrom and DeserializeFrom expect. GetBinarySizeFrom works out
 * the full size from the three count bytes, so DeserializeFrom can check that the object fits
 * before decoding it. If the data is too short, DeserializeFrom returns a VTErrorObject covering
 * the rest. The header and lists are restored through the placed-link and macro base classes, and
 * then the language codes are read.
 */
using System;
using System.Collections.Generic;

namespace Aid.IsoNetwork.VT.Objects
{
	/// <summary>
	/// WS 用オブジェクトはクラスタマスター1つのみのアドレス値の更新とすることが推奨されている．
	/// DPD 9.3.1.5: "this object is specified to be provided only by one
	/// of the implement’s cluster master devices if more than one cluster master device is present."
	/// </summary>
	public class WorkingSet : VTObjectWithPlacedObjectLinks
	{
        public const string ObjectTypeName = "WorkingSet";

		/// <summary>
		/// The fixed area is ID (bytes 0-1), type (2), background colour (3), selectable (4),
		/// active mask (5-6) and the three counts (7, 8, 9).
		/// </summary>
		public const int BinarySizeOfFixedArea = 10;

		/// <summary>
		/// 選択できる型がマスクの数の最大．
		/// DPD 9.3.1.5: "maximum of 1 selectable mask"
		/// </summary>
		public const byte MaxSelectable = 1;

		/// <summary>
		/// オブジェクトリストの中にあるオブジェクトの数の値位置． 
		/// </summary>
		public const int DataPositionOfNumberOfObjectsToFollow = 7;

		/// <summary>
		/// マクロの中にあるオブジェクトの数の値位置． 
		/// </summary>
		public const int DataPositionOfNumberOfMacrosToFollow = 8;

		/// <summary>
		/// ランゲージコードリストの中にある言語の数の値位置． 
		/// </summary>
		public const int DataPositionOfNumberOfLanguageCodesToFollow = 9;

		private ushort activeMask;

		/// <summary>
		/// サポートする言語のコードが記述されているリスト．
		/// </summary>
		public LanguageCodeList LanguageCodeList
		{
			get;
			private set;
		} = new LanguageCodeList();

		/// <summary>
		/// コンストラクタ．
		/// </summary>
		public WorkingSet() :
            base(VTObjectType.WorkingSet)
        {
		}

		/// <summary>
		/// 背景色．カラーパレットで変更可能．
		/// 0= black, 255= white, other values are manufacturer defined colors.
		/// </summary>
		public byte BackgroundColour
        {
            get;
            set;
        }

        /// <summary>
        /// 非アクティブマスクに設定されたときにこのオブジェクトを選択可能にするなら true． 
		/// 0= not selectable, 1= selectable, 255=unused
		/// </summary>
		public bool Selectable
        {
            get;
            set;
        }

		/// <summary>
		/// このオブジェクトがアクティブマスクとして使用する DataMask, AlarmMask または
		/// SoftKeyMask.
		/// </summary>
		public ushort ActiveMask
		{
			get { return this.activeMask; }
			set
			{
				if (value == VTObjectPool.NullObjectID)
				{
					throw new ArgumentOutOfRangeException();
				}
				this.activeMask = value;
			}
		}

		/// <summary>
		/// ランゲージコードリストに含まれている言語の数．
		/// </summary>
		public byte NumberOfLanguagesCodesToFollow
		{
			get { return (byte)this.LanguageCodeList.Contents.Count; }
		}

		/// <summary>
		/// オブジェクトのサイズ
		/// </summary>
		public override int BinarySize
		{
			// This is the fixed area plus the current size of each list. It matches what
			// AppendBinaryData writes.
			get { return WorkingSet.BinarySizeOfFixedArea + this.ObjectList.BinarySize + this.MacroList.BinarySize + this.LanguageCodeList.BinarySize; }
		}

		/// <summary>
		/// オブジェクトの内容をバイナリデータへシリアライズするときに使用するメソッド．
		/// </summary>
		public override void AppendBinaryData(List<byte> binaryData)
		{
			// Each count byte is written before its list and reflects the list's current contents,
			// so counts and lists stay in step.
			base.AppendBinaryData(binaryData);
			VTObjectPool.AppendBinaryData(binaryData, this.BackgroundColour, 1);
			VTObjectPool.AppendBinaryData(binaryData, this.Selectable);
			VTObjectPool.AppendBinaryData(binaryData, this.ActiveMask, 2);
			VTObjectPool.AppendBinaryData(binaryData, this.NumberOfObjectsToFollow, 1);
			VTObjectPool.AppendBinaryData(binaryData, this.NumberOfMacrosToFollow, 1);
			VTObjectPool.AppendBinaryData(binaryData, this.NumberOfLanguagesCodesToFollow, 1);
			ObjectList.AppendBinaryData(binaryData);
			MacroList.AppendBinaryData(binaryData);
			LanguageCodeList.AppendBinaryData(binaryData);
		}

		public static int GetBinarySizeFrom(byte[] binaryData, int startIndex)
		{
			if (binaryData == null)
			{
				throw new ArgumentNullException();
			}
			if (startIndex < 0 || binaryData.Length <= startIndex)
			{
				throw new ArgumentOutOfRangeException();
			}
			// 固定ヘッダ 10 バイトが必要
			if (binaryData.Length - startIndex < BinarySizeOfFixedArea)
			{
				throw new ArgumentOutOfRangeException();
			}
			// The counts are read as raw bytes, at most 255 entries per list.
			byte numberOfObjectsToFollow = binaryData[startIndex + WorkingSet.DataPositionOfNumberOfObjectsToFollow];
			byte numberOfMacrosToFollow = binaryData[startIndex + WorkingSet.DataPositionOfNumberOfMacrosToFollow];
			byte numberOfLanguageCodesToFollow = binaryData[startIndex + WorkingSet.DataPositionOfNumberOfLanguageCodesToFollow];
			// Each count is multiplied by its entry size, so with all three counts at 0 the size
			// is just the 10-byte fixed area.
			return BinarySizeOfFixedArea + (numberOfObjectsToFollow * PlacedObjectLink.BinarySize) + (numberOfMacrosToFollow * MacroReference.BinarySize) + (numberOfLanguageCodesToFollow * LanguageCode.BinarySize);
		}

		public static VTObject DeserializeFrom(byte[] binaryData, int startIndex, List<ValidationResult> validationResultList)
		{
			if (binaryData == null)
			{
				throw new ArgumentNullException();
			}
			if (startIndex < 0 || binaryData.Length <= startIndex)
			{
				throw new ArgumentOutOfRangeException();
			}
			// The full size includes all three lists. If it is more than the bytes left, the
			// object is replaced by an error object.
			if (WorkingSet.GetBinarySizeFrom(binaryData, startIndex) <= binaryData.Length - startIndex)
            {
                if (binaryData[startIndex + VTObject.DataPositionOfObjectTypeID] != (byte)VTObjectType.WorkingSet)
                {
                    // 有効な VT オブジェクトではない
                    throw new ArgumentException();
                }
                var obj = new WorkingSet();
                // Offsets 3 to 6 follow the fixed-area layout: colour at 3, selectable at 4,
                // active mask at 5 and 6.
                obj.BackgroundColour = binaryData[startIndex + 3];
                obj.Selectable = VTObjectPool.GetBoolFrom(binaryData, startIndex + 4, false, obj, "WorkingSet.Selectable", validationResultList);
                // The ID range, default value, object and field name are all passed with the list,
                // so any problem is reported under WorkingSet.ActiveMask.
                obj.ActiveMask = VTObjectPool.GetUshortFrom(binaryData, startIndex + 5, 2, VTObjectPool.MinObjectID, VTObjectPool.MaxObjectID, VTObjectPool.DefaultObjectID, obj, "WorkingSet.ActiveMask", validationResultList);
                int numberOfObjectsToFollow = binaryData[startIndex + WorkingSet.DataPositionOfNumberOfObjectsToFollow];
                int numberOfMacrosToFollow = binaryData[startIndex + WorkingSet.DataPositionOfNumberOfMacrosToFollow];
                int numberOfLanguageCodesToFollow = binaryData[startIndex + WorkingSet.DataPositionOfNumberOfLanguageCodesToFollow];
                // Object links start right after the fixed area. Macros start after all the links,
                // for example at 10 + 2 × PlacedObjectLink.BinarySize when there are two links.
                obj.OverwriteWith(binaryData, startIndex, numberOfObjectsToFollow, BinarySizeOfFixedArea, numberOfMacrosToFollow, BinarySizeOfFixedArea + (numberOfObjectsToFollow * PlacedObjectLink.BinarySize), validationResultList);
				// Here startIndex is moved to the first language code, using the sizes of the
				// lists just decoded.
				startIndex += BinarySizeOfFixedArea + obj.ObjectList.BinarySize + obj.MacroList.BinarySize;
                // As with the object and macro lists, an empty list reads nothing, so a working set
                // without language codes may end the data.
                if (0 < numberOfLanguageCodesToFollow)
                {
                    LanguageCodeList.OverwriteWith(binaryData, startIndex, numberOfLanguageCodesToFollow, obj.LanguageCodeList, validationResultList);
                }
                return obj;
            }

			// エラーオブジェクトを作成して返す
			return new VTErrorObject(binaryData.Length - startIndex, VTErrorObjectErrorType.ObjectSizeError, ObjectTypeName, startIndex, validationResultList);
		}
	}
}
