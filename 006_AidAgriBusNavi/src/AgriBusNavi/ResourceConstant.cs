namespace _Microsoft.Android.Resource.Designer
{
	/// <summary>
	/// The resource constants of the app under the name the .NET for Android designer gives them:
	/// the app's own Resource class.
	/// </summary>
	public class ResourceConstant : Aid.AgriBusNavi.Resource { }
}
