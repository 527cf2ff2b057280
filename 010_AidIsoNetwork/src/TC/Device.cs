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
            XAttribute deviceIdAttr = elem.Attribute("A");
            XAttribute desigAttr = elem.Attribute("B");
            XAttribute softwareVersionAttr = elem.Attribute("C");
            XAttribute wsMasterNameAttr = elem.Attribute("D");
            XAttribute serialNumberAttr = elem.Attribute("E");
            XAttribute structureLabelAttr = elem.Attribute("F");
            XAttribute localizationLabelAttr = elem.Attribute("G");
            if (deviceIdAttr != null)
                this.DeviceID = deviceIdAttr.Value;
            if (desigAttr != null)
                this.Designator = desigAttr.Value;
            if (softwareVersionAttr != null)
                this.DeviceSoftwareVersion = softwareVersionAttr.Value;
            if (wsMasterNameAttr != null)
            {
                try
                {
                    // Hex text that is not valid leaves the name at 0, but a value that overflows
                    // a ulong throws OverflowException, which this does not catch.
                    this.WSMasterName = Convert.ToUInt64(wsMasterNameAttr.Value, 16);
                }
                catch (FormatException ex)
                {
                }
            }
            if (serialNumberAttr != null)
                this.DeviceSerialNumber = serialNumberAttr.Value;
            if (structureLabelAttr != null)
                this.DeviceStrucureLabel = structureLabelAttr.Value;
            // When attribute G is missing, the constructor returns early and the localization
            // label stays null.
            if (localizationLabelAttr == null)
                return;
            this.DeviceLocalizationLabel = localizationLabelAttr.Value;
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

            byte[] structureLabelBytes = new byte[7];
            // The structure label is hex text in ISO-XML and always takes exactly 7 bytes; a
            // longer one is cut off and a shorter one is padded with 0xFF.
            byte[] parsedStructureLabel = !string.IsNullOrEmpty(this.DeviceStrucureLabel) ? Convert.FromHexString(this.DeviceStrucureLabel) : new byte[7] { (byte)255, (byte)255, (byte)255, (byte)255, (byte)255, (byte)255, (byte)255 };
            for (int index = 0; index < structureLabelBytes.Length; ++index)
                structureLabelBytes[index] = index >= parsedStructureLabel.Length ? (byte)255 : parsedStructureLabel[index];
            binaryData.AddRange(structureLabelBytes);
            byte[] localizationLabelBytes = new byte[6];
            // The localization label is hex text too and always takes exactly 6 bytes, padded
            // with 0x00 where the structure label uses 0xFF.
            byte[] parsedLocalizationLabel = !string.IsNullOrEmpty(this.DeviceLocalizationLabel) ? Convert.FromHexString(this.DeviceLocalizationLabel) : new byte[6];
            for (int index = 0; index < localizationLabelBytes.Length; ++index)
                localizationLabelBytes[index] = index >= parsedLocalizationLabel.Length ? (byte)0 : parsedLocalizationLabel[index];
            binaryData.AddRange(localizationLabelBytes);
            // The Device record always ends with one extra 0xFF byte after the labels.
            binaryData.Add((byte)255);
        }
  }
}
