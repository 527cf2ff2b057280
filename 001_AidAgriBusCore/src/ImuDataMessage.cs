/*
 * Decodes an inertial sensor message of thirteen single-precision floats into gyro rates,
 * integrated gyro values, magnetometer and accelerometer vectors, and a temperature. OverWriteWith
 * validates the type and payload length, copies the raw bytes and calls UpdateFromBinaryData. That
 * method reads the floats at fixed offsets and converts them into Attitude and Vector3 values,
 * with some axes negated.
 */
using System;
using Aid.Geometry;


namespace Aid.AgriBusCore
{
    public class ImuDataMessage : AgriBusMessage
    {
        #region Constants

        public const byte ImuMessagePayloadLength = 52;
        public const int BinarySize = HeaderLength + ImuMessagePayloadLength + CrcLength;

        #endregion Constants

        #region Constructors

        public ImuDataMessage()
            :this(MessageFunctionEnum.Value, AddressEnum.Navi, AddressEnum.Imu)
        {
        }
        public ImuDataMessage(MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress)
            : base(BinarySize, MessageTypeEnum.ImuData, messageFunction, dstAddress, srcAddress)
        {
            this.PayloadLength = ImuMessagePayloadLength;
        }
     
        #endregion Constructors

        #region Properties

        public Attitude Gyro { get; private set; }
        public Attitude GyroIntegral { get; private set; }
        public Vector3 Mag { get; private set; }
        public Vector3 Accel { get; private set; }
        public float Temp { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Encoding is a no-op that skips even the base header step, so this type is only ever
        /// filled by decoding.
        /// </summary>
        public override void UpdateBinaryData()
        { }

        public override void UpdateFromBinaryData()
        {
            base.UpdateFromBinaryData();

            // BitConverter.ToSingle reads four bytes in the machine's byte order. The floats sit
            // back to back from [12] to [63], with the temperature at [48] between the
            // magnetometer values and the integrated rates.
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

            // Pitch is negated in both gyro attitudes and Y is negated in the accelerometer
            // vector, so a raw pitch rate of 1.5 becomes -1.5 while roll and yaw pass through
            // unchanged.
            this.Gyro = new Attitude(RollVel, -PitchVel, YawVel);
            this.GyroIntegral = new Attitude(RollVelIntegral, -PitchVelIntegral, YawVelIntegral);
            // The magnetometer vector takes negated heading, negated pitch and unchanged roll, in
            // that order.
            this.Mag = new Vector3(-HeadingMag, -PitchMag, RollMag);
            this.Accel = new Vector3(AccX, -AccY, AccZ);
        }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            if (msg.MessageType != MessageTypeEnum.ImuData)
            {
                throw new System.ArgumentException();
            }
            if(msg.PayloadLength != ImuMessagePayloadLength)
            {
                throw new System.ArgumentException();
            }

            for(var i = 0; i < ImuDataMessage.BinarySize; i++)
            {
                this.BinaryData[i] = msg.BinaryData[i];
            }
            this.UpdateFromBinaryData();
        }

        #endregion Methods
    }
}
