namespace CPS.Core
{
    // ErrorHandler names this namespace in a using only; the tree holds no type of it.
    internal static class NamespaceMarker { }
}

namespace TorteMex.PPS.Common
{
    // SPRResponse names this namespace in a using only; the tree holds no type of it.
    internal static class NamespaceMarker { }
}
