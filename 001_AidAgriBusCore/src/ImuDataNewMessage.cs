/*
 * Decodes the extended inertial sensor message. It holds the same thirteen floats at the same
 * offsets as ImuDataMessage, followed by three integrated accelerations and a one-byte count.
 * OverWriteWith checks the type and payload length, copies the raw bytes and calls
 * UpdateFromBinaryData. That method reads every field and builds the Attitude and Vector3 results
 * with selected axes negated.
 */
using System;
using Aid.Geometry;


namespace Aid.AgriBusCore
{
    public class ImuDataNewMessage : AgriBusMessage
    {
        #region Constants

        public const byte ImuMessagePayloadLength = 65;
        public const int BinarySize = HeaderLength + ImuMessagePayloadLength + CrcLength;

        #endregion Constants

        #region Constructors

        public ImuDataNewMessage()
            : this(MessageFunctionEnum.Value, AddressEnum.Navi, AddressEnum.Imu)
        {
        }
        public ImuDataNewMessage(MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress)
            : base(BinarySize, MessageTypeEnum.ImuDataNew, messageFunction, dstAddress, srcAddress)
        {
            this.PayloadLength = ImuMessagePayloadLength;
        }

        #endregion Constructors

        #region Properties

        public Attitude Gyro { get; private set; }
        public Attitude GyroIntegral { get; private set; }
        public Vector3 Mag { get; private set; }
        public Vector3 Accel { get; private set; }
        public Vector3 AccelIntegral { get; private set; }
        public float Temp { get; private set; }
        public byte CountId { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Encoding does nothing, not even the base header step, so instances are only filled by
        /// decoding.
        /// </summary>
        public override void UpdateBinaryData()
        { }

        public override void UpdateFromBinaryData()
        {
            base.UpdateFromBinaryData();

            // Floats are read with BitConverter in the machine's byte order, four bytes each, from
            // [12] up to [75].
            var RollVel = BitConverter.ToSingle(this.BinaryData, 12);
            var PitchVel = BitConverter.ToSingle(this.BinaryData, 16);
            var YawVel = BitConverter.ToSingle(this.BinaryData, 20);

            var AccX = BitConverter.ToSingle(this.BinaryData, 24);
            var AccY = BitConverter.ToSingle(this.BinaryData, 28);
            var AccZ = BitConverter.ToSingle(this.BinaryData, 32);

            var HeadingMag = BitConverter.ToSingle(this.BinaryData, 36);
            var PitchMag = BitConverter.ToSingle(this.BinaryData, 40);
            var RollMag = BitConverter.ToSingle(this.BinaryData, 44);

            this.Temp = BitConverter.ToSingle(this.BinaryData, 48);

            var RollVelIntegral = BitConverter.ToSingle(this.BinaryData, 52);
            var PitchVelIntegral = BitConverter.ToSingle(this.BinaryData, 56);
            var YawVelIntegral = BitConverter.ToSingle(this.BinaryData, 60);

            var AccelXIntegral = BitConverter.ToSingle(this.BinaryData, 64);
            var AccelYIntegral = BitConverter.ToSingle(this.BinaryData, 68);
            var AccelZIntegral = BitConverter.ToSingle(this.BinaryData, 72);

            // CountId is the single byte at [76], just after the last float.
            this.CountId = this.BinaryData[76];

            // As in ImuDataMessage, pitch is negated in both attitudes, and the magnetometer
            // vector is built from negated heading, negated pitch and unchanged roll.
            this.Gyro = new Attitude(RollVel, -PitchVel, YawVel);
            this.GyroIntegral = new Attitude(RollVelIntegral, -PitchVelIntegral, YawVelIntegral);
            this.Mag = new Vector3(-HeadingMag, -PitchMag, RollMag);
            this.Accel = new Vector3(AccX, -AccY, AccZ);
            // Integrated acceleration follows the same convention as Accel, with Y negated, so raw
            // (0.1, 0.2, 9.8) becomes (0.1, -0.2, 9.8).
            this.AccelIntegral = new Vector3(AccelXIntegral, -AccelYIntegral, AccelZIntegral);
        }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            // A type or payload length mismatch throws ArgumentException before any byte is
            // copied, so this instance keeps its previous values.
            if (msg.MessageType != MessageTypeEnum.ImuDataNew)
            {
                throw new System.ArgumentException();
            }
            if (msg.PayloadLength != ImuMessagePayloadLength)
            {
                throw new System.ArgumentException();
            }

            for (var i = 0; i < ImuDataNewMessage.BinarySize; i++)
            {
                this.BinaryData[i] = msg.BinaryData[i];
            }
            this.UpdateFromBinaryData();
        }

        #endregion Methods
    }
}
