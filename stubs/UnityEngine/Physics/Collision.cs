// Stands in for UnityEngine.Collision (the data of a hit; nothing collides).
namespace UnityEngine
{
    // What the physics engine hands to OnCollisionEnter. Nothing collides here: the host (or a test)
    // makes one and delivers it as the engine would.
    public class Collision
    {
        public Vector3 relativeVelocity { get; set; }
        public Collider collider { get; set; }
    }
}
