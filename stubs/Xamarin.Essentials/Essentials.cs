// Stand-in for the Xamarin.Essentials and Microsoft.Maui.Essentials calls the app makes. The served
// packages only throw NotImplementedInReferenceAssemblyException for them on net10.0 (Preferences,
// SecureStorage, Connectivity, Geolocation), so here: preferences and secure storage are kept in files
// of the app's data folder (Xamarin.Essentials' secure storage encrypted as its Android key store does, in
// "{package}.xamarinessentials", where the app's legacy secure storage reads it back), connectivity is Microsoft.Maui.Networking's (stubs/Maui), no location is known (the phone's
// GNSS stand-in reports no fix), the web authenticator follows the sign-in page's redirects to the
// callback URI over HTTP, and no browser opens.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Android.Content;

namespace Xamarin.Essentials
{
	/// <summary>
	/// Each value is encrypted with AES-GCM (12-byte nonce, cipher text, 16-byte tag, in base64) under the
	/// key that the device key store keeps for the alias, here in the preferences "{alias}.keystore".
	/// </summary>
	public static class SecureStorage
	{
		private static string Alias => Microsoft.Maui.ApplicationModel.AppInfo.PackageName + ".xamarinessentials";
		private static ISharedPreferences Store => ((Context)global::Android.App.Application.Context).GetSharedPreferences(Alias, FileCreationMode.Private);

		private static byte[] Key()
		{
			var keyStore = ((Context)global::Android.App.Application.Context).GetSharedPreferences(Alias + ".keystore", FileCreationMode.Private);
			var key = keyStore.GetString("key", null);
			if (key == null)
			{
				key = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
				keyStore.Edit().PutString("key", key).Commit();
			}
			return Convert.FromBase64String(key);
		}

		public static Task<string> GetAsync(string key)
		{
			var stored = Store.GetString(key, null);
			if (stored == null) return Task.FromResult<string>(null);
			var data = Convert.FromBase64String(stored);
			var plain = new byte[data.Length - 28];
			using (var aes = new AesGcm(Key(), 16)) aes.Decrypt(data.AsSpan(0, 12), data.AsSpan(12, plain.Length), data.AsSpan(data.Length - 16), plain);
			return Task.FromResult(Encoding.UTF8.GetString(plain));
		}

		public static Task SetAsync(string key, string value)
		{
			var plain = Encoding.UTF8.GetBytes(value ?? throw new ArgumentNullException(nameof(value)));
			var data = new byte[plain.Length + 28];
			RandomNumberGenerator.Fill(data.AsSpan(0, 12));
			using (var aes = new AesGcm(Key(), 16)) aes.Encrypt(data.AsSpan(0, 12), plain, data.AsSpan(12, plain.Length), data.AsSpan(data.Length - 16));
			Store.Edit().PutString(key, Convert.ToBase64String(data)).Commit();
			return Task.CompletedTask;
		}

		public static bool Remove(string key)
		{
			bool had = Store.Contains(key);
			Store.Edit().Remove(key).Commit();
			return had;
		}
	}

	public class WebAuthenticatorResult : Microsoft.Maui.Authentication.WebAuthenticatorResult
	{
		internal WebAuthenticatorResult(IDictionary<string, string> properties) : base(properties) { }
	}

	public static class WebAuthenticator
	{
		public static async Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl) =>
			new WebAuthenticatorResult((await Microsoft.Maui.Authentication.WebAuthenticator.AuthenticateAsync(url, callbackUrl)).Properties);
	}
}

namespace Microsoft.Maui.Storage
{
	/// <summary>Preferences in a shared preferences file per share name.</summary>
	public static class Preferences
	{
		private static ISharedPreferences Of(string sharedName) =>
			((Context)Android.App.Application.Context).GetSharedPreferences(sharedName ?? ((Context)Android.App.Application.Context).PackageName + ".microsoft.maui.essentials.preferences", FileCreationMode.Private);
		public static string Get(string key, string defaultValue, string sharedName) => Of(sharedName).GetString(key, defaultValue);
		public static void Remove(string key, string sharedName) => Of(sharedName).Edit().Remove(key).Commit();
		public static void Clear(string sharedName) => Of(sharedName).Edit().Clear().Commit();
	}
}

