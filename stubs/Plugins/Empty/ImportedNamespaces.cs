// Stand-in for third-party namespaces that src/ imports but uses nothing from: each only has to exist.
namespace Rotorz.Games.Collections
{
	internal static class NamespaceAnchor
	{
	}
}

namespace CodeControl
{
	internal static class NamespaceAnchor
	{
	}
}

namespace PathologicalGames
{
	internal static class NamespaceAnchor
	{
	}
}

namespace TopDown
{
	internal static class NamespaceAnchor
	{
	}
}

namespace Helpshift
{
	internal static class NamespaceAnchor
	{
	}
}

namespace Galmenia
{
	internal static class NamespaceAnchor
	{
	}
}

namespace UXRL
{
	internal static class NamespaceAnchor
	{
	}
}

namespace UI.Dialogue
{
	internal static class NamespaceAnchor
	{
	}
}
