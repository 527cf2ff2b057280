// Stand-in for Android.Net: URIs over System.Uri.
namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		private readonly string _Text;
		private readonly System.Uri _Uri;
		private Uri(string text)
		{
			_Text = text;
			System.Uri.TryCreate(text, System.UriKind.RelativeOrAbsolute, out _Uri);
		}
		public static Uri Parse(string uriString) => new Uri(uriString);
		public string Scheme => _Uri != null && _Uri.IsAbsoluteUri ? _Uri.Scheme : null;
		public string Host => _Uri != null && _Uri.IsAbsoluteUri ? _Uri.Host : null;
		/// <summary>
		/// Relative text comes back whole, query and fragment included, where Android returns only
		/// its path part.
		/// </summary>
		public string Path => _Uri != null && _Uri.IsAbsoluteUri ? System.Uri.UnescapeDataString(_Uri.AbsolutePath) : _Text;
		public string LastPathSegment => System.IO.Path.GetFileName(Path);
		public override string ToString() => _Text;
	}
}
