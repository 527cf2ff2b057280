using System;
using System.Security.Cryptography;
using System.Text;
using Android.Content;

namespace Aid.AgriBusNavi
{
	/// <summary>
	/// The cipher of the legacy secure storage: AES-GCM under the key that the device key store keeps
	/// for the alias (here in the app's private preferences "{alias}.keystore"). Stored data is the
	/// 12-byte nonce, the cipher text and the 16-byte tag. Without a key nothing can be decrypted.
	/// </summary>
	public class AndroidKeyStore
	{
		private readonly byte[] Key;

		public AndroidKeyStore(Context context, string keystoreAlias, bool alwaysUseAsymmetricKeyStorage)
		{
			var key = context.GetSharedPreferences(keystoreAlias + ".keystore", FileCreationMode.Private).GetString("key", null);
			Key = key == null ? null : Convert.FromBase64String(key);
		}

		public string Decrypt(byte[] data)
		{
			if (Key == null) throw new CryptographicException("No key in the key store");
			var plain = new byte[data.Length - 28];
			using (var aes = new AesGcm(Key, 16))
			{
				aes.Decrypt(data.AsSpan(0, 12), data.AsSpan(12, plain.Length), data.AsSpan(data.Length - 16), plain);
			}
			return Encoding.UTF8.GetString(plain);
		}
	}
}
