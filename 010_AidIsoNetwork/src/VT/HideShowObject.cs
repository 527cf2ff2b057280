/*
 * Declares the HideShowObject command, FunctionCode 160, which may be used in a macro, and its
 * VTToEcu response, which may not. Both are Version 2.
 */
namespace Aid.IsoNetwork.VT
{
    public class HideShowObjectCommand
        : VTMessageBase
    {
        public HideShowObjectCommand()
            : base()
        {
            this.FunctionCode = 160;
            this.Direction = VTMessageDirection.EcuToVT;
            this.AllowedInMacro = true;
            this.Version = 2;
        }
    }

    public class HideShowObjectResponse
        : VTMessageBase
    {
        public HideShowObjectResponse()
            : base()
        {
            this.FunctionCode = 160;
            this.Direction = VTMessageDirection.VTToEcu;
            this.AllowedInMacro = false;
            this.Version = 2;
        }
    }
}
