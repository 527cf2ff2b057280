/*
 * Pairs a command and its response that share FunctionCode 163. The command is sent EcuToVT and
 * may appear in a macro, the VTToEcu response may not, and both are marked Version 2.
 */
namespace Aid.IsoNetwork.VT
{
    public class ControlAudioSignalCommand
        : VTMessageBase
    {
        public ControlAudioSignalCommand()
            : base()
        {
            this.FunctionCode = 163;
            this.Direction = VTMessageDirection.EcuToVT;
            this.AllowedInMacro = true;
            this.Version = 2;
        }
    }

    public class ControlAudioSignalResponse
        : VTMessageBase
    {
        public ControlAudioSignalResponse()
            : base()
        {
            this.FunctionCode = 163;
            this.Direction = VTMessageDirection.VTToEcu;
            this.AllowedInMacro = false;
            this.Version = 2;
        }
    }
}
