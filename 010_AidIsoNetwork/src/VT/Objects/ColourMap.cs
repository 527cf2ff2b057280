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
	/// カラーマップオブジェクト
	/// </summary>
	public class ColourMap : VTObject
	{
		#region Constants

		/// <summary>
		/// オブジェクトタイプ名
		/// </summary>
		public const string ObjectTypeName = "ColourMap";

		/// <summary>
		/// カラーマップオブジェクトの固定データ長
		/// <para>ObjectID(2byte)/Type(1byte)/NumColourIndexes(2byte)</para>
		/// </summary>
		public const int BinarySizeOfFixedArea = 5;
		#endregion

		#region Fields

		/// <summary>
		/// カスタム描画で使用されるパレットテーブル
		/// </summary>
		public List<byte> Map { get; } = new List<byte>();
		#endregion

		#region

		/// <summary>
		/// タイプ指定のコンストラクタ
		/// </summary>
		public ColourMap() : base(VTObjectType.ColourMap)
		{
			// nop
		}
		#endregion

		#region Properties

		/// <summary>
		/// Map(カラーマップ)配列数プロパティ
		/// </summary>
		public ushort NumOfColourIndexes
		{
			get
			{
				return (ushort)Map.Count;
			}
		}

		/// <summary>
		/// バイナリデータサイズを返す
		/// </summary>
		public override int BinarySize
		{
			get
			{
				return BinarySizeOfFixedArea + NumOfColourIndexes;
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

			//NumOfColourIndexes;	// 2byte.
			VTObjectPool.AppendBinaryData(binaryData, NumOfColourIndexes, 2);
			//Map;	// NumOfColourIndexes byte.
			VTObjectPool.AppendBinaryData(binaryData, Map.ToArray(), 0, NumOfColourIndexes);
		}

		/// <summary>
		/// 指定バイナリデータのカラーマップオブジェクト領域のバイナリサイズを取得する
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

			ushort numOfColourIndexes = VTObjectPool.GetUshortFrom(binaryData, startIndex + 3, 2);

			return BinarySizeOfFixedArea + numOfColourIndexes;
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
				if (type != VTObjectType.ColourMap)
				{
					throw new ArgumentException();
				}

				ColourMap colourMap = new ColourMap();

				ushort numOfColourIndexes = VTObjectPool.GetUshortFrom(binaryData, startIndex + 3, 2);
				// 以下は可変長領域。
				colourMap.Map.Clear();
				for (int i = 0; i < numOfColourIndexes; i++)
				{
					colourMap.Map.Add(binaryData[startIndex + BinarySizeOfFixedArea + i]);
				}

				// オブジェクトの基底データをセットした共通データを読み込む
				colourMap.OverwriteWith(binaryData, startIndex, validationResultList);

				return colourMap;
			}
			return new VTErrorObject(binaryData.Length - startIndex, VTErrorObjectErrorType.ObjectSizeError, ObjectTypeName, startIndex, validationResultList);
		}
		#endregion
	}
}
