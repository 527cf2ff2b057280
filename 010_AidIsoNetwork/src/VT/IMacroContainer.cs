/*
 * Exposes, read-only, the macro reference list held by an implementing object.
 */
namespace Aid.IsoNetwork.VT
{
	public interface IMacroContainer
	{
		MacroReferenceList MacroList { get; }
	}
}
