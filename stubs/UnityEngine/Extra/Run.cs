// Stands in for the Unity engine members that the run (vehicle, effects, sound) uses beyond gaps.md Part 1.
namespace UnityEngine
{
    // What the physics engine hands to OnCollisionEnter. Nothing collides here: the host (or a test)
    // makes one and delivers it as the engine would.
    public partial class Collision
    {
        public Vector3 relativeVelocity { get; set; }
        public Collider collider { get; set; }
    }

    public partial class WheelCollider
    {
        public float motorTorque { get; set; }
        public float steerAngle { get; set; }
    }

    public partial class AudioClip : Object
    {
    }

    // Data only: nothing is played.
    public partial class AudioSource : Behaviour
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
