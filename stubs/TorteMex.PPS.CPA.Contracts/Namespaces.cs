// Stands in for the PPS host program's contracts assembly TorteMex.PPS.CPA.Contracts.dll (the host is not in the tree).
namespace TorteMex.PPS.CPA.Contracts.Configuration
{
    // The host's configuration contracts; the tree names this namespace in a using only.
    internal static class NamespaceMarker { }
}

namespace TorteMex.PPS.CPA.Contracts.Properties
{
    // The host's property contracts; the tree names these namespaces in usings only.
    internal static class NamespaceMarker { }
}

namespace TorteMex.PPS.CPA.Contracts.Properties.PropertyEditor
{
    internal static class NamespaceMarker { }
}

namespace TorteMex.PPS.CPA.Contracts.Properties.PropertyViewer
{
    internal static class NamespaceMarker { }
}

namespace TorteMex.PPS.CPA.Contracts.Properties.PropertyValidator
{
    internal static class NamespaceMarker { }
}
