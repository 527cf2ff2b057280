/*
 * Declares the SetAudioVolume command, FunctionCode 164, which is allowed in macros, and its
 * VTToEcu response, which is not. Both carry Version 2 and the same code.
 */
namespace Aid.IsoNetwork.VT
{
    public class SetAudioVolumeCommand
        : VTMessageBase
    {
        public SetAudioVolumeCommand()
            : base()
        {
            this.FunctionCode = 164;
            this.Direction = VTMessageDirection.EcuToVT;
            this.AllowedInMacro = true;
            this.Version = 2;
        }
    }

    public class SetAudioVolumeResponse
        : VTMessageBase
    {
        public SetAudioVolumeResponse()
            : base()
        {
            this.FunctionCode = 164;
            this.Direction = VTMessageDirection.VTToEcu;
            this.AllowedInMacro = false;
            this.Version = 2;
        }
    }
}
