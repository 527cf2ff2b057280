// Stand-in for Android.Content: contexts with their files under a folder of this machine, intents,
// shared preferences kept in an XML file, broadcasts delivered in the process, and the app's resources
// (Android.Content.Res) read from the XML files that the program embeds under Resources/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.OS;

namespace Android.Content
{
	public enum FileCreationMode { Private = 0, Append = 32768, WorldReadable = 1, WorldWriteable = 2 }

	[Flags]
	public enum ActivityFlags { ClearTop = 0x04000000, NewTask = 0x10000000, ClearTask = 0x00008000, SingleTop = 0x20000000, NoHistory = 0x40000000 }

	public abstract class Context : Java.Lang.Object
	{
		public const string ActivityService = "activity";
		public const string BluetoothService = "bluetooth";
		public const string ClipboardService = "clipboard";
		public const string ConnectivityService = "connectivity";
		public const string InputMethodService = "input_method";
		public const string LayoutInflaterService = "layout_inflater";
		public const string LocationService = "location";
		public const string NotificationService = "notification";
		public const string SensorService = "sensor";
		public const string WindowService = "window";
		public const string PowerService = "power";
		public const string VibratorService = "vibrator";
		public const string AudioService = "audio";

		/// <summary>
		/// The folder that holds the app's data on this machine: $AGRIBUSNAVI_DATA, else a temporary
		/// folder of this process (so that processes running side by side share no data).
		/// </summary>
		public static string DataRoot { get; set; } = System.Environment.GetEnvironmentVariable("AGRIBUSNAVI_DATA") ?? Path.Combine(Path.GetTempPath(), "agribusnavi-data", System.Environment.ProcessId.ToString());

		public abstract Context ApplicationContext { get; }
		public virtual Res.Resources Resources => Res.Resources.App;
		public virtual Res.Resources.Theme Theme => Resources.NewTheme();
		public virtual string PackageName => Res.Resources.App.PackageName;
		public virtual PM.PackageManager PackageManager => new PM.PackageManager();
		public virtual PM.ApplicationInfo ApplicationInfo => new PM.ApplicationInfo { PackageName = PackageName, DataDir = DataRoot };
		public virtual ContentResolver ContentResolver => new ContentResolver();
		public virtual Res.AssetManager Assets => new Res.AssetManager();

