// Stand-in for the Unity engine: the UnityEngine.Networking namespace that two scripts import (no member of it is called).
namespace UnityEngine.Networking
{
    internal static class NamespaceMarker
    {
    }
}
