/*
 * Parses user-entered decimal text that may use either a comma or a dot as the decimal mark. It
 * first tries the current culture; if that fails it retries once with the separator swapped, and
 * it reports anything unparsable instead of throwing.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Linq;

namespace Aid.Utility
{
    public static class I18NUtility
    {
        public static float ParseAsFloat(string value)
        {
            try
            {
                if (float.TryParse(value, out var floatValue))
                {
                    return floatValue;
                }
                else if (value.Contains(","))
                {
                    // Only one direction of swap is tried per call, chosen by whether the text
                    // contains a comma.
                    value = value.Replace(',', '.');
                }
                else if (value.Contains("."))
                {
                    value = value.Replace('.', ',');
                }
                if (float.TryParse(value, out floatValue))
                {
                    return floatValue;
                }
                else
                {
                    throw new FormatException(value);
                }
            }
            catch (Exception e)
            {
                // Any failure, including null input, is reported to App Center Crashes and returns
                // 0, so callers get no exception.
                Crashes.TrackError(e);
            }
            return 0.0f;
        }
    }
}
