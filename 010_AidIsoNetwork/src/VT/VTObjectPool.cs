/*
 * Holds a VT object pool as an ordered list plus a first-wins ID index, and converts it to and
 * from a little-endian byte stream. DeserializeFrom clears the pool, then walks the bytes, reading
 * the type byte of each object and handing the data to that type's own reader; it advances by the
 * returned object's BinarySize and records problems in a shared result list. Serialize writes the
 * objects back in list order by calling each one's AppendBinaryData. The static Append and Get
 * helpers are the byte-level primitives that the object classes use for their fields. The
 * range-checked getters replace bad values with defaults and log them instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Aid.IsoNetwork.VT.Objects;

namespace Aid.IsoNetwork.VT
{
	/// <summary>
	/// VTオブジェクトプールのデータベース
	/// </summary>
	public class VTObjectPool
	{
		#region Constants

		/// <summary>
		/// NULLオブジェクトのオブジェクトID
		/// </summary>
		public const int NullObjectID = 0xffff;

		/// <summary>
		/// オブジェクトIDの最小値
		/// </summary>
		public const int MinObjectID = 0;

		/// <summary>
		/// オブジェクトIDの最大値
		/// </summary>
		public const int MaxObjectID = 0xfffe;

		/// <summary>
		/// デフォルトオブジェクトのオブジェクトID
		/// </summary>
		public const int DefaultObjectID = MaxObjectID;

		#endregion

		#region Fields

		/// <summary>
		/// VT オブジェクトプール
		/// </summary>
		protected List<VTObject> objectPool = new List<VTObject>();

		/// <summary>
		/// VTオブジェクトプールのハッシュテーブル
		/// </summary>
		protected Dictionary<int, VTObject> objectPoolDictionary = new Dictionary<int, VTObject>();

		/// <summary>
		/// デシリアライズ処理に使用した様々なデータを保持する
		/// </summary>
		protected List<ValidationResult> deseralizationResult = new List<ValidationResult>();

		#endregion

		#region Methods

		/// <summary>
		/// オブジェクトプールとデータベースをクリアする．
		/// </summary>
		public void Clear()
		{
			// The list and the index must be cleared together; an ID left in the index without its
			// list entry would still be returned by GetObjectFrom after the clear.
			objectPool.Clear();
			objectPoolDictionary.Clear();
			deseralizationResult.Clear();
		}

		/// <summary>
		/// VTオブジェクトをVTオブジェクトプールに追加する。
		/// </summary>
		/// <param name="obj">追加するオブジェクト</param>
		public void Add(VTObject obj)
		{
			// Adds to the list and, if the ID is not yet registered, to the ID dictionary.
			objectPool.Add(obj);
			// Every object stays in the list, but only the first one with a given ObjectID goes
			// into the index, so GetObjectFrom returns the earliest object with that ID and later
			// duplicates are only reachable through ObjectPoolArray.
			if (!objectPoolDictionary.ContainsKey(obj.ObjectID))
			{
				objectPoolDictionary.Add(obj.ObjectID, obj);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// VT オブジェクトプール
		/// </summary>
		public VTObject[] ObjectPoolArray
		{
			// Each read builds a new array, so reordering or replacing its slots does not change
			// the pool, but the VTObject elements are the same instances the pool holds.
			get { return objectPool.ToArray();}
		}

		/// <summary>
		/// 必須であるワーキングセットオブジェクト(ObjectID=0)に格納
		/// <para>DesarializeFrom()実行時、ObjectType=WorkingSet(0)なオブジェクトを判定し、本プロパティへ格納する。</para>
		/// </summary>
		public WorkingSet WorkingSetObject { get; private set; } = null;

        /// <summary>
        /// デシリアライズ処理結果を格納する、プロテクト値
        /// </summary>
        protected List<ValidationResult> DeseralizationResult { get { return deseralizationResult; } }

		/// <summary>
		/// デシリアライズ処理時に発生したイベントを返す
		/// </summary>
		public ValidationResult[] DeseralizationResultArray
		{
			// Returns a snapshot copy; results added by a later DeserializeFrom do not appear in
			// an array already returned.
			get { return deseralizationResult.ToArray(); }
		}
		#endregion

		#region Properties

		/// <summary>
		/// VT オブジェクトプールのバイナリサイズを返す
		/// </summary>
		public int BinarySize
		{
			get
			{
				// The total is the plain sum of every object's BinarySize and does not count the
				// leading command byte that DeserializeFrom can skip. For example, a ColourMap
				// with 3 entries contributes 5 + 3 = 8 bytes.
				int sum = 0;
				for (int i = 0; i < objectPool.Count; i++)
				{
					sum += objectPool[i].BinarySize;
				}
				return sum;
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// オブジェクトプールにセットされた各VTオブジェクトのバリデーションを行う
		/// </summary>
		/// <param name="version">VTのバージョン</param>
		/// <returns>バリデート実行結果一覧を返す</returns>
		public ValidationResult[] Validate(int version)
		{
			List<ValidationResult> results = new List<ValidationResult>();
			foreach (VTObject item in objectPool)
			{

			}

			// 返却用変数を作成する
			if (0 < results.Count)
			{
				ValidationResult[] arr = results.ToArray();
				return arr;
			}
			// Callers get null, not an empty array, when there are no results, so they must check
			// for null before iterating.
			return null;
		}

		/// <summary>
		/// 指定のオブジェクトIDに該当するオブジェクトを返す
		/// </summary>
		/// <param name="objectID">オブジェクトID</param>
		/// <returns>VTオブジェクト (該当しない場合は null)</returns>
		public VTObject GetObjectFrom(int objectID)
		{
			// Lookups see objects registered during DeserializeFrom or Add.
			if (objectPoolDictionary.ContainsKey(objectID))
			{
				// ContainsKey followed by the indexer looks the key up twice; a missing ID falls
				// through to null rather than throwing KeyNotFoundException.
				return objectPoolDictionary[objectID];
			}
			return null;
		}

		/// <summary>
		/// 指定のオブジェクトIDに該当するラインアトリビュートオブジェクトを返す
		/// </summary>
		/// <param name="attributesID">ラインアトリビュートオブジェクトのオブジェクトID</param>
		/// <returns>ラインアトリビュートオブジェクト (該当しない場合は null)</returns>
		public LineAttributes GetLineAttributesFrom(int attributesID)
		{
			VTObject objAttributes = GetObjectFrom(attributesID);
			// The is test is false both for null (ID not found) and for an object of another type,
			// so both cases return null.
			if (objAttributes is LineAttributes)
			{
				return (LineAttributes)objAttributes;
			}
			return null;
		}

		/// <summary>
		/// 指定のオブジェクトIDに該当するフィルアトリビュートオブジェクトを返す
		/// </summary>
		/// <param name="attributesID">フィルアトリビュートオブジェクトのオブジェクトID</param>
		/// <returns>フィルアトリビュートオブジェクト (該当しない場合は null)</returns>
		public FillAttributes GetFillAttributesFrom(int attributesID)
		{
			VTObject objAttributes = GetObjectFrom(attributesID);
			// As with the line attributes lookup, an unknown ID and an ID that belongs to a
			// different object type both give null.
			if (objAttributes is FillAttributes)
			{
				return (FillAttributes)objAttributes;
			}
			return null;
		}

		/// <summary>
		/// 指定のオブジェクトIDに該当するフォントアトリビュートオブジェクトを返す
		/// </summary>
		/// <param name="attributesID">フォントアトリビュートオブジェクトのオブジェクトID</param>
		/// <returns>フォントアトリビュートオブジェクト (該当しない場合は null)</returns>
		public FontAttributes GetFontAttributesFrom(int attributesID)
		{
			VTObject objAttributes = GetObjectFrom(attributesID);
			// Returns null when the ID is missing or names something other than FontAttributes.
			if (objAttributes is FontAttributes)
			{
				return (FontAttributes)objAttributes;
			}
			return null;
		}

		#endregion

		#region static method & property

		/// <summary>
		/// 表示文字エンコーディングを扱う
		/// </summary>
		public static Encoding Encoding
		{
			get
			{
				return encoding;
			}
			set
			{
				// Null is refused with InvalidOperationException rather than
				// ArgumentNullException, so the shared encoding is always a usable instance.
				if (value == null)
				{
					throw new InvalidOperationException();
				}
				encoding = value;
			}
		}
		/// <summary>
		/// The encoding is static, so setting it changes it for every pool instance and every
		/// caller in the process, not just one pool.
		/// </summary>
		static Encoding encoding = Encoding.UTF8;	// デフォルトXMLエンコーディングがUTF8らしい。

		/// <summary>
		/// バイナリデータを追加する
		/// </summary>
		/// <param name="binaryData">リトルエンディアン形式データを追加するリスト</param>
		/// <param name="value">追加するbyte値</param>
		public static void AppendBinaryData(List<byte> binaryData, byte value)
		{
			if (binaryData == null)
			{
				throw new ArgumentNullException();
			}

			binaryData.Add(value);
		}

		/// <summary>
		/// バイナリデータを追加する
		/// </summary>
		/// <param name="binaryData">リトルエンディアン形式データを追加するリスト</param>
		/// <param name="value">追加するbool値</param>
		public static void AppendBinaryData(List<byte> binaryData, bool value)
		{
			if (binaryData == null)
			{
				throw new ArgumentNullException();
			}

			// True is written as 1 and false as 0, which matches the 0 or 1 that GetBoolFrom
			// accepts when reading.
			binaryData.Add(value ? (byte)1 : (byte)0);
		}

		/// <summary>
		/// バイナリデータを追加する
		/// </summary>
		/// <param name="binaryData">リトルエンディアン形式データを追加するリスト</param>
		/// <param name="value">追加するlong値</param>
		/// <param name="numOfBytes">追加するデータのバイト数</param>
		public static void AppendBinaryData(List<byte> binaryData, long value, int numOfBytes)
		{
			if (binaryData == null)
			{
				throw new ArgumentNullException();
			}

			// The bytes are written least significant first. For example, value 0x1234 with
			// numOfBytes 2 appends 0x34 and then 0x12. Higher bytes beyond numOfBytes are dropped,
			// so 0x10000 with 2 bytes appends 00 00. A negative value shifts arithmetically, so -1
			// with 2 bytes gives FF FF. A numOfBytes of zero or less appends nothing.
			for (int i = 0; i < numOfBytes; i++)
			{
				binaryData.Add((byte)(value & 0xff));
				value >>= 8;
			}
		}

		/// <summary>
		/// バイナリデータを追加する
		/// </summary>
		/// <param name="binaryData">リトルエンディアン形式データを追加するリスト</param>
		/// <param name="value">追加するfloat値</param>
		public static void AppendBinaryData(List<byte> binaryData, float value)
		{
			if (binaryData == null)
			{
				throw new ArgumentNullException();
			}

			// BitConverter.GetBytes always produces four bytes in the machine's byte order.
			binaryData.AddRange(BitConverter.GetBytes(value));
		}

		/// <summary>
		/// バイナリデータを追加する
		/// </summary>
		/// <param name="binaryData">リトルエンディアン形式データを追加するリスト</param>
		/// <param name="byteArray">追加するバイト配列データ</param>
		/// <param name="startIndex">追加する配列データの開始位置</param>
		/// <param name="numOfBytes">追加するデータのバイト数</param>
		public static void AppendBinaryData(List<byte> binaryData, byte[] byteArray, int startIndex, int numOfBytes)
		{
			if (binaryData == null)
			{
				throw new ArgumentNullException();
			}
			if (byteArray == null)
			{
				throw new ArgumentNullException();
			}

			// Copies numOfBytes entries beginning at startIndex. If the range runs past the end of
			// byteArray, the indexer throws only after the earlier bytes have already been added
			// to binaryData.
			for (int i = 0; i < numOfBytes; i++)
			{
				binaryData.Add(byteArray[startIndex + i]);
			}
		}

		/// <summary>
		/// バイナリデータからuint値を取得する
		/// </summary>
		/// <param name="binaryData">リトルエンディアン形式データ</param>
		/// <param name="startIndex">読み出し開始位置</param>
		/// <param name="length">読み出すバイト数</param>
		/// <returns>uint値</returns>
		public static uint GetUintFrom(byte[] binaryData, int startIndex, int length)
		{
			if (binaryData == null)
			{
				throw new ArgumentNullException();
			}
			if (startIndex < 0 || binaryData.Length <= startIndex)
			{
				throw new ArgumentOutOfRangeException();
			}
			// Only 1 to 4 bytes fit in a uint. The check that follows makes sure that many bytes
			// remain after startIndex.
			if (length <= 0 || 4 < length)
			{
				throw new ArgumentOutOfRangeException();
			}
			if (binaryData.Length - startIndex < length)
			{
				throw new ArgumentOutOfRangeException();
			}

			uint retData = 0;
			for (int i = 0; i < length; i++)
			{
				// Assembles the value little-endian; for example, bytes 0x34 0x12 with length 2
				// give 0x1234.
				retData |= (uint)(binaryData[startIndex + i] << (8 * i));
			}
			return retData;
		}

		/// <summary>
		/// バイナリデータからint値を取得する
		/// </summary>
		/// <param name="binaryData">リトルエンディアン形式データ</param>
		/// <param name="startIndex">読み出し開始位置</param>
		/// <param name="length">読み出すバイト数</param>
		/// <returns>int値</returns>
		public static int GetIntFrom(byte[] binaryData, int startIndex, int length)
		{
			if (binaryData == null)
			{
				throw new ArgumentNullException();
			}
			if (startIndex < 0 || binaryData.Length <= startIndex)
			{
				throw new ArgumentOutOfRangeException();
			}
			if (length <= 0 || 4 < length)
			{
				throw new ArgumentOutOfRangeException();
			}
			if (binaryData.Length - startIndex < length)
			{
				throw new ArgumentOutOfRangeException();
			}

			uint retData = 0;
			for (int i = 0; i < length; i++)
			{
				// With fewer than 4 bytes the upper bits stay zero, so the result is never
				// sign-extended. For example, FF FF with length 2 yields 65535, not -1; only a
				// 4-byte read can produce a negative int.
				retData |= (uint)(binaryData[startIndex + i] << (8 * i));
			}
			return (int)retData;
		}

		/// <summary>
		/// バイナリデータからfloat値を取得する
		/// </summary>
		/// <param name="binaryData">リトルエンディアン形式データ</param>
		/// <param name="startIndex">読み出し開始位置</param>
		/// <param name="length">読み出すバイト数</param>
		/// <returns>float値</returns>
		public static float GetFloatFrom(byte[] binaryData, int startIndex, int length)
		{
			if (binaryData == null)
			{
				throw new ArgumentNullException();
			}
			if (startIndex < 0 || binaryData.Length <= startIndex)
			{
				throw new ArgumentOutOfRangeException();
			}
			if (length <= 0 || 4 < length)
			{
				throw new ArgumentOutOfRangeException();
			}
			if (binaryData.Length - startIndex < length)
			{
				throw new ArgumentOutOfRangeException();
			}

			// BitConverter.ToSingle reads four bytes from startIndex in the machine's byte order.
			return BitConverter.ToSingle(binaryData, startIndex);
		}

		/// <summary>
		/// バイナリデータからushort値を取得する
		/// </summary>
		/// <param name="binaryData">リトルエンディアン形式データ</param>
		/// <param name="startIndex">読み出し開始位置</param>
		/// <param name="length">読み出すバイト数</param>
		/// <returns>ushort値</returns>
		public static ushort GetUshortFrom(byte[] binaryData, int startIndex, int length)
		{
			if (binaryData == null)
			{
				throw new ArgumentNullException();
			}
			if (startIndex < 0 || binaryData.Length <= startIndex)
			{
				throw new ArgumentOutOfRangeException();
			}
			// A ushort holds at most 2 bytes; with length 1 only the low byte is filled.
			if (length <= 0 || 2 < length)
			{
				throw new ArgumentOutOfRangeException();
			}
			if (binaryData.Length - startIndex < length)
			{
				throw new ArgumentOutOfRangeException();
			}

			uint retData = 0;
			for (int i = 0; i < length; i++)
			{
				retData |= (uint)(binaryData[startIndex + i] << (8 * i));
			}
			return (ushort)retData;
		}

		/// <summary>
		/// バイナリデータからshort値を取得する
		/// </summary>
		/// <param name="binaryData">リトルエンディアン形式データ</param>
		/// <param name="startIndex">読み出し開始位置</param>
		/// <param name="length">読み出すバイト数</param>
		/// <returns>shrot値</returns>
		public static short GetShortFrom(byte[] binaryData, int startIndex, int length)
		{
			if (binaryData == null)
			{
				throw new ArgumentNullException();
			}
			if (startIndex < 0 || binaryData.Length <= startIndex)
			{
				throw new ArgumentOutOfRangeException();
			}
			if (length <= 0 || 2 < length)
			{
				throw new ArgumentOutOfRangeException();
			}
			if (binaryData.Length - startIndex < length)
			{
				throw new ArgumentOutOfRangeException();
			}

			uint retData = 0;
			for (int i = 0; i < length; i++)
			{
				retData |= (uint)(binaryData[startIndex + i] << (8 * i));
			}
			// The cast reinterprets the low 16 bits, so FF FF with length 2 gives -1, while FF
			// with length 1 gives 255.
			return (short)retData;
		}

		/// <summary>
		/// バイナリデータからushort値を取得する。値が範囲外の場合はデフォルト値に置き換えて返す
		/// </summary>
		/// <param name="binaryData">リトルエンディアン形式データ</param>
		/// <param name="startIndex">読み出し開始位置</param>
		/// <param name="length">読み出すバイト数</param>
		/// <param name="minValue">最小値</param>
		/// <param name="maxValue">最大値</param>
		/// <param name="defaultValue">デフォルト値</param>
		/// <param name="vtObject">エラーが発生したVTオブジェクト</param>
		/// <param name="propertyName">エラーが発生したプロパティ名</param>
		/// <param name="validationResultList">エラー情報を追加するリスト</param>
		/// <returns>ushort値</returns>
		public static ushort GetUshortFrom(byte[] binaryData, int startIndex, int length, ushort minValue, ushort maxValue, ushort defaultValue, VTObject vtObject, string propertyName, List<ValidationResult> validationResultList)
		{
			if (binaryData == null)
			{
				throw new ArgumentNullException();
			}
			if (startIndex < 0 || binaryData.Length <= startIndex)
			{
				throw new ArgumentOutOfRangeException();
			}
			if (length <= 0 || 2 < length)
			{
				throw new ArgumentOutOfRangeException();
			}
			if (binaryData.Length - startIndex < length)
			{
				throw new ArgumentOutOfRangeException();
			}

			// The raw read repeats the checks above and cannot fail at this point, because the
			// same conditions have already been verified.
			ushort value = GetUshortFrom(binaryData, startIndex, length);
			// Out-of-range values are replaced rather than rejected. For example, with min 0, max
			// 2 and default 0, a stored 5 returns 0. A result is logged only when a list is
			// supplied; with a null list the substitution happens silently.
			if (value < minValue || maxValue < value)
			{
				value = defaultValue;

				if (validationResultList != null)
				{
					validationResultList.Add(new ValidationResult(
						vtObject, ValidationResult.ResultType.ObjectValueError, propertyName,
						string.Format(
							"Object value error occured at address ({0}:0x{0:f}). Value range is from ({1}:0x{1:f}) to ({2}:0x{2:f}). The value chaged to ({3}:0x{3:f}).", 
							startIndex, minValue, maxValue, defaultValue)));
				}
			}
			return value;
		}

		/// <summary>
		/// バイナリデータからbyte値を取得する。値が範囲外の場合はデフォルト値に置き換えて返す
		/// </summary>
		/// <param name="binaryData">リトルエンディアン形式データ</param>
		/// <param name="startIndex">読み出し開始位置</param>
		/// <param name="minValue">最小値</param>
		/// <param name="maxValue">最大値</param>
		/// <param name="defaultValue">デフォルト値</param>
		/// <param name="vtObject">エラーが発生したVTオブジェクト</param>
		/// <param name="propertyName">エラーが発生したプロパティ名</param>
		/// <param name="validationResultList">エラー情報を追加するリスト</param>
		/// <returns>byte値</returns>
		public static byte GetByteFrom(byte[] binaryData, int startIndex, byte minValue, byte maxValue, byte defaultValue, VTObject vtObject, string propertyName, List<ValidationResult> validationResultList)
		{
			if (binaryData == null)
			{
				throw new ArgumentNullException();
			}
			if (startIndex < 0 || binaryData.Length <= startIndex)
			{
				throw new ArgumentOutOfRangeException();
			}

			// This overload reads exactly one byte, so it needs no length argument. The range test
			// and substitution behave the same way as in the ushort version.
			byte value = binaryData[startIndex];
			if (value < minValue || maxValue < value)
			{
				value = defaultValue;

				if (validationResultList != null)
				{
					validationResultList.Add(new ValidationResult(
						vtObject, ValidationResult.ResultType.ObjectValueError, propertyName,
						string.Format(
							"Object value error occured at address ({0}:0x{0:f}). Value range is from ({1}:0x{1:f}) to ({2}:0x{2:f}). The value chaged to ({3}:0x{3:f}).",
							startIndex, minValue, maxValue, defaultValue)));
				}
			}
			return value;
		}

		/// <summary>
		/// バイナリデータからbool値を取得する。値が範囲外の場合はデフォルト値に置き換えて返す
		/// </summary>
		/// <param name="binaryData">リトルエンディアン形式データ</param>
		/// <param name="startIndex">読み出し開始位置</param>
		/// <param name="defaultValue">デフォルト値</param>
		/// <param name="vtObject">エラーが発生したVTオブジェクト</param>
		/// <param name="propertyName">エラーが発生したプロパティ名</param>
		/// <param name="validationResultList">エラー情報を追加するリスト</param>
		/// <returns>bool値</returns>
		public static bool GetBoolFrom(byte[] binaryData, int startIndex, bool defaultValue, VTObject vtObject, string propertyName, List<ValidationResult> validationResultList)
		{
			if (binaryData == null)
			{
				throw new ArgumentNullException();
			}
			if (startIndex < 0 || binaryData.Length <= startIndex)
			{
				throw new ArgumentOutOfRangeException();
			}

			byte value = binaryData[startIndex];
			// Starts from the default and overwrites it only for a valid byte. A 0 gives false and
			// a 1 gives true; any value of 2 or more keeps defaultValue and, when a list is
			// supplied, logs an ObjectValueError.
			bool result = defaultValue;
			if (1 < value)
			{
				if (validationResultList != null)
				{
					validationResultList.Add(new ValidationResult(
						vtObject, ValidationResult.ResultType.ObjectValueError, propertyName,
						string.Format(
							"Object value error occured at address ({0}:0x{0:f}). Value range is from 0 or 1. The value chaged to ({1}:{1:d}).",
							startIndex, defaultValue)));
				}
			}
			else
			{
				result = (value == 0) ? false : true;
			}
			return result;
		}

		/// <summary>
		/// VTオブジェクトプールにバイナリデータを変換して追加する
		/// </summary>
		/// <param name="binaryData">リトルエンディアン形式データ</param>
		/// <param name="ignoreFirstByteAsCommand">
		/// バイナリデータの先頭バイトをVTコマンドIDとして解釈し、デシリアライズ処理から無視する (ObjectPool.iopの場合のみtrue)
		/// </param>
		public void DeserializeFrom(byte[] binaryData, bool ignoreFirstByteAsCommand)
		{
			if (binaryData == null)
			{
				throw new ArgumentNullException();
			}

			// Clearing first means every call replaces the pool and the earlier deserialization
			// results; it never merges into them.
			Clear();	// データベースをクリアする

			// When the caller asks for it, skip one leading byte that holds the command ID rather
			// than object data.
			int dataPosition = ignoreFirstByteAsCommand ? 1 : 0;			// アドレス
			while (dataPosition < binaryData.Length)
			{
				int remainSize = binaryData.Length - dataPosition;
				// Three bytes cover the two-byte object ID and the one-byte type that the shown
				// object layouts start with. Returning here also skips the WorkingSet search at
				// the end, so this call leaves WorkingSetObject as it was.
				if (remainSize < 3)
				{
					DeseralizationResult.Add(new ValidationResult(
						null, ValidationResult.ResultType.ObjectSizeError,
						string.Empty, "Remained binary size is under 3 bytes."));
					// 強制離脱。
					return;
				}

				// THE OBJECT TYPE ID IS THE BYTE AFTER THE OBJECT ID IN THE VT OBJECT DEFINITION
				int objectType = binaryData[dataPosition + VTObject.DataPositionOfObjectTypeID];
				VTObject vtObject;
				// Each case delegates to the type's static reader, which shares the same result
				// list. For AlarmMask, Button and ColourMap, too few bytes for the declared
				// variable part yields a VTErrorObject, but fewer bytes than the fixed area makes
				// GetBinarySizeFrom throw. That exception leaves this pool partly filled.
				switch (objectType)
				{
					// オブジェクトタイプ別にデシリアライズする
					case (int)VTObjectType.WorkingSet:
						vtObject = WorkingSet.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.DataMask:
						vtObject = DataMask.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.AlarmMask:
						vtObject = AlarmMask.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.Container:
						vtObject = Container.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.SoftKeyMask:
						vtObject = SoftKeyMask.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.Key:
						vtObject = Key.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.Button:
						vtObject = Button.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.InputBoolean:
						vtObject = InputBoolean.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.InputString:
						vtObject = InputString.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.InputNumber:
						vtObject = InputNumber.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.InputList:
						vtObject = InputList.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.OutputString:
						vtObject = OutputString.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.OutputNumber:
						vtObject = OutputNumber.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.OutputList:
						vtObject = OutputList.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.OutputLine:
						vtObject = OutputLine.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.OutputRectangle:
						vtObject = OutputRectangle.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.OutputEllipse:
						vtObject = OutputEllipse.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.OutputPolygon:
						vtObject = OutputPolygon.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.OutputMeter:
						vtObject = OutputMeter.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.OutputLinearBarGraph:
						vtObject = OutputLinearBarGraph.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.PictureGraphic:
						vtObject = PictureGraphic.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.NumberVariable:
						vtObject = NumberVariable.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.StringVariable:
						vtObject = StringVariable.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.FontAttributes:
						vtObject = FontAttributes.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.LineAttributes:
						vtObject = LineAttributes.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.FillAttributes:
						vtObject = FillAttributes.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.OutputArchedBarGraph:
						vtObject = OutputArchedBarGraph.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.InputAttributes:
						vtObject = InputAttributes.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.ExtendedInputAttributes:
						vtObject = ExtendedInputAttributes.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.ColourMap:
						vtObject = ColourMap.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.GraphicsContext:
						vtObject = GraphicsContext.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.ObjectPointer:
						vtObject = ObjectPointer.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					case (int)VTObjectType.Macro:
						vtObject = Macro.DeserializeFrom(binaryData, dataPosition, deseralizationResult);
						break;
					default:
						// オブジェクトタイプIDが対応表にない場合はVTErrorObjectを返し、ステータスに例外を記録する。
						string description = string.Format(
							"Object Type ID ({0}:0x{0:x}) is not exist at address ({1}:0x{1:x}). The object replaced by ErrorObject.",
							objectType, dataPosition);
						// The error object is given all remaining bytes as its size, unlike the
						// per-type readers, which log through the list they are passed.
						vtObject = new VTErrorObject(remainSize, VTErrorObjectErrorType.NoObjectTypeID, description);

						// 登録バリデーションリストに追加
						DeseralizationResult.Add(new ValidationResult(
							vtObject, ValidationResult.ResultType.ObjectTypeIDError,
							string.Format("VTObject.ObjectTypeID"),
							description));
						break;
				}
				// The next object is taken to start right after this one, so parsing depends on
				// each returned object's BinarySize equalling the bytes it actually occupies in
				// the stream.
				dataPosition += vtObject.BinarySize;
				objectPool.Add(vtObject);
				// Same first-wins rule as Add, so a duplicate ID found later in the stream stays
				// only in the list.
				if (!objectPoolDictionary.ContainsKey(vtObject.ObjectID))
				{
					objectPoolDictionary.Add(vtObject.ObjectID, vtObject);
				}

			}

			// WorkingSetObjectプロパティにWorkingSetオブジェクトを格納する。
			foreach (VTObject item in objectPool)
			{
				// The first WorkingSet in stream order wins, and any later ones are ignored for
				// this property.
				if (item is WorkingSet)
				{
					WorkingSetObject = (WorkingSet)item;
					return;
				}
			}
		}

		/// <summary>
		/// VTオブジェクトプールをバイナリデータに変換する。
		/// </summary>
		/// <returns>リトルエンディアン形式データ</returns>
		public byte[] Serialize()
		{
			if (objectPool == null)
			{
				throw new ArgumentNullException();
			}

			List<byte> bytesList = new List<byte>();
			// Objects are written in list order with no leading command byte. Bytes from a stream
			// read with ignoreFirstByteAsCommand set to true therefore come back one byte shorter
			// than the input.
			foreach (VTObject obj in ObjectPoolArray)
			{
				obj.AppendBinaryData(bytesList);
			}
			// The returned array is a fresh copy that the caller owns, independent of the list
			// used to build it.
			return bytesList.ToArray();
		}

		#endregion
	}
}
