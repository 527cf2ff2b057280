// Stand-in for the remaining platform pieces the app calls: progress dialogs, gesture detection, view
// stubs, video views (play nothing), service binding in the process, process importance, sound pools
// (silent), java.io/java.net/java.security helpers over .NET's, content queries of files, the
// permission names, and the Xamarin.Android HTTP handler (.NET's).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;

namespace Android
{
	public static class Manifest
	{
		public static class Permission
		{
			public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
			public const string BluetoothConnect = "android.permission.BLUETOOTH_CONNECT";
			public const string BluetoothScan = "android.permission.BLUETOOTH_SCAN";
			public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
			public const string ReadCalendar = "android.permission.READ_CALENDAR";
			public const string WriteCalendar = "android.permission.WRITE_CALENDAR";
		}
	}
}

namespace Android.App
{
	public enum ProgressDialogStyle { Spinner = 0, Horizontal = 1 }

	public class ProgressDialog : AlertDialog
	{
		public ProgressDialog(Context context) : base(context) { }
		public void SetProgressStyle(ProgressDialogStyle style) { }
	}

	public enum Importance { Foreground = 100, ForegroundService = 125, Visible = 200, Service = 300, Cached = 400, Gone = 1000 }

	/// <summary>One process, the app's: in the foreground while one of its activities is resumed.</summary>
	public class ActivityManager : Java.Lang.Object
	{
		public class RunningAppProcessInfo : Java.Lang.Object
		{
			public string ProcessName { get; set; }
			public Importance Importance { get; set; }
			public int Pid { get; set; }
		}

		public IList<RunningAppProcessInfo> RunningAppProcesses => new List<RunningAppProcessInfo>
		{
			new RunningAppProcessInfo { ProcessName = Android.Content.Res.Resources.App.PackageName, Pid = Android.OS.Process.MyPid(), Importance = ActivityThread.Top?.HasWindowFocus == true ? Importance.Foreground : Importance.Cached },
		};
	}
}

namespace Android.Content
{
	[Flags]
	public enum Bind { None = 0, AutoCreate = 1, Important = 64 }

	public interface IServiceConnection : Android.Runtime.IJavaObject
	{
		void OnServiceConnected(ComponentName name, Android.OS.IBinder service);
		void OnServiceDisconnected(ComponentName name);
	}

	public interface ICursor : IDisposable
	{
		int Count { get; }
		int ColumnCount { get; }
		long GetLong(int columnIndex);
		int GetInt(int columnIndex);
		bool MoveToNext();
		string GetColumnName(int columnIndex);
		string GetString(int columnIndex);
		void Close();
	}
}

namespace Android.Database
{
	/// <summary>The rows of a content query, column name to value.</summary>
	public sealed class MatrixCursor : Java.Lang.Object, Android.Content.ICursor
	{
		private readonly string[] _Columns;
		private readonly List<string[]> _Rows = new List<string[]>();
		private int _Position = -1;
		public MatrixCursor(string[] columnNames) { _Columns = columnNames; }
		/// <summary>
		/// The row is kept whatever its length, where Android's MatrixCursor throws
		/// IllegalArgumentException unless it has one value per column.
		/// </summary>
		public void AddRow(string[] values) => _Rows.Add(values);
		public int Count => _Rows.Count;
		public int ColumnCount => _Columns.Length;
		/// <summary>
		/// A null cell throws here, both in GetLong and in GetInt below, where Android's
		/// MatrixCursor gives 0.
		/// </summary>
		public long GetLong(int columnIndex) => long.Parse(_Rows[_Position][columnIndex]);
		public int GetInt(int columnIndex) => int.Parse(_Rows[_Position][columnIndex]);
		public bool MoveToNext() => ++_Position < _Rows.Count;
		public string GetColumnName(int columnIndex) => _Columns[columnIndex];
		public string GetString(int columnIndex) => _Rows[_Position][columnIndex];
		public void Close() { }
	}
}

namespace Android.Views
{
	/// <summary>Tells its listener of downs, single taps and scrolls from the touches it is handed.</summary>
	public class GestureDetector : Java.Lang.Object
	{
		public interface IOnGestureListener
		{
			bool OnDown(MotionEvent e);
			bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
			void OnLongPress(MotionEvent e);
			bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
			void OnShowPress(MotionEvent e);
			bool OnSingleTapUp(MotionEvent e);
		}

		public interface IOnDoubleTapListener
		{
			bool OnDoubleTap(MotionEvent e);
			bool OnDoubleTapEvent(MotionEvent e);
			bool OnSingleTapConfirmed(MotionEvent e);
		}

		private readonly IOnGestureListener _Listener;
		private IOnDoubleTapListener _DoubleTap;
		private MotionEvent _Down;
		private MotionEvent _Last;
		private bool _Moved;

