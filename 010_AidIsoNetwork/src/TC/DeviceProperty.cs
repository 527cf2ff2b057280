using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;

namespace Aid.IsoNetwork.TC
{
	/// <summary>
	/// E.1.2 Device Property (DPT) object
	/// 
	/// The registration of Device Property as shown in the 1SO 11783-10 database is specifed in Table E.2.
	/// </summary>
	public class DeviceProperty : TCObject
	{
		/// <summary>
		/// This refers to the device description element DDI.
		/// The two byte value refers to a byte swapped integer number ID, as described
		/// in the table for DDIs, see I.4.3.
		/// The valid interval of the Device Value Property (DPT) DDIs is limited to 0000F800 to 0000FFFF
		/// hexadecimal, see FCFF hexadecimal, see 6.1.2.6.5.
		/// </summary>
		public UInt16 PropertyDdi { get; set; }
		/// <summary>
		/// This four byte integer value represents the device value property
		/// </summary>
		public int PropertyValue { get; set; }
		/// <summary>
		/// This two byte element represents the ObjectID value of the optional Device Value
		/// Presentation object (DVP) that shall be used to display the device element.
		/// </summary>
		public UInt16 DeviceValuePresentationObjectID { get; set; }

		public DeviceProperty(int key)
			: base(key, "DPT")
		{
			//default value;
			DeviceValuePresentationObjectID = 0xFFFF;
			Designator = string.Empty;
		}

		/// <summary>
		/// Attribute letters differ from DPD: here C is the value, D the designator and E the
		/// presentation object. Absent or unparsable attributes keep their defaults.
		/// </summary>
		public DeviceProperty(int key, XElement elem)
			: base(key, "DPT")
		{
			//default value;
			DeviceValuePresentationObjectID = 0xFFFF;
			Designator = string.Empty;

			var idAttr = elem.Attribute("A");
			var ddiAttr = elem.Attribute("B");
			var valAttr = elem.Attribute("C");
			var desigAttr = elem.Attribute("D");
			var presObjAttr = elem.Attribute("E");

			if (idAttr != null)
			{
				try
				{
					ObjectID = Convert.ToUInt16(idAttr.Value, 10);
				}
				catch (FormatException)
				{
				}
			}

			if (ddiAttr != null)
			{
				try
				{
					PropertyDdi = Convert.ToUInt16(ddiAttr.Value, 16);
				}
				catch (FormatException)
				{
				}
			}

			if (valAttr != null)
			{
				try
				{
					// The value is parsed as a signed decimal, so "-5" is accepted. Anything
					// outside the int range throws OverflowException, which is not caught.
					PropertyValue = Convert.ToInt32(valAttr.Value, 10);
				}
				catch (FormatException)
				{
				}
			}

			if (desigAttr != null)
			{
				Designator = desigAttr.Value;
			}

			if (presObjAttr != null)
			{
				try
				{
					DeviceValuePresentationObjectID = Convert.ToUInt16(presObjAttr.Value, 10);
				}
				catch (FormatException)
				{
				}
			}
		}

		/// <summary>
		/// Same layout as DeviceProcessData, except that a four-byte signed value replaces the two
		/// flag bytes. For example, DDI 0x0043 with value 1 adds 43 00 01 00 00 00 after the header
		/// on a little-endian host.
		/// </summary>
		public override void AppendBinaryData(List<byte> binaryData, ref int objectId)
		{
			base.AppendBinaryData(binaryData, ref objectId);

			binaryData.AddRange(BitConverter.GetBytes(PropertyDdi));
			binaryData.AddRange(BitConverter.GetBytes(PropertyValue));
			binaryData.Add(NumberOfDesignatorBytes);
			binaryData.AddRange(Encoding.UTF8.GetBytes(Designator));
			binaryData.AddRange(BitConverter.GetBytes(DeviceValuePresentationObjectID));
		}
	}
}
