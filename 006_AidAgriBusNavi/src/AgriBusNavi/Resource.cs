/*
 * Inherits the generated Android resource ID constants under this app's namespace.
 */
namespace AgriBusNavi
{
	public class Resource : _Microsoft.Android.Resource.Designer.ResourceConstant { }
}
