// Stand-in for the Unity engine's audio: sources remember what they play; nothing is heard.
namespace UnityEngine
{
    public class AudioClip : Object { }

    public static class AudioListener
    {
        /// <summary>Pauses every sound in the game.</summary>
        public static bool pause;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f) => Debug.Log("Sound: " + oneShot?.name);
    }
}
