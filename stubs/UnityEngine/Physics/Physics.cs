// Stands in for UnityEngine.Physics (no physics world: rays hit nothing).
namespace UnityEngine
{
    public partial class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static bool Raycast(Ray ray, float maxDistance, int layerMask)
        {
            return false;
        }

        /// <summary>
        /// This stub does nothing here, whereas Unity makes the two colliders stop colliding with
        /// each other.
        /// </summary>
        public static void IgnoreCollision(Collider collider1, Collider collider2)
        {
        }
    }
}
