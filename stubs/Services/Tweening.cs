// Stand-in for DOTween (DG.Tweening): the game only names the namespace in a `using`, so an empty marker is enough.
namespace DG.Tweening
{
    internal static class NamespaceMarker { }
}
