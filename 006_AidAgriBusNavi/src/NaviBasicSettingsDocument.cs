/*
 * Keeps the navigation app's basic settings in an Android SharedPreferences file, with a nullable
 * in-memory cache for each value, and can upload a snapshot of them to Firestore. Each getter
 * returns its cache if set; otherwise it reads the preference with a built-in default, stores the
 * result in the cache and returns it. Each setter writes the preference first and then the cache,
 * so the two stay equal after any assignment. Enum-valued settings are held as ints in private
 * JSON-tagged properties, with public typed wrappers that convert in both directions. Init writes
 * the defaults into all 24 settings, ConvertToHashMap copies them with timestamps into a Java map,
 * and UploadToFireStore sends that map to a per-session document.
 */
using Android.App;
using Android.Content;
using System;
using Firebase.Firestore;
using Java.Util;
using Newtonsoft.Json;
using static Aid.AgriBusConnect.FirestoreUtility;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// Newtonsoft serializes both the public bool/int/double settings and the private int
    /// properties that carry JsonProperty, so enum settings appear as their integer values under
    /// snake_case names. The typed enum wrappers carry no attribute and are not written separately.
    /// </summary>
    [JsonObject("navi_settings")]
    public class NaviBasicSettingsDocument : FirestoreDocumentBase, AgriBusConnect.IIdentifiable
    {
        /// <summary>
        /// Name of the per-app preferences file the constructor opens. Every stored setting lives
        /// under this name, so a different name would start with an empty file, and each getter
        /// would then return its hard-coded default.
        /// </summary>
        public const string SharedPreferencesName = "com.galridor.AgriBusNavi_settings_v3_basic";
        /// <summary>
        /// Every getter and setter reads or writes through this instance. Assigning a new one does
        /// not clear the caches, so settings already read keep their old values until they are set
        /// again.
        /// </summary>
        public ISharedPreferences Prefs { get; set; }

        /// <summary>
        /// The same string is the JSON name, the preferences key and the map key in
        /// ConvertToHashMap, so it has to change in all three places together.
        /// </summary>
        [JsonProperty("unit")]
        private int unit
        {
            // The assignment inside the parentheses yields the int? just stored, and the cast
            // unwraps it. For example, with nothing stored, the first read loads Metric's int and
            // caches it, and later reads return the cache without touching Prefs.
            get => unitCache ?? (int)(unitCache = AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "unit", (int)AgriBusNaviFirestoreSettings.UnitEnum.Metric));
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "unit", value);
                unitCache = value;
            }
        }

        /// <summary>
        /// Null means the value has not been loaded from Prefs yet. Any non-null value is returned
        /// as is, even if the preference file has since been changed elsewhere.
        /// </summary>
        private int? unitCache { get; set; }

        public AgriBusNaviFirestoreSettings.UnitEnum Unit
        {
            // Enum.ToObject does not check that the stored int is a defined member, so an unknown
            // number stored under "unit" comes back as an undefined UnitEnum value rather than
            // throwing.
            get => (AgriBusNaviFirestoreSettings.UnitEnum)Enum.ToObject(typeof(AgriBusNaviFirestoreSettings.UnitEnum), unit);
            // Routes through the int setter, so the typed property persists to Prefs and updates
            // the cache in one step.
            set => unit = (int)value;
        }
        
        /// <summary>
        /// This key is used verbatim in the preferences getter, setter and ConvertToHashMap, so all
        /// of them must keep the exact same spelling.
        /// </summary>
        [JsonProperty("headset_hook_buttom_usage")]
        private int headsetHookButtonUsage
        {
            get => headsetHookButtonUsageCache ?? (int)(headsetHookButtonUsageCache = AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "headset_hook_buttom_usage", (int)AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.None));
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "headset_hook_buttom_usage", value);
                headsetHookButtonUsageCache = value;
            }
        }

        private int? headsetHookButtonUsageCache { get; set; }

        public AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum HeadsetHookButtonUsage
        {
            // Same unchecked conversion as Unit: any int read from Prefs becomes a
            // HeadsetHookButtonUsageEnum value even if no member has that number.
            get => (AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum)Enum.ToObject(typeof(AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum), headsetHookButtonUsage);
            set => headsetHookButtonUsage = (int)value;
        }
        
        /// <summary>
        /// Plain bool settings skip the int layer and are exposed and serialized directly. The
        /// default here is false, matching what Init writes.
        /// </summary>
        [JsonProperty("agri_bus_now_enabled")]
        public bool AgriBusNowEnabled
        {
            // The bool? returned by the assignment is cast back to bool. Once loaded, the value
            // stays cached until the setter replaces it.
            get => AgriBusNowEnabledCache ?? (bool)(AgriBusNowEnabledCache = AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "agri_bus_now_enabled", false));
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "agri_bus_now_enabled", value);
                AgriBusNowEnabledCache = value;
            }
        }

        private bool? AgriBusNowEnabledCache { get; set; }
        
        [JsonProperty("default_ref_line_type")]
        private int defaultRefLineType
        {
            // Defaults to the Straight reference line type when the key is absent from Prefs.
            get => defaultRefLineTypeCache ?? (int)(defaultRefLineTypeCache = AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "default_ref_line_type", (int)RefLineItem.RefLineTypeEnum.Straight));
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "default_ref_line_type", value);
                defaultRefLineTypeCache = value;
            }
        }

        private int? defaultRefLineTypeCache { get; set; }

        public RefLineItem.RefLineTypeEnum DefaultRefLineType
        {
            // Converts the cached int to RefLineTypeEnum without range checking.
            get => (RefLineItem.RefLineTypeEnum)Enum.ToObject(typeof(RefLineItem.RefLineTypeEnum), defaultRefLineType);
            set => defaultRefLineType = (int)value;
        }
        
        [JsonProperty("guidance_line_color_style")]
        private int guidanceLineColorStyle
        {
            // The default RedBlue applies only when Prefs has no entry for this key. A stored
            // value, even an out-of-range one, wins.
            get => guidanceLineColorStyleCache ?? (int)(guidanceLineColorStyleCache = AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "guidance_line_color_style", (int)AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.RedBlue));
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "guidance_line_color_style", value);
                guidanceLineColorStyleCache = value;
            }
        }

        private int? guidanceLineColorStyleCache { get; set; }

        public AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum GuidanceLineColorStyle
        {
            get => (AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum)Enum.ToObject(typeof(AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum), guidanceLineColorStyle);
            set => guidanceLineColorStyle = (int)value;
        }
        
        [JsonProperty("geodetic_system")]
        private int geodeticSystem
        {
            // Defaults to the utm member of GeodeticSystemEnum.
            get => geodeticSystemCache ?? (int)(geodeticSystemCache = AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "geodetic_system", (int)AgriBusNaviFirestoreSettings.GeodeticSystemEnum.utm));
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "geodetic_system", value);
                geodeticSystemCache = value;
            }
        }

        private int? geodeticSystemCache { get; set; }

        public AgriBusNaviFirestoreSettings.GeodeticSystemEnum GeodeticSystem
        {
            get => (AgriBusNaviFirestoreSettings.GeodeticSystemEnum)Enum.ToObject(typeof(AgriBusNaviFirestoreSettings.GeodeticSystemEnum), geodeticSystem);
            set => geodeticSystem = (int)value;
        }

        [JsonProperty("default_fill_at_start_work")]
        public bool DefaultFillAtStartWork
        {
            // Unlike the false-defaulting flags above, this one defaults to true when nothing is
            // stored.
            get => DefaultFillAtStartWorkCache ?? (bool)(DefaultFillAtStartWorkCache = AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "default_fill_at_start_work", true));
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "default_fill_at_start_work", value);
                DefaultFillAtStartWorkCache = value;
            }
        }

        private bool? DefaultFillAtStartWorkCache { get; set; }

        [JsonProperty("auto_onoff_fill")]
        public bool AutoOnOffFill
        {
            get => AutoOnOffFillCache ?? (bool)(AutoOnOffFillCache = AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "auto_onoff_fill", true));
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "auto_onoff_fill", value);
                AutoOnOffFillCache = value;
            }
        }

        private bool? AutoOnOffFillCache { get; set; }

        [JsonProperty("auto_merge_task_record_at_comeback_field")]
        public bool AutoMergeTaskRecordAtComeBackField
        {
            get => AutoMergeTaskRecordAtComeBackFieldCache ?? (bool)(AutoMergeTaskRecordAtComeBackFieldCache = AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "auto_merge_task_record_at_comeback_field", true));
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "auto_merge_task_record_at_comeback_field", value);
                AutoMergeTaskRecordAtComeBackFieldCache = value;
            }
        }

        private bool? AutoMergeTaskRecordAtComeBackFieldCache { get; set; }

        [JsonProperty("translucent_past_work_track")]
        public bool TranslucentPastWorkTrack
        {
            get => TranslucentPastWorkTrackCache ?? (bool)(TranslucentPastWorkTrackCache = AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "translucent_past_work_track", true));
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "translucent_past_work_track", value);
                TranslucentPastWorkTrackCache = value;
            }
        }

        private bool? TranslucentPastWorkTrackCache { get; set; }

        /// <summary>
        /// Exposed as double but cached and stored as float, so precision is lost on the way in.
        /// Setting 0.1 reads back as the float 0.1 widened to double, about 0.10000000149011612.
        /// </summary>
        [JsonProperty("vehicle_symbol_zoom_ratio")]
        public double VehicleSymbolZoomRatio
        {
            // The float cache is widened to double on return. With no stored value, the default 1
            // is loaded, cached and returned as 1.0.
            get => VehicleSymbolZoomRatioCache ?? (float)(VehicleSymbolZoomRatioCache = AgriBusNaviFirestoreUtility.GetFloatFromSp(Prefs, "vehicle_symbol_zoom_ratio", 1f));
            set
            {
                // Narrowed to float before storing, since the preference is written as a float. A
                // double beyond float range would become infinity.
                AgriBusNaviFirestoreUtility.PutFloatToSp(Prefs, "vehicle_symbol_zoom_ratio", (float)value);
                VehicleSymbolZoomRatioCache = (float)value;
            }
        }

        private float? VehicleSymbolZoomRatioCache { get; set; }
        
        [JsonProperty("vehicle_symbol_alpha_ratio")]
        public double VehicleSymbolAlphaRatio
        {
            // Default 255, the same value Init writes. It is kept as a float like the zoom ratio.
            get => VehicleSymbolAlphaRatioCache ?? (float)(VehicleSymbolAlphaRatioCache = AgriBusNaviFirestoreUtility.GetFloatFromSp(Prefs, "vehicle_symbol_alpha_ratio", 255f));
            set
            {
                AgriBusNaviFirestoreUtility.PutFloatToSp(Prefs, "vehicle_symbol_alpha_ratio", (float)value);
                VehicleSymbolAlphaRatioCache = (float)value;
            }
        }

        private float? VehicleSymbolAlphaRatioCache { get; set; }
        
        [JsonProperty("specific_point_zoom_ratio")]
        public double SpecificPointZoomRatio
        {
            // Same float-backed pattern as VehicleSymbolZoomRatio, with default 1.
            get => SpecificPointZoomRatioCache ?? (float)(SpecificPointZoomRatioCache = AgriBusNaviFirestoreUtility.GetFloatFromSp(Prefs, "specific_point_zoom_ratio", 1f));
            set
            {
                AgriBusNaviFirestoreUtility.PutFloatToSp(Prefs, "specific_point_zoom_ratio", (float)value);
                SpecificPointZoomRatioCache = (float)value;
            }
        }

        private float? SpecificPointZoomRatioCache { get; set; }
        
        [JsonProperty("specific_point_alpha_ratio")]
        public double SpecificPointAlphaRatio
        {
            // Same float-backed pattern as VehicleSymbolAlphaRatio, with default 255.
            get => SpecificPointAlphaRatioCache ?? (float)(SpecificPointAlphaRatioCache = AgriBusNaviFirestoreUtility.GetFloatFromSp(Prefs, "specific_point_alpha_ratio", 255f));
            set
            {
                AgriBusNaviFirestoreUtility.PutFloatToSp(Prefs, "specific_point_alpha_ratio", (float)value);
                SpecificPointAlphaRatioCache = (float)value;
            }
        }

        private float? SpecificPointAlphaRatioCache { get; set; }

        [JsonProperty("is_enabled_to_suggest_optimal_refline")]
        public bool IsEnabledToSuggestOptimalRefLine
        {
            get => IsEnabledToSuggestOptimalRefLineCache ?? (bool)(IsEnabledToSuggestOptimalRefLineCache = AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "is_enabled_to_suggest_optimal_refline", true));
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "is_enabled_to_suggest_optimal_refline", value);
                IsEnabledToSuggestOptimalRefLineCache = value;
            }
        }

        private bool? IsEnabledToSuggestOptimalRefLineCache { get; set; }

        /// <summary>
        /// An int setting exposed directly rather than through an enum wrapper. The default is 128.
        /// </summary>
        [JsonProperty("show_map_alpha")]
        public int ShowMapAlpha
        {
            get => ShowMapAlphaCache ?? (int)(ShowMapAlphaCache = AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "show_map_alpha", 128));
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "show_map_alpha", value);
                ShowMapAlphaCache = value;
            }
        }

        private int? ShowMapAlphaCache { get; set; }
        
        /// <summary>
        /// Holds a NaviFormActivity.LightBarSettingEnum value as a raw int. Callers cast it
        /// themselves, because there is no typed wrapper.
        /// </summary>
        [JsonProperty("lightbar_setting")]
        public int LightBarSetting
        {
            get => LightBarSettingCache ?? (int)(LightBarSettingCache = AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "lightbar_setting", (int)NaviFormActivity.LightBarSettingEnum.Auto));
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "lightbar_setting", value);
                LightBarSettingCache = value;
            }
        }

        private int? LightBarSettingCache { get; set; }

        [JsonProperty("volume_enabled")]
        public bool VolumeEnabled
        {
            get => VolumeEnabledCache ?? (bool)(VolumeEnabledCache = AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "volume_enabled", true));
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "volume_enabled", value);
                VolumeEnabledCache = value;
            }
        }

        private bool? VolumeEnabledCache { get; set; }

        [JsonProperty("camera_direction_setting")]
        public int CameraDirectionSetting
        {
            // Also a raw int, with the Follow member of CameraDirectionEnum as its default.
            get => CameraDirectionSettingCache ?? (int)(CameraDirectionSettingCache = AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "camera_direction_setting", (int)NaviFormActivity.CameraDirectionEnum.Follow));
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "camera_direction_setting", value);
                CameraDirectionSettingCache = value;
            }
        }

        private int? CameraDirectionSettingCache { get; set; }
        
        [JsonProperty("straight_ahead_marker_type")]
        private int straightAheadMarkerType
        {
            // Defaults to Triangle. The public StraightAheadMarkerType wrapper below converts it
            // without range checking.
            get => straightAheadMarkerTypeCache ?? (int)(straightAheadMarkerTypeCache = AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "straight_ahead_marker_type", (int)NaviFormActivity.StraightAheadMarkerTypeEnum.Triangle));
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "straight_ahead_marker_type", value);
                straightAheadMarkerTypeCache = value;
            }
        }

        private int? straightAheadMarkerTypeCache { get; set; }

        public NaviFormActivity.StraightAheadMarkerTypeEnum StraightAheadMarkerType
        {
            get => (NaviFormActivity.StraightAheadMarkerTypeEnum)Enum.ToObject(typeof(NaviFormActivity.StraightAheadMarkerTypeEnum), straightAheadMarkerType);
            set => straightAheadMarkerType = (int)value;
        }

        [JsonProperty("auto_drive_enabled")]
        public bool AutoDriveEnabled
        {
            // Defaults to false when Prefs has no entry.
            get => AutoDriveEnabledCache ?? (bool)(AutoDriveEnabledCache = AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "auto_drive_enabled", false));
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "auto_drive_enabled", value);
                AutoDriveEnabledCache = value;
            }
        }

        private bool? AutoDriveEnabledCache { get; set; }

        [JsonProperty("hidden_past_work_track")]
        public bool HiddenPastWorkTrack
        {
            // Defaults to true, independently of TranslucentPastWorkTrack, which is stored under
            // its own key.
            get => HiddenPastWorkTrackCache ?? (bool)(HiddenPastWorkTrackCache = AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "hidden_past_work_track", true));
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "hidden_past_work_track", value);
                HiddenPastWorkTrackCache = value;
            }
        }

        private bool? HiddenPastWorkTrackCache { get; set; }
        
        [JsonProperty("android_gameview_update_high")]
        public bool AndroidGameViewUpdateHighRate
        {
            // Defaults to false, and Init also writes false.
            get => AndroidGameViewUpdateHighRateCache ?? (bool)(AndroidGameViewUpdateHighRateCache = AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "android_gameview_update_high", false));
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "android_gameview_update_high", value);
                AndroidGameViewUpdateHighRateCache = value;
            }
        }

        private bool? AndroidGameViewUpdateHighRateCache { get; set; }
        
        [JsonProperty("allow_full_screen")]
        public bool AllowFullScreen
        {
            get => AllowFullScreenCache ?? (bool)(AllowFullScreenCache = AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "allow_full_screen", false));
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "allow_full_screen", value);
                AllowFullScreenCache = value;
            }
        }

        private bool? AllowFullScreenCache { get; set; }

        /// <summary>
        /// Needs AgriBusNaviApplication.Instance to exist already. FileCreationMode.Private keeps
        /// the file readable only by this app. No setting is read here; each one loads on first
        /// access.
        /// </summary>
        public NaviBasicSettingsDocument()
        {
            Prefs = AgriBusNaviApplication.Instance.GetSharedPreferences(SharedPreferencesName, FileCreationMode.Private);
        }
        
        /// <summary>
        /// Writes every setting's default through its setter, so each default is saved to Prefs and
        /// cached. Any stored user choices are overwritten. The values match the getters' fallback
        /// defaults, so a reset document reads the same as one that was never written.
        /// </summary>
        public void Init()
        {
            // Enum settings are written through the private int properties, which is why the int
            // casts are needed here.
            unit = (int)AgriBusNaviFirestoreSettings.UnitEnum.Metric;
            headsetHookButtonUsage = (int)AgriBusNaviFirestoreSettings.HeadsetHookButtonUsageEnum.None;
            AgriBusNowEnabled = false;
            defaultRefLineType = (int)RefLineItem.RefLineTypeEnum.Straight;
            guidanceLineColorStyle = (int)AgriBusNaviFirestoreSettings.GuidanceLineColorStyleEnum.RedBlue;
            geodeticSystem = (int)AgriBusNaviFirestoreSettings.GeodeticSystemEnum.utm;
            DefaultFillAtStartWork = true;
            AutoOnOffFill = true;
            AutoMergeTaskRecordAtComeBackField = true;
            TranslucentPastWorkTrack = true;
            // The double arguments pass through the float setters, and 1 and 255 are exact in
            // float, so nothing is lost here.
            VehicleSymbolZoomRatio = 1;
            VehicleSymbolAlphaRatio = 255;
            SpecificPointZoomRatio = 1.0;
            SpecificPointAlphaRatio = 255;
            IsEnabledToSuggestOptimalRefLine = true;
            ShowMapAlpha = 128;
            straightAheadMarkerType = (int)NaviFormActivity.StraightAheadMarkerTypeEnum.Triangle;
            AutoDriveEnabled = false;
            HiddenPastWorkTrack = true;
            LightBarSetting = (int)NaviFormActivity.LightBarSettingEnum.Auto;
            VolumeEnabled = true;
            CameraDirectionSetting = (int)NaviFormActivity.CameraDirectionEnum.Follow;
            AndroidGameViewUpdateHighRate = false;
            AllowFullScreen = false;
        }
        
        /// <summary>
        /// Builds a fresh Java map from the current values. Reading through the getters loads any
        /// setting not yet cached from Prefs, so the map reflects stored values even if the
        /// settings were never touched in this session.
        /// </summary>
        public Java.Util.HashMap ConvertToHashMap()
        {
            // A new map on every call, so callers can change the result without affecting this
            // document.
            var data = new Java.Util.HashMap();

            // Enum settings go into the map as their int values, matching the JSON form and the
            // Prefs form.
            data.Put("unit", unit);
            data.Put("headset_hook_buttom_usage", headsetHookButtonUsage);
            data.Put("agri_bus_now_enabled", AgriBusNowEnabled);
            data.Put("default_ref_line_type", defaultRefLineType);
            data.Put("guidance_line_color_style", guidanceLineColorStyle);
            data.Put("geodetic_system", geodeticSystem);
            data.Put("default_fill_at_start_work", DefaultFillAtStartWork);
            data.Put("auto_onoff_fill", AutoOnOffFill);
            data.Put("auto_merge_task_record_at_comeback_field", AutoMergeTaskRecordAtComeBackField);
            data.Put("translucent_past_work_track", TranslucentPastWorkTrack);
            
            // These four are doubles widened from float caches, so they can differ slightly from
            // the value originally assigned, as in the 0.1 example above.
            data.Put("vehicle_symbol_zoom_ratio", VehicleSymbolZoomRatio);
            data.Put("vehicle_symbol_alpha_ratio", VehicleSymbolAlphaRatio);
            data.Put("specific_point_zoom_ratio", SpecificPointZoomRatio);
            data.Put("specific_point_alpha_ratio", SpecificPointAlphaRatio);

            data.Put("is_enabled_to_suggest_optimal_refline", IsEnabledToSuggestOptimalRefLine);
            data.Put("show_map_alpha", ShowMapAlpha);
            data.Put("straight_ahead_marker_type", straightAheadMarkerType);
            data.Put("auto_drive_enabled", AutoDriveEnabled);
            data.Put("hidden_past_work_track", HiddenPastWorkTrack);
            data.Put("lightbar_setting", LightBarSetting);
            data.Put("volume_enabled", VolumeEnabled);
            data.Put("camera_direction_setting", CameraDirectionSetting);
            data.Put("android_gameview_update_high", AndroidGameViewUpdateHighRate);
            data.Put("allow_full_screen", AllowFullScreen);
            
            // One reading of the clock feeds both timestamps, so created_at and updated_at are
            // always equal. Each call takes a new time, so every upload also replaces created_at.
            var now = System.DateTime.Now;
            data.Put("created_at", GetJavaDate(now));
            data.Put("updated_at", GetJavaDate(now));

            return data;
        }

        /// <summary>
        /// async void means callers cannot await the upload or see when it finishes. Only
        /// FirebaseFirestoreException is caught, and any other exception from the await is not
        /// handled in this method.
        /// </summary>
        public async void UploadToFireStore(FirestoreService firestoreService)
        {
            // The map is built before the await, so the values sent are those at call time, even
            // if settings change while the write is in flight.
            var data = ConvertToHashMap();
            // The target path is
            // navi_settings_current_selection/v2/sessions/{CurrentSessionId}/settings/navi_settings_basic,
            // so each session has its own settings document. The CurrentSessionId of the passed
            // service chooses it.
            var documentReference = FirebaseFirestore.Instance.Collection("navi_settings_current_selection").Document("v2").Collection("sessions").Document(firestoreService.CurrentSessionId).Collection("settings").Document("navi_settings_basic");
            try
            {
                // The write goes through the passed service's SetDocument rather than calling
                // Firestore directly.
                await firestoreService.SetDocument(documentReference, data);
            }
            catch (FirebaseFirestoreException e)
            {
                // The error is recorded on the application-wide NaviService's FirestoreService,
                // not on the firestoreService parameter, although both may refer to the same
                // instance.
                AgriBusNaviApplication.Instance.NaviService.FirestoreService.SetDocumentError = e;
                // A failed write leads to sign-out only when that service's SecureStorageLoadError
                // is false. When it is true, the error is only recorded.
                if (!AgriBusNaviApplication.Instance.NaviService.FirestoreService.SecureStorageLoadError)
                {
                    AgriBusNaviApplication.Instance.NaviService.ConnectSession.SignOut();
                }
            }
        }
    }
}
