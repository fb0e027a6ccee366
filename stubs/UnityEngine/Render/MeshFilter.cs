// Stands in for UnityEngine.MeshFilter (holds the mesh of an object).
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public partial class MeshFilter : Component
    {
        // The copy each filter made through .mesh; kept outside the fields so that Instantiate does not share it.
        static readonly ConditionalWeakTable<MeshFilter, Mesh> ownMeshes = new ConditionalWeakTable<MeshFilter, Mesh>();

        public Mesh sharedMesh { get; set; }

        // Like Unity: the first read makes a copy of the shared mesh that this filter then owns.
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null)
                {
                    return null;
                }
                Mesh own;
                if (ownMeshes.TryGetValue(this, out own) && (object)own == (object)sharedMesh)
                {
                    return own;
                }
                own = sharedMesh.Copy();
                own.name = sharedMesh.name + " Instance";
                ownMeshes.AddOrUpdate(this, own);
                sharedMesh = own;
                return own;
            }
            set
            {
                sharedMesh = value;
                if (value != null)
                {
                    ownMeshes.AddOrUpdate(this, value);
                }
            }
        }
    }
}
