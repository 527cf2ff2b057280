/*
 * Sends the GPlus unit how its IMU and GNSS antenna are mounted. The payload holds two face codes
 * as bytes, then nine doubles: mounting attitude, antenna position from the reference point and
 * antenna attitude offset, each as X, Y, Z. UpdateBinaryData lays these into the 74-byte payload
 * and appends the CRC. Decoding reads only the base fields, so these properties are not restored
 * from received data.
 */
using Aid.AgriBusNavi;
using Aid.Geometry;

namespace Aid.AgriBusCore
{
	public class GPlusMountingInfoMessage : AgriBusMessage
	{
		/// <summary>
		/// The payload is 9 * 8 + 2 * 1 = 74 bytes.
		/// </summary>
		public const byte GPlusMountingInfoMessagePayloadLength = sizeof(double) * 9 + sizeof(byte) * 2;
		public const int BinarySize = HeaderLength + GPlusMountingInfoMessagePayloadLength + CrcLength;

		#region -- Properties --
        public ImuMountingFaceEnum MountingFace { get; set; }
		public ImuDeviceFaceEnum DeviceFace { get; set; }
		#endregion
		#region -- Public Methods --
		public GPlusMountingInfoMessage()
			: this(MessageFunctionEnum.Value, AddressEnum.Navi, AddressEnum.GPlus)
		{
		}

		public Attitude MountingAttitude { get; set; } = Attitude.Zero;
		public Vector3 GnssAntennaPosFromRefPoint { get; set; } = Vector3.Zero;
		public Attitude GnssAntennaAttitudeOffset { get; set; } = Attitude.Zero;

		public GPlusMountingInfoMessage(MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress)
			: base(GPlusMountingInfoMessage.BinarySize, MessageTypeEnum.GPlusMountingInfo, messageFunction, dstAddress, srcAddress)
		{
			PayloadLength = GPlusMountingInfoMessagePayloadLength;
		}

		public override void UpdateBinaryData()
		{
			base.UpdateBinaryData();

			// Only the low byte of each enum value is sent.
			BinaryData[PayloadStartIndex + 0] = (byte)(MountingFace);
			BinaryData[PayloadStartIndex + 1] = (byte)(DeviceFace);

			// Each double takes 8 bytes, starting at payload offset 2. Attitude sits at 2, 10 and
			// 18, antenna position at 26, 34 and 42, and attitude offset at 50, 58 and 66, so the
			// last value ends at offset 73. BitConverter uses the platform byte order.
			System.Array.Copy(System.BitConverter.GetBytes(MountingAttitude.X), 0, BinaryData, PayloadStartIndex + 2, 8);
			System.Array.Copy(System.BitConverter.GetBytes(MountingAttitude.Y), 0, BinaryData, PayloadStartIndex + 10, 8);
			System.Array.Copy(System.BitConverter.GetBytes(MountingAttitude.Z), 0, BinaryData, PayloadStartIndex + 18, 8);

			System.Array.Copy(System.BitConverter.GetBytes(GnssAntennaPosFromRefPoint.X), 0, BinaryData, PayloadStartIndex + 26, 8);
			System.Array.Copy(System.BitConverter.GetBytes(GnssAntennaPosFromRefPoint.Y), 0, BinaryData, PayloadStartIndex + 34, 8);
			System.Array.Copy(System.BitConverter.GetBytes(GnssAntennaPosFromRefPoint.Z), 0, BinaryData, PayloadStartIndex + 42, 8);

			System.Array.Copy(System.BitConverter.GetBytes(GnssAntennaAttitudeOffset.X), 0, BinaryData, PayloadStartIndex + 50, 8);
			System.Array.Copy(System.BitConverter.GetBytes(GnssAntennaAttitudeOffset.Y), 0, BinaryData, PayloadStartIndex + 58, 8);
			System.Array.Copy(System.BitConverter.GetBytes(GnssAntennaAttitudeOffset.Z), 0, BinaryData, PayloadStartIndex + 66, 8);

			UpdateCrc24();
		}

		public override void UpdateFromBinaryData()
		{
			base.UpdateFromBinaryData();
		}

		public override void OverWriteWith(AgriBusMessage msg)
		{
			if (msg.MessageType != MessageTypeEnum.GPlusMountingInfo)
			{
				throw new System.ArgumentException();
			}

			if (msg.PayloadLength != GPlusMountingInfoMessagePayloadLength)
			{
				throw new System.ArgumentException();
			}

			for (int i = 0; i < GPlusMountingInfoMessage.BinarySize; i++)
			{
				BinaryData[i] = msg.BinaryData[i];
			}
			UpdateFromBinaryData();
		}
		#endregion
	}
}
