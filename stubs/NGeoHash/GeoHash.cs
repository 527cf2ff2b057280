// Stand-in for NGeoHash (not served): encodes a latitude/longitude as a geohash of the given length.
using System.Text;

namespace NGeoHash
{
	public static class GeoHash
	{
		private const string Base32 = "0123456789bcdefghjkmnpqrstuvwxyz";

		public static string Encode(double latitude, double longitude, int numberOfChars = 9)
		{
			double[] lat = { -90, 90 }, lon = { -180, 180 };
			var hash = new StringBuilder();
			bool even = true;
			int bit = 0, ch = 0;
			while (hash.Length < numberOfChars)
			{
				// Bits alternate between longitude and latitude, each halving its range.
				var range = even ? lon : lat;
				double value = even ? longitude : latitude, mid = (range[0] + range[1]) / 2;
				ch <<= 1;
				if (value >= mid)
				{
					ch |= 1;
					range[0] = mid;
				}
				else
				{
					range[1] = mid;
				}
				even = !even;
				if (++bit == 5)
				{
					hash.Append(Base32[ch]);
					bit = 0;
					ch = 0;
				}
			}
			return hash.ToString();
		}
	}
}
