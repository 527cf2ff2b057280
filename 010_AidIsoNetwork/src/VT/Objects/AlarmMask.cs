using System;
using System.Collections.Generic;
#if SILVERLIGHT
using System.Xml.XPath;
#else
using System.Xml.XPath;
#endif

namespace Aid.IsoNetwork.VT.Objects
{
	/// <summary>
	/// アラームマスクオブジェクト
	/// </summary>
	public class AlarmMask : VTObjectWithPlacedObjectLinks
	{
		#region Constants

		/// <summary>
		/// オブジェクトタイプ名
		/// </summary>
		public const string ObjectTypeName = "AlarmMask";

		/// <summary>
		/// アラームマスクオブジェクトの固定データ長
		/// <para>ObjectID(2byte)/Type(1byte)/Backgroud(1byte)/SoftMask(2byte)/Priority(1byte)/AcousticSignal(1byte)</para>
		/// <para>objects_num(1byte)/macros_num(1byte)</para>
		/// </summary>
		public const int BinarySizeOfFixedArea = 10;

		/// <summary>
		/// Priorityプロパティの最小値
		/// </summary>
		public const byte MinPriority = 0;

		/// <summary>
		/// Priorityプロパティの最大値
		/// </summary>
		public const byte MaxPriority = 2;

		/// <summary>
		/// Priorityプロパティのデフォルト値
		/// </summary>
		public const byte DefaultPriority = 0;

		/// <summary>
		/// AcousticSignalプロパティの最小値
		/// </summary>
		public const byte MinAcousticSignal = 0;

		/// <summary>
		/// AcousticSignalプロパティの最大値
		/// </summary>
		public const byte MaxAcousticSignal = 3;

		/// <summary>
		/// AcousticSignalプロパティのデフォルト値
		/// </summary>
		public const byte DefaultAcousticSignal = 0;

		/// <summary>
		/// NumberOfObjectsToFollow(配置可能オブジェクト数)プロパティのバイナリデータにおける相対位置
		/// </summary>
		public const int DataPositionOfNumberOfObjectsToFollow = 8;

		/// <summary>
		/// NumberOfMacrosToFollow(マクロ数)プロパティのバイナリデータにおける相対位置
		/// </summary>
		public const int DataPositionOfNumberOfMacrosToFollow = 9;

		#endregion

		#region


		/// <summary>
		/// タイプ指定のコンストラクタ
		/// </summary>
		public AlarmMask() : base(VTObjectType.AlarmMask)
		{
			// nop
		}

		#endregion

		#region Properties

		/// <summary>
		/// BackgroundColour(背景色)プロパティ
		/// </summary>
		public byte BackgroundColour { get; set; }

		/// <summary>
		/// SoftKeyMask(ソフトキーマスク)プロパティ
		/// </summary>
		public ushort SoftKeyMask { get; set; }

		/// <summary>
		/// Priority(アラーム発生優先度)プロパティ
		/// </summary>
		public AlarmMaskPriority Priority { get; set; }

		/// <summary>
		/// AcousticSignal(アラーム用効果音種別)プロパティ
		/// </summary>
		public AlarmMaskAcousticSignal AcousticSignal { get; set; }

