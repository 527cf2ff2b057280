// Stand-in for the java.util/java.text types the app calls (locale, date, hash map, array list, format)
// and Android.OS.LocaleList, on top of .NET's own.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Java.Util
{
	public sealed class Locale : Java.Lang.Object
	{
		private readonly CultureInfo _Culture;
		private Locale(CultureInfo culture) { _Culture = culture; }
		public static Locale Default => new Locale(CultureInfo.CurrentCulture.Name == "" ? new CultureInfo("en-US") : CultureInfo.CurrentCulture);
		public static Locale English => new Locale(new CultureInfo("en"));
		public string Language => _Culture.TwoLetterISOLanguageName;
		internal CultureInfo Culture => _Culture;
		public override string ToString() => _Culture.Name.Replace('-', '_');
	}

	public class Date : Java.Lang.Object
	{
		public Date(long milliseconds) { Time = milliseconds; }
		public long Time { get; set; }
		internal DateTime ToDateTime() => DateTimeOffset.FromUnixTimeMilliseconds(Time).LocalDateTime;
	}

	public class HashMap : Java.Lang.Object
	{
		private readonly Dictionary<object, object> _Map = new Dictionary<object, object>();
		public HashMap() { }
		public Java.Lang.Object Get(object key) => _Map.TryGetValue(key, out var value) ? ToJava(value) : null;
		public Java.Lang.Object Put(object key, object value)
		{
			var old = Get(key);
			_Map[key] = value;
			return old;
		}
		public IDictionary<object, object> Entries => _Map;
		internal static Java.Lang.Object ToJava(object value) => value switch
		{
			null => null,
			Java.Lang.Object j => j,
			string s => s,
			bool b => b,
			int i => i,
			long l => l,
			double d => d,
			float f => (double)f,
			_ => new Java.Lang.String(value.ToString()),
		};
	}

	public class ArrayList : Java.Lang.Object, System.Collections.ICollection
	{
		private readonly List<object> _List = new List<object>();
		public ArrayList() { }
		public ArrayList(int initialCapacity) { }
		public ArrayList(System.Collections.IEnumerable items) { foreach (var item in items) _List.Add(item); }
		public int Size() => _List.Count;
		public bool Add(object item) { _List.Add(item); return true; }
		public Java.Lang.Object Get(int index) => HashMap.ToJava(_List[index]);
		public Java.Lang.Object[] ToArray() => _List.ConvertAll(HashMap.ToJava).ToArray();
		public System.Collections.IEnumerator GetEnumerator() => _List.GetEnumerator();
		public int Count => _List.Count;
		public bool IsSynchronized => false;
		public object SyncRoot => _List;
		public void CopyTo(Array array, int index) => ((System.Collections.ICollection)_List).CopyTo(array, index);
	}
}

namespace Java.Text
{
	public class SimpleDateFormat : Java.Lang.Object
	{
		private readonly string _Pattern;
		private readonly Java.Util.Locale _Locale;
		public SimpleDateFormat(string pattern, Java.Util.Locale locale) { _Pattern = pattern; _Locale = locale; }
		/// <summary>Java's letters yyyy, MM, dd, HH, mm, ss mean the same in .NET's format.</summary>
		public string Format(Java.Util.Date date) => date.ToDateTime().ToString(_Pattern.Replace("'", "\\'"), _Locale.Culture);
	}
}

namespace Java.Lang
{
	/// <summary>Java's String.format for the conversions the app's strings use (%s, %d, %f, %n$, %%, %n).</summary>
	internal static class StringFormat
	{
		private static readonly Regex Conversion = new Regex(@"%(?:(\d+)\$)?([-#+ 0,(]*)(\d+)?(?:\.(\d+))?([sdfeEgxXcb%n])");

		public static string Format(string format, object[] args)
		{
			int next = 0;
			return Conversion.Replace(format, m =>
			{
				char c = m.Groups[5].Value[0];
				if (c == '%') return "%";
				if (c == 'n') return "\n";
				int index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
				// An index past the arguments gives null here, where Java throws
				// MissingFormatArgumentException; a null argument then gives 0 for %d and %f
				// below, where Java prints null.
				object arg = args != null && index < args.Length ? args[index] : null;
				if (arg is Java.Lang.Object j && !(arg is Java.Lang.String)) arg = j.ToString();
				string flags = m.Groups[2].Value;
				string text;
				switch (c)
				{
					case 'd': text = Convert.ToInt64(Plain(arg), CultureInfo.InvariantCulture).ToString(flags.Contains(',') ? "#,0" : "0", CultureInfo.InvariantCulture); break;
					case 'f': text = Convert.ToDouble(Plain(arg), CultureInfo.InvariantCulture).ToString((flags.Contains(',') ? "#,0." : "0.") + new string('0', m.Groups[4].Success ? int.Parse(m.Groups[4].Value) : 6), CultureInfo.InvariantCulture).TrimEnd('.'); break;
					case 'x': text = Convert.ToInt64(Plain(arg)).ToString("x"); break;
					case 'X': text = Convert.ToInt64(Plain(arg)).ToString("X"); break;
					// %b, %c, %e, %E and %g all land here and print the argument's plain text. So
					// true prints as True, where Java prints true, and doubles never get Java's
					// exponent or general notation.
					default: text = Convert.ToString(arg, CultureInfo.InvariantCulture) ?? "null"; break;
				}
				if (m.Groups[3].Success)
				{
					int width = int.Parse(m.Groups[3].Value);
					text = flags.Contains('-') ? text.PadRight(width) : text.PadLeft(width, flags.Contains('0') ? '0' : ' ');
				}
				return text;
			});
		}

		private static object Plain(object arg) => arg is Java.Lang.Object ? arg.ToString() : arg;
	}
}

namespace Android.OS
{
	public sealed class LocaleList : Java.Lang.Object
	{
		private readonly Java.Util.Locale[] _Locales;
		public LocaleList(params Java.Util.Locale[] locales) { _Locales = locales; }
		public Java.Util.Locale Get(int index) => _Locales[index];
	}
}
