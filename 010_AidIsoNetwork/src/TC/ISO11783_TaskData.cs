/*
 * Represents the single root task-data element of a task controller pool, built from a key or an
 * XML element with the same fixed designator and object ID either way. Unlike the other pool
 * objects, it adds nothing to the binary pool.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Aid.IsoNetwork.TC
{
    /// <summary>
    /// Each task controller object pool includes a mandatory ISO11783_TaskData element (and only one).
    /// </summary>
    public class ISO11783_TaskData : TCObject
    {
        public ISO11783_TaskData(int key)
            : base(key, "ISO11783_TaskData")
        {
            Designator = "ISO11783_TaskData";
            ObjectID = -1;
        }

        public ISO11783_TaskData(int key, XElement elem)
            : base(key, "ISO11783_TaskData")
        {
            Designator = "ISO11783_TaskData";
            ObjectID = -1;

            var verMaj = elem.Attribute("VersionMajor");
            var verMin = elem.Attribute("VersionMinor");
            var manuf = elem.Attribute("ManagementSoftwareManufacturer");
            var softVer = elem.Attribute("ManagementSoftwareVersion");
            var transOrigin = elem.Attribute("DataTransferOrigin");
        }

        /// <summary>
        /// Writes no bytes and leaves objectId unchanged, so this root takes no object ID, and the
        /// ObjectID of -1 never reaches the UInt16 cast in the base method.
        /// </summary>
        public override void AppendBinaryData(List<byte> binaryData, ref int object_id)
        {
            //this object is not serialised.
        }
    }
}
