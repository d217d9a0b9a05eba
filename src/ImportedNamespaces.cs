// Namespaces the files import without using a type from them. A namespace exists in C# only with
// a type in it, hence one empty marker each.
namespace Octree
{
	internal static class NamespaceMarker
	{
	}
}

namespace Google.MiniJSON
{
	internal static class NamespaceMarker
	{
	}
}

namespace ExternalPropertyAttributes
{
	internal static class NamespaceMarker
	{
	}
}

namespace Solar_Walk
{
	internal static class NamespaceMarker
	{
	}
}

namespace Evrerel.Localize
{
	internal static class NamespaceMarker
	{
	}
}
