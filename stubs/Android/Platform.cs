// Stand-in for the platform services the app asks for by name: location (the phone's own GNSS, which
// reports no fix here), sensors (none here), sound and vibration (silent), power, animation
// (ends at once), system settings, accounts, preferences, ICU calendar and formats, connectivity of this
// machine, clipboard, text spans and links.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Android.Locations
{
	public enum Availability { OutOfService = 0, TemporarilyUnavailable = 1, Available = 2 }

	public class Location : Java.Lang.Object
	{
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public double Altitude { get; set; }
		public long Time { get; set; }
		public Bundle Extras { get; set; }

		/// <summary>The distance on the WGS84 sphere of mean radius, in metres, into results[0].</summary>
		public static void DistanceBetween(double startLatitude, double startLongitude, double endLatitude, double endLongitude, float[] results)
		{
			const double R = 6371008.8;
			double f1 = startLatitude * Math.PI / 180, f2 = endLatitude * Math.PI / 180;
			double df = f2 - f1, dl = (endLongitude - startLongitude) * Math.PI / 180;
			double a = Math.Sin(df / 2) * Math.Sin(df / 2) + Math.Cos(f1) * Math.Cos(f2) * Math.Sin(dl / 2) * Math.Sin(dl / 2);
			// Only results[0] is written. Android also fills the initial and final bearings into
			// results[1] and results[2] when the array is long enough, and it measures on the
			// ellipsoid, so its distances can differ slightly.
			results[0] = (float)(2 * R * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a)));
		}
	}

	public interface ILocationListener
	{
		void OnLocationChanged(Location location);
		void OnProviderDisabled(string provider);
		void OnProviderEnabled(string provider);
		void OnStatusChanged(string provider, Availability status, Bundle extras);
	}

	public interface IOnNmeaMessageListener
	{
		void OnNmeaMessage(string message, long timestamp);
	}

	public static class GpsStatus
	{
		public interface INmeaListener
		{
			void OnNmeaReceived(long timestamp, string nmea);
		}
	}

	/// <summary>The phone's own GNSS: the GPS provider is there and enabled; it reports no fix here.</summary>
	public class LocationManager : Java.Lang.Object
	{
		public const string GpsProvider = "gps";

		private static readonly List<object> _Listeners = new List<object>();

		/// <summary>The last fix reported (null before the first).</summary>
		public static Location LastFix { get; private set; }

		public IList<string> AllProviders => new List<string> { GpsProvider };
		public bool IsProviderEnabled(string provider) => provider == GpsProvider;
		public void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener) { lock (_Listeners) _Listeners.Add(listener); }
		public void RemoveUpdates(ILocationListener listener) { lock (_Listeners) _Listeners.Remove(listener); }
		public bool AddNmeaListener(IOnNmeaMessageListener listener, Handler handler) { lock (_Listeners) _Listeners.Add(listener); return true; }
		public bool AddNmeaListener(GpsStatus.INmeaListener listener) { lock (_Listeners) _Listeners.Add(listener); return true; }
	}
}

namespace Android.Hardware
{
	public enum SensorType { Accelerometer = 1, MagneticField = 2, Orientation = 3, Gyroscope = 4, Gravity = 9, LinearAcceleration = 10, RotationVector = 11 }

	public enum SensorDelay { Fastest = 0, Game = 1, Ui = 2, Normal = 3 }

	public enum SensorStatus { Unreliable = 0, AccuracyLow = 1, AccuracyMedium = 2, AccuracyHigh = 3 }

	public class Sensor : Java.Lang.Object
	{
		public SensorType Type { get; set; }
	}

	public class SensorEvent : Java.Lang.Object
	{
		public Sensor Sensor { get; set; }
		public IList<float> Values { get; set; }
		public long Timestamp { get; set; }
	}

	public interface ISensorEventListener
	{
		void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy);
		void OnSensorChanged(SensorEvent e);
	}

	/// <summary>This machine has no motion sensors.</summary>
	public class SensorManager : Java.Lang.Object
	{
		public IList<Sensor> GetSensorList(SensorType type) => new List<Sensor>();
		public bool RegisterListener(ISensorEventListener listener, Sensor sensor, SensorDelay rate) => false;
		public void UnregisterListener(ISensorEventListener listener) { }
	}
}

