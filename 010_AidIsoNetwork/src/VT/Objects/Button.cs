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
	/// ボタンオブジェクト
	/// </summary>
	public class Button : VTObjectWithPlacedObjectLinks
	{
		#region Constants

		/// <summary>
		/// オブジェクトタイプ名
		/// </summary>
		public const string ObjectTypeName = "Button";

		/// <summary>
		/// ボタンオブジェクトの固定データ長
		/// <para>ObjectID(2byte)/Type(1byte)/Width(2byte)/Height(2byte)/BackgroudColour(1byte)</para>
		/// <para>BorderColour(1byte)/KeyCode(1byte)/Options(1byte)/NumOfObject(1byte)/NumOfMacro(1byte)</para>
		/// </summary>
		public const int BinarySizeOfFixedArea = 13;

		/// <summary>
		/// Optionsプロパティの最小値
		/// </summary>
		public const byte MinOptionsValue = 0;

		/// <summary>
		/// Optionsプロパティの最大値
		/// </summary>
		public const byte MaxOptionsValue = 63;

		/// <summary>
		/// Optionsプロパティのデフォルト値
		/// </summary>
		public const byte DefaultOptionsValue = 0;

		/// <summary>
		/// NumberOfObjectsToFollow(配置可能オブジェクト数)プロパティのバイナリデータにおける相対位置
		/// </summary>
		public const int DataPositionOfNumberOfObjectsToFollow = 11;

		/// <summary>
		/// NumberOfMacrosToFollow(マクロ数)プロパティのバイナリデータにおける相対位置
		/// </summary>
		public const int DataPositionOfNumberOfMacrosToFollow = 12;

		#endregion

		#region

		/// <summary>
		/// タイプ指定のコンストラクタ
		/// </summary>
		public Button() : base(VTObjectType.Button)
		{
			// nop
		}
		#endregion

		#region Properties

		/// <summary>
		/// Width(横幅)プロパティ
		/// </summary>
		public ushort Width { get; set; } = 0;

		/// <summary>
		/// Height(高さ)プロパティ
		/// </summary>
		public ushort Height { get; set; } = 0;

		/// <summary>
		/// Background(背景色)プロパティ
		/// </summary>
		public byte BackgroundColour { get; set; }

		/// <summary>
		/// BorderColour(ボーダー色)プロパティ
		/// </summary>
		public byte BorderColour { get; set; }

		/// <summary>
		/// KeyCode(キーコード)プロパティ
		/// </summary>
		public byte KeyCode { get; set; } = 0;

		/// <summary>
		/// Options(オプション)プロパティ。値は"ButtonOptions"の論理和(|)または0
		/// </summary>
		public ButtonOptions Options { get; set; }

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

			//Width;	// 2byte.
			VTObjectPool.AppendBinaryData(binaryData, Width, 2);
			//Height;	// 2byte.
			VTObjectPool.AppendBinaryData(binaryData, Height, 2);
			//BackgroundColour;	// 1byte.
			VTObjectPool.AppendBinaryData(binaryData, BackgroundColour, 1);
			//BorderColour ;	// 1byte.
			VTObjectPool.AppendBinaryData(binaryData, BorderColour, 1);
			//KeyCode ;	// 1byte.
			VTObjectPool.AppendBinaryData(binaryData, KeyCode, 1);
			//Options;						// 1byte.
			VTObjectPool.AppendBinaryData(binaryData, (byte)Options, 1);
			//NumberOfObjectsToFollow ;	// 1byte ; How many objects can be displayed in this button
			VTObjectPool.AppendBinaryData(binaryData, NumberOfObjectsToFollow, 1);
			//NumberOfMacrosToFollow; 	// 1byte.
			VTObjectPool.AppendBinaryData(binaryData, NumberOfMacrosToFollow, 1);

			// 以下は可変長領域。
			ObjectList.AppendBinaryData(binaryData);
			MacroList.AppendBinaryData(binaryData);
		}

		/// <summary>
		/// 指定バイナリデータのボタンオブジェクト領域のバイナリサイズを取得する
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

			return BinarySizeOfFixedArea + (objectCount * PlacedObjectLink.BinarySize) + (macroCount * MacroReference.BinarySize);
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
				if (type != VTObjectType.Button)
				{
					throw new ArgumentException();
				}

				Button button = new Button();

				//Width;	// 2byte.
				button.Width = VTObjectPool.GetUshortFrom(binaryData, startIndex + 3, 2);
				//Height;	// 2byte.
				button.Height = VTObjectPool.GetUshortFrom(binaryData, startIndex + 5, 2);
				//BackgroundColour;	// 1byte.
				button.BackgroundColour = binaryData[startIndex + 7];
				//BorderColour ;	// 1byte.
				button.BorderColour = binaryData[startIndex + 8];
				//KeyCode ;	// 1byte.
				button.KeyCode = binaryData[startIndex + 9];
				//Options;						// 1byte.
				button.Options = (ButtonOptions)VTObjectPool.GetByteFrom(binaryData, startIndex + 10, MinOptionsValue, MaxOptionsValue, DefaultOptionsValue, button, "Button.Options", validationResultList);
				int objectCount = binaryData[startIndex + DataPositionOfNumberOfObjectsToFollow];
				int macroCount = binaryData[startIndex + DataPositionOfNumberOfMacrosToFollow];

				// 以下は可変長領域。
				button.OverwriteWith(
					binaryData, startIndex,
					objectCount, BinarySizeOfFixedArea,
					macroCount, BinarySizeOfFixedArea + (objectCount * PlacedObjectLink.BinarySize),
					validationResultList);

				return button;
			}
			return new VTErrorObject(binaryData.Length - startIndex, VTErrorObjectErrorType.ObjectSizeError, ObjectTypeName, startIndex, validationResultList);
		}
		#endregion
	}
}
