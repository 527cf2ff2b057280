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

        #endregion

        #region -- Public Methods --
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
