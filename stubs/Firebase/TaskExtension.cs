// Stand-in for Firebase.Extensions: the namespace that GeneralFunction imports (no member of it is called).
namespace Firebase.Extensions
{
    internal static class NamespaceMarker
    {
    }
}
