// Stand-in for UnityEngine.AudioSource: nothing is heard here, so a sound that plays unmuted is printed as
// "sound <source name>" (the clips are art and not written; the source's object names the sound).
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool m_mute;

        public bool mute
        {
            get => m_mute;
            set
            {
                if (m_mute == value) return;
                m_mute = value;
                StandIn.Engine.Print("sound " + name + (value ? " muted" : " unmuted"));
            }
        }

        public void Play()
        {
            if (isActiveAndEnabled && !m_mute) StandIn.Engine.Print("sound " + name);
        }
    }
}
