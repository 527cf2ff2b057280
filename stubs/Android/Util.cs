// Stand-in for Android.Util: the log writes to the console's error stream; attribute sets read the
// app's layout XML; display metrics of a plain 1920x1080 screen at density 2.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Android.Util
{
	public enum LogPriority { Verbose = 2, Debug = 3, Info = 4, Warn = 5, Error = 6, Assert = 7 }

	public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

	public static class Log
	{
		public static int WriteLine(LogPriority priority, string tag, string msg)
		{
			Console.Error.WriteLine("{0}/{1}: {2}", priority.ToString()[0], tag, msg);
			// Returns 0, not the number of bytes written as Android does.
			return 0;
		}

		/// <summary>
		/// Arguments are appended after the format with spaces, not substituted as string.Format
		/// does in Xamarin.Android, so ("n={0}", 5) logs "n={0} 5".
		/// </summary>
		private static string Format(string format, object[] args) => args == null || args.Length == 0 ? format : string.Join(" ", format, string.Join(" ", args));
		public static int Verbose(string tag, string format, params object[] args) => WriteLine(LogPriority.Verbose, tag, Format(format, args));
		public static int Debug(string tag, string format, params object[] args) => WriteLine(LogPriority.Debug, tag, Format(format, args));
		public static int Info(string tag, string format, params object[] args) => WriteLine(LogPriority.Info, tag, Format(format, args));
		public static int Error(string tag, string format, params object[] args) => WriteLine(LogPriority.Error, tag, Format(format, args));
	}

	public interface IAttributeSet
	{
		int AttributeCount { get; }
		string GetAttributeName(int index);
		string GetAttributeValue(int index);
		string GetAttributeValue(string namespaceUri, string name);
	}

	/// <summary>The attributes of one element of an inflated layout.</summary>
	public sealed class XmlAttributeSet : IAttributeSet
	{
		private readonly List<XAttribute> _Attributes;
		public XmlAttributeSet(XElement element) { _Attributes = new List<XAttribute>(element.Attributes()); }
		public int AttributeCount => _Attributes.Count;
		public string GetAttributeName(int index) => _Attributes[index].Name.LocalName;
		public string GetAttributeValue(int index) => _Attributes[index].Value;
		public string GetAttributeValue(string namespaceUri, string name)
		{
			foreach (var attribute in _Attributes)
			{
				if (attribute.Name.LocalName == name && (namespaceUri == null || attribute.Name.NamespaceName == namespaceUri)) return attribute.Value;
			}
			return null;
		}
	}

	public class Size : Java.Lang.Object
	{
		public Size(int width, int height) { Width = width; Height = height; }
		public int Width { get; }
		public int Height { get; }
	}

	public class DisplayMetrics : Java.Lang.Object
	{
		public float Density { get; set; } = 2f;
		public float ScaledDensity { get; set; } = 2f;
		public int WidthPixels { get; set; } = 1920;
		public int HeightPixels { get; set; } = 1080;
		public float Xdpi { get; set; } = 320f;
	}

	public static class TypedValue
	{
		public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
		{
			switch (unit)
			{
				case ComplexUnitType.Dip: return value * metrics.Density;
				case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
				case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
				case ComplexUnitType.In: return value * metrics.Xdpi;
				case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
				default: return value;
			}
		}
	}

	public static class Patterns
	{
		public static readonly Java.Util.Regex.Pattern EmailAddress = Java.Util.Regex.Pattern.Compile("[a-zA-Z0-9+._%\\-]{1,256}@[a-zA-Z0-9][a-zA-Z0-9\\-]{0,64}(\\.[a-zA-Z0-9][a-zA-Z0-9\\-]{0,25})+");
	}
}

namespace Java.Util.Regex
{
	public sealed class Pattern : Java.Lang.Object
	{
		private readonly System.Text.RegularExpressions.Regex _Regex;
		private Pattern(string regex) { _Regex = new System.Text.RegularExpressions.Regex(regex); }
		public static Pattern Compile(string regex) => new Pattern(regex);
		public Matcher Matcher(string input) => new Matcher(_Regex, input);
	}

	public sealed class Matcher : Java.Lang.Object
	{
		private readonly System.Text.RegularExpressions.Regex _Regex;
		private readonly string _Input;
		internal Matcher(System.Text.RegularExpressions.Regex regex, string input) { _Regex = regex; _Input = input ?? ""; }
		public bool Matches()
		{
			var match = _Regex.Match(_Input);
			// Only the first match is checked to span the whole input, while Java's matches tries
			// the pattern against the whole input, so an alternation whose first branch matches a
			// shorter prefix fails here but may succeed in Java.
			return match.Success && match.Index == 0 && match.Length == _Input.Length;
		}
	}
}
