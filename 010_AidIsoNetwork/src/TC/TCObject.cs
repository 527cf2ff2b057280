using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace Aid.IsoNetwork.TC
{
    /// <summary>
    /// Common base for pool objects. Children and ChildrenForDisplay are separate lists, so the two
    /// trees can differ.
    /// </summary>
    public abstract class TCObject
    {
        [Browsable(false)]
        public List<TCObject> Children
        {
            get { return _Children; }
        }

        [Browsable(false)]
        public List<TCObject> ChildrenForDisplay
        {
            get { return _ChildrenForDisplay; }
        }

        [Browsable(false)]
		public TCObject Parent { get; set; }

        [Browsable(false)]
		public TCObject ParentForDisplay { get; set; }

        [Browsable(false)]
		public int Key { get; private set; }

		/// <summary>
		/// This refers to a three character unique identifying
		/// name of the object type.
		/// </summary>
		public virtual String TableID { get; private set; }
		/// <summary>
		/// This refers to the Device Element list; the
		/// two character object ID is a unique reference to objects
		/// within a pool.
		/// </summary>
		public String DeviceID { get; set; }

		/// <summary>
		/// This defines the unique ObjectId of this object
		/// </summary>
		public int ObjectID { get; set; }

		/// <summary>
		/// This defines the size of the Designator field in bytes
		/// </summary>
		public byte NumberOfDesignatorBytes
		{
			get
			{
				// A null Designator throws ArgumentNullException here. Counts above 255 wrap, for
				// example 300 bytes gives 44.
				return (byte)Encoding.UTF8.GetByteCount(Designator);
			}
		}

		/// <summary>
		/// The number of bytes specified in the "Number of bytes in designator" field points out how many
		/// Byte-characters are included in the Designator field.
		/// </summary>
		public String Designator { get; set; }

		private List<TCObject> _Children = new List<TCObject>();

		private List<TCObject> _ChildrenForDisplay = new List<TCObject>();

		public TCObject(int key, String tableID)
		{
			Key = key;
			TableID = tableID;
		}

		/// <summary>
		/// Appends to the binary data list all the fields required for the specific object.
		/// The 4 main fields: 
		/// - TableID
		/// - Object ID
		/// - Number of bytes in the designator
		/// - Designator
		/// are serialised in each object. 
		/// </summary>
		/// <param name="binaryData"></param>
		/// <param name="objectId"></param>
		public virtual void AppendBinaryData(List<byte> binaryData, ref int objectId)
		{
			// Every object starts with its table ID as UTF-8 bytes; for a three-letter ID such as
			// "DPD" that is 3 bytes. The ID is followed by the two-byte object ID.
			binaryData.AddRange(Encoding.UTF8.GetBytes(TableID));
			// Truncated to 16 bits: -1 becomes 0xFFFF and 65536 becomes 0.
			binaryData.AddRange(BitConverter.GetBytes((UInt16)ObjectID));
			// Counts serialised objects for the caller. Overrides must call the base to keep the
			// count.
			objectId++;
		}
	}
}
