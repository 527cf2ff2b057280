/*
 * Declares a Version 2 request with FunctionCode 223 and its response with FunctionCode 224.
 * Because the codes differ, anything that pairs messages by FunctionCode will not match these two.
 */
namespace Aid.IsoNetwork.VT
{
    public class GetVersionsMessage
        : VTMessageBase
    {
        public GetVersionsMessage()
            : base()
        {
            this.FunctionCode = 223;
            this.Direction = VTMessageDirection.EcuToVT;
            this.AllowedInMacro = false;
            this.Version = 2;
        }
    }

    public class GetVersionsResponse
        : VTMessageBase
    {
        public GetVersionsResponse()
            : base()
        {
            this.FunctionCode = 224;
            this.Direction = VTMessageDirection.VTToEcu;
            this.AllowedInMacro = false;
            this.Version = 2;
        }
    }
}