namespace Android.Media
{
	/// <summary>Plays nothing; completion is reported at once.</summary>
	public class MediaPlayer : Java.Lang.Object
	{
		public interface IOnCompletionListener
		{
			void OnCompletion(MediaPlayer mp);
		}

		public bool IsPlaying { get; private set; }
		public bool Looping { get; set; }
		public event EventHandler Completion;
		public void Start()
		{
			IsPlaying = !Looping;
			if (Looping) return;
			IsPlaying = false;
			// Completion is raised synchronously inside Start on the caller's thread, where
			// Android raises it later from the player's looper. A looping player stays playing and
			// never completes.
			Completion?.Invoke(this, EventArgs.Empty);
		}
		public void SeekTo(int msec) { }
	}

	public class AudioManager : Java.Lang.Object
	{
	}
}

namespace Android.OS
{
	public class VibrationEffect : Java.Lang.Object
	{
		public static VibrationEffect CreateOneShot(long milliseconds, int amplitude) => new VibrationEffect();
	}

	/// <summary>There is nothing to vibrate here.</summary>
	public class Vibrator : Java.Lang.Object
	{
		public void Vibrate(long milliseconds) { }
		public void Vibrate(VibrationEffect vibe) { }
	}

	public class PowerManager : Java.Lang.Object
	{
		public class WakeLock : Java.Lang.Object
		{
		}
	}

	/// <summary>The deprecated AsyncTask: the work runs on the thread pool, then the result on the main looper.</summary>
	public abstract class AsyncTask : Java.Lang.Object
	{
		protected virtual void OnProgressUpdate(params Java.Lang.Object[] values) { }
	}

	public abstract class AsyncTask<TParams, TProgress, TResult> : AsyncTask
	{
		protected abstract TResult RunInBackground(params TParams[] @params);
		protected virtual void OnPreExecute() { }
		protected virtual void OnPostExecute(TResult result) { }
		public AsyncTask<TParams, TProgress, TResult> Execute(params TParams[] @params)
		{
			OnPreExecute();
			// Tasks run in parallel on the thread pool, where Android's Execute runs them one
			// after another. An exception from RunInBackground stays in the faulted task, so
			// OnPostExecute never runs, and a second Execute is not refused as it is on Android.
			System.Threading.Tasks.Task.Run(() =>
			{
				var result = RunInBackground(@params);
				Looper.MainLooper.Post(() => OnPostExecute(result), 0);
			});
			return this;
		}
	}
}

namespace Android.Animation
{
	public class Animator : Java.Lang.Object
	{
		public virtual void Start() { }
	}

	public interface ITimeInterpolator { }

	/// <summary>Sets the named property of its target to the end value at once.</summary>
	public class ObjectAnimator : Animator
	{
		private Java.Lang.Object _Target;
		private string _PropertyName;
		private float[] _Values;
		public long Duration { get; private set; }
		public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values) => new ObjectAnimator { _Target = target, _PropertyName = propertyName, _Values = values };
		public ObjectAnimator SetDuration(long duration) { Duration = duration; return this; }
		public void SetInterpolator(ITimeInterpolator value) { }
		public override void Start()
		{
			string name = char.ToUpperInvariant(_PropertyName[0]) + _PropertyName.Substring(1);
			// A target without a public property of the capitalised name is skipped silently,
			// where Android logs an error. For example "alpha" sets Alpha to the last value at
			// once, ignoring Duration and the interpolator.
			_Target.GetType().GetProperty(name)?.SetValue(_Target, _Values[^1]);
		}
	}

	/// <summary>Runs to its end value at once: the listeners hear the last value.</summary>
	public class ValueAnimator : Animator
	{
		public interface IAnimatorUpdateListener
		{
			void OnAnimationUpdate(ValueAnimator animation);
		}

		public class AnimatorUpdateEventArgs : EventArgs
		{
			public AnimatorUpdateEventArgs(ValueAnimator animation) { Animation = animation; }
			public ValueAnimator Animation { get; }
		}

		private float[] _Values = { 0f, 1f };
		private readonly List<IAnimatorUpdateListener> _Listeners = new List<IAnimatorUpdateListener>();
		public static ValueAnimator OfFloat(params float[] values) => new ValueAnimator { _Values = values };
		public Java.Lang.Object AnimatedValue { get; private set; }
		public long Duration { get; private set; }
		public event EventHandler<AnimatorUpdateEventArgs> Update;
		public ValueAnimator SetDuration(long duration) { Duration = duration; return this; }
		public void SetInterpolator(ITimeInterpolator value) { }
		public void AddUpdateListener(IAnimatorUpdateListener listener) => _Listeners.Add(listener);
		public override void Start()
		{
			// The value is boxed as Java.Lang.Double, where Android's OfFloat yields a
			// Java.Lang.Float, and the listeners get just this one update.
			AnimatedValue = new Java.Lang.Double(_Values[^1]);
			foreach (var listener in _Listeners.ToList()) listener.OnAnimationUpdate(this);
			Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
		}
	}
}

