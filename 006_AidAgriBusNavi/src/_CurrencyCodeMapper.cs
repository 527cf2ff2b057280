/*
 * Builds two lookup tables from the specific cultures .NET reports, on first use of the class:
 * currency ISO code to region name, and culture-name suffix to LCID. When a key occurs more than
 * once, the first culture found keeps it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Aid.AgriBusNavi
{
    public static class _CurrencyCodeMapper
    {
        static private readonly Dictionary<string, string> TwoLetterCountryNameByCurrencyCode;
        static private readonly Dictionary<string, int> OneCaseLcidByTwoLetterCountryName;

        static public string CountryName(string code)
        {
            // An unknown code throws KeyNotFoundException; no fallback is applied.
            return TwoLetterCountryNameByCurrencyCode[code];
        }
        static public int Lcid(string country)
        {
            return OneCaseLcidByTwoLetterCountryName[country];
        }
        static _CurrencyCodeMapper()
        {
            TwoLetterCountryNameByCurrencyCode = new Dictionary<string, string>();
            var regions = CultureInfo.GetCultures(CultureTypes.SpecificCultures).Select(x => new RegionInfo(x.Name));
            foreach (RegionInfo info in regions)
            {
                // A currency shared by several regions, such as EUR, maps to whichever region is
                // enumerated first.
                if (!TwoLetterCountryNameByCurrencyCode.ContainsKey(info.ISOCurrencySymbol))
                {
                    TwoLetterCountryNameByCurrencyCode.Add(info.ISOCurrencySymbol, info.Name);
                }
            }

            OneCaseLcidByTwoLetterCountryName = new Dictionary<string, int>();
            foreach(var cultureInfo in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                var lastIndex = cultureInfo.Name.LastIndexOf("-");
                // The key is the text after the last hyphen: "en-US" gives "US" and "zh-Hant-TW"
                // gives "TW". A name with no hyphen gives index -1, so the whole name is used.
                var key = cultureInfo.Name.Substring(lastIndex + 1);

                if (!OneCaseLcidByTwoLetterCountryName.ContainsKey(key))
                {
                    OneCaseLcidByTwoLetterCountryName.Add(key, cultureInfo.LCID);
                }
            }
        }
    }
}