		/// <summary>
		/// バイナリデータサイズを返す
		/// </summary>
		public override int BinarySize
		{
			get
			{
				return BinarySizeOfFixedArea +
					ObjectList.BinarySize +
					MacroList.BinarySize;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// 出力バイナリデータにオブジェクトを追加する
		/// </summary>
		/// <param name="binaryData">バイナリデータ出力先</param>
		public override void AppendBinaryData(List<byte> binaryData)
		{
			base.AppendBinaryData(binaryData);	// Common

			//BackgroundColour ;	// 1byte.
			VTObjectPool.AppendBinaryData(binaryData, BackgroundColour, 1);
			//SoftKeyMask ;	// 2byte.
			VTObjectPool.AppendBinaryData(binaryData, SoftKeyMask, 2);
			//Priority;			// 1byte.
			VTObjectPool.AppendBinaryData(binaryData, (byte)Priority, 1);
			//AcousticSignal 		// 1byte.
			VTObjectPool.AppendBinaryData(binaryData, (byte)AcousticSignal, 1);
			//NumberOfObjectsToFollow ;	// 1byte ; How many objects can be displayed in this alarm mask
			VTObjectPool.AppendBinaryData(binaryData, NumberOfObjectsToFollow, 1);
			//NumberOfMacrosToFollow; 	// 1byte.
			VTObjectPool.AppendBinaryData(binaryData, NumberOfMacrosToFollow, 1);

			// 以下は可変長領域。
			ObjectList.AppendBinaryData(binaryData);
			MacroList.AppendBinaryData(binaryData);
		}

		/// <summary>
		/// 指定バイナリデータのアラームマスクオブジェクト領域のバイナリサイズを取得する
		/// </summary>
		/// <param name="binaryData">リトルエンディアン形式データ</param>
		/// <param name="startIndex">読み出し開始位置</param>
		/// <returns>バイナリサイズ</returns>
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
			if (binaryData.Length - startIndex < BinarySizeOfFixedArea)
			{
				throw new ArgumentOutOfRangeException();
			}

			int objectCount = binaryData[startIndex + DataPositionOfNumberOfObjectsToFollow];
			int macroCount = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];
			return BinarySizeOfFixedArea +
				(objectCount * PlacedObjectLink.BinarySize) +
				(macroCount * MacroReference.BinarySize);
		}

		/// <summary>
		/// バイナリデータからデシリアライズして、VTオブジェクトを返す
		/// </summary>
		/// <param name="binaryData">リトルエンディアン形式データ</param>
		/// <param name="startIndex">読み出し開始位置</param>
		/// <param name="validationResultList">エラー情報を格納するリスト</param>
		/// <returns>VTオブジェクトオブジェクト</returns>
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

			if (GetBinarySizeFrom(binaryData, startIndex) <= binaryData.Length - startIndex)
			{
				// 最低限は確保されている
				VTObjectType type = (VTObjectType)binaryData[startIndex + VTObject.DataPositionOfObjectTypeID];
				if (type != VTObjectType.AlarmMask)
				{
					throw new ArgumentException();
				}

				AlarmMask AlarmMask = new AlarmMask();

				// BackgroundColour プロパティ
				AlarmMask.BackgroundColour = binaryData[startIndex + 3];
				//SoftKeyMask;	// 2byte.
				AlarmMask.SoftKeyMask = VTObjectPool.GetUshortFrom(binaryData, startIndex + 4, 2);
				// U8　アラーム発生優先度 AlarmMaskPriority (0 ~ 2)
				AlarmMask.Priority = (AlarmMaskPriority)VTObjectPool.GetByteFrom(binaryData, startIndex + 6, MinPriority, MaxPriority, DefaultPriority, AlarmMask, "AlarmMask.Priority", validationResultList);
				// アラーム発生用 効果音　AlarmMaskAcousticSignal (0 ~ 3)
				AlarmMask.AcousticSignal = (AlarmMaskAcousticSignal)VTObjectPool.GetByteFrom(binaryData, startIndex + 7, MinAcousticSignal, MaxAcousticSignal, DefaultAcousticSignal, AlarmMask, "AlarmMask.AcousticSignal", validationResultList);

				int objectCount = binaryData[startIndex + DataPositionOfNumberOfObjectsToFollow];
				int macroCount = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];

				// 以下は可変長領域。
				AlarmMask.OverwriteWith(
					binaryData, startIndex,
					objectCount, BinarySizeOfFixedArea,
					macroCount, BinarySizeOfFixedArea + (objectCount * PlacedObjectLink.BinarySize),
					validationResultList);

				return AlarmMask;
			}
			return new VTErrorObject(
				binaryData.Length - startIndex, VTErrorObjectErrorType.ObjectSizeError, ObjectTypeName, startIndex, validationResultList);
		}
		#endregion
	}
}