namespace Android.Views.Animations
{
	public class DecelerateInterpolator : Java.Lang.Object, Android.Animation.ITimeInterpolator { }
}

namespace Android.Provider
{
	public static class BaseColumns
	{
		public const string Id = "_id";
	}

	/// <summary>The calendar provider's names; this device keeps no calendars, so its queries find no rows.</summary>
	public static class CalendarContract
	{
		public static class Calendars
		{
			public static Android.Net.Uri ContentUri => Android.Net.Uri.Parse("content://com.android.calendar/calendars");

			public static class InterfaceConsts
			{
				public const string CalendarDisplayName = "calendar_displayName";
				public const string AccountName = "account_name";
				public const string AccountType = "account_type";
				public const string CalendarColor = "calendar_color";
				public const string CalendarAccessLevel = "calendar_access_level";
				public const string CalendarTimeZone = "calendar_timezone";
				public const string Visible = "visible";
				public const string SyncEvents = "sync_events";
				public const string OwnerAccount = "ownerAccount";
			}
		}

		public static class Events
		{
			public static Android.Net.Uri ContentUri => Android.Net.Uri.Parse("content://com.android.calendar/events");
		}
	}

	public static class Settings
	{
		public const string ActionBluetoothSettings = "android.settings.BLUETOOTH_SETTINGS";
		public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
		public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";

		/// <summary>The secure settings: the device id is this machine's, kept in the app's data folder.</summary>
		public static class Secure
		{
			public const string AndroidId = "android_id";

			public static string GetString(ContentResolver resolver, string name)
			{
				// Every name but android_id gives null here, where Android's Secure settings hold
				// many values. The id is 16 hexadecimal characters, made once and then read back
				// from its file.
				if (name != AndroidId) return null;
				string path = System.IO.Path.Combine(Context.DataRoot, "android_id");
				lock (typeof(Secure))
				{
					if (!System.IO.File.Exists(path))
					{
						System.IO.Directory.CreateDirectory(Context.DataRoot);
						System.IO.File.WriteAllText(path, Guid.NewGuid().ToString("N").Substring(0, 16));
					}
					return System.IO.File.ReadAllText(path).Trim();
				}
			}
		}
	}
}

namespace Android.Preferences
{
	// Named by the app's using lines; nothing of it is called.
	public static class PreferenceManager
	{
	}
}

namespace Android.Accounts
{
	public class Account : Java.Lang.Object
	{
		public Account(string name, string type) { Name = name; Type = type; }
		public string Name { get; }
		public string Type { get; }
	}

	public class AccountAuthenticatorResponse : Java.Lang.Object { }

