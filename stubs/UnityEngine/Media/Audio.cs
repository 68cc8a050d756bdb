// Stand-in for Unity's audio (UnityEngine.AudioSource): the play state is kept; no sound (the game's sound goes through FMOD).
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool playing;

        public void Play()
        {
            playing = true;
        }
    }
}
