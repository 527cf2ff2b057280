/*
 * Defines the EcuToVT command and VTToEcu response for FunctionCode 213. Both carry Version 5 and
 * are not allowed in macros, so only Direction tells the two apart.
 */
namespace Aid.IsoNetwork.VT
{
    public class ExtendedLoadVersionCommand
        : VTMessageBase
    {
        public ExtendedLoadVersionCommand()
            : base()
        {
            this.FunctionCode = 213;
            this.Direction = VTMessageDirection.EcuToVT;
            this.AllowedInMacro = false;
            this.Version = 5;
        }
    }

    public class ExtendedLoadVersionResponse
        : VTMessageBase
    {
        public ExtendedLoadVersionResponse()
            : base()
        {
            this.FunctionCode = 213;
            this.Direction = VTMessageDirection.VTToEcu;
            this.AllowedInMacro = false;
            this.Version = 5;
        }
    }
}
