/*
 * Error kinds for a virtual terminal object: size, content, or missing type ID.
 */
namespace Aid.IsoNetwork.VT.Objects
{
	public enum VTErrorObjectErrorType : int
	{
		ObjectSizeError = 0,
		ContentError = 1,
		NoObjectTypeID = 2
	}
}
