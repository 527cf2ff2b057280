/*
 * Stores the auto-steer settings as properties that read from and write to one Android
 * SharedPreferences file, and uploads them to Firestore. Each setting reads its key once, falling
 * back to a default, and keeps the value in a nullable cache; every assignment writes the
 * preference and then refreshes the cache. Enum-valued settings live in a private int property
 * that carries the JSON name, and a public property casts that int to and from the enum. Init
 * writes a full default set through the same setters, ConvertToHashMap copies every setting plus
 * two timestamps into a Java HashMap, and UploadToFireStore picks one of three document references
 * and hands that map to the FirestoreService. The constructor opens the preferences handle, so
 * every instance built this way shares one file but keeps its own caches.
 */
using System;
using System.Threading.Tasks;
using Aid.AgriBusConnect;
using Aid.AgriBusCore;
using Android.Content;
using Firebase.Firestore;
using Java.Util;
using Newtonsoft.Json;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// Newtonsoft.Json also handles the private int properties below because they carry
    /// JsonProperty, so enum-typed settings travel in JSON as their raw numbers. When JSON is
    /// deserialized, the setter of each property present in it runs, and that setter writes the
    /// value straight into the preferences file.
    /// </summary>
    [JsonObject("navi_auto_steer_settings")]
    public class NaviAutoSteerSettingsDocument: NaviSettingsBase, IIdentifiable
    {
        /// <summary>
        /// Name of the SharedPreferences file the constructor opens, and every key below lives in
        /// this one file. Changing the string points all settings at a different file, and until
        /// that file has been written, each getter there falls back to its default.
        /// </summary>
        public const string SharedPreferencesName = "com.galridor.AgriBusNavi_settings_v3_autosteer";

        #region === Shared Preferences ===

        /// <summary>
        /// Every getter and setter goes through this handle, which the constructor assigns before
        /// any property can run. Assigning another handle later does not clear the caches, so
        /// settings already read keep the values taken from the previous file.
        /// </summary>
        public ISharedPreferences Prefs { get; set; }

        // 識別用
        public string FirestoreSavedName
        {
            // Unlike the settings below, this value has no cache, so each read goes back to the
            // preferences, and an unset key reads as an empty string. Init and ConvertToHashMap
            // leave it out, so it survives a reset and never reaches Firestore through this class.
            get => AgriBusNaviFirestoreUtility.GetStringFromSp(Prefs, "firestore_saved_name", string.Empty);
            // The write happens at once, and since there is no cache to refresh, the next get
            // returns the new name.
            set => AgriBusNaviFirestoreUtility.PutStringToSp(Prefs, "firestore_saved_name", value);
        }

        #endregion


        #region === フィールド変数 ===

        // 一般
        [JsonProperty("auto_drive_module_version")] private int autoDriveModuleVersion
        {
            // On the first get the cache is null, so the preference is read with default 1 and the
            // result is stored in the cache. Later gets return the cache without touching the
            // file, so a value written under this key by another instance is not seen here. Every
            // cached setting below works the same way.
            get => autoDriveModuleVersionCache ??= AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "auto_drive_module_version", 1);
            set
            {
                // The preference is written before the cache is updated. If the write throws, the
                // assignment to the cache never runs, and the getter keeps returning the old
                // value.
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "auto_drive_module_version", value);
                autoDriveModuleVersionCache = value;
            }
        }
        /// <summary>
        /// Null means the setting has not been loaded yet. The cache is private, so only the getter
        /// and setter above fill it, and code outside cannot force this setting to be reloaded.
        /// </summary>
        private int? autoDriveModuleVersionCache { get; set; } = null;
        /// <summary>
        /// Code outside the class works with the enum, while the preferences, the JSON and the
        /// Firestore map all hold the int underneath.
        /// </summary>
        public AutoDriveModuleVersionEnum AutoDriveModuleVersion
        {
            // Enum.ToObject does not check that the number names a defined member. For example, if
            // the preference holds 7 and AutoDriveModuleVersionEnum has no member numbered 7, the
            // getter returns 7 typed as the enum instead of throwing, so callers that switch on it
            // should handle unknown values.
            get => (AutoDriveModuleVersionEnum)Enum.ToObject(typeof(AutoDriveModuleVersionEnum), autoDriveModuleVersion);
            // The enum's underlying number is what gets stored, so renumbering the enum changes
            // the meaning of values already saved in preferences and in Firestore documents.
            set { autoDriveModuleVersion = (int)value; }
        }

        // 自動操舵装置
        [JsonProperty("auto_drive_type")] private int autoDriveType
        {
            // Raw number behind AutoDriveType, which defaults to 0 when the key is unset; the
            // preference key and the JSON name are the same string.
            get => autoDriveTypeCache ??= AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "auto_drive_type", 0);
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "auto_drive_type", value);
                autoDriveTypeCache = value;
            }
        }
        private int? autoDriveTypeCache { get; set; } = null;
        public AutoDriveSteerTypeEnum AutoDriveType
        {
            get => (AutoDriveSteerTypeEnum)Enum.ToObject(typeof(AutoDriveSteerTypeEnum), autoDriveType);
            set { autoDriveType = (int)value; }
        }
        /// <summary>
        /// Unlike its neighbours, this setting defaults to 1, and Init writes 1 too. A missing key
        /// therefore maps to the ControlType member numbered 1, because the conversion goes by
        /// number, not by declaration order.
        /// </summary>
        [JsonProperty("control_type")] private int controlType
        {
            get => controlTypeCache ??= AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "control_type", 1);
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "control_type", value);
                controlTypeCache = value;
            }
        }
        private int? controlTypeCache { get; set; } = null;
        public AutoDriveSteerControlTypeEnum ControlType
        {
            get => (AutoDriveSteerControlTypeEnum)Enum.ToObject(typeof(AutoDriveSteerControlTypeEnum), controlType);
            set { controlType = (int)value; }
        }
        [JsonProperty("ref_point_type")] private int refPointType
        {
            get => refPointTypeCache ??= AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "ref_point_type", 0);
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "ref_point_type", value);
                refPointTypeCache = value;
            }
        }
        private int? refPointTypeCache { get; set; } = null;
        public AutoDriveRefPointTypeEnum RefPointType
        {
            get => (AutoDriveRefPointTypeEnum)Enum.ToObject(typeof(AutoDriveRefPointTypeEnum), refPointType);
            set { refPointType = (int)value; }
        }
        /// <summary>
        /// refPointType and steeringSystem use the same private-int-plus-enum pattern as the
        /// settings above; both default to 0 and are the last enum-backed settings Init writes.
        /// </summary>
        [JsonProperty("steering_system")] private int steeringSystem
        {
            get => steeringSystemCache ??= AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "steering_system", 0);
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "steering_system", value);
                steeringSystemCache = value;
            }
        }
        private int? steeringSystemCache { get; set; } = null;
        public AutoDriveSteeringSystemEnum SteeringSystem
        {
            get => (AutoDriveSteeringSystemEnum)Enum.ToObject(typeof(AutoDriveSteeringSystemEnum), steeringSystem);
            set { steeringSystem = (int)value; }
        }

        /// <summary>
        /// A plain double stored under its JSON name, with default 1.0. Its cache is private,
        /// unlike the public caches of the doubles that follow, so only this property can fill it.
        /// </summary>
        [JsonProperty("steer_gyro_ratio")] public double SteerGyroRatio
        {
            get => SteerGyroRatioCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "steer_gyro_ratio", 1.0);
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "steer_gyro_ratio", value);
                SteerGyroRatioCache = value;
            }
        }
        private double? SteerGyroRatioCache { get; set; } = null;

        /// <summary>
        /// From here on, the double, bool and int settings expose their values directly, with no
        /// enum wrapper. Their caches are public, so code that changes the preferences behind this
        /// object can set a cache to null, and the next get then reads the file again.
        /// </summary>
        [JsonProperty("wheel_base")] public double WheelBase
        {
            get => WheelBaseCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "wheel_base", 2.5);
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "wheel_base", value);
                WheelBaseCache = value;
            }
        }
        /// <summary>
        /// Assigning this cache directly changes what WheelBase returns without writing the
        /// preferences, so the file and the getter can then disagree until the setter runs.
        /// </summary>
        public double? WheelBaseCache { get; set; } = null;
        [JsonProperty("sight_point_offset")] public double SightPointOffset
        {
            get => SightPointOffsetCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "sight_point_offset", 3.0);
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "sight_point_offset", value);
                SightPointOffsetCache = value;
            }
        }
        public double? SightPointOffsetCache { get; set; } = null;
        [JsonProperty("max_steering_angle_on_working")] public double MaxSteeringAngleOnWorking
        {
            get => MaxSteeringAngleOnWorkingCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "max_steering_angle_on_working", 20.0);
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "max_steering_angle_on_working", value);
                MaxSteeringAngleOnWorkingCache = value;
            }
        }
        public double? MaxSteeringAngleOnWorkingCache { get; set; } = null;
        [JsonProperty("param_p_gain_high")] public double ParamPGainHigh
        {
            get => ParamPGainHighCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "param_p_gain_high", 0.8);
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "param_p_gain_high", value);
                ParamPGainHighCache = value;
            }
        }
        public double? ParamPGainHighCache { get; set; } = null;
        [JsonProperty("param_p_gain")] public double ParamPGain
        {
            get => ParamPGainCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "param_p_gain", 1.0);
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "param_p_gain", value);
                ParamPGainCache = value;
            }
        }
        public double? ParamPGainCache { get; set; } = null;
        [JsonProperty("param_i_gain_high")] public double ParamIGainHigh
        {
            get => ParamIGainHighCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "param_i_gain_high", 0.15);
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "param_i_gain_high", value);
                ParamIGainHighCache = value;
            }
        }
        public double? ParamIGainHighCache { get; set; } = null;
        [JsonProperty("param_i_gain")] public double ParamIGain
        {
            get => ParamIGainCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "param_i_gain", 0.3);
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "param_i_gain", value);
                ParamIGainCache = value;
            }
        }
        public double? ParamIGainCache { get; set; } = null;
        [JsonProperty("param_d_gain")] public double ParamDGain
        {
            get => ParamDGainCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "param_d_gain", 0.1);
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "param_d_gain", value);
                ParamDGainCache = value;
            }
        }
        public double? ParamDGainCache { get; set; } = null;
        [JsonProperty("forecasting_time")] public double ForecastingTime
        {
            get => ForecastingTimeCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "forecasting_time", 1.0);
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "forecasting_time", value);
                ForecastingTimeCache = value;
            }
        }
        public double? ForecastingTimeCache { get; set; } = null;
        [JsonProperty("dead_zone")] public double DeadZone
        {
            get => DeadZoneCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "dead_zone", 4.0);
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "dead_zone", value);
                DeadZoneCache = value;
            }
        }
        public double? DeadZoneCache { get; set; } = null;
        [JsonProperty("center_offset")] public double CenterOffset
        {
            get => CenterOffsetCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "center_offset", 0.0);
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "center_offset", value);
                CenterOffsetCache = value;
            }
        }
        public double? CenterOffsetCache { get; set; } = null;
        /// <summary>
        /// The two override thresholds are separate settings, defaulting to 20.0 for the keya one
        /// and 10.0 for the hxgn one, and nothing here links them.
        /// </summary>
        [JsonProperty("keya_override_threshold")] public double KeyaOverrideThreshold
        {
            get => KeyaOverrideThresholdCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "keya_override_threshold", 20.0);
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "keya_override_threshold", value);
                KeyaOverrideThresholdCache = value;
            }
        }
        public double? KeyaOverrideThresholdCache { get; set; } = null;
        [JsonProperty("hxgn_override_threshold")] public double HxgnOverrideThreshold
        {
            get => HxgnOverrideThresholdCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "hxgn_override_threshold", 10.0);
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "hxgn_override_threshold", value);
                HxgnOverrideThresholdCache = value;
            }
        }
        public double? HxgnOverrideThresholdCache { get; set; } = null;
        /// <summary>
        /// The default 500 is the raw number that is stored and sent to Firestore, not a position
        /// in the enum. HxgnMotorGain casts it by value, so with an empty file it names whichever
        /// AutoDriveHxgnMotorGainTypeEnum member is numbered 500, or an undefined value if no
        /// member is.
        /// </summary>
        [JsonProperty("hxgn_motor_gain")] private int hxgnMotorGain
        {
            get => hxgnMotorGainCache ??= AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "hxgn_motor_gain", 500);
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "hxgn_motor_gain", value);
                hxgnMotorGainCache = value;
            }
        }
        private int? hxgnMotorGainCache { get; set; } = null;
        public AutoDriveHxgnMotorGainTypeEnum HxgnMotorGain
        {
            get => (AutoDriveHxgnMotorGainTypeEnum)Enum.ToObject(typeof(AutoDriveHxgnMotorGainTypeEnum), hxgnMotorGain);
            set { hxgnMotorGain = (int)value; }
        }

        /// <summary>
        /// This is the only bool setting whose getter falls back to true for a missing key, and
        /// Init writes true as well.
        /// </summary>
        [JsonProperty("variable_rate_params")] public bool VariableRateParams
        {
            get => VariableRateParamsCache ??= AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "variable_rate_params", true);
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "variable_rate_params", value);
                VariableRateParamsCache = value;
            }
        }
        public bool? VariableRateParamsCache { get; set; } = null;
        [JsonProperty("turning_radius")] public double TurningRadius
        {
            get => TurningRadiusCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "turning_radius", 3.5);
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "turning_radius", value);
                TurningRadiusCache = value;
            }
        }
        public double? TurningRadiusCache { get; set; } = null;
        /// <summary>
        /// Stored as an int with default 1 and exposed directly, not through an enum. Any integer
        /// the caller assigns, including zero or a negative number, is persisted as given.
        /// </summary>
        [JsonProperty("turning_skip_path")] public int TurningSkipPath
        {
            get => TurningSkipPathCache ??= AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "turning_skip_path", 1);
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "turning_skip_path", value);
                TurningSkipPathCache = value;
            }
        }
        public int? TurningSkipPathCache { get; set; } = null;
        [JsonProperty("turning_gain")] public double TurningGain
        {
            get => TurningGainCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "turning_gain", 1.5);
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "turning_gain", value);
                TurningGainCache = value;
            }
        }
        public double? TurningGainCache { get; set; } = null;

        /// <summary>
        /// All the enable flags from here down default to false, so with an empty preferences file
        /// none of these controls reads as enabled.
        /// </summary>
        [JsonProperty("safety_sensor_enabled")] public bool SafetySensorEnabled
        {
            get => SafetySensorEnabledCache ??= AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "safety_sensor_enabled", false);
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "safety_sensor_enabled", value);
                SafetySensorEnabledCache = value;
            }
        }
        public bool? SafetySensorEnabledCache { get; set; } = null;
        [JsonProperty("vehicle_speed_control_enabled")] public bool VehicleSpeedControlEnabled
        {
            get => VehicleSpeedControlEnabledCache ??= AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "vehicle_speed_control_enabled", false);
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "vehicle_speed_control_enabled", value);
                VehicleSpeedControlEnabledCache = value;
            }
        }
        public bool? VehicleSpeedControlEnabledCache { get; set; } = null;
        [JsonProperty("front_hitch_control_enabled")] public bool FrontHitchControlEnabled
        {
            get => FrontHitchControlEnabledCache ??= AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "front_hitch_control_enabled", false);
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "front_hitch_control_enabled", value);
                FrontHitchControlEnabledCache = value;
            }
        }
        public bool? FrontHitchControlEnabledCache { get; set; } = null;
        [JsonProperty("rear_hitch_control_enabled")] public bool RearHitchControlEnabled
        {
            get => RearHitchControlEnabledCache ??= AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "rear_hitch_control_enable", false);
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "rear_hitch_control_enable", value);
                RearHitchControlEnabledCache = value;
            }
        }
        public bool? RearHitchControlEnabledCache { get; set; } = null;
        [JsonProperty("front_p_to_control_enabled")] public bool FrontPtoControlEnabled
        {
            get => FrontPtoControlEnabledCache ??= AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "front_p_to_control_enabled", false);
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "front_p_to_control_enabled", value);
                FrontPtoControlEnabledCache = value;
            }
        }
        public bool? FrontPtoControlEnabledCache { get; set; } = null;
        [JsonProperty("rear_p_to_control_enabled")] public bool RearPtoControlEnabled
        {
            get => RearPtoControlEnabledCache ??= AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "rear_p_to_control_enabled", false);
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "rear_p_to_control_enabled", value);
                RearPtoControlEnabledCache = value;
            }
        }
        public bool? RearPtoControlEnabledCache { get; set; } = null;
        /// <summary>
        /// Speeds, speed ratios and hitch positions all default to 0.0 and are stored exactly as
        /// assigned. Nothing in this class bounds them or relates a working value to its moving
        /// counterpart.
        /// </summary>
        [JsonProperty("vehicle_speed_on_working")] public double VehicleSpeedOnWorking
        {
            get => VehicleSpeedOnWorkingCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "vehicle_speed_on_working", 0.0);
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "vehicle_speed_on_working", value);
                VehicleSpeedOnWorkingCache = value;
            }
        }
        public double? VehicleSpeedOnWorkingCache { get; set; } = null;
        [JsonProperty("vehicle_speed_on_moving")] public double VehicleSpeedOnMoving
        {
            get => VehicleSpeedOnMovingCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "vehicle_speed_on_moving", 0.0);
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "vehicle_speed_on_moving", value);
                VehicleSpeedOnMovingCache = value;
            }
        }
        public double? VehicleSpeedOnMovingCache { get; set; } = null;
        [JsonProperty("vehicle_speed_ratio_on_turning")] public double VehicleSpeedRatioOnTurning
        {
            get => VehicleSpeedRatioOnTurningCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "vehicle_speed_ratio_on_turning", 0.0);
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "vehicle_speed_ratio_on_turning", value);
                VehicleSpeedRatioOnTurningCache = value;
            }
        }
        public double? VehicleSpeedRatioOnTurningCache { get; set; } = null;
        [JsonProperty("vehicle_speed_ratio_on_backward")] public double VehicleSpeedRatioOnBackward
        {
            get => VehicleSpeedRatioOnBackwardCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "vehicle_speed_ratio_on_backward", 0.0);
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "vehicle_speed_ratio_on_backward", value);
                VehicleSpeedRatioOnBackwardCache = value;
            }
        }
        public double? VehicleSpeedRatioOnBackwardCache { get; set; } = null;
        [JsonProperty("front_hitch_pos_on_worknig")] public double FrontHitchPosOnWorking
        {
            get => FrontHitchPosOnWorkingCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "front_hitch_pos_on_working", 0.0);
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "front_hitch_pos_on_working", value);
                FrontHitchPosOnWorkingCache = value;
            }
        }
        public double? FrontHitchPosOnWorkingCache { get; set; } = null;
        [JsonProperty("front_hitch_pos_on_moving")] public double FrontHitchPosOnMoving
        {
            get => FrontHitchPosOnMovingCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "front_hitch_pos_on_moving", 0.0);
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "front_hitch_pos_on_moving", value);
                FrontHitchPosOnMovingCache = value;
            }
        }
        public double? FrontHitchPosOnMovingCache { get; set; } = null;
        [JsonProperty("rear_hitch_pos_on_working")] public double RearHitchPosOnWorking
        {
            get => RearHitchPosOnWorkingCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "rear_hitch_pos_on_working", 0.0);
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "rear_hitch_pos_on_working", value);
                RearHitchPosOnWorkingCache = value;
            }
        }
        public double? RearHitchPosOnWorkingCache { get; set; } = null;
        [JsonProperty("rear_hitch_pos_on_moving")] public double RearHitchPosOnMoving
        {
            get => RearHitchPosOnMovingCache ??= AgriBusNaviFirestoreUtility.GetDoubleFromSp(Prefs, "rear_hitch_pos_on_moving", 0.0);
            set
            {
                AgriBusNaviFirestoreUtility.PutDoubleToSp(Prefs, "rear_hitch_pos_on_moving", value);
                RearHitchPosOnMovingCache = value;
            }
        }
        public double? RearHitchPosOnMovingCache { get; set; } = null;
        /// <summary>
        /// The front Pto commands are plain ints with default 0, while the matching rear Pto
        /// commands further down go through private ints and enum wrappers. Both sides reach
        /// Firestore as numbers.
        /// </summary>
        [JsonProperty("front_p_to_engagement_command_on_working")] public int FrontPtoEngagementCommandOnWorking
        {
            get => FrontPtoEngagementCommandOnWorkingCache ??= AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "front_p_to_engagement_command_on_working", 0);
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "front_p_to_engagement_command_on_working", value);
                FrontPtoEngagementCommandOnWorkingCache = value;
            }
        }
        public int? FrontPtoEngagementCommandOnWorkingCache { get; set; } = null;
        [JsonProperty("front_p_to_mode_command_on_working")] public int FrontPtoModeCommandOnWorking
        {
            get => FrontPtoModeCommandOnWorkingCache ??= AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "front_p_to_mode_command_on_working", 0);
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "front_p_to_mode_command_on_working", value);
                FrontPtoModeCommandOnWorkingCache = value;
            }
        }
        public int? FrontPtoModeCommandOnWorkingCache { get; set; } = null;
        [JsonProperty("front_p_to_eco_mode_command_on_working")] public int FrontPtoEcoModeCommandOnWorking
        {
            get => FrontPtoEcoModeCommandOnWorkingCache ??= AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "front_p_to_eco_mode_command_on_working", 0);
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "front_p_to_eco_mode_command_on_working", value);
                FrontPtoEcoModeCommandOnWorkingCache = value;
            }
        }
        public int? FrontPtoEcoModeCommandOnWorkingCache { get; set; } = null;
        [JsonProperty("front_p_to_engagement_command_on_moving")] public int FrontPtoEngagementCommandOnMoving
        {
            get => FrontPtoEngagementCommandOnMovingCache ??= AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "front_p_to_engagement_command_on_moving", 0);
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "front_p_to_engagement_command_on_moving", value);
                FrontPtoEngagementCommandOnMovingCache = value;
            }
        }
        public int? FrontPtoEngagementCommandOnMovingCache { get; set; } = null;
        [JsonProperty("front_p_to_mode_command_on_moving")] public int FrontPtoModeCommandOnMoving
        {
            get => FrontPtoModeCommandOnMovingCache ??= AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "front_p_to_mode_command_on_moving", 0);
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "front_p_to_mode_command_on_moving", value);
                FrontPtoModeCommandOnMovingCache = value;
            }
        }
        public int? FrontPtoModeCommandOnMovingCache { get; set; } = null;
        [JsonProperty("front_p_to_eco_mode_command_on_moving")] public int FrontPtoEcoModeCommandOnMoving
        {
            get => FrontPtoEcoModeCommandOnMovingCache ??= AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "front_p_to_eco_mode_command_on_moving", 0);
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "front_p_to_eco_mode_command_on_moving", value);
                FrontPtoEcoModeCommandOnMovingCache = value;
            }
        }
        public int? FrontPtoEcoModeCommandOnMovingCache { get; set; } = null;
        /// <summary>
        /// Raw number behind RearPtoEngagementCommandOnWorking. Init and ConvertToHashMap use this
        /// int directly, so the enum conversion only happens for callers of the public property.
        /// </summary>
        [JsonProperty("rear_p_to_engagement_command_on_working")] private int rearPtoEngagementCommandOnWorking
        {
            get => rearPtoEngagementCommandOnWorkingCache ??= AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "rear_p_to_engagement_command_on_worknig", 0);
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "rear_p_to_engagement_command_on_worknig", value);
                rearPtoEngagementCommandOnWorkingCache = value;
            }
        }
        private int? rearPtoEngagementCommandOnWorkingCache { get; set; } = null;
        /// <summary>
        /// An unset key reads as 0, so this returns whichever AutoDrivePtoEngagementCommandEnum
        /// member is numbered 0, or an undefined 0 if no member has that number.
        /// </summary>
        public AutoDrivePtoEngagementCommandEnum RearPtoEngagementCommandOnWorking
        {
            get => (AutoDrivePtoEngagementCommandEnum)Enum.ToObject(typeof(AutoDrivePtoEngagementCommandEnum), rearPtoEngagementCommandOnWorking);
            set { rearPtoEngagementCommandOnWorking = (int)value; }
        }
        [JsonProperty("rear_p_to_mode_command_on_working")] private int rearPtoModeCommandOnWorking
        {
            get => rearPtoModeCommandOnWorkingCache ??= AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "rear_p_to_mode_command_on_working", 0);
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "rear_p_to_mode_command_on_working", value);
                rearPtoModeCommandOnWorkingCache = value;
            }
        }
        private int? rearPtoModeCommandOnWorkingCache { get; set; } = null;
        public AutoDrivePtoModeCommandEnum RearPtoModeCommandOnWorking
        {
            get => (AutoDrivePtoModeCommandEnum)Enum.ToObject(typeof(AutoDrivePtoModeCommandEnum), rearPtoModeCommandOnWorking);
            set { rearPtoModeCommandOnWorking = (int)value; }
        }
        [JsonProperty("rear_p_to_eco_mode_command_on_working")] private int rearPtoEcoModeCommandOnWorking
        {
            get => rearPtoEcoModeCommandOnWorkingCache ??= AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "rear_p_to_eco_mode_command_on_working", 0);
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "rear_p_to_eco_mode_command_on_working", value);
                rearPtoEcoModeCommandOnWorkingCache = value;
            }
        }
        private int? rearPtoEcoModeCommandOnWorkingCache { get; set; } = null;
        public AutoDrivePtoEcoModeCommandEnum RearPtoEcoModeCommandOnWorking
        {
            get => (AutoDrivePtoEcoModeCommandEnum)Enum.ToObject(typeof(AutoDrivePtoEcoModeCommandEnum), rearPtoEcoModeCommandOnWorking);
            set { rearPtoEcoModeCommandOnWorking = (int)value; }
        }
        [JsonProperty("rear_p_to_engagement_command_on_moving")] private int rearPtoEngagementCommandOnMoving
        {
            get => rearPtoEngagementCommandOnMovingCache ??= AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "rear_p_to_engagement_command_on_moving", 0);
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "rear_p_to_engagement_command_on_moving", value);
                rearPtoEngagementCommandOnMovingCache = value;
            }
        }
        private int? rearPtoEngagementCommandOnMovingCache { get; set; } = null;
        public AutoDrivePtoEngagementCommandEnum RearPtoEngagementCommandOnMoving
        {
            get => (AutoDrivePtoEngagementCommandEnum)Enum.ToObject(typeof(AutoDrivePtoEngagementCommandEnum), rearPtoEngagementCommandOnMoving);
            set { rearPtoEngagementCommandOnMoving = (int)value; }
        }
        [JsonProperty("rear_p_to_mode_command_on_moving")] private int rearPtoModeCommandOnMoving
        {
            get => rearPtoModeCommandOnMovingCache ??= AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "rear_p_to_mode_command_on_moving", 0);
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "rear_p_to_mode_command_on_moving", value);
                rearPtoModeCommandOnMovingCache = value;
            }
        }
        private int? rearPtoModeCommandOnMovingCache { get; set; } = null;
        public AutoDrivePtoModeCommandEnum RearPtoModeCommandOnMoving
        {
            get => (AutoDrivePtoModeCommandEnum)Enum.ToObject(typeof(AutoDrivePtoModeCommandEnum), rearPtoModeCommandOnMoving);
            set { rearPtoModeCommandOnMoving = (int)value; }
        }
        [JsonProperty("rear_p_to_eco_mode_command_on_moving")] private int rearPtoEcoModeCommandOnMoving
        {
            get => rearPtoEcoModeCommandOnMovingCache ??= AgriBusNaviFirestoreUtility.GetIntFromSp(Prefs, "rear_p_to_eco_mode_command_on_moving", 0);
            set
            {
                AgriBusNaviFirestoreUtility.PutIntToSp(Prefs, "rear_p_to_eco_mode_command_on_moving", value);
                rearPtoEcoModeCommandOnMovingCache = value;
            }
        }
        private int? rearPtoEcoModeCommandOnMovingCache { get; set; } = null;
        public AutoDrivePtoEcoModeCommandEnum RearPtoEcoModeCommandOnMoving
        {
            get => (AutoDrivePtoEcoModeCommandEnum)Enum.ToObject(typeof(AutoDrivePtoEcoModeCommandEnum), rearPtoEcoModeCommandOnMoving);
            set { rearPtoEcoModeCommandOnMoving = (int)value; }
        }
        /// <summary>
        /// CenterAutoSetAtStarted and CenterAutoAdjustment are independent flags with separate
        /// keys, and both read as false when their key is unset.
        /// </summary>
        [JsonProperty("center_auto_set_at_started")] public bool CenterAutoSetAtStarted
        {
            get => CenterAutoSetAtStartedCache ??= AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "center_auto_set_at_started", false);
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "center_auto_set_at_started", value);
                CenterAutoSetAtStartedCache = value;
            }
        }
        public bool? CenterAutoSetAtStartedCache { get; set; } = null;
        /// <summary>
        /// Init writes true here even though an unset key reads as false, so an instance that has
        /// been through Init and one reading a fresh file disagree on this flag. The same holds for
        /// MaxSteeringAngleAutoAdjustment below.
        /// </summary>
        [JsonProperty("center_auto_adjustment")] public bool CenterAutoAdjustment
        {
            get => CenterAutoAdjustmentCache ??= AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "center_auto_adjustment", false);
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "center_auto_adjustment", value);
                CenterAutoAdjustmentCache = value;
            }
        }

        public bool? CenterAutoAdjustmentCache { get; set; } = null;
        [JsonProperty("max_steering_angle_auto_adjustment")] public bool MaxSteeringAngleAutoAdjustment
        {
            get => MaxSteeringAngleAutoAdjustmentCache ??= AgriBusNaviFirestoreUtility.GetBoolFromSp(Prefs, "max_steering_angle_auto_adjustment", false);
            set
            {
                AgriBusNaviFirestoreUtility.PutBoolToSp(Prefs, "max_steering_angle_auto_adjustment", value);
                MaxSteeringAngleAutoAdjustmentCache = value;
            }
        }
        public bool? MaxSteeringAngleAutoAdjustmentCache { get; set; } = null;
        #endregion

        /// <summary>
        /// Opens the preferences before anything else so every property has a handle. Nothing is
        /// read yet, because each cache stays null until its getter first runs.
        /// </summary>
        public NaviAutoSteerSettingsDocument() : base()
        {
            // Reaches the preferences through the application singleton, so construction requires
            // that singleton to be available. FileCreationMode.Private limits the file to this
            // app.
            Prefs = AgriBusNaviApplication.Instance.GetSharedPreferences(SharedPreferencesName, FileCreationMode.Private);
        }

        /// <summary>
        /// Resets the settings by assigning each one through its setter, so each assignment writes
        /// its preference at once and refreshes its cache. Nothing is batched, so if an assignment
        /// throws part-way, the keys written before it are reset and the rest keep their old
        /// values.
        /// </summary>
        public void Init()
        {
            // Name and Caption come from the base class and are cleared to empty strings.
            // FirestoreSavedName is not touched, so a reset keeps the saved name.
            Name = "";
            Caption = "";
            // Enum-backed settings are reset through their private ints, which stores the raw
            // numbers directly. For example, 1 is written for the module version and 500 for the
            // hxgn motor gain, the same numbers their getters fall back to.
            autoDriveModuleVersion = 1;
            autoDriveType = 0;
            controlType = 1;
            WheelBase = 2.5;
            SightPointOffset = 3.0;
            MaxSteeringAngleOnWorking = 20.0;
            ParamPGainHigh = 0.8;
            ParamPGain = 1.0;
            ParamIGainHigh = 0.15;
            ParamIGain = 0.3;
            ParamDGain = 0.1;
            ForecastingTime = 1.0;
            DeadZone = 4.0;
            CenterOffset = 0.0;
            KeyaOverrideThreshold = 20.0;
            HxgnOverrideThreshold = 10.0;
            hxgnMotorGain = 500;
            VariableRateParams = true;
            TurningRadius = 3.5;
            TurningSkipPath = 1;
            TurningGain = 1.5;
            SafetySensorEnabled = false;
            VehicleSpeedControlEnabled = false;
            FrontHitchControlEnabled = false;
            RearHitchControlEnabled = false;
            FrontPtoControlEnabled = false;
            RearPtoControlEnabled = false;
            VehicleSpeedOnWorking = 0.0;
            VehicleSpeedOnMoving = 0.0;
            VehicleSpeedRatioOnTurning = 0.0;
            VehicleSpeedRatioOnBackward = 0.0;
            FrontHitchPosOnWorking = 0.0;
            FrontHitchPosOnMoving = 0.0;
            RearHitchPosOnWorking = 0.0;
            RearHitchPosOnMoving = 0.0;
            FrontPtoEngagementCommandOnWorking = 0;
            FrontPtoModeCommandOnWorking = 0;
            FrontPtoEcoModeCommandOnWorking = 0;
            FrontPtoEngagementCommandOnMoving = 0;
            FrontPtoModeCommandOnMoving = 0;
            FrontPtoEcoModeCommandOnMoving = 0;
            rearPtoEngagementCommandOnWorking = 0;
            rearPtoModeCommandOnWorking = 0;
            rearPtoEcoModeCommandOnWorking = 0;
            rearPtoEngagementCommandOnMoving = 0;
            rearPtoModeCommandOnMoving = 0;
            rearPtoEcoModeCommandOnMoving = 0;
            CenterAutoSetAtStarted = false;
            CenterAutoAdjustment = true;
            MaxSteeringAngleAutoAdjustment = true;
            // These last three come at the end, but the order has no effect, because no setter
            // reads any other setting.
            refPointType = 0;
            steeringSystem = 0;
            SteerGyroRatio = 1.0;
        }

        /// <summary>
        /// Builds the Java map sent to Firestore by reading every setting through its getter, which
        /// loads any value not yet cached from the preferences along the way. Enum-backed settings
        /// go in as their private ints, so the document holds numbers, and each setting's map key
        /// matches its JsonProperty name.
        /// </summary>
        public HashMap ConvertToHashMap()
        {
            // A new map is built on every call, so each upload gets its own snapshot, and later
            // changes to the settings do not alter a map that has already been built.
            HashMap map = new HashMap();


            // 設定一式
            map.Put("name", Name);                       // 設定の名前
            map.Put("caption", Caption);                 // 表示用の名前
            map.Put("auto_drive_module_version", autoDriveModuleVersion);
            map.Put("auto_drive_type", autoDriveType);
            map.Put("control_type", controlType);
            map.Put("wheel_base", WheelBase);
            map.Put("sight_point_offset", SightPointOffset);
            map.Put("max_steering_angle_on_working", MaxSteeringAngleOnWorking);
            map.Put("param_p_gain_high", ParamPGainHigh);
            map.Put("param_p_gain", ParamPGain);
            map.Put("param_i_gain_high", ParamIGainHigh);
            map.Put("param_i_gain", ParamIGain);
            map.Put("param_d_gain", ParamDGain);
            map.Put("forecasting_time", ForecastingTime);
            map.Put("dead_zone", DeadZone);
            map.Put("center_offset", CenterOffset);
            map.Put("keya_override_threshold", KeyaOverrideThreshold);
            map.Put("hxgn_override_threshold", HxgnOverrideThreshold);
            map.Put("hxgn_motor_gain", hxgnMotorGain);
            map.Put("variable_rate_params", VariableRateParams);
            map.Put("turning_radius", TurningRadius);
            map.Put("turning_skip_path", TurningSkipPath);
            map.Put("turning_gain", TurningGain);
            map.Put("safety_sensor_enabled", SafetySensorEnabled);
            map.Put("vehicle_speed_control_enabled", VehicleSpeedControlEnabled);
            map.Put("front_hitch_control_enabled", FrontHitchControlEnabled);
            map.Put("rear_hitch_control_enabled", RearHitchControlEnabled);
            map.Put("front_p_to_control_enabled", FrontPtoControlEnabled);
            map.Put("rear_p_to_control_enabled", RearPtoControlEnabled);
            map.Put("vehicle_speed_on_working", VehicleSpeedOnWorking);
            map.Put("vehicle_speed_on_moving", VehicleSpeedOnMoving);
            map.Put("vehicle_speed_ratio_on_turning", VehicleSpeedRatioOnTurning);
            map.Put("vehicle_speed_ratio_on_backward", VehicleSpeedRatioOnBackward);
            map.Put("front_hitch_pos_on_worknig", FrontHitchPosOnWorking);
            map.Put("front_hitch_pos_on_moving", FrontHitchPosOnMoving);
            map.Put("rear_hitch_pos_on_working", RearHitchPosOnWorking);
            map.Put("rear_hitch_pos_on_moving", RearHitchPosOnMoving);
            map.Put("front_p_to_engagement_command_on_working", FrontPtoEngagementCommandOnWorking);
            map.Put("front_p_to_mode_command_on_working", FrontPtoModeCommandOnWorking);
            map.Put("front_p_to_eco_mode_command_on_working", FrontPtoEcoModeCommandOnWorking);
            map.Put("front_p_to_engagement_command_on_moving", FrontPtoEngagementCommandOnMoving);
            map.Put("front_p_to_mode_command_on_moving", FrontPtoModeCommandOnMoving);
            map.Put("front_p_to_eco_mode_command_on_moving", FrontPtoEcoModeCommandOnMoving);
            map.Put("rear_p_to_engagement_command_on_working", rearPtoEngagementCommandOnWorking);
            map.Put("rear_p_to_mode_command_on_working", rearPtoModeCommandOnWorking);
            map.Put("rear_p_to_eco_mode_command_on_working", rearPtoEcoModeCommandOnWorking);
            map.Put("rear_p_to_engagement_command_on_moving", rearPtoEngagementCommandOnMoving);
            map.Put("rear_p_to_mode_command_on_moving", rearPtoModeCommandOnMoving);
            map.Put("rear_p_to_eco_mode_command_on_moving", rearPtoEcoModeCommandOnMoving);
            map.Put("center_auto_adjustment", CenterAutoAdjustment);
            map.Put("center_auto_set_at_started", CenterAutoSetAtStarted);
            map.Put("max_steering_angle_auto_adjustment", MaxSteeringAngleAutoAdjustment);
            map.Put("ref_point_type", refPointType);
            map.Put("steering_system", steeringSystem);
            map.Put("steer_gyro_ratio", SteerGyroRatio);
            // DateTime.Now is read only once, so created_at and updated_at get the same local time
            // in each map, converted by FirestoreUtility.GetJavaDate.
            var now = DateTime.Now;
            map.Put("created_at", FirestoreUtility.GetJavaDate(now));
            map.Put("updated_at", FirestoreUtility.GetJavaDate(now));

            return map;
        }

        /// <summary>
        /// Builds the map first, from whatever the settings hold at call time, then writes it
        /// through firestoreService.SetDocument. When forSupport is true, the map goes to a fixed
        /// current-selection document and documentPath is ignored. Otherwise a non-empty
        /// documentPath names the target document, and a null or empty one leads to a newly
        /// generated Id.
        /// </summary>
        public async Task UploadToFireStore(FirestoreService firestoreService, bool forSupport = false, string? documentPath = null)
        {
            var map = ConvertToHashMap();
            DocumentReference docRef;
            if (!forSupport)
            {
                // On this branch, Id is overwritten before the write happens, so it changes even
                // if SetDocument then fails.
                if (string.IsNullOrEmpty(documentPath))
                {
                    Id = FirestoreUtility.CreateAgriBusNaviFirestoreId();
                    // The document sits under the current session: navi_settings_auto_steer, then
                    // v1, sessions, the session id, settings, and finally the new Id.
                    docRef = FirebaseFirestore.Instance.Collection("navi_settings_auto_steer")
                        .Document("v1")
                        .Collection("sessions")
                        .Document(firestoreService.CurrentSessionId)
                        .Collection("settings")
                        .Document(Id);
                }
                else
                {
                    // The caller's path is used exactly as given, the map is written to the
                    // document it names, and Id keeps whatever value it had before.
                    docRef = FirebaseFirestore.Instance.Document(documentPath);
                }
            }
            else
            {
                // Every support upload targets the same document for the session,
                // navi_settings_auto_steer under navi_settings_current_selection/v2, and Id is not
                // changed.
                docRef = FirebaseFirestore.Instance.Collection("navi_settings_current_selection")
                        .Document("v2")
                        .Collection("sessions")
                        .Document(firestoreService.CurrentSessionId)
                        .Collection("settings")
                        .Document("navi_settings_auto_steer");
            }

            // Any exception from SetDocument reaches the caller unchanged; the try block adds no
            // handling of its own.
            try
            {
                await firestoreService.SetDocument(docRef, map);
            }
            catch
            {
                throw;
            }
        }

    }
}
