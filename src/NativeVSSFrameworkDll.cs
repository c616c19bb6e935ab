/*
 * Declares an empty public class with no members.
 */
namespace Ixtarex.VSS
{
	public class NativeVSSFrameworkDll
	{
	}
}