namespace Microsoft.Maui.ApplicationModel
{
	public static class Platform
	{
		public static Context AppContext => Android.App.Application.Context;
		public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle) { }
		public static void OnResume() { }
		public static void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults) { }
	}

	public static class AppInfo
	{
		public static string PackageName => Android.Content.Res.Resources.App.PackageName;
	}

	public enum BrowserLaunchMode { SystemPreferred, External }

	/// <summary>No browser on this machine: the page is only written to the console.</summary>
	public static class Browser
	{
		public static Task<bool> OpenAsync(string uri, BrowserLaunchMode launchMode)
		{
			Console.WriteLine("Browser: " + uri);
			return Task.FromResult(true);
		}
	}

	public class FeatureNotEnabledException : InvalidOperationException
	{
	}

	public class FeatureNotSupportedException : NotSupportedException
	{
	}

	public class PermissionException : UnauthorizedAccessException
	{
	}
}

namespace Microsoft.Maui.Devices
{
	public static class DeviceInfo
	{
		public static string Model => Android.OS.Build.Model;
	}
}

namespace Microsoft.Maui.Devices.Sensors
{
	public enum GeolocationAccuracy { Default = 0, Lowest = 1, Low = 2, Medium = 3, High = 4, Best = 5 }

	public class GeolocationRequest
	{
		public GeolocationRequest() { }
		public GeolocationRequest(GeolocationAccuracy accuracy) { DesiredAccuracy = accuracy; }
		public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout) { DesiredAccuracy = accuracy; Timeout = timeout; }
		public GeolocationAccuracy DesiredAccuracy { get; set; }
		public TimeSpan Timeout { get; set; }
	}

	public class Location
	{
		public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public double? Altitude { get; set; }
		public DateTimeOffset Timestamp { get; set; } = DateTimeOffset.UtcNow;
	}

	/// <summary>The last fix that the phone's GNSS reported (null before the first).</summary>
	public static class Geolocation
	{
		private static Location Last()
		{
			var fix = Android.Locations.LocationManager.LastFix;
			return fix == null ? null : new Location(fix.Latitude, fix.Longitude) { Altitude = fix.Altitude, Timestamp = DateTimeOffset.FromUnixTimeMilliseconds(fix.Time) };
		}
		public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Last());
		public static Task<Location> GetLocationAsync(GeolocationRequest request) => Task.FromResult(Last());
	}
}

namespace Microsoft.Maui.Authentication
{
	public class WebAuthenticatorResult
	{
		public WebAuthenticatorResult(IDictionary<string, string> properties) { Properties = properties; }
		public IDictionary<string, string> Properties { get; }
		public string AccessToken => Properties.TryGetValue("access_token", out var value) ? value : null;
	}

	/// <summary>The activity the sign-in page's redirect opens; the redirect is followed over HTTP here, so it only finishes.</summary>
	public class WebAuthenticatorCallbackActivity : global::Android.App.Activity
	{
		protected override void OnCreate(global::Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			Finish();
		}
	}

	/// <summary>Opens the sign-in page and follows its redirects until one reaches the callback URI, whose query and fragment are the result.</summary>
	public static class WebAuthenticator
	{
		public static async Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl)
		{
			using var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(30) };
			Uri next = url;
			for (int hop = 0; hop < 10; hop++)
			{
				if (next.AbsoluteUri.StartsWith(callbackUrl.AbsoluteUri, StringComparison.OrdinalIgnoreCase) || next.Scheme == callbackUrl.Scheme)
				{
					var properties = new Dictionary<string, string>();
					foreach (var part in (next.Query.TrimStart('?') + "&" + next.Fragment.TrimStart('#')).Split('&', StringSplitOptions.RemoveEmptyEntries))
					{
						int eq = part.IndexOf('=');
						if (eq > 0) properties[Uri.UnescapeDataString(part.Substring(0, eq))] = Uri.UnescapeDataString(part.Substring(eq + 1));
					}
					return new WebAuthenticatorResult(properties);
				}
				using var response = await client.GetAsync(next);
				if (response.Headers.Location == null) break;
				next = response.Headers.Location.IsAbsoluteUri ? response.Headers.Location : new Uri(next, response.Headers.Location);
			}
			throw new TaskCanceledException("The sign-in page did not reach " + callbackUrl);
		}
	}
}
