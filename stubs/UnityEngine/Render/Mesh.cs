// Stands in for UnityEngine.Mesh and UnityEngine.MeshTopology (mesh data only; nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only Triangles is defined in this stub; Unity's enum also has Quads, Lines, LineStrip and
    /// Points.
    /// </summary>
    public enum MeshTopology
    {
        Triangles = 0
    }

    public partial class Mesh : Object
    {
        class SubMesh
        {
            public int[] indices = new int[0];
            public MeshTopology topology = MeshTopology.Triangles;
        }

        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Color[] m_Colors = new Color[0];
        BoneWeight[] m_BoneWeights = new BoneWeight[0];
        Matrix4x4[] m_Bindposes = new Matrix4x4[0];
        List<SubMesh> m_SubMeshes = new List<SubMesh>();

        public Mesh()
        {
        }

        // Like Unity, the getters hand out copies: callers may change them freely.
        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])m_Normals.Clone(); }
            set { m_Normals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public Color[] colors
        {
            get { return (Color[])m_Colors.Clone(); }
            set { m_Colors = value == null ? new Color[0] : (Color[])value.Clone(); }
        }

        public Color32[] colors32
        {
            get { return Array.ConvertAll(m_Colors, c => (Color32)c); }
            set { m_Colors = value == null ? new Color[0] : Array.ConvertAll(value, c => (Color)c); }
        }

        public BoneWeight[] boneWeights
        {
            get { return (BoneWeight[])m_BoneWeights.Clone(); }
            set { m_BoneWeights = value == null ? new BoneWeight[0] : (BoneWeight[])value.Clone(); }
        }

        public Matrix4x4[] bindposes
        {
            get { return (Matrix4x4[])m_Bindposes.Clone(); }
            set { m_Bindposes = value == null ? new Matrix4x4[0] : (Matrix4x4[])value.Clone(); }
        }

        public int vertexCount { get { return m_Vertices.Length; } }

        public int subMeshCount { get { return m_SubMeshes.Count; } }

        public Bounds bounds { get; set; }

        public int[] GetIndices(int submesh)
        {
            return (int[])m_SubMeshes[submesh].indices.Clone();
        }

        public MeshTopology GetTopology(int submesh)
        {
            return m_SubMeshes[submesh].topology;
        }

        /// <summary>
        /// This stub adds empty triangle submeshes until the index fits, whereas Unity reports an
        /// error for a submesh at or past subMeshCount, which must be set first.
        /// </summary>
        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            while (m_SubMeshes.Count <= submesh)
            {
                m_SubMeshes.Add(new SubMesh());
            }
            m_SubMeshes[submesh].indices = (int[])indices.Clone();
            m_SubMeshes[submesh].topology = topology;
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            for (int i = 1; i < m_Vertices.Length; i++)
            {
                b.Encapsulate(m_Vertices[i]);
            }
            bounds = b;
        }

        /// <summary>
        /// This stub does nothing, whereas Unity sends the data to the GPU and, when
        /// markNoLongerReadable is true, frees the readable copy so that later reads fail.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable)
        {
        }

        /// <summary>
        /// keepVertexLayout is ignored here, whereas Unity uses it to keep the vertex attribute
        /// layout.
        /// </summary>
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_Colors = new Color[0];
            m_BoneWeights = new BoneWeight[0];
            m_Bindposes = new Matrix4x4[0];
            m_SubMeshes.Clear();
            bounds = new Bounds();
        }

        // A copy with its own data, as MeshFilter.mesh makes.
        internal Mesh Copy()
        {
            Mesh copy = new Mesh();
            copy.name = name;
            copy.m_Vertices = m_Vertices;
            copy.m_Normals = m_Normals;
            copy.m_Colors = m_Colors;
            copy.m_BoneWeights = m_BoneWeights;
            copy.m_Bindposes = m_Bindposes;
            foreach (SubMesh sub in m_SubMeshes)
            {
                copy.m_SubMeshes.Add(new SubMesh { indices = sub.indices, topology = sub.topology });
            }
            copy.bounds = bounds;
            return copy;
        }
    }
}
