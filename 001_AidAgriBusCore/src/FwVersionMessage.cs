/*
 * Holds a device's firmware and bootloader versions, four bytes each, decoded from the 8-byte
 * payload in that order. The firmware parts are packed into one uint, so each version check is a
 * single integer comparison. Reset clears the parts and TimeStamp. OverWriteWith copies a received
 * buffer in and decodes it. Encoding writes only the base fields and the CRC, not the version
 * bytes.
 */
namespace Aid.AgriBusCore
{
    public class FwVersionMessage : AgriBusMessage
    {
        public const int FwVersionMessagePayloadLength = 8;
        public const int BinarySize = HeaderLength + FwVersionMessagePayloadLength + CrcLength;

        #region -- Properties --
        public byte FwVerMajor
        {
            get; set;
        }

        public byte FwVerMinor
        {
            get; set;
        }

        public byte FwVerBuild
        {
            get; set;
        }

        public byte FwVerRevision
        {
            get; set;
        }

        public byte BootVerMajor
        {
            get; set;
        }

        public byte BootVerMinor
        {
            get; set;
        }

        public byte BootVerBuild
        {
            get; set;
        }

        public byte BootVerRevision
        {
            get; set;
        }

        /// <summary>
        /// The firmware version as one number, a byte each for major, minor, build and revision
        /// from the top; for example 2.5.0.1 is 0x02050001.
        /// </summary>
        public uint FirmwareVersionValue => ToVersionValue(FwVerMajor, FwVerMinor, FwVerBuild, FwVerRevision);

        public string FirmwareVersionString => $"{FwVerMajor}.{FwVerMinor}.{FwVerBuild}.{FwVerRevision}";
        #endregion

        #region -- Public Methods --
        /// <summary>
        /// Each part must be in 0..255; a larger value spills into the next byte, so a minor of 256
        /// packs the same as major + 1.
        /// </summary>
        private static uint ToVersionValue(int major, int minor, int build, int revision)
        {
            return (uint)(major << 24 | minor << 16 | build << 8 | revision);
        }

        /// <summary>
        /// An unknown version counts as 0.0.0.0.
        /// </summary>
        public bool CheckVersionGreaterOrEqual(int major, int minor, int build, int revision)
        {
            return ToVersionValue(major, minor, build, revision) <= FirmwareVersionValue;
        }

        public bool CheckVersionLessThan(int major, int minor, int build, int revision)
        {
            return FirmwareVersionValue < ToVersionValue(major, minor, build, revision);
        }

        /// <summary>
        /// Forgets the version, so the message is no longer Available until the device sends it
        /// again.
        /// </summary>
        public void Reset()
        {
            TimeStamp = 0;
            FwVerMajor = FwVerMinor = FwVerBuild = FwVerRevision = 0;
            BootVerMajor = BootVerMinor = BootVerBuild = BootVerRevision = 0;
        }

        /// <summary>
        /// Only the size is passed to the base, unlike the other constructor, which also sets type
        /// DeviceFwVersion, the function and the addresses.
        /// </summary>
        public FwVersionMessage() : base(BinarySize)
        {
            TimeoutTimeMs = 5000;
        }

        public FwVersionMessage(AddressEnum dstAddress, AddressEnum srcAddress)
            : base(BinarySize, MessageTypeEnum.DeviceFwVersion, MessageFunctionEnum.Value, dstAddress, srcAddress)
        {
            TimeoutTimeMs = 5000;
        }

        public override void UpdateBinaryData()
        {
            base.UpdateBinaryData();

            UpdateCrc24();
        }

        public override void UpdateFromBinaryData()
        {
            base.UpdateFromBinaryData();

            // An exception while reading is swallowed, so fields read before it keep their new
            // values and the rest keep their old ones.
            try
            {
                FwVerMajor = BinaryData[PayloadStartIndex + 0];
                FwVerMinor = BinaryData[PayloadStartIndex + 1];
                FwVerBuild = BinaryData[PayloadStartIndex + 2];
                FwVerRevision = BinaryData[PayloadStartIndex + 3];
                BootVerMajor = BinaryData[PayloadStartIndex + 4];
                BootVerMinor = BinaryData[PayloadStartIndex + 5];
                BootVerBuild = BinaryData[PayloadStartIndex + 6];
                BootVerRevision = BinaryData[PayloadStartIndex + 7];
            }
            catch (System.Exception e)
            {
            }
        }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            // Only the payload length (8) is checked, not the message type.
            if (msg.PayloadLength != FwVersionMessagePayloadLength)
            {
                throw new System.ArgumentException();
            }

            for (int i = 0; i < FwVersionMessage.BinarySize; i++)
            {
                BinaryData[i] = msg.BinaryData[i];
            }
            UpdateFromBinaryData();
        }
        #endregion
    }
}
