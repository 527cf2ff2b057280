/*
 * Collects the snake_case strings used as keys for stored document fields, so every reader and
 * writer shares one spelling per field. The top-level constants cover field sessions, geo points,
 * location references, field work and company fields. Each nested struct groups the keys of one
 * navigation settings or record document kind, plus the session-id pool and its relations. The
 * structs hold only constants and act purely as naming scopes, so several of them can reuse names
 * such as Name, SessionId or CreatedAt.
 */
namespace Aid.AgriBusConnect
{
    /// <summary>
    /// A C# const is copied into each caller at compile time, so a changed value only reaches
    /// callers that are rebuilt. Reads made with a new value will not see fields stored under the
    /// old one.
    /// </summary>
    public static class FirestoreDocumentKeys
    {
        public const string V1 = "v1";

        public const string CreatedAt = "created_at";
        public const string UserName = "username";

        // 圃場 セッション
        public const string GeoPoints = "geo_points";
        /// <summary>
        /// Name and Caption recur with the same values in several structs below. Inside a nested
        /// struct, an unqualified Name resolves to that struct's own constant, which holds "name"
        /// as well.
        /// </summary>
        public const string Name = "name";
        public const string Area = "area";
        public const string Length = "length";
        public const string Caption = "caption";
        public const string StartDatetime = "start_datetime";
        public const string EndDatetime = "end_datetime";

        // ジオポイント
        public const string Lat = "lat";
        public const string Lon = "lon";
        public const string Z = "z";

        // 位置情報
        public const string GeoReference = "geo_ref";
        public const string PropsReference = "props_ref";
        /// <summary>
        /// Holds the same "gnss_source" string as NaviGnssSettings.GnssSource.
        /// </summary>
        public const string GnssSource = "gnss_source";

        // 圃場作業情報
        public const string Distance = "distance";
        public const string AvgSpeed = "avg_speed";
        /// <summary>
        /// Work width, worked area and distance each have an OnStarted and an OnEnded key. That
        /// gives three pairs next to the single Distance and AvgSpeed keys.
        /// </summary>
        public const string WorkWidthOnStarted = "work_width_on_started";
        public const string WorkWidthOnEnded = "work_width_on_ended";
        public const string WorkedAreaOnStarted = "worked_area_on_started";
        public const string WorkedAreaOnEnded = "worked_area_on_ended";
        public const string DistanceOnStarted = "distance_on_started";
        public const string DistanceOnEnded = "distance_on_ended";

        // 会社圃場
        public const string FieldArea = "field_area";
        public const string FieldItemPropsRef = "field_item_props_ref";

        // GeoPoint
        // Lat, Lon
        public const string IsWorking = "is_working";
        public const string Heading = "heading";
        public const string WorkWidth = "work_width";
        public const string Height = "height";
        public const string Speed = "speed";
        public const string Slant = "slant";
        public const string GuidanceError = "guidance_error";
        public const string GuidanceHeadingError = "guidance_heading_error";
        public const string GnssStatus = "gnss_status";
        public const string GnssNumOfSats = "gnss_num_of_sats";


