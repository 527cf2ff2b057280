/*
 * Carries the four fields that the message types here set in their constructors. The setters are
 * internal, so code outside this assembly can read them but not change them.
 */
namespace Aid.IsoNetwork.VT
{
    /// <summary>
    /// Represents a base-class of all VT-Messages.
    /// </summary>
    public class VTMessageBase
    {
        public VTMessageDirection Direction
        {
            get;
            internal set;
        }

        public bool AllowedInMacro
        {
            get;
            internal set;
        }

        public int FunctionCode
        {
            get;
            internal set;
        }

        public int Version
        {
            get;
            internal set;
        }
    }
}
