// Stand-in for the Prime31 plugins (namespace Prime31): plain placeholder written for this project, not Prime31's code.
// The scripts only import the namespace; C# needs one type in it for `using Prime31;` to compile.
namespace Prime31
{
	internal static class NamespaceMarker
	{
	}
}
