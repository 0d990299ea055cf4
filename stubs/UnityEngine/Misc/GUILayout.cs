// Stand-in for UnityEngine.GUILayout (immediate-mode buttons): a button reports a press when the host pressed the
// button with that label (StandIn.Engine.ConsumeGuiPress); the layout options are accepted and unused.
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) { return StandIn.Engine.ConsumeGuiPress(text); }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
    }
}
