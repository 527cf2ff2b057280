// Stand-in for the Xamarin.Android runtime (Android.Runtime) and the java.lang/java.io types the app calls.
// There is no Java VM here: a Java object is a plain .NET object.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Runtime
{
	public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

	public interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}

	/// <summary>Resource ids are the app's constants as compiled; nothing is renumbered.</summary>
	public static class ResourceIdManager
	{
		public static void UpdateIdValues() { }
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class GeneratedEnumAttribute : Attribute { }

	/// <summary>A java.util.Map: its entries are shared by every dictionary made from its handle.</summary>
	public class JavaDictionary : Java.Lang.Object, System.Collections.IDictionary
	{
		internal readonly Dictionary<object, object> Map;

		public JavaDictionary() { Map = new Dictionary<object, object>(); }
		public JavaDictionary(IntPtr handle, JniHandleOwnership transfer) { Map = Java.Lang.Object.GetObject<JavaDictionary>(handle, transfer)?.Map ?? new Dictionary<object, object>(); }

		public object this[object key] { get => Map.TryGetValue(key, out var value) ? value : null; set => Map[key] = value; }
		public System.Collections.ICollection Keys => Map.Keys;
		public System.Collections.ICollection Values => Map.Values;
		public bool IsReadOnly => false;
		public bool IsFixedSize => false;
		public int Count => Map.Count;
		public bool IsSynchronized => false;
		public object SyncRoot => Map;
		public void Add(object key, object value) => Map.Add(key, value);
		public void Clear() => Map.Clear();
		public bool Contains(object key) => Map.ContainsKey(key);
		public void Remove(object key) => Map.Remove(key);
		public void CopyTo(Array array, int index) => ((System.Collections.ICollection)Map).CopyTo(array, index);
		public System.Collections.IDictionaryEnumerator GetEnumerator() => ((System.Collections.IDictionary)Map).GetEnumerator();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
	}

	/// <summary>A typed view of a java.util.Map.</summary>
	public class JavaDictionary<K, V> : JavaDictionary, IDictionary<K, V>
	{
		public JavaDictionary(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

		public V this[K key] { get => Map.TryGetValue(key, out var value) ? (V)value : default; set => Map[key] = value; }
		public new ICollection<K> Keys => Map.Keys.Cast<K>().ToList();
		public new ICollection<V> Values => Map.Values.Cast<V>().ToList();
		public void Add(K key, V value) => Map.Add(key, value);
		public bool ContainsKey(K key) => Map.ContainsKey(key);
		public bool Remove(K key) => Map.Remove(key);
		public bool TryGetValue(K key, out V value)
		{
			bool found = Map.TryGetValue(key, out var raw);
			value = found ? (V)raw : default;
			return found;
		}
		public void Add(KeyValuePair<K, V> item) => Map.Add(item.Key, item.Value);
		public bool Contains(KeyValuePair<K, V> item) => Map.TryGetValue(item.Key, out var raw) && Equals(raw, item.Value);
		public void CopyTo(KeyValuePair<K, V>[] array, int arrayIndex) { foreach (var pair in this) array[arrayIndex++] = pair; }
		public bool Remove(KeyValuePair<K, V> item) => Contains(item) && Map.Remove(item.Key);
		public new IEnumerator<KeyValuePair<K, V>> GetEnumerator() => Map.Select(p => new KeyValuePair<K, V>((K)p.Key, (V)p.Value)).GetEnumerator();
	}
}

namespace Java.Interop
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ExportAttribute : Attribute
	{
		public ExportAttribute(string name) { Name = name; }
		public string Name { get; set; }
	}
}

namespace Android.Runtime
{
	/// <summary>An array handed to Java as one object.</summary>
	public sealed class JavaArray<T> : Java.Lang.Object
	{
		public JavaArray(IList<T> items) { Items = items; }
		public IList<T> Items { get; }
	}
}

namespace Java.Lang
{
	public class Object : Android.Runtime.IJavaObject
	{
		public static explicit operator int(Object value) => Integer.ToInt(value);
		private static readonly Dictionary<IntPtr, WeakReference<Object>> _Peers = new Dictionary<IntPtr, WeakReference<Object>>();
		private static long _NextHandle;
		private IntPtr _Handle;

		public Object() { }
		/// <summary>
		/// The handle is ignored: the new object is not bound to it and gets a fresh number when
		/// its Handle is first read, whereas Xamarin.Android wraps the Java object the handle
		/// refers to.
		/// </summary>
		protected Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }

		/// <summary>The object's reference as a JNI handle would be: a number that finds it again (GetObject).</summary>
		public IntPtr Handle
		{
			get
			{
				lock (_Peers)
				{
					if (_Handle == IntPtr.Zero)
					{
						_Handle = new IntPtr(++_NextHandle);
						_Peers[_Handle] = new WeakReference<Object>(this);
					}
					return _Handle;
				}
			}
		}

