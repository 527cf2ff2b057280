/*
 * Reads one DET element from ISO-XML into a DeviceElement. Attributes A to F give the device ID,
 * object ID, element type, designator, element number and parent object ID, and each direct DOR
 * child adds one referenced object ID. The numeric attributes are read as decimal, and a value
 * that is not a number leaves its property at the default. TCObjectPool creates these objects
 * while it walks the document and later uses ParentObjectID and DOR to link objects for display.
 * It calls AppendBinaryData in tree order, and that method writes the fields after whatever the
 * base class appends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Aid.IsoNetwork.TC
{
  /// <summary>
  /// DeviceElement DET Object．
  /// </summary>
  public class DeviceElement : TCObject
  {
    /// <summary>
    /// この DeviceElement の種別．
    /// </summary>
    public DeviceElementTypes DeviceElementType { get; set; }

    /// <summary>
    /// この DeviceElement の番号．
    /// </summary>
    public ushort DeviceElementNumber { get; set; }

    /// <summary>
    /// この DeviceElement の親オブジェクトの ObjectID．
    /// UI で表示するときに親を表示するために使用する．
    /// </summary>
    public ushort ParentObjectID { get; set; }

    /// <summary>
    /// この DeviceElement が参照するオブジェクトの ObjectID のリスト．
    /// </summary>
    public List<ushort> DOR { get; } = new List<ushort>();

    public DeviceElement(int key)
        : base(key, "DET")
    {
    }

    public DeviceElement(int key, XElement elem)
        : base(key, "DET")
    {
      // The designator starts empty, so an element without a D attribute still gives
      // AppendBinaryData a string to encode, which becomes zero bytes.
      this.Designator = string.Empty;
      XAttribute deviceIdAttr = elem.Attribute("A");
      XAttribute idAttr = elem.Attribute("B");
      XAttribute typeAttr = elem.Attribute("C");
      XAttribute desigAttr = elem.Attribute("D");
      XAttribute numberAttr = elem.Attribute("E");
      XAttribute parentAttr = elem.Attribute("F");
      if (deviceIdAttr != null)
        this.DeviceID = deviceIdAttr.Value;
      if (idAttr != null)
      {
        try
        {
          // The object ID is parsed as base 10, so "12" gives 12. Text that is not a number leaves
          // ObjectID at its default.
          this.ObjectID = Convert.ToUInt16(idAttr.Value, 10);
        }
        catch (FormatException ex)
        {
        }
      }
      if (typeAttr != null)
      {
        try
        {
          // The parsed number is cast to DeviceElementTypes as it stands, and AppendBinaryData
          // writes it back as a single byte.
          this.DeviceElementType = (DeviceElementTypes)Convert.ToUInt16(typeAttr.Value, 10);
        }
        catch (FormatException ex)
        {
        }
      }
      if (desigAttr != null)
        this.Designator = desigAttr.Value;
      if (numberAttr != null)
      {
        try
        {
          this.DeviceElementNumber = Convert.ToUInt16(numberAttr.Value, 10);
        }
        catch (FormatException ex)
        {
        }
      }
      if (parentAttr != null)
      {
        try
        {
          this.ParentObjectID = Convert.ToUInt16(parentAttr.Value, 10);
        }
        catch (FormatException ex)
        {
        }
      }
      if (elem.Descendants() == null)
        return;
      // Only direct children are read, so DOR elements of a child DET stay with that child.
      foreach (XElement xelement in elem.Elements())
      {
        // Other child elements, such as nested DET or DPD objects, are skipped here, because
        // TCObjectPool decodes them as separate objects.
        if (xelement.Name == "DOR")
        {
          XAttribute refIdAttr = xelement.Attribute("A");
          if (refIdAttr != null)
          {
            try
            {
              // Each reference is parsed as decimal. An entry that fails to parse is dropped, and
              // the others keep their document order.
              this.DOR.Add(Convert.ToUInt16(refIdAttr.Value, 10));
            }
            catch (FormatException ex)
            {
            }
          }
        }
      }
    }

    /// <summary>
    /// After the base bytes this appends the type (1 byte), the designator length (1 byte), the
    /// UTF-8 designator, and then the element number, parent ID and DOR count (2 bytes each in
    /// BitConverter byte order). Each DOR ID follows as 2 bytes, so three references add 2 + 6 = 8
    /// bytes at the end.
    /// </summary>
    public override void AppendBinaryData(List<byte> binaryData, ref int objectId)
    {
      base.AppendBinaryData(binaryData, ref objectId);
      binaryData.Add((byte)this.DeviceElementType);
      binaryData.Add(this.NumberOfDesignatorBytes);
      binaryData.AddRange(Encoding.UTF8.GetBytes(this.Designator));
      binaryData.AddRange(BitConverter.GetBytes(this.DeviceElementNumber));
      binaryData.AddRange(BitConverter.GetBytes(this.ParentObjectID));
      binaryData.AddRange(BitConverter.GetBytes((ushort)this.DOR.Count));
      foreach (ushort dor in this.DOR)
        binaryData.AddRange(BitConverter.GetBytes(dor));
    }
  }
}
