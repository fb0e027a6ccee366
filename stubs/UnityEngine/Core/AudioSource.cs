// Stands in for UnityEngine.AudioSource and AudioClip (clips and settings kept as data).
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    // Data only: nothing is played.
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }

        public void Play()
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }
}
