/*
 * Declares the request and response for FunctionCode 194. Both are Version 2 and not allowed in
 * macros, and they differ only in Direction, EcuToVT for the message and VTToEcu for the reply.
 */
namespace Aid.IsoNetwork.VT
{
    public class GetNumberOfSoftKeysMessage
        : VTMessageBase
    {
        public GetNumberOfSoftKeysMessage()
            : base()
        {
            this.FunctionCode = 194;
            this.Direction = VTMessageDirection.EcuToVT;
            this.AllowedInMacro = false;
            this.Version = 2;
        }
    }

    public class GetNumberOfSoftKeysResponse
        : VTMessageBase
    {
        public GetNumberOfSoftKeysResponse()
            : base()
        {
            this.FunctionCode = 194;
            this.Direction = VTMessageDirection.VTToEcu;
            this.AllowedInMacro = false;
            this.Version = 2;
        }
    }
}