		public string GetString(int resId) => Resources.GetString(resId);
		public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);
		public string GetText(int resId) => Resources.GetText(resId);
		public Android.Graphics.Color GetColor(int id) => Resources.GetColor(id, null);
		public Res.ColorStateList GetColorStateList(int id) => Resources.GetColorStateList(id, null);
		public Res.TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs) => new Res.TypedArray(set, attrs);
		public Res.TypedArray ObtainStyledAttributes(int[] attrs) => new Res.TypedArray(null, attrs);

		private static string Folder(params string[] parts)
		{
			string path = Path.Combine(new[] { DataRoot }.Concat(parts).ToArray());
			Directory.CreateDirectory(path);
			return path;
		}

		public Java.IO.File FilesDir => new Java.IO.File(Folder("files"));
		public Java.IO.File GetExternalFilesDir(string type) => new Java.IO.File(type == null ? Folder("external", "files") : Folder("external", "files", type));
		public Stream OpenFileOutput(string name, FileCreationMode mode) => new FileStream(Path.Combine(Folder("files"), name), mode == FileCreationMode.Append ? FileMode.Append : FileMode.Create);
		public Stream OpenFileInput(string name)
		{
			string path = Path.Combine(Folder("files"), name);
			if (!File.Exists(path)) throw new Java.IO.FileNotFoundException(path);
			return File.OpenRead(path);
		}
		public bool DeleteFile(string name)
		{
			string path = Path.Combine(Folder("files"), name);
			bool exists = File.Exists(path);
			File.Delete(path);
			return exists;
		}

		public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(Path.Combine(Folder("shared_prefs"), name + ".xml"));

		public virtual void StartActivity(Intent intent) => Android.App.ActivityThread.Start(intent, this as Android.App.Activity, -1);
		public virtual ComponentName StartService(Intent service) => Android.App.ActivityThread.StartService(service, this);
		public ComponentName StartForegroundService(Intent service) => StartService(service);
		public virtual bool StopService(Intent service) => Android.App.ActivityThread.StopService(service);
		public bool BindService(Intent service, IServiceConnection conn, Bind flags) => Android.App.ActivityThread.BindService(service, conn);
		public void UnbindService(IServiceConnection conn) => Android.App.ActivityThread.UnbindService(conn);

		private static readonly ClipboardManager _Clipboard = new ClipboardManager();
		private static readonly Dictionary<string, object> _SystemServices = new Dictionary<string, object>();
		/// <summary>Lets another stand-in provide a system service by its name.</summary>
		public static void RegisterSystemService(string name, Func<Context, object> factory) { lock (_SystemServices) _SystemServices[name] = factory; }
		public virtual Java.Lang.Object GetSystemService(string name)
		{
			if (name == LayoutInflaterService) return new Android.Views.LayoutInflater(this);
			lock (_SystemServices)
			{
				if (_SystemServices.TryGetValue(name, out var factory)) return ((Func<Context, object>)factory)(this) as Java.Lang.Object;
			}
			switch (name)
			{
				case LocationService: return new Android.Locations.LocationManager();
				case SensorService: return new Android.Hardware.SensorManager();
				case ConnectivityService: return new Android.Net.ConnectivityManager();
				case InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
				case NotificationService: return new Android.App.NotificationManager();
				case PowerService: return new PowerManager();
				case VibratorService: return new Vibrator();
				case AudioService: return new Android.Media.AudioManager();
				case ClipboardService: return _Clipboard;
				case WindowService: return new Android.Views.WindowManagerImpl();
				case ActivityService: return new Android.App.ActivityManager();
			}
			return null;
		}

		private static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter, Context Context)> _Receivers = new List<(BroadcastReceiver, IntentFilter, Context)>();
		/// <summary>
		/// Returns null even when a matching sticky broadcast exists, unlike Android, which returns
		/// that sticky intent; receivers are kept in one list shared by all contexts.
		/// </summary>
		public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
		{
			if (receiver != null) lock (_Receivers) _Receivers.Add((receiver, filter, this));
			return null;
		}
		/// <summary>
		/// Unregistering a receiver that was never registered does nothing here, whereas Android
		/// throws IllegalArgumentException.
		/// </summary>
		public void UnregisterReceiver(BroadcastReceiver receiver) { lock (_Receivers) _Receivers.RemoveAll(r => r.Receiver == receiver); }
		public void SendBroadcast(Intent intent)
		{
			List<(BroadcastReceiver Receiver, IntentFilter Filter, Context Context)> targets;
			// Only the action is matched against each filter, unlike Android, which also matches
			// the filter's categories and data.
			lock (_Receivers) targets = _Receivers.Where(r => r.Filter.Actions.Contains(intent.Action)).ToList();
			foreach (var target in targets)
			{
				Looper.MainLooper.Post(() => target.Receiver.OnReceive(target.Context, intent), 0);
			}
		}

		/// <summary>
		/// Every permission is reported as granted in this stub, unlike Android, which answers
		/// Denied for a runtime permission the user has not granted.
		/// </summary>
		public PM.Permission CheckSelfPermission(string permission) => PM.Permission.Granted;
	}

	/// <summary>
	/// Calls are not forwarded to BaseContext as on Android: this wrapper answers with its own
	/// Context members, and only ApplicationContext is redirected, to the application object.
	/// </summary>
	public class ContextWrapper : Context
	{
		public ContextWrapper(Context baseContext) { BaseContext = baseContext; }
		protected ContextWrapper() { }
		public Context BaseContext { get; private set; }
		public override Context ApplicationContext => (Context)Android.App.Application.Context ?? this;
	}

	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		public abstract void OnReceive(Context context, Intent intent);
	}

	public class IntentFilter : Java.Lang.Object
	{
		public IntentFilter(string action) { AddAction(action); }
		public List<string> Actions { get; } = new List<string>();
		public void AddAction(string action) => Actions.Add(action);
	}

	public class ComponentName : Java.Lang.Object
	{
		public ComponentName(Context context, Type type) { PackageName = context?.PackageName; ClassName = type.FullName; Type = type; }
		public string PackageName { get; }
		public string ClassName { get; }
		internal Type Type { get; }
	}

	public class ContentResolver : Java.Lang.Object
	{
		private static readonly Dictionary<(string, string, string), bool> _Sync = new Dictionary<(string, string, string), bool>();
		public static void SetSyncAutomatically(Android.Accounts.Account account, string authority, bool sync) { lock (_Sync) _Sync[(account.Name, account.Type, authority)] = sync; }

		/// <summary>
		/// The URI's path is opened as a file on this machine, unlike Android, which resolves
		/// content URIs through their content provider.
		/// </summary>
		public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(uri.Path);

		/// <summary>A document's name, size and type when the URI's path is a file here; no rows otherwise.</summary>
		public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			var cursor = new Android.Database.MatrixCursor(new[] { "_display_name", "_size", "mime_type" });
			string path = uri?.Path;
			if (path != null && File.Exists(path))
			{
				string mime = Path.GetExtension(path).ToLowerInvariant() switch { ".kml" => "application/vnd.google-earth.kml+xml", ".zip" => "application/zip", ".shp" => "application/octet-stream", ".csv" => "text/csv", _ => "application/octet-stream" };
				cursor.AddRow(new[] { Path.GetFileName(path), new FileInfo(path).Length.ToString(), mime });
			}
			return cursor;
		}
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionGetContent = "android.intent.action.GET_CONTENT";
		public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";
		public const string ActionMain = "android.intent.action.MAIN";
		public const string CategoryOpenable = "android.intent.category.OPENABLE";
		public const string CategoryDefault = "android.intent.category.DEFAULT";
		public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
		public const string CategoryLauncher = "android.intent.category.LAUNCHER";

		public Intent() { }
		public Intent(string action) { Action = action; }
		public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
		public Intent(Context packageContext, Type type) { Component = new ComponentName(packageContext, type); }

		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
		public string DataString => Data?.ToString();
		public string Type { get; set; }
		public string Package { get; set; }
		public ComponentName Component { get; set; }
		public ActivityFlags Flags { get; set; }
		public Bundle Extras { get; private set; }
		public List<string> Categories { get; } = new List<string>();

		private Intent Put(Action<Bundle> put) { put(Extras ??= new Bundle()); return this; }
		public Intent PutExtra(string name, string value) => Put(b => b.PutString(name, value));
		public Intent PutExtra(string name, string[] value) => Put(b => b.PutStringArray(name, value));
		public Intent PutExtra(string name, int value) => Put(b => b.PutInt(name, value));
		public Intent PutExtra(string name, bool value) => Put(b => b.PutBoolean(name, value));
		public Intent PutExtras(Bundle extras) => Put(b => b.PutAll(extras));
		public string GetStringExtra(string name) => Extras?.GetString(name);
		public int GetIntExtra(string name, int defaultValue) => Extras == null ? defaultValue : Extras.GetInt(name, defaultValue);
		public bool GetBooleanExtra(string name, bool defaultValue) => Extras == null ? defaultValue : Extras.GetBoolean(name, defaultValue);
		public Java.Lang.Object GetParcelableExtra(string name) => Extras?.GetParcelable(name);
		public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
		public Intent SetType(string type) { Type = type; return this; }
		public Intent SetPackage(string packageName) { Package = packageName; return this; }
		public Intent AddCategory(string category) { Categories.Add(category); return this; }
		/// <summary>Only the app's own activities can be resolved here.</summary>
		public ComponentName ResolveActivity(PM.PackageManager pm) => Component;
		/// <summary>
		/// Returns the target intent itself, whereas Android wraps it in a new chooser intent
		/// carrying the title.
		/// </summary>
		public static Intent CreateChooser(Intent target, string title) => target;
	}

	public interface IDialogInterface
	{
		void Dismiss();
	}

	public static class DialogInterface
	{
		public const int ButtonPositive = -1;
		public const int ButtonNegative = -2;
	}

	public interface IDialogInterfaceOnClickListener
	{
		void OnClick(IDialogInterface dialog, int which);
	}

	public interface IDialogInterfaceOnDismissListener
	{
		void OnDismiss(IDialogInterface dialog);
	}

	public interface IDialogInterfaceOnCancelListener
	{
		void OnCancel(IDialogInterface dialog);
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) { Which = which; }
		public int Which { get; }
	}

	public enum DialogButtonType { Negative = -2, Neutral = -3, Positive = -1 }

	public interface ISharedPreferences
	{
		bool Contains(string key);
		string GetString(string key, string defValue);
		int GetInt(string key, int defValue);
		long GetLong(string key, long defValue);
		float GetFloat(string key, float defValue);
		bool GetBoolean(string key, bool defValue);
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor : IDisposable
	{
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor PutInt(string key, int value);
		ISharedPreferencesEditor PutLong(string key, long value);
		ISharedPreferencesEditor PutFloat(string key, float value);
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor Remove(string key);
		ISharedPreferencesEditor Clear();
		bool Commit();
		void Apply();
	}

	/// <summary>Preferences kept in one XML file per name, as Android keeps them.</summary>
	internal sealed class SharedPreferences : ISharedPreferences
	{
		private static readonly Dictionary<string, SharedPreferences> _Open = new Dictionary<string, SharedPreferences>();
		private readonly string _Path;
		private readonly Dictionary<string, object> _Values = new Dictionary<string, object>();
		private bool _HadFile;

		public static SharedPreferences Open(string path)
		{
			lock (_Open)
			{
				// One object a file, as on Android, also while the file is not yet written; only a file
				// removed after it was read or written is opened afresh.
				if (!_Open.TryGetValue(path, out var preferences) || preferences._HadFile && !File.Exists(path)) _Open[path] = preferences = new SharedPreferences(path);
				return preferences;
			}
		}

		private SharedPreferences(string path)
		{
			_Path = path;
			if (!File.Exists(path)) return;
			_HadFile = true;
			foreach (var element in XDocument.Load(path).Root.Elements())
			{
				string key = (string)element.Attribute("name");
				string value = (string)element.Attribute("value");
				switch (element.Name.LocalName)
				{
					case "string": _Values[key] = element.Value; break;
					case "int": _Values[key] = int.Parse(value); break;
					case "long": _Values[key] = long.Parse(value); break;
					case "float": _Values[key] = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); break;
					case "boolean": _Values[key] = bool.Parse(value); break;
					case "set": _Values[key] = element.Elements().Select(e => e.Value).ToList(); break;
				}
			}
		}

		public IDictionary<string, object> All { get { lock (_Values) return new Dictionary<string, object>(_Values); } }
		public bool Contains(string key) { lock (_Values) return _Values.ContainsKey(key); }
		/// <summary>
		/// A stored value of another type gives the default here, unlike Android, which throws
		/// ClassCastException.
		/// </summary>
		private T Read<T>(string key, T defValue) { lock (_Values) return _Values.TryGetValue(key, out var value) && value is T typed ? typed : defValue; }
		public string GetString(string key, string defValue) => Read(key, defValue);
		public int GetInt(string key, int defValue) => Read(key, defValue);
		public long GetLong(string key, long defValue) => Read(key, defValue);
		public float GetFloat(string key, float defValue) => Read(key, defValue);
		public bool GetBoolean(string key, bool defValue) => Read(key, defValue);
		public ICollection<string> GetStringSet(string key, ICollection<string> defValues) => Read<List<string>>(key, null) ?? defValues;
		public ISharedPreferencesEditor Edit() => new Editor(this);

		private void Save()
		{
			var root = new XElement("map");
			lock (_Values)
			{
				foreach (var pair in _Values)
				{
					switch (pair.Value)
					{
						case string s: root.Add(new XElement("string", new XAttribute("name", pair.Key), s)); break;
						case int i: root.Add(new XElement("int", new XAttribute("name", pair.Key), new XAttribute("value", i))); break;
						case long l: root.Add(new XElement("long", new XAttribute("name", pair.Key), new XAttribute("value", l))); break;
						case float f: root.Add(new XElement("float", new XAttribute("name", pair.Key), new XAttribute("value", f.ToString("R", System.Globalization.CultureInfo.InvariantCulture)))); break;
						case bool b: root.Add(new XElement("boolean", new XAttribute("name", pair.Key), new XAttribute("value", b ? "true" : "false"))); break;
						case List<string> set: root.Add(new XElement("set", new XAttribute("name", pair.Key), set.Select(v => new XElement("string", v)))); break;
					}
				}
				Directory.CreateDirectory(Path.GetDirectoryName(_Path));
				new XDocument(root).Save(_Path + ".tmp");
				File.Move(_Path + ".tmp", _Path, true);
				_HadFile = true;
			}
		}

		private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			private readonly SharedPreferences _Owner;
			private readonly Dictionary<string, object> _Changes = new Dictionary<string, object>();
			private bool _Clear;
			public Editor(SharedPreferences owner) { _Owner = owner; }
			private ISharedPreferencesEditor Put(string key, object value) { _Changes[key] = value; return this; }
			public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
			public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
			public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
			public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
			public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
			public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values) => Put(key, values?.ToList());
			public ISharedPreferencesEditor Remove(string key) => Put(key, null);
			public ISharedPreferencesEditor Clear() { _Clear = true; return this; }
			/// <summary>
			/// Writes the file at once on the calling thread, unlike Android, which commits to
			/// memory and writes to disk in the background.
			/// </summary>
			public void Apply() => Commit();
			public bool Commit()
			{
				lock (_Owner._Values)
				{
					if (_Clear) _Owner._Values.Clear();
					foreach (var change in _Changes)
					{
						if (change.Value == null) _Owner._Values.Remove(change.Key);
						else _Owner._Values[change.Key] = change.Value;
					}
					_Owner.Save();
				}
				// Always true: a failed write throws out of Save instead of returning false as on
				// Android.
				return true;
			}
		}
	}
}
