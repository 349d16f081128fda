// Stand-in for the UniRx namespaces some scripts import but take nothing from (UniRx not in the project):
// an assembly only has the namespaces its types are in, so each holds one empty type.
namespace UniRx.Async {
	internal static class NamespaceMarker {}
}

namespace UniRx.Diagnostics {
	internal static class NamespaceMarker {}
}

namespace UniRx.Toolkit {
	internal static class NamespaceMarker {}
}
