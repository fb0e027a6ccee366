// Stands in for UnityEngine.LayerMask (a bit mask of physics layers).
namespace UnityEngine
{
    public partial struct LayerMask
    {
        int m_Mask;

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
    }
}