		public GestureDetector(Context context, IOnGestureListener listener) { _Listener = listener; _DoubleTap = listener as IOnDoubleTapListener; }
		public void SetOnDoubleTapListener(IOnDoubleTapListener onDoubleTapListener) => _DoubleTap = onDoubleTapListener;

		public bool OnTouchEvent(MotionEvent e)
		{
			switch (e.ActionMasked)
			{
				case MotionEventActions.Down:
					_Down = _Last = e;
					_Moved = false;
					return _Listener.OnDown(e);
				case MotionEventActions.Move:
					if (_Down == null) return false;
					// Any Move counts as movement, with none of the touch slop Android's detector
					// allows, so the slightest drift turns a tap into a scroll and suppresses the
					// single tap.
					_Moved = true;
					bool scrolled = _Listener.OnScroll(_Down, e, _Last.GetX() - e.GetX(), _Last.GetY() - e.GetY());
					_Last = e;
					return scrolled;
				case MotionEventActions.Up:
					if (_Down == null) return false;
					bool handled = !_Moved && _Listener.OnSingleTapUp(e);
					// OnSingleTapConfirmed is called at once on the up, where Android waits out
					// the double-tap timeout. No double tap, fling, long press or show press is
					// ever reported here.
					if (!_Moved) _DoubleTap?.OnSingleTapConfirmed(e);
					_Down = null;
					return handled;
			}
			return false;
		}
	}

	/// <summary>A placeholder for a layout: inflating it puts the layout in its place.</summary>
	public sealed class ViewStub : View
	{
		private readonly int _Layout;
		private readonly int _InflatedId;

		public ViewStub(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			_Layout = Resources.IdOfReference(attrs?.GetAttributeValue(LayoutInflater.AndroidNamespace, "layout"));
			_InflatedId = Resources.IdOfReference(attrs?.GetAttributeValue(LayoutInflater.AndroidNamespace, "inflatedId"));
		}

		public View Inflate()
		{
			var parent = Parent as ViewGroup ?? throw new Java.Lang.IllegalStateException("ViewStub must have a non-null ViewGroup viewParent");
			var view = new LayoutInflater(Context).Inflate(_Layout, parent, false);
			if (_InflatedId != 0) view.Id = _InflatedId;
			int index = parent.IndexOfChild(this);
			parent.RemoveView(this);
			// The new view is added without the stub's layout parameters, which Android's ViewStub
			// hands on to the inflated view when it replaces itself.
			parent.AddView(view, index);
			return view;
		}
	}
}

namespace Android.Widget
{
	/// <summary>Plays nothing: a started video completes at once.</summary>
	public class VideoView : SurfaceViewBase
	{
		public VideoView(Context context) : base(context) { }
		public VideoView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public VideoView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
		public event EventHandler Completion;
		public event EventHandler Prepared;
		public void SetVideoURI(Android.Net.Uri uri) => Post(() => Prepared?.Invoke(this, EventArgs.Empty));
		public void Start() => Post(() => Completion?.Invoke(this, EventArgs.Empty));
		/// <summary>The listener hears the end of the video with a player of its own, which replays nothing.</summary>
		public void SetOnCompletionListener(Android.Media.MediaPlayer.IOnCompletionListener listener) => Completion += (s, e) => listener.OnCompletion(new Android.Media.MediaPlayer());
	}

	public class SurfaceViewBase : View
	{
		public SurfaceViewBase(Context context) : base(context) { }
		public SurfaceViewBase(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}
}

namespace Android.Media
{
	public enum AudioUsageKind { Media = 1, Notification = 5, Alarm = 4 }

	public enum AudioContentType { Unknown = 0, Speech = 1, Music = 2, Movie = 3, Sonification = 4 }

	public class AudioAttributes : Java.Lang.Object
	{
		public class Builder : Java.Lang.Object
		{
			public Builder SetUsage(AudioUsageKind usage) => this;
			public Builder SetContentType(AudioContentType contentType) => this;
			public AudioAttributes Build() => new AudioAttributes();
		}
	}

	/// <summary>Loads the app's sounds by id and plays nothing.</summary>
	public class SoundPool : Java.Lang.Object
	{
		public class Builder : Java.Lang.Object
		{
			public Builder SetAudioAttributes(AudioAttributes attributes) => this;
			public Builder SetMaxStreams(int maxStreams) => this;
			public SoundPool Build() => new SoundPool();
		}

		private int _Next;
		public int Load(Context context, int resId, int priority) => ++_Next;
		public int Play(int soundID, float leftVolume, float rightVolume, int priority, int loop, float rate) => soundID <= _Next ? soundID : 0;
	}
}

namespace Java.IO
{
	public class FileDescriptor : Java.Lang.Object
	{
		private readonly FileStream _Stream;
		internal FileDescriptor(FileStream stream) { _Stream = stream; }
		public void Sync() => _Stream.Flush(true);
	}

