/*
 * Declares the request and response for FunctionCode 195. Both carry Version 2 and are not allowed
 * in macros, and only Direction separates the EcuToVT message from the VTToEcu reply.
 */
namespace Aid.IsoNetwork.VT
{
    public class GetTextFontDataMessage
        : VTMessageBase
    {
        public GetTextFontDataMessage()
            : base()
        {
            this.FunctionCode = 195;
            this.Direction = VTMessageDirection.EcuToVT;
            this.AllowedInMacro = false;
            this.Version = 2;
        }
    }

    public class GetTextFontDataResponse
        : VTMessageBase
    {
        public GetTextFontDataResponse()
            : base()
        {
            this.FunctionCode = 195;
            this.Direction = VTMessageDirection.VTToEcu;
            this.AllowedInMacro = false;
            this.Version = 2;
        }
    }
}
