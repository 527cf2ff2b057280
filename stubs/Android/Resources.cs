// Stand-in for Android.Content.Res and Android.Content.PM. The app's resources are its own files:
// the program embeds Resources/**/*.xml (and its raw files) and Properties/AndroidManifest.xml, and
// its Resource class (partial, with the numeric ids as compiled) maps each id back to a type and a name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content.Res
{
	public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2 }

	public class Configuration : Java.Lang.Object
	{
		/// <summary>
		/// Fixed to landscape here, and the screen to 960 by 540 dp below; on Android the
		/// configuration comes from the device.
		/// </summary>
		public Orientation Orientation { get; set; } = Orientation.Landscape;
		public int ScreenWidthDp { get; set; } = 960;
		public int ScreenHeightDp { get; set; } = 540;
		public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;
		/// <summary>
		/// Always holds just one locale here; on Android the list carries all of the user's
		/// preferred locales.
		/// </summary>
		public Android.OS.LocaleList Locales => new Android.OS.LocaleList(Locale);
	}

	public class Resources : Java.Lang.Object
	{
		/// <summary>The resources of the app that runs here.</summary>
		public static Resources App
		{
			get
			{
				var resources = _App;
				if (resources == null || resources._Assembly == null) _App = resources = new Resources();
				return resources;
			}
		}
		private static Resources _App;

		private readonly Assembly _Assembly;
		private readonly Dictionary<int, (string Type, string Name)> _Names = new Dictionary<int, (string, string)>();
		private readonly Dictionary<(string Type, string Name), int> _Ids = new Dictionary<(string, string), int>();
		private readonly Dictionary<(string Type, string Name), XElement> _Values = new Dictionary<(string, string), XElement>();

		private static readonly Dictionary<string, string> _TypeNames = new Dictionary<string, string>
		{
			["String"] = "string", ["Layout"] = "layout", ["Id"] = "id", ["Color"] = "color", ["Dimension"] = "dimen",
			["Drawable"] = "drawable", ["Array"] = "array", ["Style"] = "style", ["Menu"] = "menu", ["Raw"] = "raw",
			["Xml"] = "xml", ["Mipmap"] = "mipmap", ["Animation"] = "anim", ["Integer"] = "integer", ["Boolean"] = "bool",
			["Attribute"] = "attr", ["Font"] = "font", ["Animator"] = "animator",
		};

		private Resources()
		{
			_Assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => !a.IsDynamic && a.GetManifestResourceNames().Contains("Properties/AndroidManifest.xml"));
			if (_Assembly == null) return;
			var manifest = XDocument.Load(_Assembly.GetManifestResourceStream("Properties/AndroidManifest.xml"));
			PackageName = (string)manifest.Root.Attribute("package");
			foreach (var resourceClass in _Assembly.GetTypes().Where(t => t.Name == "Resource" && t.DeclaringType == null))
			{
				foreach (var nested in resourceClass.GetNestedTypes())
				{
					if (!_TypeNames.TryGetValue(nested.Name, out var type)) continue;
					foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral && f.FieldType == typeof(int)))
					{
						int id = (int)field.GetRawConstantValue();
						_Names.TryAdd(id, (type, field.Name));
						_Ids.TryAdd((type, field.Name), id);
					}
				}
			}
			foreach (var name in _Assembly.GetManifestResourceNames().Where(n => n.StartsWith("Resources/values/")))
			{
				foreach (var element in XDocument.Load(_Assembly.GetManifestResourceStream(name)).Root.Elements())
				{
					string type = element.Name.LocalName switch { "string-array" => "array", "integer-array" => "array", "item" => (string)element.Attribute("type"), _ => element.Name.LocalName };
					_Values[(type, (string)element.Attribute("name"))] = element;
				}
			}
		}

		public string PackageName { get; } = "app";
		/// <summary>The app's program, which holds its resources and activities.</summary>
		internal Assembly Assembly => _Assembly;
		public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
		public Configuration Configuration { get; } = new Configuration();

		/// <summary>The type and name of a resource id, from the app's Resource class.</summary>
		public (string Type, string Name) NameOf(int id)
		{
			if (_Names.TryGetValue(id, out var name)) return name;
			throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
		}

		public int IdOf(string type, string name) => _Ids.TryGetValue((type, name), out var id) ? id : 0;

		/// <summary>Resolves a reference such as "@string/name" or "@+id/name" to its id (0 for none).</summary>
		public int IdOfReference(string reference)
		{
			if (string.IsNullOrEmpty(reference) || reference[0] != '@') return 0;
			string[] parts = reference.TrimStart('@', '+').Split('/');
			return parts.Length == 2 ? IdOf(parts[0], parts[1]) : 0;
		}

		/// <summary>The text of an embedded file of the app, or null.</summary>
		public Stream OpenFile(string path) => _Assembly?.GetManifestResourceStream(path);

		/// <summary>The file of a layout, menu, xml or raw id.</summary>
		public Stream OpenFile(int id)
		{
			var (type, name) = NameOf(id);
			string prefix = "Resources/" + type + "/" + name + ".";
			string path = _Assembly.GetManifestResourceNames().FirstOrDefault(n => n.StartsWith(prefix));
			if (path == null) throw new NotFoundException(type + "/" + name);
			return _Assembly.GetManifestResourceStream(path);
		}

		public XDocument LoadXml(int id)
		{
			using var stream = OpenFile(id);
			return XDocument.Load(stream);
		}

		private XElement Value(int id)
		{
			var key = NameOf(id);
			if (key.Type == "mipmap" || key.Type == "drawable") return null;
			if (_Values.TryGetValue(key, out var element)) return element;
			throw new NotFoundException(key.Type + "/" + key.Name);
		}

		/// <summary>Follows references between values ("@color/x") to a plain value.</summary>
		public string Resolve(string text)
		{
			for (int depth = 0; depth < 8 && text != null && text.StartsWith("@") && !text.StartsWith("@+"); depth++)
			{
				int id = IdOfReference(text);
				if (id == 0) break;
				text = Value(id)?.Value;
			}
			return text;
		}

		private static string Unescape(string text) => text.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\@", "@");

		private static readonly Dictionary<int, string> _PlatformStrings = new Dictionary<int, string>
		{
			[global::Android.Resource.String.Cancel] = "Cancel", [global::Android.Resource.String.Ok] = "OK",
			[global::Android.Resource.String.Yes] = "Yes", [global::Android.Resource.String.No] = "No",
			[global::Android.Resource.String.DialogAlertTitle] = "Alert",
		};

		/// <summary>
		/// The platform strings are fixed English text here; Android gives them in the device's
		/// language.
		/// </summary>
		public string GetString(int id) => _PlatformStrings.TryGetValue(id, out var text) ? text : Unescape(Resolve(Value(id).Value));
		public string GetString(int id, params Java.Lang.Object[] formatArgs) => Java.Lang.StringFormat.Format(GetString(id), formatArgs);
		/// <summary>
		/// Gives plain text from GetString here; Android's GetText keeps the styling markup of the
		/// string as spans.
		/// </summary>
		public string GetText(int id) => GetString(id);
		public Android.Graphics.Color GetColor(int id) => Android.Graphics.Color.ParseColor(Resolve(Value(id).Value));
		/// <summary>
		/// The theme is ignored here; Android uses it to resolve theme attributes in colour
		/// resources.
		/// </summary>
		public Android.Graphics.Color GetColor(int id, Theme theme) => GetColor(id);
		/// <summary>
		/// Always a single colour for every state here; Android parses selector files into colours
		/// that depend on state.
		/// </summary>
		public ColorStateList GetColorStateList(int id, Theme theme) => ColorStateList.ValueOf(GetColor(id));

		/// <summary>A dimension in pixels: dp and sp are scaled by the display density.</summary>
		public float GetDimension(int id) => ParseDimension(Resolve(Value(id).Value), DisplayMetrics);

		public static float ParseDimension(string text, Android.Util.DisplayMetrics metrics)
		{
			text = text.Trim();
			string[] units = { "dip", "dp", "sp", "px", "pt", "in", "mm" };
			foreach (var unit in units)
			{
				if (!text.EndsWith(unit)) continue;
				float value = float.Parse(text.Substring(0, text.Length - unit.Length), CultureInfo.InvariantCulture);
				var type = unit switch { "dip" => Android.Util.ComplexUnitType.Dip, "dp" => Android.Util.ComplexUnitType.Dip, "sp" => Android.Util.ComplexUnitType.Sp, "pt" => Android.Util.ComplexUnitType.Pt, "in" => Android.Util.ComplexUnitType.In, "mm" => Android.Util.ComplexUnitType.Mm, _ => Android.Util.ComplexUnitType.Px };
				return Android.Util.TypedValue.ApplyDimension(type, value, metrics);
			}
			return float.Parse(text, CultureInfo.InvariantCulture);
		}

		public Android.Graphics.Drawables.Drawable GetDrawable(int id, Theme theme)
		{
			var (type, name) = NameOf(id);
			if (type == "color") return new Android.Graphics.Drawables.ColorDrawable(GetColor(id));
			return new Android.Graphics.Drawables.BitmapDrawable(this, Android.Graphics.BitmapFactory.DecodeResource(this, id));
		}

		/// <summary>
		/// defPackage is ignored, and a name in the "type/name" form is not split, unlike on
		/// Android.
		/// </summary>
		public int GetIdentifier(string name, string defType, string defPackage) => IdOf(defType, name);

		/// <summary>
		/// The theme has no styles or attributes here; Android themes can apply styles and resolve
		/// attributes.
		/// </summary>
		public Theme NewTheme() => new Theme();

		public class Theme : Java.Lang.Object
		{
		}

		public class NotFoundException : Java.Lang.RuntimeException
		{
			public NotFoundException(string name) : base(name) { }
		}
	}

	public class ColorStateList : Java.Lang.Object
	{
		private ColorStateList(Android.Graphics.Color color) { DefaultColor = color; }
		public Android.Graphics.Color DefaultColor { get; }
		public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(color);
	}

	/// <summary>The styled attributes of a layout element: read straight from its XML attributes.</summary>
	public class TypedArray : Java.Lang.Object
	{
		private readonly Android.Util.IAttributeSet _Set;
		private readonly int[] _Attrs;
		internal TypedArray(Android.Util.IAttributeSet set, int[] attrs) { _Set = set; _Attrs = attrs; }
		/// <summary>
		/// Does nothing here; Android returns the array to a pool for reuse.
		/// </summary>
		public void Recycle() { }

		/// <summary>The theme's list divider is a line one pixel high; other drawables are not themed here.</summary>
		public Android.Graphics.Drawables.Drawable GetDrawable(int index) =>
			_Attrs[index] == global::Android.Resource.Attribute.ListDivider ? new Android.Graphics.Drawables.BitmapDrawable(Resources.App, Android.Graphics.Bitmap.CreateBitmap(1, 1, Android.Graphics.Bitmap.Config.Argb8888)) : null;
	}

	public class AssetManager : Java.Lang.Object
	{
		public Stream Open(string fileName) => Resources.App.OpenFile("Assets/" + fileName) ?? throw new Java.IO.FileNotFoundException(fileName);
	}
}

