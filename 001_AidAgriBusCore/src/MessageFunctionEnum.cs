/*
 * Declares the numeric codes AgriBus messages use: what a message does, its type, its endpoint
 * addresses, and value sets for GNSS solution status and auto-drive commands and statuses. Type
 * codes are grouped in blocks of hundreds or thousands per subsystem, addresses fit in one byte,
 * and the two Flags enums are combined bitwise while the rest hold one value at a time.
 */
using System;

namespace Aid.AgriBusCore
{
   /// <summary>
   /// Only Request is numbered explicitly; the others follow as Value 1, Command 2 and Ack 3, so
   /// inserting or reordering members shifts those numbers.
   /// </summary>
   public enum MessageFunctionEnum
    {
        Request = 0,
        Value,
        Command,
        Ack
    }

    /// <summary>
    /// Each subsystem owns a block, such as CAN in the 200s and firmware update in the 3000s; a
    /// repeated value would make two names equal, so new codes need an unused number inside their
    /// block.
    /// </summary>
    public enum MessageTypeEnum
    {
        ComSetting = 0,
        SerialSetting = 100,
        SerialData = 101,

        CanBaudrate = 200,
        CanData = 201,
        CanReceiveSetting = 202,
        CanReceiveSettingOff = 203,
        CanSendSetting = 204,
        CanSendSettingOff = 205,

        ImuData = 301,
        ImuReceiveCycle = 302,
        ImuDataNew = 303,

        DigitalInSettings = 400, 
        DigitalInData = 401, 
        DigitalOutSetting = 410, 
        DigitalOutData = 411,

        AnalogData = 501, 
        AnalogReceiveCycle = 502, 
        AnalogSendSetting = 503,

        IsoIMData = 1100, 
        IsoIMReceiveCycle = 1101,
        IsoSendSetting = 1102, 
        IsoSendData = 1103,

        IsoWSData = 1200,
        IsoWSDataFragment = 1201,

        IsoVTSetting = 1300, 
        IsoVTIn = 1301, 
        IsoVTOut = 1202,

        IsoTCSetting = 1400, 
        IsoTCIn = 1401, 
        IsoTCOut = 1402,

        SpeedPulseSetting = 2000,
        FWUpdate = 3000,
        FWUpdateStatus = 3001,
        FWUpdateData = 3002,

        // GNSS Correction Service 4000 ~ 4999
        GnssCorrectionServiceStatus = 4000,
        GnssCorrectionServiceSettings = 4001,

        // NTRIP Client 4100 ~ 4199
        NtripClientStatus = 4100,

        // Auto Drive 5000 ~ 5099
        AutoDriveSteerStatus = 5000,
        AutoDriveSteerCommand = 5001,
        AutoDriveSpeedAndDirectionStatus = 5002,
        AutoDriveSpeedAndDirectionCommand = 5003,
        AutoDriveHitchAndPtoStatus = 5004,
        AutoDriveHitchAndPtoCommand = 5005,

        // HXGN Steer 5100 ~ 5199
        HxgnSteerStatus = 5100,
        HxgnSteerSettingsCommand = 5101,

        // KEYA Steer 5200 ~ 5299
        KeyaSteerStatus = 5200,
        KeyaSteerSettingsCommand = 5201,

        AutoSteerMotorStatus = 5800,
        AutoSteerMotorCommand = 5801,
        AutoSteerMotorSettingsCommand = 5802,


        ModemStatus = 6100,

        SarInfo = 10000,
        DeviceAuthentication = 50000,

        GPlusDeviceInfo = 60000,
        GPlusAuth = 60001,
        GPlusMode = 60002,
        GPlusStartup = 60003,
        GPlusReset = 60004,
        GPlusFactoryReset = 60005,
        GPlusMountingInfo = 60006,
        GPlusImuConversionMatrix = 60007,

        DeviceFwVersion = 61000,
        DeviceAppMode = 61001,
        DeviceRtkMode = 61002,
        DeviceSurveyIn = 61003,
        DeviceSerialNumber = 61100,
        DeviceImei = 61101,
        DeviceImsi = 61102
    };

