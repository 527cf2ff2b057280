/*
 * Defines the EcuToVT command and VTToEcu response that share FunctionCode 212. Both carry Version
 * 5 and are not allowed in macros, so Direction alone separates the request from the reply.
 */
namespace Aid.IsoNetwork.VT
{
    public class ExtendedStoreVersionCommand
        : VTMessageBase
    {
        public ExtendedStoreVersionCommand()
            : base()
        {
            this.FunctionCode = 212;
            this.Direction = VTMessageDirection.EcuToVT;
            this.AllowedInMacro = false;
            this.Version = 5;
        }
    }

    public class ExtendedStoreVersionResponse
        : VTMessageBase
    {
        public ExtendedStoreVersionResponse()
            : base()
        {
            this.FunctionCode = 212;
            this.Direction = VTMessageDirection.VTToEcu;
            this.AllowedInMacro = false;
            this.Version = 5;
        }
    }
}
