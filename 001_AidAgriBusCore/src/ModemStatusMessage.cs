/*
 * Decodes a modem status message into registration, access technology, signal level and APN state,
 * then derives two summaries from them. OverWriteWith validates the type and payload length,
 * copies all 47 bytes and calls UpdateFromBinaryData, which reads bytes 12 to 15 and computes
 * Network and Signal. Reset puts every property back to its invalid or inactive value, which
 * matches the values a new instance starts with.
 */
using System;
using Aid.GeoInfo;

namespace Aid.AgriBusCore
{
  public class ModemStatusMessage : AgriBusMessage
  {
    private const ushort ModemStatusMessagePayloadLength = 32;
    private const int BinarySize = 47;

    public enum ApnStatus
    {
      NotActivated = 0x00,
      Activated = 0x01
    }
    public enum RegistrationStatus
    {
      NotRegistered = 0x00,
      Home = 0x01,
      Searching = 0x02,
      Denied = 0x03,
      Unknown = 0x04,
      Roaming = 0x05,
      EmergencyOnly = 0x08,
      Invalid = 0xFF
    }
    public enum AccessTechnology
    {
      Gsm = 0x00,
      GsmCompact = 0x01,
      GsmGprsEdge = 0x02,
      Utran = 0x03,
      UtranHsdpa = 0x04,
      UtranHsupa = 0x05,
      UtranHsdpaHsdpa = 0x06,
      EUtran = 0x07,
      EcGsmIot = 0x08,
      EUtranNbS1 = 0x09,
      Invalid = 0xFF
    }
    public enum NetworkStatus
    {
      Invalid = 0,
      NoNetwork,
      Offline,
      Online
    }
    public enum SignalStrength
    {
      Invalid = 0,
      Marginal,
      Ok,
      Good,
      Excellent
    }

    /// <summary>
    /// Sentinel for an unknown signal; it lies below RssiMarginal, so the classification in
    /// UpdateFromBinaryData maps it to SignalStrength.Invalid.
    /// </summary>
    public const sbyte RssiInvalid = -128;
    private const sbyte RssiExcellent = -73;
    private const sbyte RssiGood = -83;
    private const sbyte RssiOk = -93;
    private const sbyte RssiMarginal = -109;

    public ApnStatus Apn { get; private set; }
    public NetworkStatus Network { get; private set; }
    public SignalStrength Signal { get; private set; }
    public RegistrationStatus Reg { get; private set; } = RegistrationStatus.Invalid;
    public AccessTechnology AcT { get; private set; } = AccessTechnology.Invalid;
    public sbyte Rssi { get; private set; } = RssiInvalid;

    public ModemStatusMessage() : this(MessageFunctionEnum.Value, AddressEnum.Navi, AddressEnum.ThreeG) { }
    public ModemStatusMessage(MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress) : base(BinarySize,
      MessageTypeEnum.ModemStatus, messageFunction, dstAddress, srcAddress)
    {
      PayloadLength = ModemStatusMessagePayloadLength;

      TimeoutTimeMs = 5000;
    }

    public void Reset()
    {
      Reg = RegistrationStatus.Invalid;
      AcT = AccessTechnology.Invalid;
      Rssi = RssiInvalid;
      Apn = ApnStatus.NotActivated;
      Network = NetworkStatus.Invalid;
      Signal = SignalStrength.Invalid;
    }

    public override void UpdateFromBinaryData()
    {
      base.UpdateFromBinaryData();

      // Enum casts do not check their range, so a byte with no named member is kept as a plain
      // number rather than rejected.
      Reg = (RegistrationStatus)BinaryData[12];
      AcT = (AccessTechnology)BinaryData[13];
      // Reinterpreted as a signed byte: 0xA6 becomes -90.
      Rssi = (sbyte)BinaryData[14];
      Apn = (ApnStatus)BinaryData[15];

      // Only Home and Roaming count as registered; any other value, including an unnamed one,
      // gives NoNetwork regardless of the APN byte.
      if (Reg == RegistrationStatus.Home || Reg == RegistrationStatus.Roaming)
      {
        if (Apn == ApnStatus.Activated)
        {
          Network = NetworkStatus.Online;
        }
        else
        {
          Network = NetworkStatus.Offline;
        }
      }
      else
      {
        Network = NetworkStatus.NoNetwork;
      }

      // Thresholds are checked from best to worst and each is inclusive: -73 and above is
      // Excellent, -83 to -74 is Good, -93 to -84 is Ok and -109 to -94 is Marginal. For example,
      // -90 fails the first two tests and lands on Ok.
      if (Rssi >= RssiExcellent)
      {
        Signal = SignalStrength.Excellent;
      }
      else if (Rssi >= RssiGood)
      {
        Signal = SignalStrength.Good;
      }
      else if (Rssi >= RssiOk)
      {
        Signal = SignalStrength.Ok;
      }
      else if (Rssi >= RssiMarginal)
      {
        Signal = SignalStrength.Marginal;
      }
      else
      {
        Signal = SignalStrength.Invalid;
      }
    }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            if (msg.MessageType != MessageTypeEnum.ModemStatus) throw new ArgumentException();
            if (msg.PayloadLength != ModemStatusMessagePayloadLength) throw new ArgumentException();

            for (int i = 0; i < BinarySize; i++)
            {
                BinaryData[i] = msg.BinaryData[i];
            }

            UpdateFromBinaryData();
        }

    }
}
