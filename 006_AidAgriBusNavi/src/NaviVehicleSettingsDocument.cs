/*
 * Holds a vehicle's navigation geometry and hitch settings, keeping each value in a
 * shared-preferences file and mirroring it in a nullable in-memory cache. Every backed property
 * follows one pattern: the first read loads the stored value, falling back to a built-in default,
 * and fills the cache; every write goes to preferences and to the cache. Vector3 views group the
 * x, y and z components. Init writes the defaults back, ConvertToHashMap snapshots the values into
 * a Firestore field map, and UploadToFireStore picks a target document and writes that map to it.
 */
using Aid.AgriBusConnect;
using Aid.Geometry;
using Android.Content;
using Java.Lang;
using Java.Util;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// JSON property names match the preference keys and the map keys, so each value keeps one name
    /// across storage, serialization and Firestore. The private coordinate properties carry
    /// JsonProperty so Newtonsoft can still read and write them, which means deserializing runs the
    /// setters and writes to preferences.
    /// </summary>
    [JsonObject("navi_vehicle_settings")]
    public class NaviVehicleSettingsDocument : NaviSettingsBase, IIdentifiable
    {
        /// <summary>
        /// Every instance opens this same file, so instances share stored values but each keeps its
        /// own caches; once an instance has cached a value, writes made through another instance
        /// are not seen by it.
        /// </summary>
        public const string SharedPreferencesName =
            "com.galridor.AgriBusNavi_settings_v3_vehicle";

        /// <summary>
        /// Replacing Prefs does not clear caches already filled, so values read before the swap
        /// still come from the old file.
        /// </summary>
        public ISharedPreferences Prefs { get; set; }

        /// <summary>
        /// Read and written straight through to preferences on every access, with no cache; an
        /// unset key yields an empty string.
        /// </summary>
        public string FirestoreSavedName
        {
            get
            {
                return AgriBusNaviFirestoreUtility.GetStringFromSp(Prefs, "firestore_saved_name", string.Empty);
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutStringToSp(Prefs, "firestore_saved_name", value);
            }
        }

        /// <summary>
        /// The first read loads the stored flag, defaulting to false, and caches it; later reads
        /// return the cache without touching preferences.
        /// </summary>
        [JsonProperty("front_hitch_enabled")]
        public bool FrontHitchEnabled
        {
            get
            {
                if (FrontHitchEnabledCache is null)
                {
                    bool value = AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "front_hitch_enabled", false);
                    FrontHitchEnabledCache = value;
                    return value;
                }
                else
                {
                    return (bool)FrontHitchEnabledCache;
                }
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "front_hitch_enabled", value);
                FrontHitchEnabledCache = value;
            }
        }
        /// <summary>
        /// Null means not loaded yet. Nothing here sets it back to null, so a preference changed
        /// elsewhere is not re-read by this instance.
        /// </summary>
        bool? FrontHitchEnabledCache { get; set; }

        [JsonProperty("rear_hitch_enabled")]
        public bool RearHitchEnabled
        {
            get
            {
                if (RearHitchEnabledCache is null)
                {
                    // Defaults to true when the key is absent, unlike the front hitch flag.
                    bool value = AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "rear_hitch_enabled", true);
                    RearHitchEnabledCache = value;
                    return value;
                }
                else
                {
                    return (bool)RearHitchEnabledCache;
                }
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "rear_hitch_enabled", value);
                RearHitchEnabledCache = value;
            }
        }
        bool? RearHitchEnabledCache { get; set; }

        [JsonProperty("tractor_towing_enabled")]
        public bool TractorTowingEnabled
        {
            get
            {
                if (TractorTowingEnabledCache is null)
                {
                    // Also defaults to true when the key is absent.
                    bool value = AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "tractor_towing_enabled", true);
                    TractorTowingEnabledCache = value;
                    return value;
                }
                else
                {
                    return (bool)TractorTowingEnabledCache;
                }
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "tractor_towing_enabled", value);
                TractorTowingEnabledCache = value;
            }
        }
        bool? TractorTowingEnabledCache { get; set; }

        [JsonProperty("wheel_base")]
        public double WheelBase
        {
            get
            {
                if (WheelBaseCache is null)
                {
                    // Falls back to 3.0, and Init writes the same 3.0, so keep the two in step
                    // when changing either.
                    double value = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "wheel_base", 3.0);
                    WheelBaseCache = value;
                    return value;
                }
                else
                {
                    return (double)WheelBaseCache;
                }
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "wheel_base", value);
                WheelBaseCache = value;
            }
        }
        double? WheelBaseCache { get; set; }

        /// <summary>
        /// Private: callers reach this component only through GnssAntennaPosition and
        /// SetGnssAntennaPosition, and the serializer through JsonProperty. When unset it reads as
        /// 0.0, like every coordinate component below.
        /// </summary>
        [JsonProperty("gnss_antenna_position_x")]
        double gnssAntennaPositionX
        {
            get
            {
                if (gnssAntennaPositionXCache is null)
                {
                    double value = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "gnss_antenna_position_x", 0.0);
                    gnssAntennaPositionXCache = value;
                    return value;
                }
                else
                {
                    return (double)gnssAntennaPositionXCache;
                }
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "gnss_antenna_position_x", value);
                gnssAntennaPositionXCache = value;
            }
        }
        double? gnssAntennaPositionXCache { get; set; }

        [JsonProperty("gnss_antenna_position_y")]
        double gnssAntennaPositionY
        {
            get
            {
                if (gnssAntennaPositionYCache is null)
                {
                    double value = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "gnss_antenna_position_y", 0.0);
                    gnssAntennaPositionYCache = value;
                    return value;
                }
                else
                {
                    return (double)gnssAntennaPositionYCache;
                }
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "gnss_antenna_position_y", value);
                gnssAntennaPositionYCache = value;
            }
        }
        double? gnssAntennaPositionYCache { get; set; }

        [JsonProperty("gnss_antenna_position_z")]
        double gnssAntennaPositionZ
        {
            get
            {
                if (gnssAntennaPositionZCache is null)
                {
                    double value = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "gnss_antenna_position_z", 0.0);
                    gnssAntennaPositionZCache = value;
                    return value;
                }
                else
                {
                    return (double)gnssAntennaPositionZCache;
                }
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "gnss_antenna_position_z", value);
                gnssAntennaPositionZCache = value;
            }
        }
        double? gnssAntennaPositionZCache { get; set; }

        /// <summary>
        /// Builds a fresh Vector3 from the three components on each read, loading any not yet
        /// cached. There is no setter, so positions are stored through SetGnssAntennaPosition.
        /// </summary>
        public Vector3 GnssAntennaPosition
        {
            get
            {
                return new Vector3(gnssAntennaPositionX, gnssAntennaPositionY, gnssAntennaPositionZ);
            }
        }

        /// <summary>
        /// Writes the components one at a time in x, y, z order, each through its own preference
        /// write and cache update.
        /// </summary>
        public void SetGnssAntennaPosition(Vector3 position)
        {
            gnssAntennaPositionX = position.X;
            gnssAntennaPositionY = position.Y;
            gnssAntennaPositionZ = position.Z;
        }

        [JsonProperty("front_hitch_ref_position_x")]
        double frontHitchRefPositionX
        {
            get
            {
                if (frontHitchRefPositionXCache is null)
                {
                    double value = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "front_hitch_ref_position_x", 0.0);
                    frontHitchRefPositionXCache = value;
                    return value;
                }
                else
                {
                    return (double)frontHitchRefPositionXCache;
                }
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "front_hitch_ref_position_x", value);
                frontHitchRefPositionXCache = value;
            }
        }
        double? frontHitchRefPositionXCache { get; set; }

        [JsonProperty("front_hitch_ref_position_y")]
        double frontHitchRefPositionY
        {
            get
            {
                if (frontHitchRefPositionYCache is null)
                {
                    double value = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "front_hitch_ref_position_y", 0.0);
                    frontHitchRefPositionYCache = value;
                    return value;
                }
                else
                {
                    return (double)frontHitchRefPositionYCache;
                }
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "front_hitch_ref_position_y", value);
                frontHitchRefPositionYCache = value;
            }
        }
        double? frontHitchRefPositionYCache { get; set; }

        [JsonProperty("front_hitch_ref_position_z")]
        double frontHitchRefPositionZ
        {
            get
            {
                if (frontHitchRefPositionZCache is null)
                {
                    double value = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "front_hitch_ref_position_z", 0.0);
                    frontHitchRefPositionZCache = value;
                    return value;
                }
                else
                {
                    return (double)frontHitchRefPositionZCache;
                }
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "front_hitch_ref_position_z", value);
                frontHitchRefPositionZCache = value;
            }
        }
        double? frontHitchRefPositionZCache { get; set; }

        /// <summary>
        /// Has no matching Set method, so in this class its components change only through Init,
        /// which zeroes them, or through deserialization.
        /// </summary>
        public Vector3 FrontHitchRefPosition
        {
            get
            {
                return new Vector3(frontHitchRefPositionX, frontHitchRefPositionY, frontHitchRefPositionZ);
            }
        }

        [JsonProperty("rear_hitch_ref_position_x")]
        double rearHitchRefPositionX
        {
            get
            {
                if (rearHitchRefPositionXCache is null)
                {
                    double value = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "rear_hitch_ref_position_x", 0.0);
                    rearHitchRefPositionXCache = value;
                    return value;
                }
                else
                {
                    return (double)rearHitchRefPositionXCache;
                }
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "rear_hitch_ref_position_x", value);
                rearHitchRefPositionXCache = value;
            }
        }
        double? rearHitchRefPositionXCache { get; set; }

        [JsonProperty("rear_hitch_ref_position_y")]
        double rearHitchRefPositionY
        {
            get
            {
                if (rearHitchRefPositionYCache is null)
                {
                    double value = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "rear_hitch_ref_position_y", 0.0);
                    rearHitchRefPositionYCache = value;
                    return value;
                }
                else
                {
                    return (double)rearHitchRefPositionYCache;
                }
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "rear_hitch_ref_position_y", value);
                rearHitchRefPositionYCache = value;
            }
        }
        double? rearHitchRefPositionYCache { get; set; }

        [JsonProperty("rear_hitch_ref_position_z")]
        double rearHitchRefPositionZ
        {
            get
            {
                if (rearHitchRefPositionZCache is null)
                {
                    double value = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "rear_hitch_ref_position_z", 0.0);
                    rearHitchRefPositionZCache = value;
                    return value;
                }
                else
                {
                    return (double)rearHitchRefPositionZCache;
                }
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "rear_hitch_ref_position_z", value);
                rearHitchRefPositionZCache = value;
            }
        }
        double? rearHitchRefPositionZCache { get; set; }

        public Vector3 RearHitchRefPosition
        {
            get
            {
                return new Vector3(rearHitchRefPositionX, rearHitchRefPositionY, rearHitchRefPositionZ);
            }
        }

        /// <summary>
        /// Uses the same component-by-component write as SetGnssAntennaPosition.
        /// </summary>
        public void SetRearHitchRefPosition(Vector3 position)
        {
            rearHitchRefPositionX = position.X;
            rearHitchRefPositionY = position.Y;
            rearHitchRefPositionZ = position.Z;
        }

        [JsonProperty("trailer_towing_position_x")]
        double trailerTowingPositionX
        {
            get
            {
                if (trailerTowingPositionXCache is null)
                {
                    double value = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "trailer_towing_position_x", 0.0);
                    trailerTowingPositionXCache = value;
                    return value;
                }
                else
                {
                    return (double)trailerTowingPositionXCache;
                }
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "trailer_towing_position_x", value);
                trailerTowingPositionXCache = value;
            }
        }
        double? trailerTowingPositionXCache { get; set; }

        [JsonProperty("trailer_towing_position_y")]
        double trailerTowingPositionY
        {
            get
            {
                if (trailerTowingPositionYCache is null)
                {
                    double value = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "trailer_towing_position_y", 0.0);
                    trailerTowingPositionYCache = value;
                    return value;
                }
                else
                {
                    return (double)trailerTowingPositionYCache;
                }
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "trailer_towing_position_y", value);
                trailerTowingPositionYCache = value;
            }
        }
        double? trailerTowingPositionYCache { get; set; }

        [JsonProperty("trailer_towing_position_z")]
        double trailerTowingPositionZ
        {
            get
            {
                if (trailerTowingPositionZCache is null)
                {
                    double value = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "trailer_towing_position_z", 0.0);
                    trailerTowingPositionZCache = value;
                    return value;
                }
                else
                {
                    return (double)trailerTowingPositionZCache;
                }
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "trailer_towing_position_z", value);
                trailerTowingPositionZCache = value;
            }
        }
        double? trailerTowingPositionZCache { get; set; }

        /// <summary>
        /// Read-only here, like FrontHitchRefPosition: the trailer components are set only by Init
        /// or by deserialization.
        /// </summary>
        public Vector3 TrailerTowingPosition
        {
            get
            {
                return new Vector3(trailerTowingPositionX, trailerTowingPositionY, trailerTowingPositionZ);
            }
        }

        /// <summary>
        /// Reads as 0.0 when the key is unset.
        /// </summary>
        [JsonProperty("multi_antenna_gnss_heading_offset")]
        public double MultiAntennaGnssHeadingOffset
        {
            get
            {
                if (MultiAntennaGnssHeadingOffsetCache is null)
                {
                    double value = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "multi_antenna_gnss_heading_offset", 0.0);
                    MultiAntennaGnssHeadingOffsetCache = value;
                    return value;
                }
                else
                {
                    return (double)MultiAntennaGnssHeadingOffsetCache;
                }
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "multi_antenna_gnss_heading_offset", value);
                MultiAntennaGnssHeadingOffsetCache = value;
            }
        }
        double? MultiAntennaGnssHeadingOffsetCache { get; set; }

        /// <summary>
        /// Kept out of JSON, preferences and the Firestore map, so it lives only on this instance.
        /// </summary>
        [JsonIgnore]
        public string VehicleType { get; set; }

        public NaviVehicleSettingsDocument()
        {
            // Preferences must be opened here, before any property is used, because every getter
            // and setter reads Prefs. This depends on AgriBusNaviApplication.Instance already
            // existing.
            Prefs = AgriBusNaviApplication.Instance.GetSharedPreferences(SharedPreferencesName, FileCreationMode.Private);
        }

        /// <summary>
        /// Resets every setting through its setter, so the defaults are written to preferences and
        /// the caches rather than only held in memory. The values match the getters' fallbacks, for
        /// example true for the rear hitch and 3.0 for the wheel base.
        /// </summary>
        public void Init()
        {
            Name = "";
            Caption = "";
            FrontHitchEnabled = false;
            RearHitchEnabled = true;
            TractorTowingEnabled = true;
            WheelBase = 3.0;
            gnssAntennaPositionX = 0.0;
            gnssAntennaPositionY = 0.0;
            gnssAntennaPositionZ = 0.0;
            frontHitchRefPositionX = 0.0;
            frontHitchRefPositionY = 0.0;
            frontHitchRefPositionZ = 0.0;
            rearHitchRefPositionX = 0.0;
            rearHitchRefPositionY = 0.0;
            rearHitchRefPositionZ = 0.0;
            trailerTowingPositionX = 0.0;
            trailerTowingPositionY = 0.0;
            trailerTowingPositionZ = 0.0;
            MultiAntennaGnssHeadingOffset = 0.0;
        }

        /// <summary>
        /// Reads each value through its getter, so any value not yet cached is loaded from
        /// preferences here. Id, VehicleType and FirestoreSavedName are not put into the map.
        /// </summary>
        public HashMap ConvertToHashMap()
        {
            HashMap map = new HashMap();
            map.Put("name", Name);
            map.Put("caption", Caption);
            map.Put("front_hitch_enabled", FrontHitchEnabled);
            map.Put("rear_hitch_enabled", RearHitchEnabled);
            map.Put("tractor_towing_enabled", TractorTowingEnabled);
            map.Put("wheel_base", WheelBase);
            map.Put("gnss_antenna_position_x", gnssAntennaPositionX);
            map.Put("gnss_antenna_position_y", gnssAntennaPositionY);
            map.Put("gnss_antenna_position_z", gnssAntennaPositionZ);
            map.Put("front_hitch_ref_position_x", frontHitchRefPositionX);
            map.Put("front_hitch_ref_position_y", frontHitchRefPositionY);
            map.Put("front_hitch_ref_position_z", frontHitchRefPositionZ);
            map.Put("rear_hitch_ref_position_x", rearHitchRefPositionX);
            map.Put("rear_hitch_ref_position_y", rearHitchRefPositionY);
            map.Put("rear_hitch_ref_position_z", rearHitchRefPositionZ);
            map.Put("trailer_towing_position_x", trailerTowingPositionX);
            map.Put("trailer_towing_position_y", trailerTowingPositionY);
            map.Put("trailer_towing_position_z", trailerTowingPositionZ);
            map.Put("multi_antenna_gnss_heading_offset", MultiAntennaGnssHeadingOffset);
            // One timestamp feeds both fields, so created_at and updated_at are equal in every
            // map, both set to the local time when the map was built.
            var date = System.DateTime.Now;
            map.Put("created_at", FirestoreUtility.GetJavaDate(date));
            map.Put("updated_at", FirestoreUtility.GetJavaDate(date));
            return map;
        }

        /// <summary>
        /// Writes the current values to one of three documents: a new one under the current
        /// session, an existing path, or a fixed support document.
        /// </summary>
        public async Task UploadToFireStore(FirestoreService firestoreService,
            bool forSupport = false, string? documentPath = null)
        {
            var map = ConvertToHashMap();

            Firebase.Firestore.DocumentReference? docRef;

            if (!forSupport)
            {
                // With no path, a new Id is generated on every call, so each such upload adds a
                // separate settings document and overwrites Id on this instance.
                if (string.IsNullOrEmpty(documentPath))
                {
                    Id = FirestoreUtility.CreateAgriBusNaviFirestoreId();
                    docRef = Firebase.Firestore
                        .FirebaseFirestore.Instance.Collection("navi_settings_vehicle")
                        .Document("v1").Collection("sessions")
                        .Document(firestoreService.CurrentSessionId).Collection("settings")
                        .Document(Id);
                }
                else
                {
                    // Id is left as it was, whatever the last segment of documentPath is.
                    docRef = Firebase.Firestore.FirebaseFirestore.Instance.Document(documentPath);
                }
            }
            else
            {
                // When forSupport is true, documentPath is ignored and the target is always the
                // fixed navi_settings_vehicle document for the current session, so repeated
                // support uploads write to the same document.
                docRef = Firebase.Firestore
                    .FirebaseFirestore.Instance.Collection("navi_settings_current_selection")
                    .Document("v2").Collection("sessions")
                    .Document(firestoreService.CurrentSessionId).Collection("settings")
                    .Document("navi_settings_vehicle");
            }

            // Any exception from SetDocument is caught and dropped, so the returned task completes
            // normally even when the write fails.
            try
            {
                await firestoreService.SetDocument(docRef, map);
            }
            catch
            {
            }
        }
    }
}
