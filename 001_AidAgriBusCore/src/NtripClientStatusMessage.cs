/*
 * Decodes an NTRIP client status message holding mountpoint and connection states, a mountpoint
 * name, a host name and a port. OverWriteWith validates the type and payload length, copies all
 * 399 bytes and calls UpdateFromBinaryData. Reset clears the decoded values back to invalid, empty
 * and zero.
 */
using System;
using System.Text;

namespace Aid.AgriBusCore
{
  public class NtripClientStatusMessage : AgriBusMessage
  {
    private const ushort NtripClientStatusMessagePayloadLength = 384;
    private const int BinarySize = 399;

    /// <summary>
    /// These are fixed field widths: the mountpoint text occupies bytes 15 to 115, the host text
    /// bytes 116 to 371 and the port bytes 372 and 373.
    /// </summary>
    private const int MountpointBinaryLength = 101;
    private const int HostBinaryLength = 256;

    public enum MountpointStatusEnum
    {
      Offline = 0,
      Online = 1,
      Invalid = 255
    }
    public enum ConnectionStatusEnum
    {
      Disconnected = 0,
      Connected = 1,
      ReceivingData = 2,
      MountpointError = 3,
      Unauthorized = 4,
      ConnectionTimeout = 5,
      Connecting = 6,
      ConnectionError = 7,
      Invalid = 255
    }

    public MountpointStatusEnum MountpointStatus { get; private set; } = MountpointStatusEnum.Invalid;
    public ConnectionStatusEnum ConnectionStatus { get; private set; } = ConnectionStatusEnum.Invalid;
    public string Mountpoint { get; private set; } = "";
    public string Host { get; private set; } = "";
    public ushort Port;

    public NtripClientStatusMessage() : this(MessageFunctionEnum.Value, AddressEnum.Navi, AddressEnum.NtripSettings) { }
    public NtripClientStatusMessage(MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress) : base(BinarySize,
      MessageTypeEnum.NtripClientStatus, messageFunction, dstAddress, srcAddress)
    {
      PayloadLength = NtripClientStatusMessagePayloadLength;

      TimeoutTimeMs = 5000;
    }

    public void Reset()
    {
      MountpointStatus = MountpointStatusEnum.Invalid;
      ConnectionStatus = ConnectionStatusEnum.Invalid;
      Mountpoint = "";
      Host = "";
      // Port is a public field rather than a property, so code outside this class can also change
      // it between decodes.
      Port = 0;
    }

    public override void UpdateFromBinaryData()
    {
      base.UpdateFromBinaryData();

      MountpointStatus = (MountpointStatusEnum)BinaryData[13];
      ConnectionStatus = (ConnectionStatusEnum)BinaryData[14];
      // Trim removes carriage returns, line feeds and NUL padding only at the ends, so "ABC"
      // followed by zero bytes becomes "ABC", while a NUL inside the text would stay.
      Mountpoint = Encoding.ASCII.GetString(BinaryData, 15, MountpointBinaryLength).Trim(new char[] { '\r', '\n', '\0' });
      Host = Encoding.ASCII.GetString(BinaryData, 15 + MountpointBinaryLength, HostBinaryLength).Trim(new char[] { '\r', '\n', '\0' });
      // The port is read with BitConverter, so its byte order is the host's.
      Port = BitConverter.ToUInt16(BinaryData, 15 + MountpointBinaryLength + HostBinaryLength);
    }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            if (msg.MessageType != MessageTypeEnum.NtripClientStatus) throw new ArgumentException();
            if (msg.PayloadLength != NtripClientStatusMessagePayloadLength) throw new ArgumentException();

            for (int i = 0; i < BinarySize; i++)
            {
                BinaryData[i] = msg.BinaryData[i];
            }

            UpdateFromBinaryData();
        }

    }
}
