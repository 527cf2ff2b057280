/*
 * Declares the SelectInputObject command, FunctionCode 162, which may appear inside a macro, and
 * its VTToEcu response, which may not. Both share the code and are marked Version 2.
 */
namespace Aid.IsoNetwork.VT
{
    public class SelectInputObjectCommand
        : VTMessageBase
    {
        public SelectInputObjectCommand()
            : base()
        {
            this.FunctionCode = 162;
            this.Direction = VTMessageDirection.EcuToVT;
            this.AllowedInMacro = true;
            this.Version = 2;
        }
    }

    public class SelectInputObjectResponse
        : VTMessageBase
    {
        public SelectInputObjectResponse()
            : base()
        {
            this.FunctionCode = 162;
            this.Direction = VTMessageDirection.VTToEcu;
            this.AllowedInMacro = false;
            this.Version = 2;
        }
    }
}
