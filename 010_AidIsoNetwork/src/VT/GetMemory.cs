/*
 * Declares the request and response for FunctionCode 192. Both are Version 2 and excluded from
 * macros, and only Direction differs, EcuToVT for the message and VTToEcu for the response.
 */
namespace Aid.IsoNetwork.VT
{
    public class GetMemoryMessage
        : VTMessageBase
    {
        public GetMemoryMessage()
            : base()
        {
            this.FunctionCode = 192;
            this.Direction = VTMessageDirection.EcuToVT;
            this.AllowedInMacro = false;
            this.Version = 2;
        }
    }

    public class GetMemoryResponse
        : VTMessageBase
    {
        public GetMemoryResponse()
            : base()
        {
            this.FunctionCode = 192;
            this.Direction = VTMessageDirection.VTToEcu;
            this.AllowedInMacro = false;
            this.Version = 2;
        }
    }
}