	public class OutputStream : Java.Lang.Object
	{
		private protected System.IO.Stream Stream;
		public void Write(byte[] buffer) => Stream.Write(buffer, 0, buffer.Length);
		public void Flush() => Stream.Flush();
		public void Close() => Stream.Dispose();
		protected override void Dispose(bool disposing) { if (disposing) Stream.Dispose(); }
	}

	public class FileOutputStream : OutputStream
	{
		public FileOutputStream(File file) : this(file, false) { }
		public FileOutputStream(File file, bool append)
		{
			Stream = new FileStream(file.AbsolutePath, append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.Read);
			FD = new FileDescriptor((FileStream)Stream);
		}
		public FileDescriptor FD { get; }
	}
}

namespace Java.Security
{
	public class SecureRandom : Java.Lang.Object
	{
		public int NextInt(int bound) => System.Security.Cryptography.RandomNumberGenerator.GetInt32(bound);
	}
}

namespace Java.Net
{
	public enum HttpStatus { Ok = 200, NotFound = 404 }

	public class URL : Java.Lang.Object
	{
		public URL(string spec) { Uri = new System.Uri(spec); }
		internal System.Uri Uri { get; }
		public URLConnection OpenConnection() => new HttpURLConnection(Uri);
	}

	public class URLConnection : Java.Lang.Object { }

	/// <summary>An HTTP request over .NET's HttpClient.</summary>
	public class HttpURLConnection : URLConnection
	{
		private readonly System.Uri _Uri;
		private readonly Dictionary<string, string> _Headers = new Dictionary<string, string>();
		private System.Net.Http.HttpResponseMessage _Response;
		internal HttpURLConnection(System.Uri uri) { _Uri = uri; }
		public int ReadTimeout { get; set; }
		public int ConnectTimeout { get; set; }
		public string RequestMethod { get; set; } = "GET";
		public bool InstanceFollowRedirects { get; set; } = true;
		public void SetRequestProperty(string key, string value) => _Headers[key] = value;
		public void Connect()
		{
			if (_Response != null) return;
			var handler = new System.Net.Http.HttpClientHandler { AllowAutoRedirect = InstanceFollowRedirects };
			// Both timeouts are summed into one limit for the whole request, and 100000 ms is used
			// when both are 0. Java applies each one separately and treats 0 as no limit.
			var client = new System.Net.Http.HttpClient(handler) { Timeout = TimeSpan.FromMilliseconds(ConnectTimeout + ReadTimeout > 0 ? ConnectTimeout + ReadTimeout : 100000) };
			var request = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod(RequestMethod), _Uri);
			// Content headers such as Content-Type are refused by the request's header collection
			// and dropped without error, where Java sends any request property.
			foreach (var header in _Headers) request.Headers.TryAddWithoutValidation(header.Key, header.Value);
			// A timeout comes out as .NET's TaskCanceledException and is not turned into an
			// IOException, where Java throws SocketTimeoutException.
			try { _Response = client.Send(request); }
			catch (System.Net.Http.HttpRequestException e) { throw new Java.IO.IOException(e.Message); }
		}
		public HttpStatus ResponseCode { get { Connect(); return (HttpStatus)(int)_Response.StatusCode; } }
		/// <summary>
		/// A 4xx or 5xx response still yields its body here, where Java's getInputStream throws an
		/// IOException for those (FileNotFoundException for 404).
		/// </summary>
		public System.IO.Stream InputStream { get { Connect(); return _Response.Content.ReadAsStream(); } }
		public void Disconnect() => _Response?.Dispose();
	}
}

namespace Android.Icu.Text
{
	/// <summary>Formats dates with the pattern letters the app uses (E, d, M, y, H, m, s) in the device locale.</summary>
	public class SimpleDateFormat : Java.Lang.Object
	{
		private readonly string _Pattern;
		public SimpleDateFormat(string pattern) { _Pattern = pattern; }
		public string Format(Java.Util.Date date)
		{
			string pattern = _Pattern.Replace("EEEE", "dddd").Replace("E", "ddd");
			if (pattern.Length == 1) pattern = "%" + pattern;
			return DateTimeOffset.FromUnixTimeMilliseconds(date.Time).LocalDateTime.ToString(pattern, System.Globalization.CultureInfo.CurrentCulture);
		}
	}
}

namespace AndroidX.Core.Content.PM
{
	public static class PackageInfoCompat
	{
		public static long GetLongVersionCode(Android.Content.PM.PackageInfo info) => info.LongVersionCode;
	}
}

namespace AndroidX.AppCompat.Content.Res
{
	// Named by the app's using lines; nothing of it is called.
	public static class AppCompatResources
	{
	}
}

namespace Xamarin.Android.Net
{
	/// <summary>The platform's HTTP handler is .NET's here.</summary>
	public class AndroidClientHandler : System.Net.Http.HttpClientHandler { }
}