namespace Android.Content.PM
{
	public enum Permission { Denied = -1, Granted = 0 }

	[Flags]
	public enum ConfigChanges { Orientation = 0x80, KeyboardHidden = 0x20, Keyboard = 0x10, ScreenSize = 0x400, ScreenLayout = 0x100, UiMode = 0x200, SmallestScreenSize = 0x800, Locale = 0x4, Density = 0x1000 }

	public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

	public enum ForegroundService { TypeLocation = 8, TypeConnectedDevice = 16, TypeDataSync = 1 }

	[Flags]
	public enum PackageInfoFlags { Activities = 1, MetaData = 128 }

	public class ApplicationInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
		public string DataDir { get; set; }
	}

	public class PackageInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
		public string VersionName { get; set; }
		public long LongVersionCode { get; set; }
	}

	/// <summary>Knows only the app itself: its version comes from its manifest.</summary>
	public class PackageManager : Java.Lang.Object
	{
		/// <summary>0 (match) for two packages of this app, -4 (unknown package) otherwise: no other app is installed here.</summary>
		public int CheckSignatures(string packageName1, string packageName2) => packageName1 == Android.Content.Res.Resources.App.PackageName && packageName2 == packageName1 ? 0 : -4;
		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => GetPackageInfo(packageName, (int)flags);
		/// <summary>
		/// flags is ignored here, so no activities or metadata are filled in; only the app's own
		/// package is known, and any other name throws.
		/// </summary>
		public PackageInfo GetPackageInfo(string packageName, int flags)
		{
			var resources = Android.Content.Res.Resources.App;
			if (packageName != resources.PackageName) throw new NameNotFoundException(packageName);
			var root = XDocument.Load(resources.OpenFile("Properties/AndroidManifest.xml")).Root;
			XNamespace android = "http://schemas.android.com/apk/res/android";
			return new PackageInfo
			{
				PackageName = packageName,
				VersionName = (string)root.Attribute(android + "versionName"),
				LongVersionCode = long.Parse((string)root.Attribute(android + "versionCode") ?? "0", CultureInfo.InvariantCulture),
			};
		}

		public class NameNotFoundException : Java.Lang.Exception
		{
			public NameNotFoundException(string name) : base(name) { }
		}
	}
}
