// Stand-in for SGF's sub-namespaces that src/ imports but uses nothing from: each only has to exist.
namespace SGF.Tools
{
	internal static class NamespaceAnchor
	{
	}
}

namespace SGF.Extensions
{
	internal static class NamespaceAnchor
	{
	}
}

namespace SGF.MonoBehaviourExtensions
{
	internal static class NamespaceAnchor
	{
	}
}

namespace SGF.Group.Prefab
{
	internal static class NamespaceAnchor
	{
	}
}
