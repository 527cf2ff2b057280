/*
 * Declares ObjectPoolTransferMessage with FunctionCode 17, and the EndOfObjectPool request and
 * response pair, which share FunctionCode 18. All three are Version 2 and excluded from macros,
 * and only the response travels VTToEcu.
 */
namespace Aid.IsoNetwork.VT
{
    public class ObjectPoolTransferMessage
        : VTMessageBase
    {
        public ObjectPoolTransferMessage()
            : base()
        {
            this.FunctionCode = 17;
            this.Direction = VTMessageDirection.EcuToVT;
            this.AllowedInMacro = false;
            this.Version = 2;
        }
    }

    public class EndOfObjectPoolMessage
        : VTMessageBase
    {
        public EndOfObjectPoolMessage()
            : base()
        {
            this.FunctionCode = 18;
            this.Direction = VTMessageDirection.EcuToVT;
            this.AllowedInMacro = false;
            this.Version = 2;
        }
    }

    public class EndOfObjectPoolResponse
        : VTMessageBase
    {
        public EndOfObjectPoolResponse()
            : base()
        {
            this.FunctionCode = 18;
            this.Direction = VTMessageDirection.VTToEcu;
            this.AllowedInMacro = false;
            this.Version = 2;
        }
    }
}