    /// <summary>
    /// Every address fits in one byte, from Navi at 0x00 to Broadcast at 0xFF, with gaps between
    /// device groups, such as 0x0A for the first CAN channel and 0x14 for the first GNSS receiver.
    /// </summary>
    public enum AddressEnum
    {
        Navi = 0x00,
        GPlus = 0x01,
        MCU1 = 0x02,
        MCU2 = 0x03,
        Can1 = 0x0A,
        Can2 = 0x0B,
        Gnss1 = 0x14,
        Gnss2 = 0x15,
        Bluetooth = 0x16,
        Lpwa = 0x17,
        Uart = 0x18,
        ThreeG = 0x1E,
        Imu = 0x28,
        DigitalIn = 0x32,
        DigitalOut = 0x33,
        AnalogIn = 0x3C,
        AnalogOut = 0x3D,
        Iso = 0x64,
        IsoIM = 0x65,
        IsoWS = 0x66,
        IsoVT = 0x67,
        IsoTC = 0x68,
        SpeedPulse = 0x6E,
        FirmwareUpdate = 0x78,
        NtripSettings = 0x82,
        AutoDrive = 0x8C,


        Sar = 0xC8,
        Mam = 0xC9,
        Null = 0xFE,
        Broadcast = 0xFF
    };

    /// <summary>
    /// The numbers do not rank solution quality: Ubx is 4, yet by its own comment it has neither
    /// differential nor carrier solution.
    /// </summary>
    public enum GnssMblStatusEnum
    {
        None = 0,
        Diff = 1,
        Float = 2,
        Fixed = 3,
        Ubx = 4             // Fix without differential or carrier solution.
    }

    /// <summary>
    /// None is the empty mask and ResetDriveError is bit 0, so further commands need further single
    /// bits.
    /// </summary>
    [Flags]
    public enum AutoDriveSystemCommandBitEnum
    {
        None = 0x00,
        ResetDriveError = 0x01      // Reset all error in autonomous control.
    }

    /// <summary>
    /// Bits combine, so 0x81 means Error and OverrideDetected together; no member is zero, so an
    /// error-free value has no name and is tested by masking.
    /// </summary>
    [Flags]
    public enum AutoDriveErrorBitEnum
    {
        Error                       = 0x01,

        OverrideDetected            = 0x80
    }

    public enum AutoDriveConnectionStatusEnum
    {
        NoConnection = 0,   // No connection to Vehicle Control software or Vehicle Control hardware.
        NotReady = 1,       // Connection to Vehicle Control software, but not ready for autonomous control.
        Connected = 2,      // Connected and ready for autonomous control.
        Error = 3           // Not defined.
    }

    /// <summary>
    /// Values fit in two bits; DontCare takes 3, and 2 has no member here.
    /// </summary>
    public enum AutoDriveControlCommandEnum
    {
        Off = 0,            
        On = 1,             
        DontCare = 3        
    }

    /// <summary>
    /// Status uses 2 for ErrorIndication and 3 for NotAvailable, so a status read back can hold
    /// values no command sends.
    /// </summary>
    public enum AutoDriveControlStatusEnum
    {
        Off = 0,            
        On = 1,             
        ErrorIndication = 2,
        NotAvailable = 3    
    }

    /// <summary>
    /// Error and not-available sit at 0x06 and 0x07, and 0x03 to 0x05 have no member.
    /// </summary>
    public enum AutoDriveDirectionEnum
    {
        Neutral = 0x00,
        Forward = 0x01,
        Backward = 0x02,
        ErrorIndication = 0x06,
        NotAvailable = 0x07
    }

    /// <summary>
    /// PTO mode, engagement and eco-mode commands share the two-bit pattern of the control command:
    /// 2 unnamed, 3 as DontCare.
    /// </summary>
    public enum AutoDrivePtoModeCommandEnum
    {
        Rpm540 = 0,         
        Rpm1000 = 1,        
        DontCare = 3        
    }

    public enum AutoDrivePtoEngagementCommandEnum
    {
        Disengaged = 0,     
        Engaged = 1,        
        DontCare = 3        
    }

    public enum AutoDrivePtoEcoModeCommandEnum
    {
        Disengaged = 0,     
        Engaged = 1,        
        DontCare = 3        
    }

    public enum AutoDrivePtoEngagementStatusEnum
    {
        Disengaged = 0,     
        Engaged = 1,        
        ErrorIndication = 2,
        NotAvailable = 3    
    }

    public enum AutoDriveSteerTypeEnum
    {
        None = 0,               

        Mam = 0x01,             
        Hexagon = 0x02,         
        IsoDanfoss = 0x03,      
        KeyaRevA = 0x04,        
        KeyaRevB = 0x05,        
        /// <summary>
        /// Tractor CAN steering, which the guidance screen names for its turn buttons; the values
        /// follow the steer units' and are this program's own.
        /// </summary>
        TractorCAN = 0x06,
        TractorCANElectricSteering = 0x07,
        TractorCANHydraulicSteering = 0x08,

        KubotaRobot = 0x20,     
        YamahaRobot = 0x21      
    }
}
