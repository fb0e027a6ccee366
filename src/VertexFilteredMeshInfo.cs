using System;
using System.IO;
using UnityEngine;

// Since Unity's mesh serialization methods are either broken or have bugs (depending on the
// version), we've decided to roll our own mesh serialization code.

// Because the default format for binary data in .Net is anything but efficient, and directly
// saving the array is impossible, many tricks are used to reduce mesh size.

public class VertexFilteredMeshInfo {
    public string name;
    public int[] indicies;

    // These only support 16 bit indicies, so make sure this doesn't exceed 65536 vertices!
    public Vector3[] positions;
    public Color32[] colors;

    public Mesh ToMesh() {
        Mesh mesh = new Mesh();
        mesh.name = name;
        mesh.vertices = positions;
        mesh.colors32 = colors;
        mesh.SetIndices(indicies, MeshTopology.Triangles, 0);
        mesh.RecalculateBounds();
        // Passing true releases the CPU-side copy, so the mesh returned here cannot be read back
        // through FromMesh afterwards.
        mesh.UploadMeshData(true);
        return mesh;
    }

    public static VertexFilteredMeshInfo FromMesh(Mesh mesh) {
        return new VertexFilteredMeshInfo() { 
            name = mesh.name, 
            indicies = mesh.GetIndices(0), 
            positions = mesh.vertices, 
            colors = mesh.colors32 
        };
    }

    const uint MAGIC_NONCE0 = 0x0856F6CB; 
    const uint MAGIC_NONCE1 = 0xDA38E6BF;

    /// <summary>
    /// Layout: magic, name, index count, vertex count, 16-bit indices, xyz floats, RGB bytes, then
    /// a trailer of MAGIC_NONCE1 XOR the number of body bytes.
    /// </summary>
    public void Write(Stream output) {
        var writer = new BinaryWriter(output);

        writer.Write(MAGIC_NONCE0);
        writer.Write(name);

        // The serializer will verify its own position at the end.
        uint startPos = (uint)writer.BaseStream.Position;

        // Common Information
        writer.Write(indicies.Length);
        writer.Write(positions.Length);

        // Raw 16-bit Indicies
        foreach (int index in indicies)
            writer.Write((ushort)index);

        // Per-vertex information
        foreach (var vert in positions) {
            writer.Write(vert.x);
            writer.Write(vert.y);
            writer.Write(vert.z);
        }
        foreach (var color in colors) {
            writer.Write(color.r);
            writer.Write(color.g);
            writer.Write(color.b);
        }
        // A mesh with fewer colours than vertices is written white for the rest.
        for (int i = colors.Length; i < positions.Length; i++)
            writer.Write(new byte[] { 0xff, 0xff, 0xff });

        uint endPos = (uint)writer.BaseStream.Position;
        writer.Write(MAGIC_NONCE1 ^ (endPos - startPos));
    }

    /// <summary>
    /// Returns false on a wrong magic number, zero or negative counts, a stream too short for the
    /// data, or a trailer that does not match; the fields may be partly overwritten when it fails.
    /// </summary>
    public bool Read(Stream input) {
        var reader = new BinaryReader(input);

        uint magic = reader.ReadUInt32();
        if (magic != MAGIC_NONCE0) 
            return false;

        name = reader.ReadString();

        // Consistency check information.
        uint startPos = (uint)reader.BaseStream.Position;

        // Common Information
        int indicesCount = reader.ReadInt32();
        int vertCount = reader.ReadInt32();
        if (indicesCount <= 0 || vertCount <= 0)
            return false;

        // Verify the file length will be sufficient.
        int totalSize = (int)startPos + indicesCount * sizeof(UInt16) + vertCount * sizeof(float) * 3 + vertCount * 3 + 4 * 3;
        if (reader.BaseStream.Length < totalSize)
            return false;

        indicies = new int[indicesCount];
        positions = new Vector3[vertCount];
        colors = new Color32[vertCount];

        // 16-bit Raw Indicies
        for (int i = 0; i < indicesCount; i++)
            indicies[i] = reader.ReadUInt16();

        // Per-vertex information
        for (int i = 0; i < vertCount; i++) {
            positions[i].x = reader.ReadSingle();
            positions[i].y = reader.ReadSingle();
            positions[i].z = reader.ReadSingle();
        }

        for (int i = 0; i < vertCount; i++) {
            colors[i].r = reader.ReadByte();
            colors[i].g = reader.ReadByte();
            colors[i].b = reader.ReadByte();
            colors[i].a = 0xff;
        }

        // End Check
        uint endPos = (uint)reader.BaseStream.Position;
        uint endCheck = reader.ReadUInt32();
        // The trailer must match the number of bytes actually read since the counts began.
        if (endCheck != (MAGIC_NONCE1 ^ (endPos - startPos))) return false;

        return true;
    }
}
