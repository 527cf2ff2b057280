/*
 * Stores IMU configuration in an Android SharedPreferences file, one key per value. Each property
 * loads its key into a nullable cache on the first get and writes to both preferences and cache on
 * every set. Enum choices and three-axis vectors are stored as plain ints and doubles, with typed
 * wrappers over them. Init writes the defaults back, ConvertToHashMap takes a snapshot of every
 * value for Firestore, and UploadToFireStore sends that snapshot to a document chosen by its
 * arguments. The constructor opens the preferences file, and every property read or write depends
 * on it.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Tasks;
using Firebase.Firestore;
using Aid.AgriBusConnect;
using Java.Util;
using Newtonsoft.Json;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// The JSON names below match the preferences keys and the HashMap keys, so one spelling is
    /// used for local storage, JSON and Firestore.
    /// </summary>
    [JsonObject("navi_imu_settings")]
    public class NaviImuSettingsDocument : NaviSettingsBase, IIdentifiable
    {
        /// <summary>
        /// Shared by the compression-ratio getter fallback and by Init, so a fresh preferences file
        /// and a reset give the same value.
        /// </summary>
        private const double DefaultImuAccelCompressionFilterRatio = 0.01;
        /// <summary>
        /// The constructor opens this file, and it holds every key read and written below.
        /// </summary>
        public const string SharedPreferencesName = "com.galridor.AgriBusNavi_settings_v3_imu"; //SharedPreferencesを使って保存する場合の識別名。変更禁止

        /// <summary>
        /// Every cached property reads and writes through this. Replacing it after a value is
        /// cached does not refresh that cache, so the old value keeps being returned until it is
        /// set again.
        /// </summary>
        public ISharedPreferences Prefs { get; set; }

        /// <summary>
        /// Has no cache: each get reads preferences directly and returns an empty string when the
        /// key is absent. It is not part of ConvertToHashMap.
        /// </summary>
        public string FirestoreSavedName
        {
            get { return AgriBusNaviFirestoreUtility.GetStringFromSp(Prefs, "firestore_saved_name", string.Empty); }
            set { AgriBusNaviFirestoreUtility.PutStringToSp(Prefs, "firestore_saved_name", value); }
        }

        /// <summary>
        /// Private int so Json.NET reads and writes the raw number. A deserialized value goes
        /// through the setter and so is also stored in preferences.
        /// </summary>
        [JsonProperty("imu_source")]
        private int imuSource
        {
            get
            {
                // Null means preferences have not been read yet. The first get loads the stored
                // int, or None when absent, and later gets return the cached value without
                // touching preferences.
                if (imuSourceCache == null)
                {
                    imuSourceCache = AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "imu_source", ((int)ImuSourceEnum.None));
                    return imuSourceCache.GetValueOrDefault();
                }
                return imuSourceCache.GetValueOrDefault();
            }
            set
            {
                // Preferences are written before the cache, so the next get sees the new value
                // without reading storage again.
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "imu_source", value);
                imuSourceCache = value;
            }
        }

        /// <summary>
        /// Stays null until the first get or set of imuSource.
        /// </summary>
        private int? imuSourceCache { get; set; }

        public ImuSourceEnum ImuSource
        {
            // Enum.ToObject does not check the number, so a stored int with no matching
            // ImuSourceEnum member still converts without error.
            get { return ((ImuSourceEnum)Enum.ToObject(typeof(ImuSourceEnum), imuSource)); }
            set { imuSource = ((int)value); }
        }

        /// <summary>
        /// Same lazy-load and write-through pattern as imuSource, with Front as the default when
        /// the key is absent.
        /// </summary>
        [JsonProperty("mounting_face")]
        private int mountingFace
        {
            get
            {
                if (mountingFaceCache == null)
                {
                    mountingFaceCache = AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "mounting_face", ((int)ImuMountingFaceEnum.Front));
                    return mountingFaceCache.GetValueOrDefault();
                }
                return mountingFaceCache.GetValueOrDefault();
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "mounting_face", value);
                mountingFaceCache = value;
            }
        }

        /// <summary>
        /// Null until mountingFace is first read or written.
        /// </summary>
        private int? mountingFaceCache { get; set; }

        public ImuMountingFaceEnum MountingFace
        {
            // Like ImuSource, an undefined stored number converts without error.
            get { return ((ImuMountingFaceEnum)Enum.ToObject(typeof(ImuMountingFaceEnum), mountingFace)); }
            set { mountingFace = ((int)value); }
        }

        /// <summary>
        /// Same pattern again, with Top as the default.
        /// </summary>
        [JsonProperty("device_face")]
        private int deviceFace
        {
            get
            {
                if (deviceFaceCache == null)
                {
                    deviceFaceCache = AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "device_face", ((int)ImuDeviceFaceEnum.Top));
                    return deviceFaceCache.GetValueOrDefault();
                }
                return deviceFaceCache.GetValueOrDefault();
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "device_face", value);
                deviceFaceCache = value;
            }
        }

        /// <summary>
        /// Null until deviceFace is first read or written.
        /// </summary>
        private int? deviceFaceCache { get; set; }

        public ImuDeviceFaceEnum DeviceFace
        {
            get { return ((ImuDeviceFaceEnum)Enum.ToObject(typeof(ImuDeviceFaceEnum), deviceFace)); }
            set { deviceFace = ((int)value); }
        }

        /// <summary>
        /// Public double with a default of 0.25 when the key is absent. The value passes through
        /// unchanged; nothing here limits its range.
        /// </summary>
        [JsonProperty("accel_low_pass_filter_ratio")]
        public double AccelLowPassFilterRatio
        {
            get
            {
                // First read fills the cache, and later reads skip preferences.
                if (AccelLowPassFilterRatioCache == null)
                {
                    AccelLowPassFilterRatioCache = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "accel_low_pass_filter_ratio", 0.25);
                    return AccelLowPassFilterRatioCache.GetValueOrDefault();
                }
                return AccelLowPassFilterRatioCache.GetValueOrDefault();
            }
            set
            {
                // Writes preferences first, then the cache, so both always hold the same value.
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "accel_low_pass_filter_ratio", value);
                AccelLowPassFilterRatioCache = value;
            }
        }

        private double? AccelLowPassFilterRatioCache { get; set; }

        /// <summary>
        /// Falls back to DefaultImuAccelCompressionFilterRatio (0.01) when no value is stored.
        /// </summary>
        [JsonProperty("accel_compression_filter_ratio")]
        public double AccelCompressionFilterRatio
        {
            get
            {
                if (AccelCompressionFilterRatioCache == null)
                {
                    AccelCompressionFilterRatioCache = AgriBusNaviFirestoreUtility.GetDoubleFromSp(
                        Prefs, "accel_compression_filter_ratio", DefaultImuAccelCompressionFilterRatio);
                    return AccelCompressionFilterRatioCache.GetValueOrDefault();
                }
                return AccelCompressionFilterRatioCache.GetValueOrDefault();
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "accel_compression_filter_ratio", value);
                AccelCompressionFilterRatioCache = value;
            }
        }

        private double? AccelCompressionFilterRatioCache { get; set; }

        /// <summary>
        /// Same pattern as the accelerometer ratio, also defaulting to 0.25.
        /// </summary>
        [JsonProperty("gyro_low_pass_filter_ratio")]
        public double GyroLowPassFilterRatio
        {
            get
            {
                if (GyroLowPassFilterRatioCache == null)
                {
                    GyroLowPassFilterRatioCache = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "gyro_low_pass_filter_ratio", 0.25);
                    return GyroLowPassFilterRatioCache.GetValueOrDefault();
                }
                return GyroLowPassFilterRatioCache.GetValueOrDefault();
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "gyro_low_pass_filter_ratio", value);
                GyroLowPassFilterRatioCache = value;
            }
        }

        private double? GyroLowPassFilterRatioCache { get; set; }

        /// <summary>
        /// Defaults to false when the key is absent. Like the other cached values, it is read from
        /// preferences at most once per instance unless it is set again.
        /// </summary>
        [JsonProperty("position_interpolate")]
        public bool PositionInterpolate
        {
            get
            {
                if (PositionInterpolateCache == null)
                {
                    PositionInterpolateCache = AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "position_interpolate", false);
                    return PositionInterpolateCache.GetValueOrDefault();
                }
                return PositionInterpolateCache.GetValueOrDefault();
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "position_interpolate", value);
                PositionInterpolateCache = value;
            }
        }

        private bool? PositionInterpolateCache { get; set; }

        /// <summary>
        /// Each axis of the mounting attitude has its own preferences key and defaults to 0.0. Only
        /// MountingAttitude and SetMountingAttitude expose the three axes together.
        /// </summary>
        [JsonProperty("mounting_attitude_x")]
        private double mountingAttitudeX
        {
            get
            {
                if (mountingAttitudeXCache == null)
                {
                    mountingAttitudeXCache = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "mounting_attitude_x", 0.0);
                    return mountingAttitudeXCache.GetValueOrDefault();
                }
                return mountingAttitudeXCache.GetValueOrDefault();
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "mounting_attitude_x", value);
                mountingAttitudeXCache = value;
            }
        }

        private double? mountingAttitudeXCache { get; set; }

        /// <summary>
        /// Y axis of the mounting attitude, stored like the X axis.
        /// </summary>
        [JsonProperty("mounting_attitude_y")]
        private double mountingAttitudeY
        {
            get
            {
                if (mountingAttitudeYCache == null)
                {
                    mountingAttitudeYCache = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "mounting_attitude_y", 0.0);
                    return mountingAttitudeYCache.GetValueOrDefault();
                }
                return mountingAttitudeYCache.GetValueOrDefault();
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "mounting_attitude_y", value);
                mountingAttitudeYCache = value;
            }
        }

        private double? mountingAttitudeYCache { get; set; }

        /// <summary>
        /// Z axis of the mounting attitude, stored like the X axis.
        /// </summary>
        [JsonProperty("mounting_attitude_z")]
        private double mountingAttitudeZ
        {
            get
            {
                if (mountingAttitudeZCache == null)
                {
                    mountingAttitudeZCache = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "mounting_attitude_z", 0.0);
                    return mountingAttitudeZCache.GetValueOrDefault();
                }
                return mountingAttitudeZCache.GetValueOrDefault();
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "mounting_attitude_z", value);
                mountingAttitudeZCache = value;
            }
        }

        private double? mountingAttitudeZCache { get; set; }

        /// <summary>
        /// Builds a new Attitude from the three stored axes on every get, so changing the returned
        /// value does not change the stored settings. Use SetMountingAttitude to save.
        /// </summary>
        public Aid.Geometry.Attitude MountingAttitude
        {
            get { return new Aid.Geometry.Attitude(mountingAttitudeX, mountingAttitudeY, mountingAttitudeZ); }
        }

        /// <summary>
        /// Three separate preference writes, one per axis. For example, an attitude of (1.5, 0, -2)
        /// stores 1.5, 0 and -2 under mounting_attitude_x, _y and _z.
        /// </summary>
        public void SetMountingAttitude(Aid.Geometry.Attitude attitude)
        {
            mountingAttitudeX = attitude.X;
            mountingAttitudeY = attitude.Y;
            mountingAttitudeZ = attitude.Z;
        }

        /// <summary>
        /// Gyro drift is stored per axis under its own keys, each defaulting to 0.0, in the same
        /// way as the mounting attitude.
        /// </summary>
        [JsonProperty("gyro_drift_x")]
        private double gyroDriftX
        {
            get
            {
                if (gyroDriftXCache == null)
                {
                    gyroDriftXCache = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "gyro_drift_x", 0.0);
                    return gyroDriftXCache.GetValueOrDefault();
                }
                return gyroDriftXCache.GetValueOrDefault();
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "gyro_drift_x", value);
                gyroDriftXCache = value;
            }
        }

        private double? gyroDriftXCache { get; set; }

        [JsonProperty("gyro_drift_y")]
        private double gyroDriftY
        {
            get
            {
                if (gyroDriftYCache == null)
                {
                    gyroDriftYCache = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "gyro_drift_y", 0.0);
                    return gyroDriftYCache.GetValueOrDefault();
                }
                return gyroDriftYCache.GetValueOrDefault();
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "gyro_drift_y", value);
                gyroDriftYCache = value;
            }
        }

        private double? gyroDriftYCache { get; set; }

        [JsonProperty("gyro_drift_z")]
        private double gyroDriftZ
        {
            get
            {
                if (gyroDriftZCache == null)
                {
                    gyroDriftZCache = AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "gyro_drift_z", 0.0);
                    return gyroDriftZCache.GetValueOrDefault();
                }
                return gyroDriftZCache.GetValueOrDefault();
            }
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "gyro_drift_z", value);
                gyroDriftZCache = value;
            }
        }

        private double? gyroDriftZCache { get; set; }

        /// <summary>
        /// A new Attitude is built on each get. Save through SetGyroDrift.
        /// </summary>
        public Aid.Geometry.Attitude GyroDrift
        {
            get { return new Aid.Geometry.Attitude(gyroDriftX, gyroDriftY, gyroDriftZ); }
        }

        /// <summary>
        /// Writes gyro_drift_x, _y and _z in turn, so each axis is stored separately.
        /// </summary>
        public void SetGyroDrift(Aid.Geometry.Attitude attitude)
        {
            gyroDriftX = attitude.X;
            gyroDriftY = attitude.Y;
            gyroDriftZ = attitude.Z;
        }

        /// <summary>
        /// Needs AgriBusNaviApplication.Instance to be set already, because the preferences file is
        /// opened through it here.
        /// </summary>
        public NaviImuSettingsDocument()
        {
            Prefs = AgriBusNaviApplication.Instance.GetSharedPreferences(SharedPreferencesName, FileCreationMode.Private);
        }

        /// <summary>
        /// Resets name and caption to empty and writes each stored setting back to the same default
        /// its getter uses when the key is absent. Every assignment goes through a setter, so
        /// preferences are overwritten as well as the caches.
        /// </summary>
        public void Init()
        {
            Name = "";
            Caption = "";
            imuSource = ((int)ImuSourceEnum.None);
            mountingFace = ((int)ImuMountingFaceEnum.Front);
            deviceFace = ((int)ImuDeviceFaceEnum.Top);
            AccelLowPassFilterRatio = 0.25;
            AccelCompressionFilterRatio = DefaultImuAccelCompressionFilterRatio;
            GyroLowPassFilterRatio = 0.25;
            PositionInterpolate = false;
            mountingAttitudeX = 0.0;
            mountingAttitudeY = 0.0;
            mountingAttitudeZ = 0.0;
            gyroDriftX = 0.0;
            gyroDriftY = 0.0;
            gyroDriftZ = 0.0;
        }

        /// <summary>
        /// Each getter call here may load from preferences if its cache is still empty. The keys
        /// match the JsonProperty names, with name and caption added.
        /// </summary>
        public HashMap ConvertToHashMap()
        {
            var data = new HashMap();
            data.Put("name", Name);
            data.Put("caption", Caption);
            data.Put("imu_source", imuSource);
            data.Put("mounting_face", mountingFace);
            data.Put("device_face", deviceFace);
            data.Put("accel_low_pass_filter_ratio", AccelLowPassFilterRatio);
            data.Put("accel_compression_filter_ratio", AccelCompressionFilterRatio);
            data.Put("gyro_low_pass_filter_ratio", GyroLowPassFilterRatio);
            data.Put("position_interpolate", PositionInterpolate);
            data.Put("mounting_attitude_x", mountingAttitudeX);
            data.Put("mounting_attitude_y", mountingAttitudeY);
            data.Put("mounting_attitude_z", mountingAttitudeZ);
            data.Put("gyro_drift_x", gyroDriftX);
            data.Put("gyro_drift_y", gyroDriftY);
            data.Put("gyro_drift_z", gyroDriftZ);
            // One clock reading is used for both timestamps so created_at equals updated_at. The
            // CreatedAt and UpdatedAt properties are not used.
            DateTime now = DateTime.Now;
            data.Put("created_at", Aid.AgriBusConnect.FirestoreUtility.GetJavaDate(now));
            data.Put("updated_at", Aid.AgriBusConnect.FirestoreUtility.GetJavaDate(now));
            return data;
        }

        /// <summary>
        /// Chooses the target document from the arguments, then writes the HashMap snapshot there
        /// through firestoreService.
        /// </summary>
        public async System.Threading.Tasks.Task UploadToFireStore(FirestoreService firestoreService, bool forSupport = false, string documentPath = null)
        {
            HashMap hashMap = ConvertToHashMap();
            DocumentReference documentReference;
            if (forSupport == false)
            {
                // With no path given, a new Id is generated and assigned to this object before the
                // document reference is built, so any earlier Id is replaced.
                if (string.IsNullOrEmpty(documentPath))
                {
                    Id = Aid.AgriBusConnect.FirestoreUtility.CreateAgriBusNaviFirestoreId();
                    documentReference = Firebase.Firestore.FirebaseFirestore.Instance.Collection("navi_settings_imu").Document("v1").Collection("sessions").Document(firestoreService.CurrentSessionId).Collection("settings").Document(Id);
                }
                else
                {
                    // An explicit path is used as given, and Id is left unchanged.
                    documentReference = Firebase.Firestore.FirebaseFirestore.Instance.Document(documentPath);
                }
            }
            else
            {
                // For support, the document is a fixed one named navi_settings_imu under the
                // current session, and documentPath is ignored.
                documentReference = Firebase.Firestore.FirebaseFirestore.Instance.Collection("navi_settings_current_selection").Document("v2").Collection("sessions").Document(firestoreService.CurrentSessionId).Collection("settings").Document("navi_settings_imu");
            }
            // Any exception from SetDocument is caught and dropped, so the returned task completes
            // normally either way.
            try
            {
                await firestoreService.SetDocument(documentReference, hashMap);
            }
            catch
            {
            }
        }
    }
}
