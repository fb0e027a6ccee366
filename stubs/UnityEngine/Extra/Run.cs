// Stands in for the Unity engine members that the run (vehicle, effects, sound) uses beyond gaps.md Part 1.
namespace UnityEngine
{
    // What the physics engine hands to OnCollisionEnter. Nothing collides here: the host (or a test)
    // makes one and delivers it as the engine would.
    public partial class Collision
    {
        public Vector3 relativeVelocity { get; set; }
        public Collider collider { get; set; }

        public GameObject gameObject
        {
            get { return collider.gameObject; }
        }
    }

    public partial class WheelCollider
    {
        public float motorTorque { get; set; }
        public float steerAngle { get; set; }
    }

    public partial class AudioClip : Object
    {
    }

    // Data only: it keeps what it was asked to play.
    public partial class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool isPlaying { get; private set; }
        public AudioClip lastOneShot { get; private set; }
        public int oneShotCount { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
            lastOneShot = clip;
            oneShotCount++;
        }
    }
}
