// Stand-in for Firebase Analytics: the namespace that GeneralFunction imports (no member of it is called).
namespace Firebase.Analytics
{
    internal static class NamespaceMarker
    {
    }
}
