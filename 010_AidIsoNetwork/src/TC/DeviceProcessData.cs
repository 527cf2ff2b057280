using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;

namespace Aid.IsoNetwork.TC
{
	[Flags]
	public enum ProcessDataProperties : int
	{
		MemberOfDefaultSet = 0x01,
		Settable = 0x02
	}

	[Flags]
	public enum ProcessDataAvailableTriggerMethods : int
	{
		TimeInterval = 0x01,
		DistanceInterval = 0x02,
		ThresholdLimits = 0x04,
		OnChange = 0x08,
		Total = 0x10
	}

	/// <summary>
	/// E.1 DETAILS OF ISO 11783-10 DATABASE OBJECTS IN THE DDIs SECTION
	/// E.1.1 Device Process Data (DPD) object
	/// The registration of Device Process Data as shown in the 1SO 11783-10 database is specifed in Table E.1.
	/// </summary>
	public class DeviceProcessData : TCObject
	{
		/// <summary>
		/// This refers to the device description element DDI; the two byte value refers to a byte
		/// swapped integer number ID, as described in the table for DDIs in I.4.3; the valid
		/// interval of DDIs is limited to 0000 to FCFF hexadecimal.
		/// </summary>
		public UInt16 ProcessDataDdi { get; set; }

		/// <summary>
		/// This byte variable is represented by flags:
		/// 
		/// NOTE Multiple properties can apply to a device value by combining the byte values;
		/// for example, the value 0x03 (= 0x01 + 0x02) denotes a device value which is
		/// both value element of the default set and which can be sent both to the
		/// receiver and the transmitter side.
		/// </summary>
		public ProcessDataProperties ProcessDataProperty { get; set; }

		/// <summary>
		/// This byte variable is represented by flags:
		/// 
		/// NOTE Multiple flags can be combined to provide multiple trigger methods available by combining the values;
		/// for example, a value of 0x06 (= 0x02 + 0x04) denotes that distance-based measurement
		/// for thresholds is available, so that an event-driven trigger based on value
		/// limit setting or a continuous reporting triggered by a configured distance interval
		/// can be selected.
		/// </summary>
		public ProcessDataAvailableTriggerMethods ProcessDataAvailableTriggerMethod { get; set; }

		public UInt16 DeviceValuePresentationObjectID { get; set; }

		/// <summary>
		/// 0xFFFF means no presentation object is referenced. Designator stays null until set, and
		/// serialising with a null Designator throws.
		/// </summary>
		public DeviceProcessData(int key)
			: base(key, "DPD")
		{
			//default value;
			DeviceValuePresentationObjectID = 0xFFFF;
		}

		/// <summary>
		/// Each attribute is optional. An absent or badly formatted one leaves the field at its
		/// default, so ObjectID and DDI stay 0 and the presentation object stays 0xFFFF. Only
		/// FormatException is caught, so an out-of-range number such as "70000" throws
		/// OverflowException out of the constructor.
		/// </summary>
		public DeviceProcessData(int key, XElement elem)
			: base(key, "DPD")
		{
			//default value;
			DeviceValuePresentationObjectID = 0xFFFF;
			Designator = string.Empty;

			var idAttr = elem.Attribute("A");
			var ddiAttr = elem.Attribute("B");
			var propAttr = elem.Attribute("C");
			var triggerAttr = elem.Attribute("D");
			var desigAttr = elem.Attribute("E");
			var presObjAttr = elem.Attribute("F");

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
					// The DDI attribute is read as hexadecimal, for example "0043" gives 0x43 =
					// 67. All other numeric attributes here are decimal.
					ProcessDataDdi = Convert.ToUInt16(ddiAttr.Value, 16);
				}
				catch (FormatException)
				{
				}
			}

			if (propAttr != null)
			{
				try
				{
					// The attribute is parsed as one byte, so values above 255 overflow. Unknown
					// bits are kept in the flags value.
					ProcessDataProperty = (ProcessDataProperties)Convert.ToByte(propAttr.Value, 10);
				}
				catch (FormatException)
				{
				}
			}

			if (triggerAttr != null)
			{
				try
				{
					ProcessDataAvailableTriggerMethod = (ProcessDataAvailableTriggerMethods)Convert.ToByte(triggerAttr.Value, 10);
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
		/// Writes the common header from the base, then DDI, properties, trigger methods,
		/// designator length, designator and presentation object ID, in that order. BitConverter
		/// uses the host byte order, which is little-endian on usual hosts.
		/// </summary>
		public override void AppendBinaryData(List<byte> binaryData, ref int objectId)
		{
			base.AppendBinaryData(binaryData, ref objectId);

			binaryData.AddRange(BitConverter.GetBytes(ProcessDataDdi));
			binaryData.Add((byte)ProcessDataProperty);
			binaryData.Add((byte)ProcessDataAvailableTriggerMethod);
			// The length comes from the same UTF-8 byte count as the bytes written next, so the
			// two always agree. A designator of more than 255 bytes wraps in the byte cast.
			binaryData.Add(NumberOfDesignatorBytes);
			binaryData.AddRange(Encoding.UTF8.GetBytes(Designator));
			binaryData.AddRange(BitConverter.GetBytes(DeviceValuePresentationObjectID));
		}
	}
}
