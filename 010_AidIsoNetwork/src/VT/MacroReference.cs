/*
 * Pairs an event byte with a macro byte and stores them as two consecutive bytes, EventID first.
 * AppendBinaryData and DeserializeFrom use the same order, so a reference survives a round trip
 * unchanged.
 */
using System;
using System.Collections.Generic;

namespace Aid.IsoNetwork.VT
{
    public class MacroReference
    {
        public static int BinarySize = 2;

        public MacroReference(byte eventID, byte macroID)
        {
            this.EventID = eventID;
            this.MacroID = macroID;
        }

        public byte EventID
        {
            get;
            set;
        }

        public byte MacroID
        {
            get;
            set;
        }

        public void AppendBinaryData(List<byte> binaryData)
        {
            // Each value is written with a width of 1, which together gives the two bytes of
            // BinarySize.
            VTObjectPool.AppendBinaryData(binaryData, this.EventID, 1);
            VTObjectPool.AppendBinaryData(binaryData, this.MacroID, 1);
        }

        /// <summary>
        /// Returns null when fewer than two bytes remain from startIndex; an index outside the
        /// array throws instead.
        /// </summary>
        public static MacroReference DeserializeFrom(byte[] binaryData, int startIndex, List<ValidationResult> validationResultList)
        {
            if (binaryData == null)
            {
                throw new ArgumentException();
            }
            else if (startIndex < 0 || binaryData.Length <= startIndex)
            {
                throw new ArgumentOutOfRangeException();
            }
            else if (MacroReference.BinarySize <= binaryData.Length - startIndex)
            {
                // ok enough binary data left for deserialization

                byte eventID = binaryData[startIndex];
                // With bytes 5 and 9 at startIndex, EventID becomes 5 and MacroID becomes 9.
                byte macroID = binaryData[startIndex + 1];

                return new MacroReference(eventID, macroID);
            }
            else
            {
                // not enough binary data at startIndex for deserialization
                return null;
            }
        }
    }
}
