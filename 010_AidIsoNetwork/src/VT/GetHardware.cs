/*
 * Declares the request and response for FunctionCode 199. Both are Version 2 and excluded from
 * macros, and only Direction differs, EcuToVT for the message and VTToEcu for the response.
 */
namespace Aid.IsoNetwork.VT
{
    public class GetHardwareMessage
        : VTMessageBase
    {
        public GetHardwareMessage()
            : base()
        {
            this.FunctionCode = 199;
            this.Direction = VTMessageDirection.EcuToVT;
            this.AllowedInMacro = false;
            this.Version = 2;
        }
    }

    public class GetHardwareResponse
        : VTMessageBase
    {
        public GetHardwareResponse()
            : base()
        {
            this.FunctionCode = 199;
            this.Direction = VTMessageDirection.VTToEcu;
            this.AllowedInMacro = false;
            this.Version = 2;
        }
    }
}