	public abstract class AbstractAccountAuthenticator : Java.Lang.Object
	{
		protected AbstractAccountAuthenticator(Context context) { }
		public Android.OS.IBinder IBinder { get; } = new Android.OS.Binder();
		public abstract Bundle AddAccount(AccountAuthenticatorResponse response, string accountType, string authTokenType, string[] requiredFeatures, Bundle options);
		public virtual Bundle GetAccountRemovalAllowed(AccountAuthenticatorResponse response, Account account) { var result = new Bundle(); result.PutBoolean("booleanResult", true); return result; }
		public abstract Bundle GetAuthToken(AccountAuthenticatorResponse response, Account account, string authTokenType, Bundle options);
		public abstract Bundle ConfirmCredentials(AccountAuthenticatorResponse response, Account account, Bundle options);
		public abstract Bundle EditProperties(AccountAuthenticatorResponse response, string accountType);
		public abstract string GetAuthTokenLabel(string authTokenType);
		public abstract Bundle HasFeatures(AccountAuthenticatorResponse response, Account account, string[] features);
		public abstract Bundle UpdateCredentials(AccountAuthenticatorResponse response, Account account, string authTokenType, Bundle options);
	}

	/// <summary>The device's accounts, kept in a file of the app's data folder so that they outlive a restart.</summary>
	public class AccountManager : Java.Lang.Object
	{
		public const string KeyAuthtoken = "authtoken";
		private sealed class Entry
		{
			public string Name { get; set; }
			public string Type { get; set; }
			public string Password { get; set; }
			public Dictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
			public Dictionary<string, string> Tokens { get; set; } = new Dictionary<string, string>();
		}

		private static readonly object _Lock = new object();
		private static string FilePath => System.IO.Path.Combine(Context.DataRoot, "accounts.json");

		private static List<Entry> Load() => System.IO.File.Exists(FilePath) ? System.Text.Json.JsonSerializer.Deserialize<List<Entry>>(System.IO.File.ReadAllText(FilePath)) : new List<Entry>();

		private static void Save(List<Entry> entries)
		{
			System.IO.Directory.CreateDirectory(Context.DataRoot);
			System.IO.File.WriteAllText(FilePath + ".tmp", System.Text.Json.JsonSerializer.Serialize(entries));
			System.IO.File.Move(FilePath + ".tmp", FilePath, true);
		}

		private static T Change<T>(Func<List<Entry>, T> change)
		{
			lock (_Lock)
			{
				var entries = Load();
				T result = change(entries);
				Save(entries);
				return result;
			}
		}

		private static Entry Find(List<Entry> entries, Account account) => entries.FirstOrDefault(e => e.Name == account.Name && e.Type == account.Type);

		public static AccountManager Get(Context context) => new AccountManager();
		public Account[] GetAccountsByType(string type) { lock (_Lock) return Load().Where(e => e.Type == type).Select(e => new Account(e.Name, e.Type)).ToArray(); }
		public bool AddAccountExplicitly(Account account, string password, Bundle userdata) => Change(entries =>
		{
			if (Find(entries, account) != null) return false;
			// The userdata bundle is not stored, where Android saves its entries as the new
			// account's user data.
			entries.Add(new Entry { Name = account.Name, Type = account.Type, Password = password });
			return true;
		});
		public bool RemoveAccountExplicitly(Account account) => Change(entries => entries.RemoveAll(e => e.Name == account.Name && e.Type == account.Type) > 0);
		public string GetUserData(Account account, string key) { lock (_Lock) return Find(Load(), account)?.Data.GetValueOrDefault(key); }
		public void SetUserData(Account account, string key, string value) => Change(entries => { var e = Find(entries, account); if (e != null) e.Data[key] = value; return 0; });
		public string PeekAuthToken(Account account, string authTokenType) { lock (_Lock) return Find(Load(), account)?.Tokens.GetValueOrDefault(authTokenType); }
		public void SetAuthToken(Account account, string authTokenType, string authToken) => Change(entries => { var e = Find(entries, account); if (e != null) e.Tokens[authTokenType] = authToken; return 0; });

		/// <summary>Forgets the token wherever an account of the type holds it.</summary>
		public void InvalidateAuthToken(string accountType, string authToken) => Change(entries =>
		{
			foreach (var e in entries.Where(e => e.Type == accountType))
			{
				foreach (var key in e.Tokens.Where(t => t.Value == authToken).Select(t => t.Key).ToList()) e.Tokens.Remove(key);
			}
			return 0;
		});
	}
}

