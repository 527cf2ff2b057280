namespace Aid.AgriBusCore
{
    /// <summary>
    /// The kind of device at the other end of the link; Invalid while it is not known.
    /// </summary>
    public enum DeviceTypeEnum
    {
        Invalid = 0,
        GPlus,
        Sgd,
        GMini,
        GMiniGrade0,
        GMiniRGrade1,
        GMiniRGrade2,
        G2,
        G2A
    }

    /// <summary>
    /// The state of a switch on a digital input: pressed while held, PressCompleted once released.
    /// </summary>
    public enum DigitalInSWStateTypeEnum
    {
        None = 0,
        Pressed,
        PressCompleted
    }

    /// <summary>
    /// The RTK mode the device reports: a rover, or a static base station.
    /// </summary>
    public enum DeviceModeEnum : byte
    {
        Rover = 0,
        Static = 1
    }
}
