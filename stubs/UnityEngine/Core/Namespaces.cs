// Stand-in for the Unity engine: namespaces that the game imports but uses nothing from (each needs a type to exist).
namespace UnityEngine.SceneManagement
{
	internal static class NamespaceAnchor
	{
	}
}

namespace UnityEngine.Assertions
{
	internal static class NamespaceAnchor
	{
	}
}

namespace UnityEngine.SocialPlatforms
{
	internal static class NamespaceAnchor
	{
	}
}

namespace UnityEngine.Purchasing
{
	internal static class NamespaceAnchor
	{
	}
}
