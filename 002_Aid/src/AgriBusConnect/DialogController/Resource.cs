namespace Aid.AgriBusConnect.DialogController
{
	/// <summary>
	/// The resource constants the dialogs name: the app's own Resource class, in which the library's
	/// resources are merged.
	/// </summary>
	public class Resource : Aid.AgriBusNavi.Resource { }
}
