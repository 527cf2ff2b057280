/*
 * Sends an IMU conversion setup to the GPlus unit: a 3x3 matrix, two low-pass filter ratios and a
 * gyro drift vector, all as 32-bit floats. The Matrix and GyroDrift setters convert their values
 * into the float arrays FloatMatrix and FloatGyroCal. UpdateBinaryData copies those arrays and the
 * two ratio properties into the 62-byte payload, then writes the CRC. Decoding reads only the base
 * fields, so none of these values come back from a received buffer.
 */
using Aid.Geometry;
using System;

namespace Aid.AgriBusCore
{
    public class GPlusImuConversionMatrixMessage : AgriBusMessage
    {
        public const int FloatMatrixSize = 9;
        public const int FloatGyroCalSize = 3;

        /// <summary>
        /// The payload is 2 + 4 * 9 + 4 * (3 + 3) = 62 bytes: two marker bytes and 36 matrix bytes,
        /// then six float slots. Those slots hold the two ratios, one slot at offsets 46 to 49 that
        /// this class does not write, and the three gyro values.
        /// </summary>
        public const byte GPlusImuConversionMatrixMessagePayloadLength = 2 + sizeof(float) * FloatMatrixSize + sizeof(float)*(3 + FloatGyroCalSize);
        public const int BinarySize = HeaderLength + GPlusImuConversionMatrixMessagePayloadLength + CrcLength;

        #region -- Properties --
        public Matrix3 Matrix 
        {
            get { return _Matrix; }
            set
            {
                // FloatMatrix is refreshed only here, row by row (M11 at index 0, M33 at index 8),
                // with each element cast to float. Assign a whole new Matrix to change what gets
                // encoded.
                _Matrix = value;
                FloatMatrix[0] = (float)_Matrix.M11;
                FloatMatrix[1] = (float)_Matrix.M12;
                FloatMatrix[2] = (float)_Matrix.M13;
                FloatMatrix[3] = (float)_Matrix.M21;
                FloatMatrix[4] = (float)_Matrix.M22;
                FloatMatrix[5] = (float)_Matrix.M23;
                FloatMatrix[6] = (float)_Matrix.M31;
                FloatMatrix[7] = (float)_Matrix.M32;
                FloatMatrix[8] = (float)_Matrix.M33;
            }
        }

        public float SingleAntennaHeadingLowPassFilterRatio
        {
            get;
            set;
        }

        public float ImuAccelLowPassFilterRatio
        {
            get;
            set;
        }

        public Attitude GyroDrift
        {
            get { return _GyroCal; }
            set
            {
                _GyroCal = value;
                FloatGyroCal[0] = (float)_GyroCal.X;
                FloatGyroCal[1] = (float)_GyroCal.Y;
                FloatGyroCal[2] = (float)_GyroCal.Z;
            }
        }
        #endregion
        #region -- Public Methods --
        public GPlusImuConversionMatrixMessage()
            : this(MessageFunctionEnum.Value, AddressEnum.Navi, AddressEnum.GPlus)
        {
        }

        /// <summary>
        /// The initializers bypass the setters, so FloatMatrix and FloatGyroCal start as all zeros.
        /// Until Matrix is assigned, encoding writes a zero matrix, not the identity.
        /// </summary>
        private Matrix3 _Matrix = Matrix3.Identity;
        private Attitude _GyroCal = Attitude.Zero;
        private float[] FloatMatrix { get; } = new float[FloatMatrixSize];
        private float[] FloatGyroCal { get; } = new float[FloatGyroCalSize];

        public GPlusImuConversionMatrixMessage(MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress)
            : base(GPlusImuConversionMatrixMessage.BinarySize, MessageTypeEnum.GPlusImuConversionMatrix, messageFunction, dstAddress, srcAddress)
        {
            PayloadLength = GPlusImuConversionMatrixMessagePayloadLength;
        }

        public override void UpdateBinaryData()
        {
            base.UpdateBinaryData();
            BinaryData[PayloadStartIndex + 0] = 0xFF;
            BinaryData[PayloadStartIndex + 1] = 0xFF;

            for (int i = 0; i < FloatMatrixSize; i++)
            {
                // Matrix element i lands at payload offset 2 + 4i, so M33 (i = 8) fills offsets 34
                // to 37. BitConverter uses the platform byte order.
                Array.Copy(BitConverter.GetBytes(FloatMatrix[i]), 0, BinaryData, PayloadStartIndex + 2 + sizeof(float) * i, sizeof(float));
            }

            // 0x26 is 38, the first offset after the matrix. The heading ratio fills offsets 38 to
            // 41 and the acceleration ratio 42 to 45.
            Array.Copy(BitConverter.GetBytes(SingleAntennaHeadingLowPassFilterRatio), 0, BinaryData, PayloadStartIndex + 0x26 + sizeof(float) * 0, sizeof(float));
            Array.Copy(BitConverter.GetBytes(ImuAccelLowPassFilterRatio), 0, BinaryData, PayloadStartIndex + 0x26 + sizeof(float) * 1, sizeof(float));

            for (int i = 0; i < FloatGyroCalSize; i++)
            {
                // Gyro value i goes to offset 2 + 4 * (12 + i), which is 50, 54 and 58. The last
                // one ends at offset 61, the final payload byte.
                Array.Copy(BitConverter.GetBytes(FloatGyroCal[i]), 0, BinaryData, PayloadStartIndex + 2 + sizeof(float) * (0x0C + i), sizeof(float));
            }

            UpdateCrc24();
        }

        public override void UpdateFromBinaryData()
        {
            base.UpdateFromBinaryData();
        }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            if (msg.MessageType != MessageTypeEnum.GPlusImuConversionMatrix)
            {
                throw new System.ArgumentException();
            }

            if (msg.PayloadLength != GPlusImuConversionMatrixMessagePayloadLength)
            {
                throw new System.ArgumentException();
            }

            for (int i = 0; i < GPlusImuConversionMatrixMessage.BinarySize; i++)
            {
                BinaryData[i] = msg.BinaryData[i];
            }
            UpdateFromBinaryData();
        }
        #endregion
    }
}
