// Stand-in for Android.Text, Android.Text.Method and Android.Views.InputMethods: text watchers and
// editable text, HTML reduced to its plain text, and an input method that shows no keyboard.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Android.Text
{
	public interface IInputFilter { }

	/// <summary>Caps the length of the text an edit box takes.</summary>
	public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
	{
		public InputFilterLengthFilter(int max) { Max = max; }
		public int Max { get; }
	}

	[Flags]
	public enum InputTypes { Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, NumberFlagSigned = 4096, NumberFlagDecimal = 8192, TextVariationEmailAddress = 32, TextVariationPassword = 128, TextVariationVisiblePassword = 144 }

	public enum FromHtmlOptions { ModeLegacy = 0, ModeCompact = 63 }

	[Flags]
	public enum SpanTypes { ExclusiveExclusive = 33, InclusiveExclusive = 17, InclusiveInclusive = 18 }

	public interface IEditable : Java.Lang.ICharSequence
	{
	}

	public interface ISpanned : Java.Lang.ICharSequence { }

	internal sealed class Editable : Java.Lang.Object, IEditable, ISpanned
	{
		private string _Text;
		public Editable(string text) { _Text = text ?? ""; }
		public int Length() => _Text.Length;
		public char CharAt(int index) => _Text[index];
		public void Clear() => _Text = "";
		public IEnumerator<char> GetEnumerator() => _Text.GetEnumerator();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _Text.GetEnumerator();
		public override string ToString() => _Text;
	}

	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount) { Text = text; Start = start; BeforeCount = beforeCount; AfterCount = afterCount; }
		public IEnumerable<char> Text { get; }
		public int Start { get; }
		public int BeforeCount { get; }
		public int AfterCount { get; }
	}

	public class AfterTextChangedEventArgs : EventArgs
	{
		public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
		public IEditable Editable { get; }
	}

	public abstract class Layout : Java.Lang.Object
	{
		public enum Alignment { AlignNormal, AlignOpposite, AlignCenter }
		public int Height { get; protected set; }
		public void Draw(Android.Graphics.Canvas canvas) { }
	}

	/// <summary>Text laid out in lines of the given width: its height is the line count times the text size.</summary>
	public class StaticLayout : Layout
	{
		public sealed class Builder : Java.Lang.Object
		{
			private string _Text;
			private TextPaint _Paint;
			private int _Width;
			public static Builder Obtain(string source, int start, int end, TextPaint paint, int width) => new Builder { _Text = source.Substring(start, end - start), _Paint = paint, _Width = width };
			/// <summary>
			/// Alignment is ignored and Draw draws nothing, so only the height of a built layout
			/// means anything.
			/// </summary>
			public Builder SetAlignment(Alignment alignment) => this;
			public StaticLayout Build()
			{
				// Height is estimated, not measured, with each character counted as 0.6 of the
				// text size: width 300 at size 20 gives 25 characters a line, so 60 characters
				// make 3 lines and a height of ceil(3 × 20 × 1.2) = 72.
				int charsPerLine = Math.Max(1, (int)(_Width / Math.Max(1f, _Paint.TextSize * 0.6f)));
				int lines = _Text.Split('\n').Sum(line => Math.Max(1, (line.Length + charsPerLine - 1) / charsPerLine));
				return new StaticLayout { Height = (int)Math.Ceiling(lines * _Paint.TextSize * 1.2f) };
			}
		}
	}

	/// <summary>HTML is reduced to its text: line breaks and paragraphs become new lines, tags go, entities are decoded.</summary>
	public static class Html
	{
		public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);

		public static ISpanned FromHtml(string source, FromHtmlOptions flags)
		{
			// Spans are lost: links, styles and images all become plain text.
			string text = Regex.Replace(source ?? "", @"<br\s*/?>|</p>", "\n", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, "<[^>]+>", "");
			return new Editable(System.Net.WebUtility.HtmlDecode(text));
		}
	}
}

namespace Android.Text.Method
{
	public interface IMovementMethod { }

	public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
	{
		public static IMovementMethod Instance { get; } = new LinkMovementMethod();
	}
}

namespace Android.Views.InputMethods
{
	public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

	public enum ShowFlags { Implicit = 1, Forced = 2 }

	/// <summary>There is no soft keyboard here.</summary>
	public class InputMethodManager : Java.Lang.Object
	{
		public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => true;
		public bool ShowSoftInput(View view, ShowFlags flags) => true;
	}
}
