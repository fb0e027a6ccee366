// Stands in for UnityEngine.Collider, BoxCollider and WheelCollider (shapes as data; nothing collides).
namespace UnityEngine
{
    public partial class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        // World-space box around the collider.
        public Bounds bounds
        {
            // Unlike Unity, whose bounds are an empty box when the collider is disabled or its
            // object inactive, this stub ignores both.
            get
            {
                Matrix4x4 m = transform.localToWorldMatrix;
                Vector3 e = size * 0.5f;
                Bounds b = new Bounds(m.MultiplyPoint3x4(center - e), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
                    b.Encapsulate(m.MultiplyPoint3x4(center + corner));
                }
                return b;
            }
        }
    }

    public class WheelCollider : Collider
    {
        public float motorTorque { get; set; }
        public float steerAngle { get; set; }
    }
}
