/*
 * Declares the command and response for FunctionCode 214, marked Version 5 rather than the Version
 * 2 of the DeleteVersion pair. Direction is the only field that differs between them, and neither
 * may run in a macro.
 */
namespace Aid.IsoNetwork.VT
{
    public class ExtendedDeleteVersionCommand
        : VTMessageBase
    {
        public ExtendedDeleteVersionCommand()
            : base()
        {
            this.FunctionCode = 214;
            this.Direction = VTMessageDirection.EcuToVT;
            this.AllowedInMacro = false;
            this.Version = 5;
        }
    }

    public class ExtendedDeleteVersionResponse
        : VTMessageBase
    {
        public ExtendedDeleteVersionResponse()
            : base()
        {
            this.FunctionCode = 214;
            this.Direction = VTMessageDirection.VTToEcu;
            this.AllowedInMacro = false;
            this.Version = 5;
        }
    }
}
