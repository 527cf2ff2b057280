/*
 * Declares the ESC command and its response, both with FunctionCode 146 and Version 2. They differ
 * only in Direction, and both constructors mark the message as not allowed in macros.
 */
namespace Aid.IsoNetwork.VT
{
    public class ESCCommand
        : VTMessageBase
    {
        public ESCCommand()
            : base()
        {
            this.FunctionCode = 146;
            this.Direction = VTMessageDirection.EcuToVT;
            this.AllowedInMacro = false;
            this.Version = 2;
        }
    }

    public class ESCResponse
        : VTMessageBase
    {
        public ESCResponse()
            : base()
        {
            this.FunctionCode = 146;
            this.Direction = VTMessageDirection.VTToEcu;
            this.AllowedInMacro = false;
            this.Version = 2;
        }
    }
}
