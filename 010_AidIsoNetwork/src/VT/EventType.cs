/*
 * Numeric codes for virtual terminal events, one per event kind from 0x01 to 0x1C, with 0x00 and
 * 0xFF reserved.
 */
namespace Aid.IsoNetwork.VT
{
    public enum EventType : int
    {
        Reserved0 = 0x00,
        OnActivate = 0x01,
        OnDeactivate = 0x02,
        OnShow = 0x03,
        OnHide = 0x04,
        OnEnable = 0x05,
        OnDisable = 0x06,
        OnChangeActiveMask = 0x07,
        OnChangeSoftKeyMask = 0x08,
        OnChangeAttribute = 0x09,
        OnChangeBackgroudColour = 0x0A,
        OnChangeFontAttributes = 0x0B,
        OnChangeLineAttributes = 0x0C,
        OnChangeFillAttributes = 0x0D,
        OnChangeChildLocation = 0x0E,
        OnChangeSize = 0x0F,
        OnChangeValue = 0x10,
        OnChangePriority = 0x11,
        OnChangeEndPoint = 0x12,
        OnInputFieldSelection = 0x13,
        OnInputFieldDeselection = 0x14,
        OnEsc = 0x15,
        OnEntryOfAValue = 0x16,
        OnEntryOfANewValue = 0x17,
        OnKeyPress = 0x18,
        OnKeyRelease = 0x19,
        OnChangeChildPosition = 0x1A,
        OnPointingEventPress = 0x1B,
        OnPointingEventRelease = 0x1C,
        /// <summary>
        /// Only 0xF0 is named in the proprietary range; values 241 to 254 have no member of their
        /// own and exist only as unnamed casts.
        /// </summary>
        ProprietaryEvents240To254 = 0xF0,
        Reserved255 = 0xFF
    }
}
