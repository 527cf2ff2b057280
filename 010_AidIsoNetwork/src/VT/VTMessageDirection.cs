using System;

namespace Aid.IsoNetwork.VT
{
    /// <summary>
    /// Identifies a message as either ECU to Virtual Terminal, or Virtual Terminal to ECU.
    /// </summary>
    [Flags]
    public enum VTMessageDirection : int
    {
        /// <summary>
        /// VTToEcu is zero, so HasFlag(VTToEcu) is always true. EcuToGlobal (0x03) equals
        /// EcuToVT|VTToGlobal.
        /// </summary>
        VTToEcu = 0x00,
        EcuToVT = 0x01,
        VTToGlobal = 0x02,
        EcuToGlobal = 0x03
    }
}
