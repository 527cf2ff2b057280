using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;

namespace Aid.IsoNetwork.TC
{

    /// <summary>
    /// Class Device. DVC ID 0x0000 の記述オブジェクト
    /// </summary>
    public class Device : TCObject
    {
        /// <summary>
        /// この DVC ソフトウェアのバージョン値をエンコードした Byte 配列の要素数．
        /// </summary>
        public byte NumberOfSoftwareVersionBytes
        {
            get
            {
                // A null or empty version gives zero bytes; text over 255 bytes would wrap in this
                // count.
                if (string.IsNullOrEmpty(this.DeviceSoftwareVersion))
                    return (byte)0;

                return (byte)Encoding.UTF8.GetByteCount(this.DeviceSoftwareVersion);
            }
        }

        /// <summary>
        /// この DVC ソフトウェアのバージョン．
        /// </summary>
        public string DeviceSoftwareVersion { get; set; }

        /// <summary>
        /// この DVC の WS マスタ名．
        /// </summary>
        public ulong WSMasterName { get; set; }

        /// <summary>
        /// この DVC のシリアルナンバーの byte 配列要素数．
        /// </summary>
        public byte NumberOfDeviceSerialNumberBytes
        {
            get
            {
                if (string.IsNullOrEmpty(this.DeviceSerialNumber))
                    return (byte)0;

                return (byte)Encoding.UTF8.GetByteCount(this.DeviceSerialNumber);
            }
        }

        /// <summary>
        /// この DVC のシリアルナンバー．
        /// </summary>
        public string DeviceSerialNumber { get; set; }

        /// <summary>
        /// この DVC の構造を示すラベル．
        /// </summary>
        public string DeviceStrucureLabel { get; set; }

        /// <summary>
        /// この DVC のローカライゼーションラベル．
        /// </summary>
        public string DeviceLocalizationLabel { get; set; }

        /// <summary>
        /// Class Device のコンストラクタ．
        /// </summary>
        /// <param name="key">記述オブジェクトの一時 ID．</param>
        public Device(int key)
          : base(key, "DVC")
        {
            // The Device keeps ObjectID 0 in both constructors.
            this.Designator = "Implement";
            this.ObjectID = (ushort)0;
        }

        /// <summary>
        /// Class Device のコンストラクタ．
        /// XElement を解析して各フィールドの値を設定する．
        /// </summary>
        /// <param name="key">記述オブジェクトの一時 ID．</param>
        /// <param name="elem">記述オブジェクトの情報を持つ XElement．</param>
        public Device(int key, XElement elem)
          : base(key, "DVC")
        {
            this.Designator = "Implement";
            this.ObjectID = (ushort)0;
            XAttribute xattribute1 = elem.Attribute("A");
            XAttribute xattribute2 = elem.Attribute("B");
            XAttribute xattribute3 = elem.Attribute("C");
            XAttribute xattribute4 = elem.Attribute("D");
            XAttribute xattribute5 = elem.Attribute("E");
            XAttribute xattribute6 = elem.Attribute("F");
            XAttribute xattribute7 = elem.Attribute("G");
            if (xattribute1 != null)
                this.DeviceID = xattribute1.Value;
            if (xattribute2 != null)
                this.Designator = xattribute2.Value;
            if (xattribute3 != null)
                this.DeviceSoftwareVersion = xattribute3.Value;
            if (xattribute4 != null)
            {
                try
                {
                    // Hex text that is not valid leaves the name at 0, but a value that overflows
                    // a ulong throws OverflowException, which this does not catch.
                    this.WSMasterName = Convert.ToUInt64(xattribute4.Value, 16);
                }
                catch (FormatException ex)
                {
                }
            }
            if (xattribute5 != null)
                this.DeviceSerialNumber = xattribute5.Value;
            if (xattribute6 != null)
                this.DeviceStrucureLabel = xattribute6.Value;
            // When attribute G is missing, the constructor returns early and the localization
            // label stays null.
            if (xattribute7 == null)
                return;
            this.DeviceLocalizationLabel = xattribute7.Value;
        }

        public override void AppendBinaryData(List<byte> binaryData, ref int objectId)
        {
            base.AppendBinaryData(binaryData, ref objectId);
            binaryData.Add(this.NumberOfDesignatorBytes);
            binaryData.AddRange(Encoding.UTF8.GetBytes(this.Designator));
            binaryData.Add(this.NumberOfSoftwareVersionBytes);
            // Null strings are written as no bytes, which matches the zero counts above.
            binaryData.AddRange(Encoding.UTF8.GetBytes(this.DeviceSoftwareVersion ?? string.Empty));
            // BitConverter uses the byte order of the host, so this output is little-endian only
            // on little-endian machines.
            binaryData.AddRange(BitConverter.GetBytes(this.WSMasterName));
            binaryData.Add(this.NumberOfDeviceSerialNumberBytes);
            binaryData.AddRange(Encoding.UTF8.GetBytes(this.DeviceSerialNumber ?? string.Empty));

            byte[] bytes1 = new byte[7];
            // The structure label is hex text in ISO-XML and always takes exactly 7 bytes; a
            // longer one is cut off and a shorter one is padded with 0xFF.
            byte[] numArray = !string.IsNullOrEmpty(this.DeviceStrucureLabel) ? Convert.FromHexString(this.DeviceStrucureLabel) : new byte[7] { (byte)255, (byte)255, (byte)255, (byte)255, (byte)255, (byte)255, (byte)255 };
            for (int index = 0; index < bytes1.Length; ++index)
                bytes1[index] = index >= numArray.Length ? (byte)255 : numArray[index];
            binaryData.AddRange(bytes1);
            byte[] bytes2 = new byte[6];
            // The localization label is hex text too and always takes exactly 6 bytes, padded
            // with 0x00 where the structure label uses 0xFF.
            byte[] numArray1 = !string.IsNullOrEmpty(this.DeviceLocalizationLabel) ? Convert.FromHexString(this.DeviceLocalizationLabel) : new byte[6];
            for (int index = 0; index < bytes2.Length; ++index)
                bytes2[index] = index >= numArray1.Length ? (byte)0 : numArray1[index];
            binaryData.AddRange(bytes2);
            // The Device record always ends with one extra 0xFF byte after the labels.
            binaryData.Add((byte)255);
        }
  }
}