        /// <summary>
        /// Example of the scoping: FirestoreDocumentKeys.NaviAutoSteerSettings.Name and
        /// FirestoreDocumentKeys.Name are two members that both hold "name".
        /// </summary>
        public struct NaviAutoSteerSettings
        {
            /// <summary>
            /// SessionId ("session_id") appears in the auto-steer, GNSS correction, GNSS,
            /// implement, IMU, record, setting-group and vehicle structs. The basic and
            /// current-selection structs have DeviceId instead.
            /// </summary>
            public const string SessionId = "session_id";
            public const string Name = "name";
            public const string Caption = "caption";
            public const string AutoDriveType = "auto_drive_type";
            public const string ControlType = "control_type";
            /// <summary>
            /// Holds the same "wheel_base" string as NaviVehicleSettings.WheelBase.
            /// </summary>
            public const string WheelBase = "wheel_base";
            public const string SightPointOffset = "sight_point_offset";
            public const string MaxSteeringAngleOnWorking = "max_steering_angle_on_working";
            public const string ParamPGainHigh = "param_p_gain_high";
            public const string ParamPGain = "param_p_gain";
            public const string ParamIGain = "param_i_gain";
            public const string ParamIGainHigh = "param_i_gain_high";
            public const string ParamDGain = "param_d_gain";
            public const string ForecastingTime = "forecasting_time";
            public const string DeadZone = "dead_zone";
            public const string CenterOffset = "center_offset";
            /// <summary>
            /// The Keya and Hxgn override thresholds are distinct keys, and HxgnMotorGain has no
            /// Keya counterpart.
            /// </summary>
            public const string KeyaOverrideThreshold = "keya_override_threshold";
            public const string HxgnOverrideThreshold = "hxgn_override_threshold";
            public const string HxgnMotorGain = "hxgn_motor_gain";
            /// <summary>
            /// VariableRateParams is a key of its own, separate from the individual variable-rate
            /// keys further down.
            /// </summary>
            public const string VariableRateParams = "variable_rate_params";

            // Can control options for autodrives
            public const string SafetySensorEnabled = "safety_sensor_enabled";
            public const string VehicleSpeedControlEnabled = "vehicle_speed_control_enabled";
            public const string FrontHitchControlEnabled = "front_hitch_control_enabled";
            public const string RearHitchControlEnabled = "rear_hitch_control_enabled";
            public const string FrontPtoControlEnabled = "front_p_to_control_enabled";
            public const string RearPtoControlEnabled = "rear_p_to_control_enabled";

            // Parameters for variable rate control of autodrives
            public const string VehicleSpeedOnWorking = "vehicle_speed_on_working";
            public const string VehicleSpeedOnMoving = "vehicle_speed_on_moving";
            public const string VehicleSpeedRatioOnTurning = "vehicle_speed_ratio_on_turning";
            public const string VehicleSpeedRatioOnBackward = "vehicle_speed_ratio_on_backward";
            public const string FrontHitchPosOnWorking = "front_hitch_pos_on_worknig";
            public const string FrontHitchPosOnMoving = "front_hitch_pos_on_moving";
            public const string RearHitchPosOnWorking = "rear_hitch_pos_on_working";
            public const string RearHitchPosOnMoving = "rear_hitch_pos_on_moving";
            public const string FrontPtoEngagementCommandOnWorking = "front_p_to_engagement_command_on_working";
            public const string FrontPtoModeCommandOnWorking = "front_p_to_mode_command_on_working";
            public const string FrontPtoEcoModeCommandOnWorking = "front_p_to_eco_mode_command_on_working";
            public const string FrontPtoEngagementCommandOnMoving = "front_p_to_engagement_command_on_moving";
            public const string FrontPtoModeCommandOnMoving = "front_p_to_mode_command_on_moving";
            public const string FrontPtoEcoModeCommandOnMoving = "front_p_to_eco_mode_command_on_moving";
            public const string RearPtoEngagementCommandOnWorking = "rear_p_to_engagement_command_on_working";
            public const string RearPtoModeCommandOnWorking = "rear_p_to_mode_command_on_working";
            public const string RearPtoEcoModeCommandOnWorking = "rear_p_to_eco_mode_command_on_working";
            public const string RearPtoEngagementCommandOnMoving = "rear_p_to_engagement_command_on_moving";
            public const string RearPtoModeCommandOnMoving = "rear_p_to_mode_command_on_moving";
            public const string RearPtoEcoModeCommandOnMoving = "rear_p_to_eco_mode_command_on_moving";

            public const string CenterAutoSetAtStarted = "center_auto_set_at_started";
            public const string CenterAutoAdjustment = "center_auto_adjustment";
            public const string MaxSteeringAngleAutoAdjustment = "max_steering_angle_auto_adjustment";
            public const string RefPointType = "ref_point_type";

            public const string SteeringSystem = "steering_system";

