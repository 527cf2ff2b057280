/*
 * Holds one implement configuration, keeps each value in a private Android shared-preferences
 * file, and exports the values as a Firestore document. The constructor opens the preferences
 * file. Most properties read it lazily through a nullable per-property cache and write through to
 * it on every set, so the cache and the file agree within one instance. The section width list
 * lives only in memory and moves to and from the preferences only through explicit calls.
 * ConvertToHashMap gathers every value into a Java HashMap with timestamps, and UploadToFireStore
 * sends that map through the FirestoreService to one of three document paths; because that map
 * needs a non-null section list, LoadSectionWidthList or Init must run before either of them.
 */
using Aid.AgriBusConnect;
using Aid.Geometry;
using Android.Content;
using Firebase.Firestore;
using Java.Lang;
using Java.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// AgriBus-NAVi Navigation Implement Settings Document 2025/4/18. <br />
    /// AgriBus-NAVi ナビ作業機設定ドキュメント
    /// </summary>
    [JsonObject("navi_implement_settings")]
    public class NaviImplementSettingsDocument : NaviSettingsBase, IIdentifiable
    {
        // Construction and Destruction //

        public NaviImplementSettingsDocument() : base()
        {
            // Every instance opens the same named file, so all instances share one store, but each
            // keeps its own caches; once a value is cached here, later writes made by another
            // instance are not seen by this one.
            Prefs = AgriBusNaviApplication.Instance.GetSharedPreferences(SharedPreferencesName, FileCreationMode.Private);
        }

        /// <summary>
        /// Chaining to the parameterless constructor opens Prefs before SessionId is set.
        /// </summary>
        public NaviImplementSettingsDocument(string sessionId) : this()
        {
            SessionId = sessionId;
        }

        // Constants //

        public const string SharedPreferencesName = "com.galridor.AgriBusNavi_settings_v3_implement";

        // Properties //

        public ISharedPreferences Prefs { get; set; } = null;

        /// <summary>
        /// Unlike the other settings, this value has no cache and no JsonProperty, so every read
        /// goes to the preferences, and it is left out of JSON and of ConvertToHashMap.
        /// </summary>
        public string FirestoreSavedName
        {
            get => AgriBusNaviFirestoreUtility.GetStringFromSp(Prefs, "firestore_saved_name", string.Empty);
            set => AgriBusNaviFirestoreUtility.PutStringToSp(Prefs, "firestore_saved_name", value);
        }

        /// <summary>
        /// Each cached property follows one pattern: a null cache means not yet read. The first get
        /// reads the key with its default and stores the result, so a missing ImplementType reads 0
        /// and sets the cache to 0. Later gets return the cache without touching Prefs.
        /// </summary>
        [JsonProperty("implement_type")]
        public int ImplementType
        {
            get => ImplementTypeCache ?? (int)(ImplementTypeCache = AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "implement_type", 0));
            // The cache is assigned first and the assignment's value is then written, so the cache
            // and the stored key always receive the same number. Because of the JsonProperty,
            // Json.NET deserialization also goes through this setter and writes the preferences.
            set => AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "implement_type", (int)(ImplementTypeCache = value));
        }
        private int? ImplementTypeCache { get; set; } = null;

        [JsonProperty("guidance_interval")]
        public double GuidanceInterval
        {
            // Both this default of 10.0 and the default of WorkWidth match the values Init writes,
            // so a fresh file and an initialised one read the same.
            get => GuidanceIntervalCache ?? (double)(GuidanceIntervalCache = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "guidance_interval", 10.0));
            set => AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "guidance_interval", (double)(GuidanceIntervalCache = value));
        }
        private double? GuidanceIntervalCache { get; set; } = null;

        [JsonProperty("work_width")]
        public double WorkWidth
        {
            get => WorkWidthCache ?? (double)(WorkWidthCache = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "work_width", 10.0));
            set => AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "work_width", (double)(WorkWidthCache = value));
        }
        private double? WorkWidthCache { get; set; } = null;

        [JsonProperty("control_on_delay_time")]
        public double ControlOnDelayTime
        {
            get => ControlOnDelayTimeCache ?? (double)(ControlOnDelayTimeCache = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "control_on_delay_time", 0.0));
            set => AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "control_on_delay_time", (double)(ControlOnDelayTimeCache = value));
        }
        private double? ControlOnDelayTimeCache { get; set; } = null;

        [JsonProperty("control_off_delay_time")]
        public double ControlOffDelayTime
        {
            get => ControlOffDelayTimeCache ?? (double)(ControlOffDelayTimeCache = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "control_off_delay_time", 0.0));
            set => AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "control_off_delay_time", (double)(ControlOffDelayTimeCache = value));
        }
        private double? ControlOffDelayTimeCache { get; set; } = null;

        [JsonProperty("use_section_control")]
        public bool UseSectionControl
        {
            get => UseSectionControlCache ?? (bool)(UseSectionControlCache = AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "use_section_control", false));
            set => AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "use_section_control", (bool)(UseSectionControlCache = value));
        }
        private bool? UseSectionControlCache { get; set; } = null;

        [JsonProperty("show_overlapped_sections")]
        public bool ShowOverlappedSections
        {
            get => ShowOverlappedSectionsCache ?? (bool)(ShowOverlappedSectionsCache = AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "show_overlapped_sections", false));
            set => AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "show_overlapped_sections", (bool)(ShowOverlappedSectionsCache = value));
        }
        private bool? ShowOverlappedSectionsCache { get; set; } = null;

        [JsonProperty("num_of_sections")]
        public int NumOfSections
        {
            get => NumOfSectionsCache ?? (int)(NumOfSectionsCache = AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "num_of_sections", 1));
            set => AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "num_of_sections", (int)(NumOfSectionsCache = value));
        }
        private int? NumOfSectionsCache { get; set; } = null;

        /// <summary>
        /// Unlike the properties above, this list has no getter backed by the preferences. It stays
        /// null until LoadSectionWidthList, Init or deserialization assigns it, and changes reach
        /// the file only through SetSectionWidthListToPrefs.
        /// </summary>
        [JsonProperty("section_width_list")]
        public List<double> SectionWidthList { get; set; } = null;

        /// <summary>
        /// This must be called after editing SectionWidthList; otherwise the next
        /// LoadSectionWidthList returns the old stored list.
        /// </summary>
        public void SetSectionWidthListToPrefs()
        {
            AgriBusNaviFirestoreUtility.PutListDoubleToSp(Prefs, "section_width_list", SectionWidthList);
        }

        [JsonProperty("overlap_threshold_of_section_on")]
        public double OverlapThresholdOfSectionOn
        {
            get => OverlapThresholdOfSectionOnCache ?? (double)(OverlapThresholdOfSectionOnCache = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "overlap_threshold_of_section_on", 0.0));
            set => AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "overlap_threshold_of_section_on", (double)(OverlapThresholdOfSectionOnCache = value));
        }
        private double? OverlapThresholdOfSectionOnCache { get; set; } = null;

        /// <summary>
        /// Json.NET includes private members marked with JsonProperty, so the three coordinates
        /// take part in JSON while code outside the class uses ImplementCenterPosition and
        /// SetImplementCenterPosition.
        /// </summary>
        [JsonProperty("implement_center_position_x")]
        private double implementCenterPositionX
        {
            get => implementCenterPositionXCache ?? (double)(implementCenterPositionXCache = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "implement_center_position_x", 0.0));
            set => AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "implement_center_position_x", (double)(implementCenterPositionXCache = value));
        }
        private double? implementCenterPositionXCache { get; set; } = null;

        [JsonProperty("implement_center_position_y")]
        private double implementCenterPositionY
        {
            get => implementCenterPositionYCache ?? (double)(implementCenterPositionYCache = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "implement_center_position_y", 0.0));
            set => AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "implement_center_position_y", (double)(implementCenterPositionYCache = value));
        }
        private double? implementCenterPositionYCache { get; set; } = null;

        [JsonProperty("implement_center_position_z")]
        private double implementCenterPositionZ
        {
            get => implementCenterPositionZCache ?? (double)(implementCenterPositionZCache = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "implement_center_position_z", 0.0));
            set => AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "implement_center_position_z", (double)(implementCenterPositionZCache = value));
        }
        private double? implementCenterPositionZCache { get; set; } = null;

        /// <summary>
        /// A new Vector3 is built on each access, so changing the returned value does not alter the
        /// stored coordinates.
        /// </summary>
        public Vector3 ImplementCenterPosition => new Vector3(implementCenterPositionX, implementCenterPositionY, implementCenterPositionZ);

        /// <summary>
        /// Each coordinate is written through its own setter, so one call makes three separate
        /// preference writes.
        /// </summary>
        public void SetImplementCenterPosition(Vector3 position)
        {
            implementCenterPositionX = position.X;
            implementCenterPositionY = position.Y;
            implementCenterPositionZ = position.Z;
        }

        [JsonProperty("nmea_output_enabled")]
        public bool NmeaOutputEnabled
        {
            get => NmeaOutputEnabledCache ?? (bool)(NmeaOutputEnabledCache = AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "nmea_output_enabled", false));
            set => AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "nmea_output_enabled", (bool)(NmeaOutputEnabledCache = value));
        }
        private bool? NmeaOutputEnabledCache { get; set; } = null;

        /// <summary>
        /// The raw stored value, without the check against NmeaOutputBaudrates. The public property
        /// below applies that check.
        /// </summary>
        [JsonProperty("nmea_output_baudrate")]
        private int nmeaOutputBaudrate
        {
            get => nmeaOutputBaudrateCache ?? (int)(nmeaOutputBaudrateCache = AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "nmea_output_baudrate", 19200));
            set => AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "nmea_output_baudrate", (int)(nmeaOutputBaudrateCache = value));
        }
        private int? nmeaOutputBaudrateCache { get; set; } = null;

        public int NmeaOutputBaudrate
        {
            get
            {
                // A stored value outside the allowed list, for example 14400, is replaced by 19200
                // and written back to the preferences, so reading this property can change the
                // file.
                if (Array.IndexOf(NmeaOutputBaudrates, nmeaOutputBaudrate) < 0)
                    nmeaOutputBaudrate = 19200;
                return nmeaOutputBaudrate;
            }
            set
            {
                // A value outside the list is replaced rather than rejected: setting 9600 stores
                // 9600, but setting 14400 stores 19200.
                if (Array.IndexOf(NmeaOutputBaudrates, value) < 0)
                    value = 19200;
                nmeaOutputBaudrate = value;
            }
        }

        [JsonProperty("nmea_output_message_rate")]
        private int nmeaOutputMessageRate
        {
            get => nmeaOutputMessageRateCache ?? (int)(nmeaOutputMessageRateCache = AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "nmea_output_message_rate", 1000));
            set => AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "nmea_output_message_rate", (int)(nmeaOutputMessageRateCache = value));
        }
        private int? nmeaOutputMessageRateCache { get; set; } = null;

        public int NmeaOutputMessageRate
        {
            get
            {
                // The same check is applied against NmeaOutputMessageRates. A stored 500 is not in
                // the list, so it is rewritten as 1000 and 1000 is returned.
                if (Array.IndexOf(NmeaOutputMessageRates, nmeaOutputMessageRate) < 0)
                    nmeaOutputMessageRate = 1000;
                return nmeaOutputMessageRate;
            }
            set
            {
                // The fallback of 1000 here is also the raw property's default and the first entry
                // of NmeaOutputMessageRates.
                if (Array.IndexOf(NmeaOutputMessageRates, value) < 0)
                    value = 1000;
                nmeaOutputMessageRate = value;
            }
        }

        [JsonProperty("nmea_output_type_gga_enabled")]
        public bool NmeaOutputTypeGgaEnabled
        {
            // GGA is the only sentence type here whose default is true, so a fresh file enables
            // GGA alone.
            get => NmeaOutputTypeGgaEnabledCache ?? (bool)(NmeaOutputTypeGgaEnabledCache = AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "nmea_output_type_gga_enabled", true));
            set => AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "nmea_output_type_gga_enabled", (bool)(NmeaOutputTypeGgaEnabledCache = value));
        }
        private bool? NmeaOutputTypeGgaEnabledCache { get; set; } = null;

        [JsonProperty("nmea_output_type_vtg_enabled")]
        public bool NmeaOutputTypeVtgEnabled
        {
            get => NmeaOutputTypeVtgEnabledCache ?? (bool)(NmeaOutputTypeVtgEnabledCache = AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "nmea_output_type_vtg_enabled", false));
            set => AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "nmea_output_type_vtg_enabled", (bool)(NmeaOutputTypeVtgEnabledCache = value));
        }
        private bool? NmeaOutputTypeVtgEnabledCache { get; set; } = null;

        [JsonProperty("nmea_output_type_gsa_enabled")]
        public bool NmeaOutputTypeGsaEnabled
        {
            get => NmeaOutputTypeGsaEnabledCache ?? (bool)(NmeaOutputTypeGsaEnabledCache = AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "nmea_output_type_gsa_enabled", false));
            set => AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "nmea_output_type_gsa_enabled", (bool)(NmeaOutputTypeGsaEnabledCache = value));
        }
        private bool? NmeaOutputTypeGsaEnabledCache { get; set; } = null;

        [JsonProperty("nmea_output_type_gst_enabled")]
        public bool NmeaOutputTypeGstEnabled
        {
            get => NmeaOutputTypeGstEnabledCache ?? (bool)(NmeaOutputTypeGstEnabledCache = AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "nmea_output_type_gst_enabled", false));
            set => AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "nmea_output_type_gst_enabled", (bool)(NmeaOutputTypeGstEnabledCache = value));
        }
        private bool? NmeaOutputTypeGstEnabledCache { get; set; } = null;

        [JsonProperty("nmea_output_type_rmc_enabled")]
        public bool NmeaOutputTypeRmcEnabled
        {
            get => NmeaOutputTypeRmcEnabledCache ?? (bool)(NmeaOutputTypeRmcEnabledCache = AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "nmea_output_type_rmc_enabled", false));
            set => AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "nmea_output_type_rmc_enabled", (bool)(NmeaOutputTypeRmcEnabledCache = value));
        }
        private bool? NmeaOutputTypeRmcEnabledCache { get; set; } = null;

        [JsonProperty("nmea_output_type_zda_enabled")]
        public bool NmeaOutputTypeZdaEnabled
        {
            get => NmeaOutputTypeZdaEnabledCache ?? (bool)(NmeaOutputTypeZdaEnabledCache = AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "nmea_output_type_zda_enabled", false));
            set => AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "nmea_output_type_zda_enabled", (bool)(NmeaOutputTypeZdaEnabledCache = value));
        }
        private bool? NmeaOutputTypeZdaEnabledCache { get; set; } = null;

        // Static Fields //
        static readonly int[] NmeaOutputBaudrates = new int[] { 4800, 9600, 19200, 38400, 57600, 115200 };
        /// <summary>
        /// Init picks its values by index from these arrays, index 2 for 19200 and index 0 for
        /// 1000, and these are the same values the raw defaults and the fallbacks in the validating
        /// properties use.
        /// </summary>
        static readonly int[] NmeaOutputMessageRates = new int[] { 1000, 200, 100 };

        // Methods //

        /// <summary>
        /// AgriBus-NAVi Settings Restore method from local storage 2025/04/24<br />
        /// ローカルストレージからの設定値復元メソッド
        /// </summary>
        public void LoadSectionWidthList()
        {
            // The result may be null when the key is absent, which the padding below handles.
            SectionWidthList = AgriBusNaviFirestoreUtility.GetListDoubleFromSp(Prefs, "section_width_list");
            // A missing list gets 64 entries of 0.0. Any other count than 64 keeps the stored
            // entries up to 64 and pads with 0.0 to exactly 64.
            if (SectionWidthList == null || SectionWidthList.Count != 64)
            {
                if (SectionWidthList == null)
                    SectionWidthList = new List<double>(64);
                // For example, 70 stored entries lose the last 6 here, while 10 stored entries get
                // 54 zeros from the loop below.
                if (SectionWidthList.Count > 64)
                    SectionWidthList.RemoveRange(64, SectionWidthList.Count - 64);
                for (int i = SectionWidthList.Count; i < 64; i++)
                    SectionWidthList.Add(0.0);
            }
        }

        /// <summary>
        /// AgriBus-NAVi Settings Initialize method 2025/04/24<br />
        /// 初期化メソッド
        /// </summary>
        public void Init()
        {
            // Every setter below writes through, so Init overwrites each cached key in the
            // preferences file. It does not touch FirestoreSavedName, and it does not write the
            // section list unless SetSectionWidthListToPrefs is called afterwards.
            Name = "";
            Caption = "";
            ImplementType = 0;
            GuidanceInterval = 10.0;
            WorkWidth = 10.0;
            ControlOnDelayTime = 0.0;
            ControlOffDelayTime = 0.0;
            UseSectionControl = false;
            NumOfSections = 1;
            ShowOverlappedSections = false;
            // The new list starts empty, with room for 64 entries. The loop at the end of Init
            // fills it with 64 zeros.
            SectionWidthList = new List<double>(64);
            OverlapThresholdOfSectionOn = 0.0;
            implementCenterPositionX = 0.0;
            implementCenterPositionY = 0.0;
            implementCenterPositionZ = 0.0;
            NmeaOutputEnabled = false;
            // The raw properties are assigned directly. This skips the list check, which these
            // array values would pass anyway.
            nmeaOutputBaudrate = NmeaOutputBaudrates[2];
            nmeaOutputMessageRate = NmeaOutputMessageRates[0];
            NmeaOutputTypeGgaEnabled = true;
            NmeaOutputTypeVtgEnabled = false;
            NmeaOutputTypeGsaEnabled = false;
            NmeaOutputTypeGstEnabled = false;
            NmeaOutputTypeRmcEnabled = false;
            NmeaOutputTypeZdaEnabled = false;
            for (int i = 0; i < 64; i++)
                SectionWidthList.Add(0.0);
        }

        /// <summary>
        /// AgriBus-NAVi Settings HashMap conversion method 2025/12/26<br />
        /// ドキュメントハッシュマップ変換メソッド
        /// </summary>
        public HashMap ConvertToHashMap()
        {
            // SectionWidthList must already be non-null, so LoadSectionWidthList or Init has to
            // run before this method.
            var hmSectionWidthList = new Java.Util.ArrayList(SectionWidthList);
            var hmImplement = new HashMap();
            // The keys match the JsonProperty names, plus name, caption and the two timestamps.
            // Reading the cached properties here may load values from Prefs for the first time.
            hmImplement.Put("name", Name);
            hmImplement.Put("caption", Caption);
            hmImplement.Put("implement_type", ImplementType);
            hmImplement.Put("guidance_interval", GuidanceInterval);
            hmImplement.Put("work_width", WorkWidth);
            hmImplement.Put("control_on_delay_time", ControlOnDelayTime);
            hmImplement.Put("control_off_delay_time", ControlOffDelayTime);
            hmImplement.Put("use_section_control", UseSectionControl);
            hmImplement.Put("num_of_sections", NumOfSections);
            hmImplement.Put("show_overlapped_sections", ShowOverlappedSections);
            hmImplement.Put("section_width_list", hmSectionWidthList);
            hmImplement.Put("overlap_threshold_of_section_on", OverlapThresholdOfSectionOn);
            hmImplement.Put("implement_center_position_x", implementCenterPositionX);
            hmImplement.Put("implement_center_position_y", implementCenterPositionY);
            hmImplement.Put("implement_center_position_z", implementCenterPositionZ);
            hmImplement.Put("nmea_output_enabled", NmeaOutputEnabled);
            // The raw stored baud rate and message rate are sent as stored, without the list check
            // that the public properties apply.
            hmImplement.Put("nmea_output_baudrate", nmeaOutputBaudrate);
            hmImplement.Put("nmea_output_message_rate", nmeaOutputMessageRate);
            hmImplement.Put("nmea_output_type_gga_enabled", NmeaOutputTypeGgaEnabled);
            hmImplement.Put("nmea_output_type_vtg_enabled", NmeaOutputTypeVtgEnabled);
            hmImplement.Put("nmea_output_type_gsa_enabled", NmeaOutputTypeGsaEnabled);
            hmImplement.Put("nmea_output_type_gst_enabled", NmeaOutputTypeGstEnabled);
            hmImplement.Put("nmea_output_type_rmc_enabled", NmeaOutputTypeRmcEnabled);
            hmImplement.Put("nmea_output_type_zda_enabled", NmeaOutputTypeZdaEnabled);

            // The time is read once, so created_at and updated_at hold the same local time for
            // every map this method builds.
            var now = DateTime.Now;
            hmImplement.Put("created_at", FirestoreUtility.GetJavaDate(now));
            hmImplement.Put("updated_at", FirestoreUtility.GetJavaDate(now));
            return hmImplement;
        }

        /// <summary>
        /// 2026/01/05 Upload to FireStore
        /// </summary>
        public async Task UploadToFireStore(FirestoreService firestoreService, bool forSupport = false, string documentPath = null)
        {
            // The map, with its timestamps, is built before the target is chosen, so the same
            // content goes to whichever path is used.
            var hmImplement = ConvertToHashMap();

            Firebase.Firestore.DocumentReference docRef;
            if (!forSupport)
            {
                if (string.IsNullOrEmpty(documentPath))
                {
                    // A new Id is generated and assigned on every call without a documentPath. Two
                    // such uploads therefore create two separate documents, and Id afterwards
                    // names the latest one.
                    Id = FirestoreUtility.CreateAgriBusNaviFirestoreId();
                    docRef = Firebase.Firestore.FirebaseFirestore.Instance.Collection("navi_settings_implement")
                                .Document("v1").Collection("sessions").Document(firestoreService.CurrentSessionId)
                                .Collection("settings").Document(Id);
                }
                else
                {
                    // A caller-supplied path is used as given, and Id keeps its current value.
                    docRef = Firebase.Firestore.FirebaseFirestore.Instance.Document(documentPath);
                }
            }
            else
            {
                // In support mode documentPath is ignored, and every upload overwrites the single
                // fixed document for the current session.
                docRef = Firebase.Firestore.FirebaseFirestore.Instance.Collection("navi_settings_current_selection").Document("v2").Collection("sessions")
                        .Document(firestoreService.CurrentSessionId)
                        .Collection("settings").Document("navi_settings_implement");
            }
            try
            {
                // Any exception from SetDocument is passed on to the caller.
                await firestoreService.SetDocument(docRef, hmImplement);
            }
            catch { throw; }
        }
    }
}
