/*
 * Holds the app's user settings as one object, turns metric measurements into display numbers and
 * text for the selected Unit, and saves and restores itself. Load builds the instance from
 * SharedPreferences, or else from the JSON settings file, or else from factory defaults. It then
 * looks up each keyed GNSS, correction, IMU, vehicle, auto-steer and implement item in the
 * StorageManager, creating any that is missing, makes the correction and IMU keys equal to the
 * GNSS key, and calls Save. Save writes the JSON file, asks the StorageManager to save its items,
 * then writes the [ShallBeStored] properties to SharedPreferences. Every formatting member reads
 * Unit on each call, so changing Unit changes all later output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Media;
using Android.OS;
using AndroidX.Core.Content.PM;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using static Aid.AgriBusNavi.NaviFormActivity;

namespace Aid.AgriBusNavi
{
	public partial class AgriBusNaviServiceSettings
	{
        /// <summary>
        /// Picks the branch in every unit-dependent member below; Metric is both the initializer
        /// and the factory value. Stored enums are written to SharedPreferences as their int value
        /// and read back with Enum.ToObject, so reordering members of any stored enum changes what
        /// saved numbers mean.
        /// </summary>
        public enum UnitEnum
        {
            Metric,           // SI
            Imperial,         // United States Customary Unit
        }
        /// <summary>
        /// Stored as its int value; Normal is the default and the factory value.
        /// </summary>
        public enum GuidanceModeEnum
        {
            Normal,
            DemoReplay,
            DemoVirtual,
        }
        /// <summary>
        /// Stored as its int value; None is the default and the factory value.
        /// </summary>
        public enum HeadsetHookButtonUsageEnum
        {
            None,
            ToggleWorkState,
            TurnWorkStateOnWhilePushing,
            TurnWorkStateOffWhilePushing,
        }
        /// <summary>
        /// Stored as its int value with utm as the default; RestoreFactorySettings does not reset
        /// it.
        /// </summary>
        public enum GeodeticSystemEnum
        {
            utm,
            wgs84,
        }
        /// <summary>
        /// Stored as its int value; RedBlue is the default and the factory value.
        /// </summary>
        public enum GuidanceLineColorStyleEnum
        {
            Red, 
            RedBlue, 
            Black, 
            BlackWhite,
        }

        /// <summary>
        /// Placeholder shown by GetSpeedTextFrom and GetAltitudeTextFrom when they get a null
        /// value.
        /// </summary>
        public const string InvalidSpeed = "-.-";
        public const string MetricSpeedUnit = "km/h";
        /// <summary>
        /// Format strings use custom numeric patterns; "{0:0.0}" always shows one decimal, so 9
        /// prints as "9.0".
        /// </summary>
        public const string MetricSpeedFormat = "{0:0.0}";
        public const string ImperialSpeedUnit = "mph";
        public const string ImperialSpeedFormat = "{0:0.0}";

        public const string MetricDistanceUnit = "km";
        public const string MetricDistanceFormat = "{0:0.00}";
        public const string ImperialDistanceUnit = "mile";
        public const string ImperialDistanceFormat = "{0:0.00}";

        public const string MetricAreaUnit = "ha";
        public const string MetricAreaFormat = "{0:0.00}";
        public const string ImperialAreaUnit = "acre";
        public const string ImperialAreaFormat = "{0:0.00}";

        public const string MetricSizeAndPositionUnit = "m";
        public const string MetricShortSizeAndPositionUnit = "cm";
        public const string ImperialSizeAndPositionUnit = "in";

        public const string InvalidWidthAndIntervalPosition = "-.-";
        public const string MetricWidthAndIntervalUnit = "m";
        public const string ImperialWidthAndIntervalUnit = "ft";


        /// <summary>
        /// Takes a speed in m/s, where null means no speed is available, and returns only the
        /// number; SpeedUnit gives the matching label. A null input gives InvalidSpeed in both unit
        /// branches.
        /// </summary>
        public string GetSpeedTextFrom(float? meterPerSecond)
        {
            switch (Unit)
            {
                case UnitEnum.Metric:
                    if (meterPerSecond != null)
                    {
                        // 3.6 turns m/s into km/h: 1 m/s is 3600 m per hour, or 3.6 km/h.
                        float kmPerHour = (float)meterPerSecond * 3.6f;
                        float kmPerHourExBy0_5 = Convert.ToSingle(Math.Floor(kmPerHour));
                        // The km/h value is formatted with one decimal. For example, 2.5 m/s
                        // gives "9.0". The floored copy above it goes unused.
                        return string.Format(MetricSpeedFormat, kmPerHour);
                    }
                    else
                    {
                        return string.Format("{0}", InvalidSpeed);
                    }
                case UnitEnum.Imperial:
                    if (meterPerSecond != null)
                    {
                        // 3600 turns seconds into hours and 1609.344 is metres per mile, so 10 m/s
                        // gives about 22.37 mph. The result is formatted with "{0}", which gives
                        // no fixed number of decimals.
                        float milePerHour = (float)meterPerSecond * 3600f / 1609.344f;
                        float milePerHourExBy0_5 = Convert.ToSingle(Math.Floor(milePerHour));
                        return string.Format("{0}", milePerHour);
                    }
                    else
                    {
                        return string.Format("{0}", InvalidSpeed);
                    }
                // Enum.ToObject in LoadFromSP accepts any int, so a stored Unit outside the enum's
                // range ends up here and gives an empty string.
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Label that goes with the number from GetSpeedTextFrom for the same Unit.
        /// </summary>
        public string SpeedUnit
        {
            get
            {
                switch (Unit)
                {
                    case UnitEnum.Metric:
                        return MetricSpeedUnit;
                    case UnitEnum.Imperial:
                        return ImperialSpeedUnit;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Returns an HTML fragment, not plain text: a bold fixed label, then the value inside four
        /// nested big tags, then the unit.
        /// </summary>
        public string GetAltitudeTextFrom(float? altitude)
        {
            switch (Unit)
            {
                case UnitEnum.Metric:
                    if (altitude != null)
                    {
                        float meter = (float)altitude;
                        return string.Format("<strong>高度 <big><big><big><big>{0:0.0}</big></big></big></big> {1}</strong>", meter, "m");
                    }
                    else
                    {
                        // InvalidSpeed is a string, and strings ignore numeric format patterns, so
                        // "{0:0.0}" still prints "-.-" here.
                        return string.Format("<strong>高度 <big><big><big><big>{0:0.0}</big></big></big></big> {1}</strong>", InvalidSpeed, "m");
                    }
                case UnitEnum.Imperial:
                    if (altitude != null)
                    {
                        // 3.2808 is feet per metre, and the unit label appended below is
                        // ImperialWidthAndIntervalUnit ("ft").
                        float feet = (float)altitude * 3.2808f;
                        return string.Format("<strong>高度 <big><big><big><big>{0:0.0}</big></big></big></big> {1}</strong>", feet, ImperialWidthAndIntervalUnit);
                    }
                    else
                    {
                        return string.Format("<strong>高度 <big><big><big><big>{0}</big></big></big></big> {1}</strong>", InvalidSpeed, ImperialSizeAndPositionUnit);
                    }
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gives the unit label that goes with GetDistanceValueTextFrom. The metric branch tests
        /// the magnitude, so -1500 m also gives "km". The imperial branch switches at 0.1 mile
        /// (about 160.9 m): 150 m gives "yd" and 200 m gives "mi".
        /// </summary>
        public string GetDistanceUnitText(double distanceAsMeter)
        {
            switch (Unit)
            {
                case UnitEnum.Metric:
                    if (Math.Abs(distanceAsMeter) < 1000)
                    {
                        return "m";
                    }
                    else
                    {
                        return MetricDistanceUnit;
                    }
                case UnitEnum.Imperial:
                    // 0.9144 is metres per yard and 1609.344 is metres per mile. Both are computed
                    // because the mile value picks the label.
                    double distanceAsYard = distanceAsMeter / 0.9144f;
                    double distanceAsMile = distanceAsMeter / 1609.344f;
                    if (distanceAsMile < 0.1)
                    {
                        // The format strings have no placeholder, so the extra argument is ignored
                        // and the literal text is returned.
                        return string.Format("yd", distanceAsYard);
                    }
                    else
                    {
                        return string.Format("mi", distanceAsMile);
                    }
                default:
                    return string.Empty;
            }

        }

        /// <summary>
        /// Returns only the number. Metric shows whole metres below 1000 m and kilometres with one
        /// decimal above, so 850 gives "850" and 1234 gives "1.2". Imperial shows whole yards below
        /// 0.1 mile and miles with one decimal above, so 100 m gives "109" and 500 m gives "0.3".
        /// </summary>
        public string GetDistanceValueTextFrom(double distanceAsMeter)
        {
            switch (Unit)
            {
                case UnitEnum.Metric:
                    if (distanceAsMeter < 1000)
                    {
                        return string.Format("{0:0}", distanceAsMeter);
                    }
                    else
                    {
                        return string.Format("{0:0.0}", distanceAsMeter / 1000);
                    }
                case UnitEnum.Imperial:
                    double distanceAsYard = distanceAsMeter / 0.9144f;
                    double distanceAsMile = distanceAsMeter / 1609.344f;
                    if (distanceAsMile < 0.1)
                    {
                        return string.Format("{0:0}", distanceAsYard);
                    }
                    else
                    {
                        return string.Format("{0:0.0}", distanceAsMile);
                    }
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Number and unit in one string, with the same thresholds and rounding as
        /// GetDistanceValueTextFrom: 2500 m gives "2.5 km" and 120 m gives "131 yd".
        /// </summary>
        public string GetDistanceTextFrom(double distanceAsMeter)
        {
            switch (Unit)
            {
                case UnitEnum.Metric:
                    if (distanceAsMeter < 1000)
                    {
                        return string.Format("{0:0} m", distanceAsMeter);
                    }
                    else
                    {
                        return string.Format("{0:0.0} km", distanceAsMeter / 1000);
                    }
                case UnitEnum.Imperial:
                    double distanceAsYard = distanceAsMeter / 0.9144f;
                    double distanceAsMile = distanceAsMeter / 1609.344f;
                    if (distanceAsMile < 0.1)
                    {
                        return string.Format("{0:0} yd", distanceAsYard);
                    }
                    else
                    {
                        return string.Format("{0:0.0} mi", distanceAsMile);
                    }
                default:
                    return string.Empty;
            }

        }

        /// <summary>
        /// The imperial label is the literal "ac", which matches the suffix GetAreaTextFrom
        /// appends.
        /// </summary>
        public string AreaUnitText
        {
            get
            {
                switch (Unit)
                {
                    case UnitEnum.Metric:
                        return MetricAreaUnit;
                    case UnitEnum.Imperial:
                        return "ac";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Metric divides square metres by 10000 to get hectares with two decimals, so 12000 m²
        /// gives "1.20". Imperial divides by square metres per acre and rounds to one decimal
        /// before formatting, so 12000 m² (about 2.965 ac) gives "3.0". Math.Round uses
        /// round-half-to-even by default.
        /// </summary>
        public string GetAreaValueTextFrom(double areaAsSqMeter)
        {
            switch (Unit)
            {
                case UnitEnum.Metric:
                    return string.Format("{0:0.00}", areaAsSqMeter / 10000);
                case UnitEnum.Imperial:
                    double areaAsAcre01d = Math.Round(areaAsSqMeter / 4046.8564453125, 1);
                    return string.Format("{0:0.0}", areaAsAcre01d);
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Same conversion and rounding as GetAreaValueTextFrom, with " ha" or " ac" appended.
        /// </summary>
        public string GetAreaTextFrom(double areaAsSqMeter)
        {
            switch (Unit)
            {
                case UnitEnum.Metric:
                    return string.Format("{0:0.00} ha", areaAsSqMeter / 10000);
                case UnitEnum.Imperial:
                    double areaAsAcre01d = Math.Round(areaAsSqMeter / 4046.8564453125, 1);
                    return string.Format("{0:0.0} ac", areaAsAcre01d);
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Numeric form of the area. Unlike the string members, any Unit that is not Metric,
        /// including an unknown value, takes the acre branch, so it never returns an empty result.
        /// </summary>
        public double GetAreaValueFrom(double areaAsSqMeter)
        {
            if (Unit == UnitEnum.Metric)
            {
                return areaAsSqMeter / 10000;
            }
            else
            {
                return Math.Round(areaAsSqMeter / 4046.8564453125, 1);
            }
        }

        /// <summary>
        /// Converts a cross-track error in metres to centimetres or inches, so 0.05 m gives 5 cm or
        /// about 1.97 in. An unknown Unit uses centimetres.
        /// </summary>
        public float GetTrackErrorFrom(float errorAsMeter)
        {
            switch (Unit)
            {
                case UnitEnum.Metric:
                    return errorAsMeter / 0.01f;                  // MetricUnit:cm/ImperialUnit:1[inch]/2.54[cm]
                case UnitEnum.Imperial:
                    return errorAsMeter / 0.0254f;                // MetricUnit:cm/ImperialUnit:1[inch]/2.54[cm]
                default:
                    return errorAsMeter / 0.01f;                  // MetricUnit:cm/ImperialUnit:1[inch]/2.54[cm]
            }
        }

        /// <summary>
        /// Width and interval values are shown in metres rounded to 0.01 m, or in feet rounded to
        /// 0.001 ft. For example, 3.5 m becomes 11.483 ft, since 3.5 / 0.3048 is about 11.4829.
        /// </summary>
        public double GetWidthAndIntervalFrom(double asMeter)
        {
            switch (Unit)
            {
                case UnitEnum.Metric:
                    return Math.Round(asMeter, 2);                // MetricUnit:cm 0.01m(小数第2位まで)
                case UnitEnum.Imperial:
                    return Math.Round(asMeter / 0.3048f, 3);    // (Imperial長さ単位0.001[feet])/0.3048[m]/1[feet](小数第3位まで)
                default:
                    return Math.Round(asMeter, 2);                // MetricUnit:cm 0.01m(小数第2位まで)
            }
        }

        /// <summary>
        /// Formats the rounded value with "{0}", so trailing zeros disappear: 3.50 m prints "3.5
        /// m". addUnit adds a space and the unit, for fields that show their unit elsewhere.
        /// </summary>
        public string GetWidthAndIntervalTextFrom(double asMeter, bool addUnit)
        {
            switch (Unit)
            {
                case UnitEnum.Metric:
                    var resultMetric = GetWidthAndIntervalFrom(asMeter);
                    return string.Format("{0}{1}", resultMetric, addUnit ? " m" : "");
                case UnitEnum.Imperial:
                    var resultImperial = GetWidthAndIntervalFrom(asMeter);
                    return string.Format("{0}{1}", resultImperial, addUnit ? " ft" : "");
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Number only; WidthAndIntervalUnitText supplies the matching label.
        /// </summary>
        public string GetWidthAndIntervalValueTextFrom(double asMeter)
        {
            switch (Unit)
            {
                case UnitEnum.Metric:
                    var resultMetric = GetWidthAndIntervalFrom(asMeter);
                    return string.Format("{0}", resultMetric);
                case UnitEnum.Imperial:
                    var resultImperial = GetWidthAndIntervalFrom(asMeter);
                    return string.Format("{0}", resultImperial);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Any Unit that is not Imperial, including an unknown value, gives "m", matching the
        /// metric default of GetWidthAndIntervalFrom.
        /// </summary>
        public string WidthAndIntervalUnitText
        {
            get
            {
                switch (Unit)
                {
                    case UnitEnum.Metric:
                        return "m";
                    case UnitEnum.Imperial:
                        return ImperialWidthAndIntervalUnit;
                    default:
                        return "m";
                }
            }
        }

        /// <summary>
        /// Reverse of GetWidthAndIntervalFrom: takes a value entered in the current display unit
        /// and returns metres. For example, 11.483 ft gives 11.483 × 0.3048 ≈ 3.50002 m. The feet
        /// value is rounded to three decimals before it is converted.
        /// </summary>
        public float GetMetricWidthAndIntervalFrom(float widthAndInterval)
        {
            switch (Unit)
            {
                case UnitEnum.Metric:
                    return (float)Math.Round(widthAndInterval, 2);           // MetricUnit:cm 0.01m(小数第2位まで)
                case UnitEnum.Imperial:
                    return (float)Math.Round(widthAndInterval, 3) * 0.30480f;// (Imperial長さ単位0.001[feet]+0.30480[m]/1[feet])
                default:
                    return (float)Math.Round(widthAndInterval, 2);           // MetricUnit:cm 0.01m(小数第2位まで)
            }
        }

        /// <summary>
        /// Sizes and positions keep finer precision than widths: metres to 0.001 m, or inches to
        /// 0.001 in. For example, 1.25 m becomes 49.213 in.
        /// </summary>
        public double GetSizeAndPositionFrom(double asMeter)
        {
            switch (Unit)
            {
                case UnitEnum.Metric:
                    return Math.Round(asMeter, 3);                // MetricUnit:mm 0.001m(小数第3位まで)
                case UnitEnum.Imperial:
                    return Math.Round(asMeter / 0.0254f, 3);    // (Imperial長さ単位0.001[inch])/0.0254[m]/1[inch](小数第3位まで)
                default:
                    return Math.Round(asMeter, 3);                // MetricUnit:mm 0.001m(小数第3位まで)
            }
        }

        /// <summary>
        /// Formats the value from GetSizeAndPositionFrom with "{0}", so trailing zeros drop;
        /// addUnit appends " m" or " in".
        /// </summary>
        public string GetSizeAndPositionTextFrom(double asMeter, bool addUnit)
        {
            switch (Unit)
            {
                case UnitEnum.Metric:
                    var resultMetric = GetSizeAndPositionFrom(asMeter);
                    return string.Format("{0}{1}", resultMetric, addUnit ? " m" : "");
                case UnitEnum.Imperial:
                    var resultImperial = GetSizeAndPositionFrom(asMeter);
                    return string.Format("{0}{1}", resultImperial, addUnit ? " in" : "");
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Reverse of GetSizeAndPositionFrom: turns a display value into metres. For example,
        /// 49.213 in gives 49.213 × 0.0254 ≈ 1.25001 m.
        /// </summary>
        public float GetMetricSizeAndPositionFrom(float sizeAndPosition)
        {
            switch (Unit)
            {
                case UnitEnum.Metric:
                    return (float)Math.Round(sizeAndPosition, 3);         // MetricUnit:mm 0.001m(小数第3位まで)
                case UnitEnum.Imperial:
                    return (float)Math.Round(sizeAndPosition, 3) * 0.0254f; // (Imperial長さ単位0.001[inch])+([0.0254[m]/1[inch])
                default:
                    return (float)Math.Round(sizeAndPosition, 3);         // MetricUnit:mm 0.001m(小数第3位まで)
            }
        }

        /// <summary>
        /// Any Unit that is not Imperial, including an unknown value, gives "m"; Imperial gives
        /// "in".
        /// </summary>
        public string SizeAndPositionUnitText
        {
            get
            {
                switch (Unit)
                {
                    case UnitEnum.Metric:
                        return "m";
                    case UnitEnum.Imperial:
                        return ImperialSizeAndPositionUnit;
                    default:
                        return "m";
                }
            }
        }

        /// <summary>
        /// For short lengths, the metric branch rounds to 0.001 m and then multiplies by 100 to
        /// show centimetres, so 0.25 m prints "25 cm". Imperial is shown in inches, the same as
        /// GetSizeAndPositionTextFrom.
        /// </summary>
        public string GetShortSizeAndPositionTextFrom(double asMeter, bool addUnit)
        {
            switch (Unit)
            {
                case UnitEnum.Metric:
                    var resultMetric = GetSizeAndPositionFrom(asMeter) * 100;
                    return string.Format("{0}{1}", resultMetric, addUnit ? " cm" : "");
                case UnitEnum.Imperial:
                    var resultImperial = GetSizeAndPositionFrom(asMeter);
                    return string.Format("{0}{1}", resultImperial, addUnit ? " in" : "");
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Label for GetShortSizeAndPositionTextFrom; unknown Unit values fall back to centimetres.
        /// </summary>
        public string ShortSizeAndPositionUnitText
        {
            get
            {
                switch (Unit)
                {
                    case UnitEnum.Metric:
                        return MetricShortSizeAndPositionUnit;
                    case UnitEnum.Imperial:
                        return ImperialSizeAndPositionUnit;
                    default:
                        return MetricShortSizeAndPositionUnit;
                }
            }
        }

        /// <summary>
        /// Log tag used by the debug messages in Load and SaveToSP.
        /// </summary>
        public const string Tag = "AgriBusNaviSettings";

        /// <summary>
        /// Name of the JSON file in the app's private storage. Save overwrites it, and Load reads
        /// it only when SharedPreferences holds nothing.
        /// </summary>
        public const string SettingsFileName = "AgriBusNaviSettings.json";
        public const string LocalHostReadable = "localhost";

        /// <summary>
        /// Marker read by reflection in SaveToSP and LoadFromSP. The property name is the
        /// preference key, so renaming a marked property leaves its old value behind. Only int,
        /// double, byte, string, bool and enum types are handled.
        /// </summary>
        public class ShallBeStoredAttribute : Attribute { }
        /// <summary>
        /// Preferences file shared by SaveToSP and LoadFromSP.
        /// </summary>
        public const string SharedPreferencesName = "com.beldetor_design.AgriBusNavi_settings";

        /// <summary>
        /// Left out of JSON and set by Load, LoadFromSP or the private constructor. Save does
        /// nothing while it is null, and RestoreFactorySettings needs it to read the version code.
        /// </summary>
        [JsonIgnore]
        private Context Context { get; set; }
        /// <summary>
        /// Not serialized, and set only by Load. Save and OverWriteSettingsKey call into it, so it
        /// must be set before either runs.
        /// </summary>
        [JsonIgnore]
        private StorageManager StorageManager { get; set; }

        /// <summary>
        /// Its presence in SharedPreferences is how LoadFromSP decides whether anything was saved.
        /// Load always overwrites it with the installed package's version code.
        /// </summary>
        [ShallBeStored]
        public int VersionCode { get; set; } = 0;

        [ShallBeStored]
        public UnitEnum Unit { get; set; } = UnitEnum.Metric;

        [ShallBeStored]
        public GuidanceModeEnum GuidanceMode { get; set; } = GuidanceModeEnum.Normal;

        [ShallBeStored]
        public HeadsetHookButtonUsageEnum HeadsetHookButtonUsage { get; set; } = HeadsetHookButtonUsageEnum.None;

        /// <summary>
        /// Load turns a true value into AgriBusNowEnabled = true and then clears this flag, so
        /// after Load it is always false.
        /// </summary>
        [ShallBeStored]
        public bool AllowAutoSync { get; set; } = false;

        [ShallBeStored]
        public bool AgriBusNowEnabled { get; set; } = false;

        [ShallBeStored]
        public bool AutoDriveEnabled { get; set; } = false;

        [ShallBeStored]
        public RefLineItem.RefLineTypeEnum DefaultRefLineType { get; set; } = RefLineItem.RefLineTypeEnum.Straight;
        [ShallBeStored]
        public GuidanceLineColorStyleEnum GuidanceLineColorStyle { get; set; } = GuidanceLineColorStyleEnum.RedBlue;

        /// <summary>
        /// Area and distance values are kept in square metres and metres; the unit members above
        /// convert them for display.
        /// </summary>
        [ShallBeStored]
        public double WorkedArea { get; set; } = 0;
        [ShallBeStored]
        public double TotalWorkedArea { get; set; } = 0;
        /// <summary>
        /// Snapshot of TotalWorkedArea taken in Load. It is neither in JSON nor marked for
        /// SharedPreferences, so it lives only as long as this instance.
        /// </summary>
        [JsonIgnore]
        public double TotalWorkedAreaOnStart { get; set; } = 0;

        [ShallBeStored]
        public double Distance { get; set; } = 0;
        [ShallBeStored]
        public double TotalDistance { get; set; } = 0;
        /// <summary>
        /// Snapshot of TotalDistance taken in Load; like TotalWorkedAreaOnStart it is never saved.
        /// </summary>
        [JsonIgnore]
        public double TotalDistanceOnStart { get; set; } = 0;

        [ShallBeStored]
        public bool DefaultFillAtStartWork { get; set; } = true;
        [ShallBeStored]
        public bool AutoMergeTaskRecordAtComeBackField { get; set; } = true;
        [ShallBeStored]
        public bool TranslucentPastWorkTrack { get; set; } = true;
        [ShallBeStored]
        public bool HiddenPastWorkTrack { get; set; } = false;
        [ShallBeStored]
        public GeodeticSystemEnum GeodeticSystem { get; set; } = GeodeticSystemEnum.utm;

        [ShallBeStored]
        public double VehicleSymbolZoomRatio { get; set; } = 1;
        /// <summary>
        /// Byte range 0–255, with 255 as the default. SaveToSP widens it to an int, and LoadFromSP
        /// casts it back.
        /// </summary>
        [ShallBeStored]
        public byte VehicleSymbolAlphaRatio { get; set; } = 255;

        [ShallBeStored]
        public double SpecificPointZoomRatio { get; set; } = 1;
        [ShallBeStored]
        public byte SpecificPointAlphaRatio { get; set; } = 255;

        /// <summary>
        /// 最適な基準線候補を提示するか否か
        /// </summary>
        [ShallBeStored]
        public bool IsEnabledToSuggestOptimalRefLine { get; set; } = true;

        /// <summary>
        /// 遅れ対策のためのスタートコーチモードへの移行
        /// </summary>
        public bool StartCoachMode { get; set; } = false;

        /// <summary>
        /// 地図表示の透過性
        /// </summary>
        [ShallBeStored]
        public int ShowMapAlpha { get; set; } = 128;

        /// <summary>
        /// The enum type comes through the static import of NaviFormActivity.
        /// </summary>
        [ShallBeStored]
        public StraightAheadMarkerTypeEnum StraightAheadMarkerType { get; set; } = StraightAheadMarkerTypeEnum.Triangle;

        /// <summary>
        /// Combination of flags with Field, TaskRecord and RefLine set by default. It is stored as
        /// one int and is not reset by RestoreFactorySettings.
        /// </summary>
        [ShallBeStored]
        public StorageManager.DoSync DoSyncFlag { get; set; } 
            = StorageManager.DoSync.Field | StorageManager.DoSync.TaskRecord | StorageManager.DoSync.RefLine;

        /// <summary>
        /// Marked for SharedPreferences but left out of JSON. A settings object read only from the
        /// JSON file has a null key, and Load then creates a new GNSS item for it.
        /// </summary>
        [ShallBeStored]
        [JsonIgnore]
        public string GnssSettingsKey { get; set; }
        /// <summary>
        /// Holds the item chosen in Load; it stays null until Load assigns it.
        /// </summary>
        [JsonIgnore]
        private GnssSettingsItem GnssSettingsCache { get; set; } = default;
        /// <summary>
        /// The setter rejects null, ignores the item it already holds, and copies the item's Key
        /// into GnssSettingsKey so the stored key follows the chosen item. Changing the item's Key
        /// afterwards does not update GnssSettingsKey.
        /// </summary>
        public GnssSettingsItem GnssSettings
        {
            get 
            { 
                return GnssSettingsCache; 
            } 
            set
            {
                if (value == null) throw new ArgumentNullException();
                if (value == GnssSettingsCache) return;
                GnssSettingsKey = value.Key;
                GnssSettingsCache = value;
            }
        }

        [ShallBeStored]
        [JsonIgnore]
        public string GnssCorrectionSettingsKey { get; set; }
        [JsonIgnore]
        private GnssCorrectionSettingsItem GnssCorrectionSettingsCache { get; set; } = default;
        /// <summary>
        /// Same pattern as GnssSettings: rejects null, ignores the same item, and keeps
        /// GnssCorrectionSettingsKey equal to the item's Key at the time it is assigned.
        /// </summary>
        public GnssCorrectionSettingsItem GnssCorrectionSettings
        {
            get => GnssCorrectionSettingsCache;
            set
            {
                if (value == null) throw new ArgumentNullException();
                if (value == GnssCorrectionSettingsCache) return;
                GnssCorrectionSettingsKey = value.Key;
                GnssCorrectionSettingsCache = value;
            }
        }

        [ShallBeStored]
        [JsonIgnore]
        public string ImuSettingsKey { get; set; }
        [JsonIgnore]
        private ImuSettingsItem ImuSettingsCache { get; set; } = default;
        /// <summary>
        /// Same pattern as GnssSettings, keeping ImuSettingsKey in step with the item.
        /// </summary>
        public ImuSettingsItem ImuSettings
        {
            get => ImuSettingsCache;
            set
            {
                if (value == null) throw new ArgumentNullException();
                if (value == ImuSettingsCache) return;
                ImuSettingsKey = value.Key;
                ImuSettingsCache = value;
            }
        }

        [ShallBeStored]
        [JsonIgnore]
        public string VehicleSettingsKey { get; set; }
        [JsonIgnore]
        private VehicleSettingsItem VehicleSettingsCache { get; set; } = default;
        /// <summary>
        /// Same pattern as GnssSettings, keeping VehicleSettingsKey in step with the item.
        /// </summary>
        public VehicleSettingsItem VehicleSettings
        {
            get => VehicleSettingsCache;
            set
            {
                if (value == null) throw new ArgumentNullException();
                if (value == VehicleSettingsCache) return;
                VehicleSettingsKey = value.Key;
                VehicleSettingsCache = value;
            }
        }

        [ShallBeStored]
        [JsonIgnore]
        public string AutoSteerSettingsKey { get; set; }
        [JsonIgnore]
        private AutoSteerSettingsItem AutoSteerSettingsCache { get; set; } = default;
        /// <summary>
        /// Same pattern as GnssSettings, keeping AutoSteerSettingsKey in step with the item.
        /// </summary>
        public AutoSteerSettingsItem AutoSteerSettings
        {
            get => AutoSteerSettingsCache;
            set
            {
                if (value == null) throw new ArgumentNullException();
                if (value == AutoSteerSettingsCache) return;
                AutoSteerSettingsKey = value.Key;
                AutoSteerSettingsCache = value;
            }
        }

        [ShallBeStored]
        [JsonIgnore]
        public string ImplementSettingsKey { get; set; }
        [JsonIgnore]
        private ImplementSettingsItem ImplementSettingsCache { get; set; } = default;
        /// <summary>
        /// Same pattern as GnssSettings, keeping ImplementSettingsKey in step with the item.
        /// </summary>
        public ImplementSettingsItem ImplementSettings
        {
            get => ImplementSettingsCache;
            set
            {
                if (value == null) throw new ArgumentNullException();
                if (value == ImplementSettingsCache) return;
                ImplementSettingsKey = value.Key;
                ImplementSettingsCache = value;
            }
        }

        /// <summary>
        /// Entry point for getting the settings. Any instance it returns has Context and
        /// StorageManager set, has all six items assigned, and has already been saved once. The
        /// storageManager lists must already be loaded, because each saved key is checked against
        /// them.
        /// </summary>
        public static AgriBusNaviServiceSettings Load(Context context, StorageManager storageManager)
        {
            AgriBusNaviServiceSettings settings = null;

            // ① SharedPreferences から設定クラスのプロパティにロード
            settings = LoadFromSP(context);

            // ② 過去のバージョンで保存されたファイルがあるかどうか確認して、データの移行を行う
            if (settings == null)
            {
                // ③　設定用ファイルから設定クラスのプロパティにロード
                try
                {
                    // OpenFileInput throws when the file does not exist. The catch below handles
                    // that case, and settings stays null.
                    using (TextReader sr = new StreamReader(context.OpenFileInput(SettingsFileName)))
                    using (JsonTextReader tssr = new JsonTextReader(sr))
                    {
                        // Unknown JSON members are ignored, so a file with extra or renamed fields
                        // still loads.
                        var serializer = new JsonSerializer() { MissingMemberHandling = MissingMemberHandling.Ignore };
                        // Deserializing uses the public constructor, which does nothing. Members
                        // missing from the file keep their property initializers.
                        settings = serializer.Deserialize<AgriBusNaviServiceSettings>(tssr);
                        if (settings != null)
                        {
                            settings.StorageManager = storageManager;
                            settings.Context = context;
                        }
                    }
                }
                catch (System.Exception ee)
                {
                    if (settings != null)
                    {
                        Android.Util.Log.Debug(Tag, ee.Message);
                        Crashes.TrackError(ee);
                    }
                }
            }
            // Neither store had data, so the private constructor fills in factory defaults.
            if (settings == null)
            {
                // ④　設定クラスのプロパティを初期化
                settings = new AgriBusNaviServiceSettings(context);
                settings.StorageManager = storageManager;
                settings.VersionCode = GetVersionCode(context);
            }
            else
            {
                settings.StorageManager = storageManager;
                settings.VersionCode = GetVersionCode(context);

                // Runs only when earlier data was restored. These StorageManager steps get the
                // current version code, which was set just above.
                settings.StorageManager.CopyWheelBaseFromVehicleSettingsItemToAutoSteerSettingsItem();
                settings.StorageManager.OnVersionChanged(settings.VersionCode);
            }
            // Records the starting totals before any work in this session adds to them.
            settings.TotalWorkedAreaOnStart = settings.TotalWorkedArea;
            settings.TotalDistanceOnStart = settings.TotalDistance;

            string key;
            key = settings.GnssSettingsKey;
            // 通信用外部機器設定
            var gnssSettingsList = storageManager.GnssSettingsItemHandler.List.CreateFilteredList();
            if (!string.IsNullOrEmpty(key) && gnssSettingsList.Dictionary.ContainsKey(key))
            {
                settings.GnssSettings = storageManager.GnssSettingsItemHandler.List.GetItem(key);
            }
            else
            {
                // A new item is assigned first, which sets GnssSettingsKey from its Key, and is
                // then added to the handler. Save at the end stores that key.
                GnssSettingsItem settingsItem = new GnssSettingsItem(false);
                settings.GnssSettings = settingsItem;
                storageManager.GnssSettingsItemHandler.Add(settingsItem);
            }

            key = settings.GnssCorrectionSettingsKey;
            // SAPOS位置情報補正データ受信用外部機器設定
            var gnssCorrectionSettingsList = storageManager.GnssCorrectionSettingsItemHandler.List.CreateFilteredList();

            if (key != null && gnssCorrectionSettingsList.Dictionary.ContainsKey(key))
            {
                settings.GnssCorrectionSettings = storageManager.GnssCorrectionSettingsItemHandler.List.GetItem(key);
            }
            else
            {
                GnssCorrectionSettingsItem settingsItem = new GnssCorrectionSettingsItem(false);
                settings.GnssCorrectionSettings = settingsItem;
                storageManager.GnssCorrectionSettingsItemHandler.Add(settingsItem);
            }


            key = settings.ImuSettingsKey;
            // 船体情報受信用外部機器設定
            var imuSettingsList = storageManager.ImuSettingsItemHandler.List.CreateFilteredList();
            if (key != null && imuSettingsList.Dictionary.ContainsKey(key))
            {
                settings.ImuSettings = storageManager.ImuSettingsItemHandler.List.GetItem(key);
            }
            else
            {
                ImuSettingsItem settingsItem = new ImuSettingsItem(false);
                settings.ImuSettings = settingsItem;
                storageManager.ImuSettingsItemHandler.Add(settingsItem);
            }

            key = settings.VehicleSettingsKey;
            // 車両設定
            var vehicleSettingsList = storageManager.VehicleSettingsItemHandler.List.CreateFilteredList();
            if (key != null && vehicleSettingsList.Dictionary.ContainsKey(key))
            {
                settings.VehicleSettings = storageManager.VehicleSettingsItemHandler.List.GetItem(key);
            }
            else
            {
                VehicleSettingsItem settingsItem = new VehicleSettingsItem(false);
                settings.VehicleSettings = settingsItem;
                storageManager.VehicleSettingsItemHandler.Add(settingsItem);
            }

            key = settings.AutoSteerSettingsKey;
            // 自動操舵設定
            var autoSteerSettingsList = storageManager.AutoSteerSettingsItemHandler.List.CreateFilteredList();
            if (key != null && autoSteerSettingsList.Dictionary.ContainsKey(key))
            {
                settings.AutoSteerSettings = storageManager.AutoSteerSettingsItemHandler.List.GetItem(key);
            }
            else
            {
                AutoSteerSettingsItem settingsItem = new AutoSteerSettingsItem(false);
                settings.AutoSteerSettings = settingsItem;
                storageManager.AutoSteerSettingsItemHandler.Add(settingsItem);
            }

            key = settings.ImplementSettingsKey;
            // 作業機設定
            var implementSettingsList = storageManager.ImplementSettingsItemHandler.List.CreateFilteredList();
            if (key != null && implementSettingsList.Dictionary.ContainsKey(key))
            {
                settings.ImplementSettings = storageManager.ImplementSettingsItemHandler.List.GetItem(key);
            }
            else
            {
                ImplementSettingsItem settingsItem = new ImplementSettingsItem(false);
                settings.ImplementSettings = settingsItem;
                storageManager.ImplementSettingsItemHandler.Add(settingsItem);
            }

            // Must run after all six items are assigned, because it reads GnssSettings and looks
            // up the correction and IMU items by their keys.
            OverWriteSettingsKey(settings);

            // Moves a true AllowAutoSync into AgriBusNowEnabled and clears AllowAutoSync.
            if (settings.AllowAutoSync)
            {
                settings.AgriBusNowEnabled = true;
                settings.AllowAutoSync = false;
            }

            // Saves the resolved keys, any newly created items and the migrated flags right away.
            settings.Save();
            return settings;
        }
        /// <summary>
        /// When the correction or IMU key differs from the GNSS key, that item's Key, Name, Caption
        /// and timestamps are overwritten with the GNSS item's values. The item is then written
        /// back through its handler, and the settings key is set to match. Afterwards all three
        /// keys are equal.
        /// </summary>
        private static void OverWriteSettingsKey(AgriBusNaviServiceSettings settings)
        {
            // 設定が互換ではない場合、GnssCorrectionとImuをGnssに合わせた設定に更新する
            if ( settings.GnssSettingsKey != settings.GnssCorrectionSettingsKey)
            {
                // ReceiveGnssMessageAsSAPOS 受け取る側：GnssCorrectionSettingsを受け取る設定になっている場合は、Gnssの値に書き換える
                var saposSettings = settings.StorageManager.GnssCorrectionSettingsItemHandler.List.GetItem(settings.GnssCorrectionSettingsKey);
                saposSettings.Key = settings.GnssSettings.Key;
                saposSettings.Name = settings.GnssSettings.Name;
                saposSettings.Caption = settings.GnssSettings.Caption;
                saposSettings.CreatedDateTime = settings.GnssSettings.CreatedDateTime;
                saposSettings.LastModifiedDateTime = settings.GnssSettings.LastModifiedDateTime;
                settings.StorageManager.GnssCorrectionSettingsItemHandler.Update(saposSettings);

                settings.GnssCorrectionSettingsKey = settings.GnssSettingsKey;
            }
            if (settings.GnssSettingsKey != settings.ImuSettingsKey)
            {
                var imuSettings = settings.StorageManager.ImuSettingsItemHandler.List.GetItem(settings.ImuSettingsKey);
                imuSettings.Key = settings.GnssSettings.Key;
                imuSettings.Name = settings.GnssSettings.Name;
                imuSettings.Caption = settings.GnssSettings.Caption;
                imuSettings.CreatedDateTime = settings.GnssSettings.CreatedDateTime;
                imuSettings.LastModifiedDateTime = settings.GnssSettings.LastModifiedDateTime;
                settings.StorageManager.ImuSettingsItemHandler.Update(imuSettings);
                settings.ImuSettingsKey = settings.GnssSettingsKey;
            }

        }

        /// <summary>
        /// Reads the installed package's long version code and narrows it to int.
        /// </summary>
        private static int GetVersionCode(Context context)
        {
            var packageInfo = context.PackageManager.GetPackageInfo(context.PackageName, Android.Content.PM.PackageInfoFlags.Activities);
            return (int)PackageInfoCompat.GetLongVersionCode(packageInfo);
        }

        // エラー防止のため、コンストラクタでは初期化しない
        public AgriBusNaviServiceSettings()
        {
        }

        /// <summary>
        /// Used only by Load when nothing was stored.
        /// </summary>
        private AgriBusNaviServiceSettings(Context context)
        {
            // Context must be set before RestoreFactorySettings, which uses it to read the version
            // code.
            Context = context;
            // 初期化が必要な値はここで
            RestoreFactorySettings();
        }

        /// <summary>
        /// Resets most stored values to the same defaults as their initializers, then resets each
        /// item that is assigned. GeodeticSystem, ShowMapAlpha, DoSyncFlag, StartCoachMode and the
        /// item keys are left unchanged, and nothing is saved until Save is called.
        /// </summary>
        public void RestoreFactorySettings()
        {
            VersionCode = GetVersionCode(Context);

            Unit = UnitEnum.Metric;
            GuidanceMode = GuidanceModeEnum.Normal;
            HeadsetHookButtonUsage = HeadsetHookButtonUsageEnum.None;
            AllowAutoSync = false;
            AgriBusNowEnabled = false;
            AutoDriveEnabled = false;
            DefaultRefLineType = RefLineItem.RefLineTypeEnum.Straight;
            GuidanceLineColorStyle = GuidanceLineColorStyleEnum.RedBlue;
            WorkedArea = 0;
            TotalWorkedArea = 0;
            Distance = 0;
            TotalDistance = 0;
            DefaultFillAtStartWork = true;
            AutoMergeTaskRecordAtComeBackField = true;
            TranslucentPastWorkTrack = true;
            HiddenPastWorkTrack = false;

            VehicleSymbolZoomRatio = 1.0f;
            VehicleSymbolAlphaRatio = 255;

            SpecificPointZoomRatio = 1.0f;
            SpecificPointAlphaRatio = 255;

            IsEnabledToSuggestOptimalRefLine = true;

            StraightAheadMarkerType = StraightAheadMarkerTypeEnum.Triangle;

            // The null-conditional calls are needed because, on the constructor path, no items are
            // assigned yet.
            GnssSettings?.RestoreFactorySettings();
            GnssCorrectionSettings?.RestoreFactorySettings();
            ImuSettings?.RestoreFactorySettings();
            VehicleSettings?.RestoreFactorySettings();
            AutoSteerSettings?.RestoreFactorySettings();
            ImplementSettings?.RestoreFactorySettings();
        }

        /// <summary>
        /// Writes three stores in a fixed order: the JSON file, the StorageManager's items, then
        /// SharedPreferences. It returns without writing anything when Context is null.
        /// </summary>
        public void Save()
        {
            if (Context == null)
            {
                return;
            }

            // FileCreationMode.Private replaces any existing file instead of appending to it.
            using (System.IO.Stream stream = Context.OpenFileOutput(SettingsFileName, FileCreationMode.Private))
            using (TextWriter sw = new StreamWriter(stream))
            using (JsonWriter tssw = new JsonTextWriter(sw))
            {
                var serializer = new JsonSerializer();
                serializer.Serialize(tssw, this);
                // Flushes the JSON writer so its buffered text reaches the stream before the using
                // blocks close it.
                tssw.Flush();
            }

            // ② SharedPreferences に設定クラスのプロパティをセーブ
            this.StorageManager.SaveAllSettings();
            SaveToSP();
        }

        /// <summary>
        /// Reads the [ShallBeStored] properties back as SaveToSP wrote them. Null when nothing has
        /// been saved yet, so Load falls back to the JSON file and then to factory defaults.
        /// </summary>
        private static AgriBusNaviServiceSettings LoadFromSP(Context context)
        {
            var prefs = context.GetSharedPreferences(SharedPreferencesName, FileCreationMode.Private);
            // VersionCode is always written by SaveToSP, so a missing VersionCode key means
            // SaveToSP has never run.
            if (!prefs.Contains(nameof(VersionCode)))
            {
                return null;
            }
            // Context is set so a later Save can work. StorageManager is still unset here and is
            // filled in by Load.
            var settings = new AgriBusNaviServiceSettings() { Context = context };
            var proeprtyItems = typeof(AgriBusNaviServiceSettings).GetProperties().Where(p => 0 < p.GetCustomAttributes(typeof(ShallBeStoredAttribute), false).Count());
            // Only keys that are present are read; the other marked properties keep their
            // initializer values.
            foreach (var item in proeprtyItems.Where(p => prefs.Contains(p.Name)))
            {
                string key = item.Name;
                Type valueType = item.PropertyType;
                if (valueType == typeof(int))
                {
                    item.SetValue(settings, prefs.GetInt(key, 0));
                }
                else if (valueType == typeof(double))
                {
                    // Doubles are stored as strings because SharedPreferences has no double type;
                    // SaveToSP writes them with string.Format.
                    item.SetValue(settings, double.Parse(prefs.GetString(key, "0")));
                }
                else if (valueType == typeof(byte))
                {
                    // Bytes are stored as ints and narrowed back here.
                    item.SetValue(settings, (byte)prefs.GetInt(key, 0));
                }
                else if (valueType == typeof(string))
                {
                    item.SetValue(settings, prefs.GetString(key, null));
                }
                else if (valueType == typeof(bool))
                {
                    item.SetValue(settings, prefs.GetBoolean(key, false));
                }
                else if (valueType.IsEnum)
                {
                    // Enums are rebuilt from their stored int value.
                    item.SetValue(settings, Enum.ToObject(valueType, prefs.GetInt(key, 0)));
                }
            }
            return settings;
        }

        private void SaveToSP()
        {
            using (var editor = Context.GetSharedPreferences(SharedPreferencesName, FileCreationMode.Private).Edit())
            {
                // Uses the same attribute filter as LoadFromSP, so the same property set is
                // written and read.
                var proeprtyItems = this.GetType().GetProperties().Where(p => 0 < p.GetCustomAttributes(typeof(ShallBeStoredAttribute), false).Count());
                foreach (var item in proeprtyItems)
                {
                    string key = item.Name;
                    object value = item.GetValue(this);
                    Type valueType = item.PropertyType;
                    if (valueType == typeof(int))
                    {
                        editor.PutInt(key, (int)value);
                    }
                    else if (valueType == typeof(double))
                    {
                        editor.PutString(key, string.Format("{0}", (double)value));
                    }
                    else if (valueType == typeof(byte))
                    {
                        // Bytes are widened to int because SharedPreferences has no byte type.
                        int v = (byte)value;
                        editor.PutInt(key, v);
                    }
                    else if (valueType == typeof(string))
                    {
                        editor.PutString(key, (string)value);
                    }
                    else if (valueType == typeof(bool))
                    {
                        editor.PutBoolean(key, (bool)value);
                    }
                    else if (valueType.IsEnum)
                    {
                        editor.PutInt(key, (int)value);
                    }
                    else
                    {
                        // Any other property type is only logged, and nothing is stored for it.
                        Android.Util.Log.Debug(Tag, "type not found");
                    }
                }
                // Apply updates the in-memory preferences at once and writes to disk in the
                // background.
                editor.Apply();
            }
        }

    }
}
