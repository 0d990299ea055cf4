// Stand-in for UnityEngine.Networking, UnityEngine.WWW and UnityEngine.Assertions. The game never downloads: Intro
// only names WWW in an unused helper, so no request can be made and no server is ever contacted.
namespace UnityEngine.Networking
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.Assertions
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine
{
    /// <summary>A finished download that got nothing: there is no network here.</summary>
    public class WWW
    {
        public byte[] bytes => new byte[0];
    }
}
