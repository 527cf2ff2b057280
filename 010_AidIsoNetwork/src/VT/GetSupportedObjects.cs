/*
 * Declares the request and response for FunctionCode 197, both marked Version 4. Neither may run
 * in a macro, and Direction alone distinguishes the EcuToVT message from the VTToEcu response.
 */
namespace Aid.IsoNetwork.VT
{
    public class GetSupportedObjectsMessage
        : VTMessageBase
    {
        public GetSupportedObjectsMessage()
            : base()
        {
            this.FunctionCode = 197;
            this.Direction = VTMessageDirection.EcuToVT;
            this.AllowedInMacro = false;
            this.Version = 4;
        }
    }

    public class GetSupportedObjectsResponse
        : VTMessageBase
    {
        public GetSupportedObjectsResponse()
            : base()
        {
            this.FunctionCode = 197;
            this.Direction = VTMessageDirection.VTToEcu;
            this.AllowedInMacro = false;
            this.Version = 4;
        }
    }
}
