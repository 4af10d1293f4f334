// Stand-in for Unity's audio (UnityEngine.AudioClip, AudioSource): no device, so nothing is heard; the source holds its clip, volume and playing state.
namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        float vol = 1f, pit = 1f;

        public AudioClip clip { get; set; }
        public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
        public float pitch { get => pit; set => pit = Mathf.Clamp(value, -3f, 3f); }
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { }
    }
}
