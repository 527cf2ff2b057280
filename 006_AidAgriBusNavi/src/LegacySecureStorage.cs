/*
 * Reads encrypted strings from a named preferences file through an Android keystore, and removes
 * one entry or every entry from that file. GetAsync returns an empty string when nothing is stored
 * under the key. Otherwise it base64-decodes the stored text and decrypts it.
 */
using System;
using System.Threading.Tasks;
using Android.Content;

using static System.Convert;
using static Android.Provider.Settings;

namespace Aid.AgriBusNavi
{
	public class LegacySecureStorage
	{
		/// <summary>
		/// Used both as the preferences file name and as the keystore alias, so reads and removals
		/// all work on the same store.
		/// </summary>
		internal static readonly string Alias = $"{Microsoft.Maui.ApplicationModel.AppInfo.PackageName}.xamarinessentials";

		public static Task<string> GetAsync(string key)
		{
			if (string.IsNullOrWhiteSpace(key))
				throw new ArgumentNullException(nameof(key));

			var value = string.Empty;
			var lockObject = new object();

			var encStr = Microsoft.Maui.Storage.Preferences.Get(key, null, Alias);
			if (!string.IsNullOrEmpty(encStr))
			{
				var encData = FromBase64String(encStr);

				// 排他処理
				lock (lockObject)
				{
					// AndroidKeyStoreを初期化し、復号化
					var keyStore = new AndroidKeyStore(Microsoft.Maui.ApplicationModel.Platform.AppContext, Alias, false);
					value = keyStore.Decrypt(encData);
				}
			}

			return Task.FromResult(value);
		}

		public static bool Remove(string key)
		{
			Microsoft.Maui.Storage.Preferences.Remove(key, Alias);
			return true;
		}

		public static void RemoveAll()
		{
			Microsoft.Maui.Storage.Preferences.Clear(Alias);
		}
	}
}
