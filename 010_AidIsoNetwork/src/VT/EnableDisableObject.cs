/*
 * Declares the EnableDisableObject command, FunctionCode 161, which may be used inside a macro,
 * and its VTToEcu response, which may not. Both share the code and report Version 2.
 */
namespace Aid.IsoNetwork.VT
{
    public class EnableDisableObjectCommand
        : VTMessageBase
    {
        public EnableDisableObjectCommand()
            : base()
        {
            this.FunctionCode = 161;
            this.Direction = VTMessageDirection.EcuToVT;
            this.AllowedInMacro = true;
            this.Version = 2;
        }
    }

    public class EnableDisableObjectResponse
        : VTMessageBase
    {
        public EnableDisableObjectResponse()
            : base()
        {
            this.FunctionCode = 161;
            this.Direction = VTMessageDirection.VTToEcu;
            this.AllowedInMacro = false;
            this.Version = 2;
        }
    }
}