            /// <summary>
            /// CreatedAt and UpdatedAt end most structs, always as "created_at" and "updated_at".
            /// NaviCurrentSelectionSettings has only UpdatedAt, and NaviSettingGroups has neither.
            /// </summary>
            public const string CreatedAt = "created_at";
            public const string UpdatedAt = "updated_at";
        }
        /// <summary>
        /// Basic settings have no Name or Caption, unlike the auto-steer, GNSS correction, GNSS,
        /// implement, IMU and vehicle structs.
        /// </summary>
        public struct NaviBasicSettings
        {
            public const string DeviceId = "device_id";
            public const string Unit = "unit";
            public const string HeadsetHookButtonUsage = "headset_hook_buttom_usage";
            public const string AgriBusNowEnabled = "agri_bus_now_enabled";
            public const string DefaultRefLineType = "default_ref_line_type";
            public const string GuidanceLineColorStyle = "guidance_line_color_style";
            public const string GeodeticSystem = "geodetic_system";
            public const string DefaultFillAtStartWork = "default_fill_at_start_work";
            /// <summary>
            /// Words merge in some values: AutoMergeTaskRecordAtComeBackField ends in
            /// "comeback_field", IsEnabledToSuggestOptimalRefLine ends in "refline", and
            /// LightBarSetting is "lightbar_setting".
            /// </summary>
            public const string AutoMergeTaskRecordAtComeBackField = "auto_merge_task_record_at_comeback_field";
            /// <summary>
            /// TranslucentPastWorkTrack and HiddenPastWorkTrack, further down, are two separate
            /// keys about the past work track.
            /// </summary>
            public const string TranslucentPastWorkTrack = "translucent_past_work_track";
            /// <summary>
            /// Zoom and alpha ratios come in pairs, one pair for the vehicle symbol and one for
            /// specific points.
            /// </summary>
            public const string VehicleSymbolZoomRatio = "vehicle_symbol_zoom_ratio";
            public const string VehicleSymbolAlphaRatio = "vehicle_symbol_alpha_ratio";
            public const string SpecificPointZoomRatio = "specific_point_zoom_ratio";
            public const string SpecificPointAlphaRatio = "specific_point_alpha_ratio";
            public const string IsEnabledToSuggestOptimalRefLine = "is_enabled_to_suggest_optimal_refline";
            public const string ShowMapAlpha = "show_map_alpha";
            public const string LightBarSetting = "lightbar_setting";
            public const string VolumeEnabled = "volume_enabled";
            public const string StraightAheadMarkerType = "straight_ahead_marker_type";
            public const string AutoDriveEnabled = "auto_drive_enabled";
            public const string HiddenPastWorkTrack = "hidden_past_work_track";

