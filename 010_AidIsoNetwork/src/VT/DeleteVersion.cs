/*
 * Defines the EcuToVT command and the VTToEcu response for FunctionCode 210. Each constructor
 * fixes the code, the direction and Version 2, and neither message is allowed in a macro.
 */
namespace Aid.IsoNetwork.VT
{
    public class DeleteVersionCommand
        : VTMessageBase
    {
        public DeleteVersionCommand()
            : base()
        {
            this.FunctionCode = 210;
            this.Direction = VTMessageDirection.EcuToVT;
            this.AllowedInMacro = false;
            this.Version = 2;
        }
    }

    public class DeleteVersionResponse
        : VTMessageBase
    {
        public DeleteVersionResponse()
            : base()
        {
            this.FunctionCode = 210;
            this.Direction = VTMessageDirection.VTToEcu;
            this.AllowedInMacro = false;
            this.Version = 2;
        }
    }
}
