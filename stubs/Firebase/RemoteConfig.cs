// Stand-in for Firebase Remote Config (Firebase.RemoteConfig): there is no console; only a test's own call publishes a
// value (Publish), which the app's next fetch activates. Every other value is the default the app sets from its XML
// resource (<defaultsMap><entry><key/><value/></entry>).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Android.Gms.Tasks;

namespace Firebase.RemoteConfig
{
	public class FirebaseRemoteConfig : Java.Lang.Object
	{
		private readonly Dictionary<string, string> Defaults = new Dictionary<string, string>();
		private readonly Dictionary<string, string> Published = new Dictionary<string, string>();
		private readonly Dictionary<string, string> Activated = new Dictionary<string, string>();

		public static FirebaseRemoteConfig Instance { get; } = new FirebaseRemoteConfig();

		public Task SetConfigSettingsAsync(FirebaseRemoteConfigSettings settings) => Task.FromResult(null);

		public Task SetDefaultsAsync(int resourceId)
		{
			try
			{
				lock (Defaults)
				{
					foreach (var entry in Android.Content.Res.Resources.App.LoadXml(resourceId).Root.Elements("entry"))
					{
						Defaults[(string)entry.Element("key")] = (string)entry.Element("value") ?? "";
					}
				}
				return Task.FromResult(null);
			}
			catch (Exception e)
			{
				return Task.FromException(new Java.Lang.Exception(e.Message, e));
			}
		}

		/// <summary>A value as the console publishes it (a test's own call); the app's next fetch activates it.</summary>
		public void Publish(string key, string value)
		{
			lock (Defaults) Published[key] = value;
		}

		/// <summary>Activates the values published since the last fetch; completes with whether there were any.</summary>
		public Task FetchAndActivate()
		{
			lock (Defaults)
			{
				bool activated = Published.Count > 0;
				foreach (var published in Published)
				{
					Activated[published.Key] = published.Value;
				}
				Published.Clear();
				return Task.FromResult(new Java.Lang.Boolean(activated));
			}
		}

		private string Value(string key)
		{
			lock (Defaults) return Activated.TryGetValue(key, out var value) || Defaults.TryGetValue(key, out value) ? value : null;
		}

		public string GetString(string key) => Value(key) ?? "";

		public bool GetBoolean(string key) => Value(key)?.Trim().ToLowerInvariant() is "true" or "1" or "yes" or "y" or "on";

		public double GetDouble(string key) => double.TryParse(Value(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0;

		public long GetLong(string key) => long.TryParse(Value(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : 0;
	}

	public class FirebaseRemoteConfigSettings : Java.Lang.Object
	{
		public class Builder : Java.Lang.Object
		{
			public Builder SetMinimumFetchIntervalInSeconds(long seconds) => this;

			public FirebaseRemoteConfigSettings Build() => new FirebaseRemoteConfigSettings();
		}
	}
}