            public const string CreatedAt = "created_at";
            public const string UpdatedAt = "updated_at";
        }
        /// <summary>
        /// Holds seven "_ref" keys, each named after one settings struct in this class: basic,
        /// auto-steer, GNSS, GNSS correction, implement, IMU and vehicle. Device model, OS version
        /// and version code sit beside them.
        /// </summary>
        public struct NaviCurrentSelectionSettings
        {
            public const string DeviceId = "device_id";
            public const string BasicSettingRef = "basic_setting_ref";
            public const string AutoSteerSettingRef = "auto_steer_setting_ref";
            public const string GnssSettingRef = "gnss_setting_ref";
            public const string GnssCorrectionSettingRef = "gnss_correction_setting_ref";
            public const string ImplementSettingRef = "implement_setting_ref";
            public const string ImuSettingRef = "imu_setting_ref";
            public const string VehicleSettingRef = "vehicle_setting_ref";
            public const string VersionCode = "version_code";
            public const string DeviceModel = "device_model";
            public const string OSVersion = "os_version";
            public const string UpdatedAt = "updated_at";
        }
        public struct NaviGnssCorrectionSettings
        {
            public const string SessionId = "session_id";
            public const string Name = "name";
            public const string Caption = "caption";
            public const string DataSource = "data_source";
            public const string Host = "host";
            public const string Path = "path";
            /// <summary>
            /// Here UserName is "user_name", while the top-level UserName and
            /// SessionIdPool.Username are both "username". Use the one that matches the document
            /// kind.
            /// </summary>
            public const string UserName = "user_name";
            public const string Port = "port";
            public const string SendGga = "send_gga";
            public const string EGCast = "eg_cast";
            public const string SharedMountPoint = "shared_mount_point";
            public const string UseSharedMountPoint = "use_shared_mount_point";
            /// <summary>
            /// OldGroupKey appears only in this struct, NaviGnssSettings and NaviImuSettings. These
            /// are the same three kinds whose ids NaviSettingGroups holds.
            /// </summary>
            public const string OldGroupKey = "old_group_key";
            /// <summary>
            /// The Hokuren keys form a user name, port and password set apart from UserName, Port
            /// and NtripPassword. NtripPasswordKey and NtripPassword are two different keys too.
            /// </summary>
            public const string HokurenUserName = "hokuren_user_name";
            public const string HokurenPort = "hokuren_port";
            public const string HokurenPassword = "hokuren_password";
            public const string NtripPasswordKey = "ntrip_password_key";
            public const string NtripPassword = "ntrip_password";

            public const string CreatedAt = "created_at";
            public const string UpdatedAt = "updated_at";
        }
        public struct NaviGnssSettings
        {
            public const string SessionId = "session_id";
            public const string Name = "name";
            public const string Caption = "caption";
            /// <summary>
            /// There are connection keys for three sources: a USB serial baud rate, a Bluetooth
            /// device address, and a TCP host with a port number.
            /// </summary>
            public const string UsbSerialBaudrate = "usb_serial_baudrate";
            public const string BluetoothDeviceAddress = "bluetooth_device_address";
            public const string TcpHost = "tcp_host";
            public const string TcpPortNum = "tcp_port_num";
            public const string GnssSource = "gnss_source";
            public const string SingleAntennaHeadingLowPassFilterRatio = "single_antenna_heading_low_pass_filter_ratio";
            public const string OldGroupKey = "old_group_key";

            public const string CreatedAt = "created_at";
            public const string UpdatedAt = "updated_at";
        }
        public struct NaviImplementSettings
        {
            public const string SessionId = "session_id";
            public const string Name = "name";
            public const string Caption = "caption";
            public const string ImplementType = "implement_type";
            public const string GuidanceInterval = "guidance_interval";
            public const string WorkWidth = "work_width";
            public const string ControlOnDelayTime = "control_on_delay_time";
            public const string ControlOffDelayTime = "control_off_delay_time";
            public const string UseSectionControl = "use_section_control";
            /// <summary>
            /// NumOfSections and SectionWidthList are stored under separate keys.
            /// </summary>
            public const string NumOfSections = "num_of_sections";
            public const string OverlapThresholdOfSectionOn = "overlap_threshold_of_section_on";
            public const string SectionWidthList = "section_width_list";
            /// <summary>
            /// Each position is stored as three keys, X, Y and Z, and the IMU and vehicle structs
            /// follow the same pattern.
            /// </summary>
            public const string ImplementCenterPositionX = "implement_center_position_x";
            public const string ImplementCenterPositionY = "implement_center_position_y";
            public const string ImplementCenterPositionZ = "implement_center_position_z";

            public const string CreatedAt = "created_at";
            public const string UpdatedAt = "updated_at";
        }
        public struct NaviImuSettings
        {
            public const string SessionId = "session_id";
            public const string Name = "name";
            public const string Caption = "caption";
            public const string ImuSource = "imu_source";
            public const string MountingFace = "mounting_face";
            public const string DeviceFace = "device_face";
            public const string AccelLowPassFilterRatio = "accel_low_pass_filter_ratio";
            public const string GyroLowPassFilterRatio = "gyro_low_pass_filter_ratio";
            public const string PositionInterpolate = "position_interpolate";
            public const string MountingAttitudeX = "mounting_attitude_x";
            public const string MountingAttitudeY = "mounting_attitude_y";
            public const string MountingAttitudeZ = "mounting_attitude_z";
            public const string GyroDriftX = "gyro_drift_x";
            public const string GyroDriftY = "gyro_drift_y";
            public const string GyroDriftZ = "gyro_drift_z";
            public const string OldGroupKey = "old_group_key";

