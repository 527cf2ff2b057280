/*
 * Defines the EcuToVT command and VTToEcu response for FunctionCode 208. Both carry Version 2 and
 * are excluded from macros, so only Direction tells the two apart.
 */
namespace Aid.IsoNetwork.VT
{
    public class StoreVersionCommand
        : VTMessageBase
    {
        public StoreVersionCommand()
            : base()
        {
            this.FunctionCode = 208;
            this.Direction = VTMessageDirection.EcuToVT;
            this.AllowedInMacro = false;
            this.Version = 2;
        }
    }

    public class StoreVersionResponse
        : VTMessageBase
    {
        public StoreVersionResponse()
            : base()
        {
            this.FunctionCode = 208;
            this.Direction = VTMessageDirection.VTToEcu;
            this.AllowedInMacro = false;
            this.Version = 2;
        }
    }
}
