/*
 * Declares the request and response for FunctionCode 196, both marked Version 4. Neither may run
 * in a macro, and Direction alone distinguishes the EcuToVT message from the VTToEcu response.
 */
namespace Aid.IsoNetwork.VT
{
    public class GetWindowMaskDataMessage
        : VTMessageBase
    {
        public GetWindowMaskDataMessage()
            : base()
        {
            this.FunctionCode = 196;
            this.Direction = VTMessageDirection.EcuToVT;
            this.AllowedInMacro = false;
            this.Version = 4;
        }
    }

    public class GetWindowMaskDataResponse
        : VTMessageBase
    {
        public GetWindowMaskDataResponse()
            : base()
        {
            this.FunctionCode = 196;
            this.Direction = VTMessageDirection.VTToEcu;
            this.AllowedInMacro = false;
            this.Version = 4;
        }
    }
}