            public const string CreatedAt = "created_at";
            public const string UpdatedAt = "updated_at";
        }
        /// <summary>
        /// Each total pairs with a current value: TotalWorkedArea with WorkedArea, and
        /// TotalDistance with Distance. This Distance is "distance", the same as the top-level
        /// Distance.
        /// </summary>
        public struct NaviRecordItems
        {
            public const string SessionId = "session_id";
            public const string TotalWorkedArea = "total_worked_area";
            public const string TotalDistance = "total_distance";
            public const string WorkedArea = "worked_area";
            public const string Distance = "distance";

            public const string CreatedAt = "created_at";
            public const string UpdatedAt = "updated_at";
        }
        public struct NaviSettingGroups
        {
            public const string SessionId = "session_id";
            /// <summary>
            /// The group ids use an "_id" suffix, while NaviCurrentSelectionSettings names settings
            /// through "_ref" keys.
            /// </summary>
            public const string GnssCorrectionSettingId = "gnss_correction_setting_id";
            public const string GnssSettingId = "gnss_setting_id";
            public const string ImuSettingId = "imu_setting_id";
        }
        public struct NaviVehicleSettings
        {
            public const string SessionId = "session_id";
            public const string Name = "name";
            public const string Caption = "caption";
            public const string FrontHitchEnabled = "front_hitch_enabled";
            public const string RearHitchEnabled = "rear_hitch_enabled";
            public const string TractorTowingEnabled = "tractor_towing_enabled";
            public const string WheelBase = "wheel_base";
            /// <summary>
            /// There are four X/Y/Z triples: the GNSS antenna, the front hitch reference, the rear
            /// hitch reference and trailer towing. MultiAntennaGnssHeadingOffset is a single key.
            /// </summary>
            public const string GnssAntennaPositionX = "gnss_antenna_position_x";
            public const string GnssAntennaPositionY = "gnss_antenna_position_y";
            public const string GnssAntennaPositionZ = "gnss_antenna_position_z";
            public const string FrontHitchRefPositionX = "front_hitch_ref_position_x";
            public const string FrontHitchRefPositionY = "front_hitch_ref_position_y";
            public const string FrontHitchRefPositionZ = "front_hitch_ref_position_z";
            public const string RearHitchRefPositionX = "rear_hitch_ref_position_x";
            public const string RearHitchRefPositionY = "rear_hitch_ref_position_y";
            public const string RearHitchRefPositionZ = "rear_hitch_ref_position_z";
            public const string TrailerTowingPositionX = "trailer_towing_position_x";
            public const string TrailerTowingPositionY = "trailer_towing_position_y";
            public const string TrailerTowingPositionZ = "trailer_towing_position_z";
            public const string MultiAntennaGnssHeadingOffset = "multi_antenna_gnss_heading_offset";

            public const string CreatedAt = "created_at";
            public const string UpdatedAt = "updated_at";
        }
        public struct SessionIdPool
        {
            /// <summary>
            /// Despite the different casing of the member name, this holds the same "username"
            /// string as the top-level UserName.
            /// </summary>
            public const string Username = "username";
            public const string Uid = "uid";
            public const string UpdatedAt = "updated_at";
            public const string CreatedAt = "created_at";
        }
        public struct SessionIdRelations
        {
            /// <summary>
            /// The plural "session_ids" is a different key from the "session_id" used in the
            /// settings structs.
            /// </summary>
            public const string SessionIds = "session_ids";
            public const string CreatedAt = "created_at";
            public const string UpdatedAt = "updated_at";
        }
    }
}
