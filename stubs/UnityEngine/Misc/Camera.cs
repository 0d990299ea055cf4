// Stand-in for UnityEngine.Camera: screen coordinates are world coordinates, so the conversions keep the point.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The camera of the screen-space canvas; pointer events carry it as their press camera.</summary>
        internal static readonly Camera s_screen = new Camera();

        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }
}
