/*
 * Declares the request and response for FunctionCode 193, both Version 4 and excluded from macros.
 * The response type is spelled GetSupportedWideCharsResponse with a capital C, unlike the message
 * type, so searches must match both spellings.
 */
namespace Aid.IsoNetwork.VT
{
    public class GetSupportedWidecharsMessage
        : VTMessageBase
    {
        public GetSupportedWidecharsMessage()
            : base()
        {
            this.FunctionCode = 193;
            this.Direction = VTMessageDirection.EcuToVT;
            this.AllowedInMacro = false;
            this.Version = 4;
        }
    }

    public class GetSupportedWideCharsResponse
        : VTMessageBase
    {
        public GetSupportedWideCharsResponse()
            : base()
        {
            this.FunctionCode = 193;
            this.Direction = VTMessageDirection.VTToEcu;
            this.AllowedInMacro = false;
            this.Version = 4;
        }
    }
}
