/*
 * Declares the FunctionCode 211 request, a Message rather than a Command, together with its
 * matching response. Both are Version 5, both are excluded from macros, and they differ only in
 * Direction.
 */
namespace Aid.IsoNetwork.VT
{
    public class ExtendedGetVersionsMessage
        : VTMessageBase
    {
        public ExtendedGetVersionsMessage()
            : base()
        {
            this.FunctionCode = 211;
            this.Direction = VTMessageDirection.EcuToVT;
            this.AllowedInMacro = false;
            this.Version = 5;
        }
    }

    public class ExtendedGetVersionsResponse
        : VTMessageBase
    {
        public ExtendedGetVersionsResponse()
            : base()
        {
            this.FunctionCode = 211;
            this.Direction = VTMessageDirection.VTToEcu;
            this.AllowedInMacro = false;
            this.Version = 5;
        }
    }
}