		public static T GetObject<T>(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) where T : class
		{
			// Gives null for a handle that no object here has read, or whose object has been
			// collected, where Xamarin.Android would create a wrapper for the Java object behind
			// it.
			lock (_Peers) return _Peers.TryGetValue(handle, out var peer) && peer.TryGetTarget(out var target) ? target as T : null;
		}
		public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
		/// <summary>
		/// Releases nothing, since no Java reference is held here; in Xamarin.Android, disposing
		/// drops the object's reference to its Java peer.
		/// </summary>
		protected virtual void Dispose(bool disposing) { }
		/// <summary>
		/// A plain as-cast: an incompatible type gives null here, where Xamarin.Android's JavaCast
		/// throws InvalidCastException.
		/// </summary>
		public T JavaCast<T>() where T : class => this as T;
		public static implicit operator Object(string value) => value == null ? null : new String(value);
		public static implicit operator Object(bool value) => new Boolean(value);
		public static implicit operator Object(int value) => new Integer(value);
		public static implicit operator Object(long value) => new Long(value);
		public static implicit operator Object(double value) => new Double(value);
		public static implicit operator Object(Object[] value) => value == null ? null : new Android.Runtime.JavaArray<Object>(value);
	}

	public interface ICharSequence : IEnumerable<char>
	{
	}

	public sealed class String : Object, ICharSequence
	{
		private readonly string _Value;
		public String(string value) { _Value = value ?? ""; }
		public int Length() => _Value.Length;
		public char CharAt(int index) => _Value[index];
		public IEnumerator<char> GetEnumerator() => _Value.GetEnumerator();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _Value.GetEnumerator();
		public override string ToString() => _Value;
		public override bool Equals(object obj) => obj is String s && s._Value == _Value;
		public override int GetHashCode() => _Value.GetHashCode();
	}

	public sealed class Boolean : Object
	{
		private readonly bool _Value;
		public Boolean(bool value) { _Value = value; }
		public bool BooleanValue() => _Value;
		public override string ToString() => _Value ? "true" : "false";
		public override bool Equals(object obj) => obj is Boolean b && b._Value == _Value;
		public override int GetHashCode() => _Value.GetHashCode();
	}

	public sealed class Integer : Object
	{
		/// <summary>A boxed number as an int, truncated as Java's intValue.</summary>
		internal static int ToInt(Object value) => value switch
		{
			Integer i => i._Value,
			Long l => l.IntValue(),
			Double d => (int)d.DoubleValue(),
			_ => throw new InvalidCastException(),
		};
		private readonly int _Value;
		public Integer(int value) { _Value = value; }
		public int IntValue() => _Value;
		public override string ToString() => _Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		public override bool Equals(object obj) => obj is Integer i && i._Value == _Value;
		public override int GetHashCode() => _Value;
	}

	public sealed class Long : Object
	{
		private readonly long _Value;
		public Long(long value) { _Value = value; }
		public long LongValue() => _Value;
		public int IntValue() => (int)_Value;
		public override string ToString() => _Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		public override bool Equals(object obj) => obj is Long l && l._Value == _Value;
		public override int GetHashCode() => _Value.GetHashCode();
	}

	public sealed class Double : Object
	{
		private readonly double _Value;
		public Double(double value) { _Value = value; }
		public double DoubleValue() => _Value;
		public override string ToString() => _Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		public override bool Equals(object obj) => obj is Double d && d._Value.Equals(_Value);
		public override int GetHashCode() => _Value.GetHashCode();
	}

	public sealed class Void : Object { }

	public static class Math
	{
		public static float Min(float a, float b) => System.Math.Min(a, b);
	}

	/// <summary>This process's runtime: its memory limit is the GC's.</summary>
	public sealed class Runtime : Object
	{
		private static readonly Runtime _Runtime = new Runtime();
		public static Runtime GetRuntime() => _Runtime;
		/// <summary>
		/// Reports the .NET GC's available memory, not a Java heap limit as on a device.
		/// </summary>
		public long MaxMemory() => GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
	}

	public sealed class Class : Object
	{
		private Class(Type type) { Type = type; }
		public Type Type { get; }
		public static Class FromType(Type type) => new Class(type);
	}

	public class Throwable : System.Exception
	{
		public Throwable(string message) : base(message) { }
		public Throwable(string message, System.Exception inner) : base(message, inner) { }
		public Throwable(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }
		public void PrintStackTrace() => Console.Error.WriteLine(this);
	}

	public class Exception : Throwable
	{
		public Exception(string message) : base(message) { }
		public Exception(string message, System.Exception inner) : base(message, inner) { }
	}

	public class RuntimeException : Exception
	{
		public RuntimeException(string message) : base(message) { }
		public RuntimeException(string message, System.Exception inner) : base(message, inner) { }
	}

	public class IllegalStateException : RuntimeException
	{
		public IllegalStateException(string message) : base(message) { }
	}

	public class IllegalArgumentException : RuntimeException
	{
		public IllegalArgumentException(string message) : base(message) { }
	}

	public class Thread : Object
	{
		public interface IUncaughtExceptionHandler
		{
			void UncaughtException(Thread t, Throwable e);
		}

		private readonly System.Threading.Thread _Thread;
		[ThreadStatic] private static Thread _Current;
		private Thread(System.Threading.Thread thread) { _Thread = thread; }
		public static Thread CurrentThread() => _Current ??= new Thread(System.Threading.Thread.CurrentThread);
		public IUncaughtExceptionHandler UncaughtExceptionHandler { get; set; }
		/// <summary>
		/// Both handlers are only stored and nothing in this stub calls them, while Java passes an
		/// uncaught exception to them.
		/// </summary>
		public static IUncaughtExceptionHandler DefaultUncaughtExceptionHandler { get; set; }
	}
}

namespace Java.IO
{
	public class IOException : Java.Lang.Exception
	{
		public IOException(string message) : base(message) { }
	}

	public class FileNotFoundException : IOException
	{
		public FileNotFoundException(string message) : base(message) { }
	}

	public class File : Java.Lang.Object
	{
		public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
		public File(File parent, string child) : this(System.IO.Path.Combine(parent.AbsolutePath, child)) { }
		public string AbsolutePath { get; }
		/// <summary>
		/// Gives the absolute path that GetFullPath made from the .NET working directory, while
		/// java.io.File's getPath returns the path as it was given.
		/// </summary>
		public string Path => AbsolutePath;
		public bool Exists() => System.IO.File.Exists(AbsolutePath) || System.IO.Directory.Exists(AbsolutePath);
		public override string ToString() => AbsolutePath;
	}
}