namespace Android.Icu.Util
{
	public enum CalendarField { Year = 1, Month = 2, WeekOfYear = 3, WeekOfMonth = 4, Date = 5, DayOfYear = 6, DayOfWeek = 7 }

	/// <summary>A Gregorian calendar in the local time zone, weeks starting on Sunday.</summary>
	public class Calendar : Java.Lang.Object
	{
		private DateTime _Time = DateTime.Now;
		public static Calendar Instance => new Calendar();
		public long TimeInMillis { get => new DateTimeOffset(_Time).ToUnixTimeMilliseconds(); set => _Time = DateTimeOffset.FromUnixTimeMilliseconds(value).LocalDateTime; }
		public Java.Util.Date Time { get => new Java.Util.Date(TimeInMillis); set => TimeInMillis = value.Time; }

		/// <summary>Months count from 0 and days of the week from Sunday = 1, as on the platform.</summary>
		public int Get(CalendarField field) => field switch
		{
			CalendarField.Year => _Time.Year,
			CalendarField.Month => _Time.Month - 1,
			CalendarField.WeekOfYear => System.Globalization.CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(_Time, System.Globalization.CalendarWeekRule.FirstDay, System.DayOfWeek.Sunday),
			CalendarField.WeekOfMonth => (_Time.Day - 1 + (int)new DateTime(_Time.Year, _Time.Month, 1).DayOfWeek) / 7 + 1,
			CalendarField.Date => _Time.Day,
			CalendarField.DayOfYear => _Time.DayOfYear,
			CalendarField.DayOfWeek => (int)_Time.DayOfWeek + 1,
			_ => throw new Java.Lang.IllegalArgumentException("field " + field),
		};

		/// <summary>
		/// Setting a field works by adding the difference, so on 31 January setting Month to 1
		/// gives the last day of February, because AddMonths clamps the day. Android's lenient
		/// calendar rolls over into early March instead.
		/// </summary>
		public void Set(CalendarField field, int value) => Add(field, value - Get(field));
		/// <summary>
		/// Both Set overloads rebuild the time with milliseconds at 0, where Android's set leaves
		/// the milliseconds as they were.
		/// </summary>
		public void Set(int year, int month, int date) => _Time = new DateTime(year, 1, 1, _Time.Hour, _Time.Minute, _Time.Second).AddMonths(month).AddDays(date - 1);
		public void Set(int year, int month, int date, int hourOfDay, int minute) => _Time = new DateTime(year, 1, 1, 0, 0, _Time.Second).AddMonths(month).AddDays(date - 1).AddHours(hourOfDay).AddMinutes(minute);

		public void Add(CalendarField field, int amount) => _Time = field switch
		{
			CalendarField.Year => _Time.AddYears(amount),
			CalendarField.Month => _Time.AddMonths(amount),
			CalendarField.WeekOfYear or CalendarField.WeekOfMonth => _Time.AddDays(7 * amount),
			CalendarField.Date or CalendarField.DayOfYear or CalendarField.DayOfWeek => _Time.AddDays(amount),
			_ => throw new Java.Lang.IllegalArgumentException("field " + field),
		};
	}
}

namespace Android.Net
{
	public enum TransportType { Cellular = 0, Wifi = 1, Bluetooth = 2, Ethernet = 3 }

	public enum NetCapability { Internet = 12, Validated = 16 }

	public class Network : Java.Lang.Object { }

	/// <summary>The device is on Wi-Fi with internet (the app counts only Wi-Fi and cellular networks as online).</summary>
	public class NetworkCapabilities : Java.Lang.Object
	{
		public bool HasTransport(TransportType transportType) => transportType == TransportType.Wifi;
	}

	public class NetworkInfo : Java.Lang.Object
	{
		public bool IsConnected => true;
	}

	public class NetworkRequest : Java.Lang.Object
	{
		public class Builder : Java.Lang.Object
		{
			public Builder AddCapability(NetCapability capability) => this;
			public NetworkRequest Build() => new NetworkRequest();
		}
	}

