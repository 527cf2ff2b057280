/*
 * Lets callers use enum keys, whose names become the storage keys, and swallows failures: a read
 * that throws returns null, unlike the empty string given for a missing value, and a removal that
 * throws does nothing.
 */
using System;
using System.Threading.Tasks;

namespace Aid.AgriBusNavi
{
	using SecureStorage=LegacySecureStorage;

	public class SecureStorageUtility
	{
		/// <summary>
		/// セキュアストレージから値を取得
		/// </summary>
		/// <param name="key"></param>
		public static async Task<string> GetValueFromSecureStorage(FirestoreService.FirestoreSecureStorageKey key)
		{
			try
			{
				return await SecureStorage.GetAsync(key.ToString());
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// セキュアストレージのキー情報を削除
		/// </summary>
		/// <param name="key"></param>
		public static void RemoveSecureStorageKey(FirestoreService.FirestoreSecureStorageKey key)
		{
			try
			{
				SecureStorage.Remove(key.ToString());
			}
			catch (Exception)
			{ }
		}
	}
}
