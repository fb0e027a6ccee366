// Stands in for UnityEngine.Ray and UnityEngine.RaycastHit (a ray and a physics hit).
namespace UnityEngine
{
    public partial struct Ray
    {
        Vector3 m_Origin;
        Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public override string ToString() { return string.Format("Origin: {0}, Dir: {1}", m_Origin, m_Direction); }
    }

    public partial struct RaycastHit
    {
        public Vector3 point { get; set; }
    }
}