	public class ConnectivityManager : Java.Lang.Object
	{
		public class NetworkCallback : Java.Lang.Object
		{
			public virtual void OnAvailable(Network network) { }
			public virtual void OnLost(Network network) { }
		}

		private static readonly Network _Network = new Network();
		public Network ActiveNetwork => _Network;
		public NetworkInfo ActiveNetworkInfo => new NetworkInfo();
		public NetworkCapabilities GetNetworkCapabilities(Network network) => new NetworkCapabilities();
		/// <summary>
		/// OnAvailable is posted once to the main looper and OnLost never comes, where Android
		/// calls back on its connectivity thread whenever a matching network appears or is lost.
		/// </summary>
		public void RegisterNetworkCallback(NetworkRequest request, NetworkCallback networkCallback) => Looper.MainLooper.Post(() => networkCallback.OnAvailable(_Network), 0);
		public void UnregisterNetworkCallback(NetworkCallback networkCallback) { }
	}
}

namespace Android.Content
{
	public class ClipData : Java.Lang.Object
	{
		private ClipData(string text) { Text = text; }
		internal string Text { get; }
		public static ClipData NewPlainText(string label, string text) => new ClipData(text);
	}

	public class ClipboardManager : Java.Lang.Object
	{
		/// <summary>
		/// The clip lives only in this ClipboardManager object, not on a clipboard shared with
		/// other apps as on Android.
		/// </summary>
		public ClipData PrimaryClip { get; set; }
	}
}

namespace Android.Text.Style
{
	public class StyleSpan : Java.Lang.Object
	{
		public StyleSpan(Android.Graphics.TypefaceStyle style) { }
	}
}

namespace Android.Text
{
	public class SpannableString : Java.Lang.Object, ISpanned
	{
		private readonly string _Text;
		public SpannableString(string source) { _Text = source ?? ""; }
		public int Length() => _Text.Length;
		public char CharAt(int index) => _Text[index];
		/// <summary>
		/// Spans are dropped and their range is not checked, where Android keeps them and throws
		/// IndexOutOfBoundsException for a range outside the text.
		/// </summary>
		public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) { }
		public IEnumerator<char> GetEnumerator() => _Text.GetEnumerator();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _Text.GetEnumerator();
		public override string ToString() => _Text;
	}

	public class TextPaint : Android.Graphics.Paint
	{
		public TextPaint() { }
		public TextPaint(Android.Graphics.Paint paint) : base(paint) { }
	}
}

namespace Android.Text.Util
{
	public static class Linkify
	{
		public interface ITransformFilter
		{
			string TransformUrl(Java.Util.Regex.Matcher match, string url);
		}

		/// <summary>
		/// No links are added, where Android turns each match of the pattern into a clickable link
		/// with the given scheme.
		/// </summary>
		public static void AddLinks(Android.Widget.TextView text, Java.Util.Regex.Pattern pattern, string scheme, Java.Lang.Object matchFilter, ITransformFilter transformFilter) { }
	}
}

namespace Android.Text.Format
{
	[Flags]
	public enum FormatStyleFlags { ShowTime = 1, ShowWeekday = 2, ShowYear = 4, NoYear = 8, ShowDate = 16, NumericDate = 131072 }

	public static class DateUtils
	{
		public static string FormatDateTime(Context context, long millis, FormatStyleFlags flags)
		{
			var time = DateTimeOffset.FromUnixTimeMilliseconds(millis).LocalDateTime;
			// The output is numeric whatever the locale, and ShowWeekday and ShowDate have no
			// effect. For example, ShowYear with ShowTime gives yyyy/MM/dd HH:mm, where Android
			// uses the locale's own formats and month names.
			string date = !flags.HasFlag(FormatStyleFlags.NoYear) && (flags.HasFlag(FormatStyleFlags.ShowYear) || flags.HasFlag(FormatStyleFlags.NumericDate)) ? time.ToString("yyyy/MM/dd") : time.ToString("MM/dd");
			return flags.HasFlag(FormatStyleFlags.ShowTime) ? date + " " + time.ToString("HH:mm") : date;
		}
	}
}
