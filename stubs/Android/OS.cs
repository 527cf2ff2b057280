// Stand-in for Android.OS: bundles, a main looper that runs posted work on its own thread, handlers,
// build information of this machine, and process/system clock helpers.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
	public enum BuildVersionCodes { M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30, S = 31, Tiramisu = 33, UpsideDownCake = 34 }

	public static class Build
	{
		public static class VERSION
		{
			/// <summary>
			/// These are fixed at level 34 and release 14 whatever the machine, where Android
			/// reports the device's own values.
			/// </summary>
			public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
			public static string Release => "14";
		}

		public static string Model => "stand-in";
		public static string Manufacturer => "stand-in";
	}

	public interface IParcelable { }

	public class Bundle : Java.Lang.Object
	{
		private readonly Dictionary<string, object> _Values = new Dictionary<string, object>();

		public Bundle() { }
		public static Bundle Empty => new Bundle();
		private T Read<T>(string key, T defaultValue) => _Values.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;
		public void PutString(string key, string value) => _Values[key] = value;
		public void PutStringArray(string key, string[] value) => _Values[key] = value;
		public void PutInt(string key, int value) => _Values[key] = value;
		public void PutLong(string key, long value) => _Values[key] = value;
		public void PutFloat(string key, float value) => _Values[key] = value;
		public void PutDouble(string key, double value) => _Values[key] = value;
		public void PutBoolean(string key, bool value) => _Values[key] = value;
		public void PutParcelable(string key, IParcelable value) => _Values[key] = value;
		public void PutAll(Bundle other) { foreach (var pair in other._Values) _Values[pair.Key] = pair.Value; }
		public string GetString(string key) => Read<string>(key, null);
		public string GetString(string key, string defaultValue) => Read(key, defaultValue);
		public int GetInt(string key, int defaultValue = 0) => Read(key, defaultValue);
		public long GetLong(string key, long defaultValue = 0) => Read(key, defaultValue);
		public float GetFloat(string key, float defaultValue = 0) => Read(key, defaultValue);
		public bool GetBoolean(string key, bool defaultValue = false) => Read(key, defaultValue);
		public Java.Lang.Object GetParcelable(string key) => Read<Java.Lang.Object>(key, null);
	}

	public sealed class Message : Java.Lang.Object
	{
		public int What;
		public Handler Target { get; internal set; }
		public Bundle Data { get; set; } = new Bundle();
	}

	/// <summary>A message loop on one thread. The main looper's thread starts on first use and stands for the UI thread.</summary>
	public sealed class Looper : Java.Lang.Object
	{
		private static readonly Lazy<Looper> _Main = new Lazy<Looper>(() => new Looper("main"));

		private readonly SortedList<(long, long), Action> _Queue = new SortedList<(long, long), Action>();
		private long _Sequence;

		private Looper(string name)
		{
			Thread = new Thread(Loop) { IsBackground = true, Name = name };
			Thread.Start();
		}

		public static Looper MainLooper => _Main.Value;
		public Thread Thread { get; }
		public bool IsCurrentThread => Thread.CurrentThread == Thread;

		internal long Post(Action action, long delayMillis)
		{
			lock (_Queue)
			{
				long id = ++_Sequence;
				_Queue.Add((System.Environment.TickCount64 + Math.Max(0, delayMillis), id), action);
				Monitor.PulseAll(_Queue);
				return id;
			}
		}

		/// <summary>Runs the action on this looper and waits until it has run (for the host and its tests).</summary>
		public void RunAndWait(Action action)
		{
			if (IsCurrentThread) { action(); return; }
			System.Exception error = null;
			using var done = new ManualResetEventSlim();
			Post(() => { try { action(); } catch (System.Exception e) { error = e; } finally { done.Set(); } }, 0);
			done.Wait();
			if (error != null) throw new AggregateException(error);
		}

		private void Loop()
		{
			while (true)
			{
				Action next;
				lock (_Queue)
				{
					while (_Queue.Count == 0 || _Queue.Keys[0].Item1 > System.Environment.TickCount64)
					{
						Monitor.Wait(_Queue, _Queue.Count == 0 ? Timeout.Infinite : (int)Math.Max(1, _Queue.Keys[0].Item1 - System.Environment.TickCount64));
					}
					next = _Queue.Values[0];
					_Queue.RemoveAt(0);
				}
				try
				{
					next();
				}
				catch (System.Exception e)
				{
					// Posted work that throws is written to standard error and the loop goes on,
					// where on Android an uncaught exception on the main thread ends the process.
					Console.Error.WriteLine("Looper " + Thread.Name + ": " + e);
				}
			}
		}
	}

	public class Handler : Java.Lang.Object
	{
		private readonly Looper _Looper;

		public Handler(Looper looper) { _Looper = looper; }

		public virtual void HandleMessage(Message msg) { }
		public bool Post(Action action) => PostDelayed(action, 0);
		public bool PostDelayed(Action action, long delayMillis) => Enqueue(new Entry { Owner = this, Action = action }, delayMillis);
		public Message ObtainMessage(int what) => new Message { Target = this, What = what };
		public bool SendMessage(Message msg) => SendMessageDelayed(msg, 0);
		public bool SendMessageDelayed(Message msg, long delayMillis)
		{
			msg.Target = this;
			return Enqueue(new Entry { Owner = this, Message = msg }, delayMillis);
		}

		private bool Enqueue(Entry entry, long delayMillis)
		{
			_Looper.Post(entry.Run, delayMillis);
			return true;
		}

		private sealed class Entry
		{
			public Handler Owner;
			public Action Action;
			public Message Message;
			public void Run()
			{
				if (Message != null) Owner.HandleMessage(Message);
				else Action();
			}
		}
	}

	/// <summary>The external storage is a folder of the app's data folder, always mounted.</summary>
	public static class Environment
	{
		public const string MediaMounted = "mounted";
		public const string DirectoryDocuments = "Documents";
		public static string ExternalStorageState => MediaMounted;
		public static Java.IO.File ExternalStorageDirectory
		{
			get
			{
				string path = System.IO.Path.Combine(Android.Content.Context.DataRoot, "external", "storage");
				System.IO.Directory.CreateDirectory(path);
				return new Java.IO.File(path);
			}
		}
	}

	public static class Process
	{
		public static int MyPid() => System.Environment.ProcessId;
		/// <summary>
		/// Any pid ends this whole process with exit code 0, where Android kills only the process
		/// with the given pid.
		/// </summary>
		public static void KillProcess(int pid) => System.Environment.Exit(0);
	}
}
