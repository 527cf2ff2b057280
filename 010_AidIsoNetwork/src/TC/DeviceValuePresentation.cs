using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Aid.IsoNetwork.TC
{
	/// <summary>
	/// E.1.3 Device Value Presentation (DVP) object
	/// The registration of Device Value Presentation as shown in the 1SO 11783-10 database is specifed in Table E.3.
	/// 
	/// NOTE Device Value Presentation is obsolete. The same results for a value presentation can be achieved by using a
	/// Measurement Data or Setpoint Message, together with one of the TC’s ProcessDataDDIs taken from the ISO 11783 Data
	/// Dictionary.See ANNEX I for more Information
	/// </summary>
	public class DeviceValuePresentation : TCObject
	{
		/// <summary>
		/// This four byte element refers to the offset value for the device value presentation.
		/// </summary>
		private int Offset { get; set; }
		/// <summary>
		/// This four byte element represents a float value that is used as a scale factor for the
		/// device value.
		/// </summary>
		private float Scale { get; set; }
		/// <summary>
		/// This byte value refers to the number of decimals that are relevant for value presenta-
		/// tion purposes; this variable is available for precision calculations, but shall also be
		/// considered by any localized display purposes.
		/// </summary>
		private byte NumOfDecimals { get; set; }

		public DeviceValuePresentation(int key)
			: base(key, "DVP")
		{
		}

		/// <summary>
		/// There is no presentation reference here, so nothing defaults to 0xFFFF. Missing numeric
		/// attributes leave 0.
		/// </summary>
		public DeviceValuePresentation(int key, XElement elem)
			: base(key, "DVP")
		{
			Designator = string.Empty;

			var idAttr = elem.Attribute("A");
			var offsetAttr = elem.Attribute("B");
			var scaleAttr = elem.Attribute("C");
			var numDecimalsAttr = elem.Attribute("D");
			var desigAttr = elem.Attribute("E");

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

			if (offsetAttr != null)
			{
				try
				{
					Offset = Convert.ToInt32(offsetAttr.Value, 10);
				}
				catch (FormatException)
				{
				}
			}

			if (scaleAttr != null)
			{
				try
				{
					// ISO-XML writes the scale with a '.' decimal point whatever the host culture.
					Scale = Convert.ToSingle(scaleAttr.Value, System.Globalization.CultureInfo.InvariantCulture);
				}
				catch (FormatException)
				{
				}
			}

			if (numDecimalsAttr != null)
			{
				try
				{
					NumOfDecimals = Convert.ToByte(numDecimalsAttr.Value, 10);
				}
				catch (FormatException)
				{
				}
			}

			if (desigAttr != null)
			{
				Designator = desigAttr.Value;
			}
		}

		/// <summary>
		/// Writes offset (4 bytes), scale (4-byte float), decimals, then designator length and
		/// designator. Unlike DPD and DPT, no presentation object ID follows.
		/// </summary>
		public override void AppendBinaryData(List<byte> binaryData, ref int objectId)
		{
			base.AppendBinaryData(binaryData, ref objectId);

			binaryData.AddRange(BitConverter.GetBytes(Offset));
			binaryData.AddRange(BitConverter.GetBytes(Scale));
			binaryData.Add(NumOfDecimals);
			binaryData.Add(NumberOfDesignatorBytes);
			binaryData.AddRange(Encoding.UTF8.GetBytes(Designator));
		}
	}
}
