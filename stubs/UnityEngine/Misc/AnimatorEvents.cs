// Stand-in data for the animation clips (art, not written here): which animation events each clip would fire.
// The Animator stand-in reads this table; it is data only.
//   component - type name (or a base type's name) of the receiver, on the Animator's object or else its nearest
//               ancestor (a placeholder Animator sits on a child named after the field)
//   trigger   - the SetTrigger name that starts the clip, or "enable": the default clip, which starts whenever the
//               Animator is enabled (an object carrying such a component gets an Animator of its own)
//   method    - the event's method, called by name whatever its access
//   delay     - game seconds from the clip's start to the event
namespace UnityEngine
{
    internal static class AnimatorEvents
    {
        internal sealed class Entry
        {
            public string component, trigger, method;
            public float delay;
        }

        internal static readonly Entry[] Table =
        {
            new Entry { component = "PopupBase",          trigger = "open",   method = "OnCompleteOpenAnimation",  delay = 0.3f },
            new Entry { component = "PopupBase",          trigger = "close",  method = "OnCompleteCloseAnimation", delay = 0.3f },
            new Entry { component = "DiceAnimation",      trigger = "enable", method = "Complete",                 delay = 1.0f },
            new Entry { component = "PlaySoundAnimation", trigger = "enable", method = "PlaySound",                delay = 0.5f },
        };
    }
}
