/*
 * Defines the EcuToVT command and VTToEcu response for FunctionCode 209. Both carry Version 2 and
 * are not allowed in macros, so only Direction tells the two apart.
 */
namespace Aid.IsoNetwork.VT
{
    public class LoadVersionCommand
        : VTMessageBase
    {
        public LoadVersionCommand()
            : base()
        {
            this.FunctionCode = 209;
            this.Direction = VTMessageDirection.EcuToVT;
            this.AllowedInMacro = false;
            this.Version = 2;
        }
    }

    public class LoadVersionResponse
        : VTMessageBase
    {
        public LoadVersionResponse()
            : base()
        {
            this.FunctionCode = 209;
            this.Direction = VTMessageDirection.VTToEcu;
            this.AllowedInMacro = false;
            this.Version = 2;
        }
    }
}
