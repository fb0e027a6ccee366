/*
 * Recolours vertex colours through rule-chosen HSV filters and merges meshes into one, either with
 * ambient and sun lighting baked into the colours or as a skinned mesh. LoadFilters lazily loads
 * the filter rules and the filter assets; the public entry points call it first, and
 * ApplyColorFilters relies on it having run. Each merge concatenates vertices, shifts each mesh's
 * indices by the vertices before it and emits a single triangle submesh. Rebaked meshes are cached
 * by name so each source mesh is filtered once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class VertexFilter {
    /// <summary>
    /// Keyed by source mesh name plus "_rebake"; static, so shared by every caller.
    /// </summary>
    private static Dictionary<string, Mesh> rebakedMeshes = null;
#region Filters
    // Default filter settings
    private static Dictionary<string, VertexFilterSettings> filters;

    /// <summary>
    /// The rules and the filter dictionary are each loaded once, independently of each other.
    /// </summary>
    private static void LoadFilters() {
        if (rules == null) {
            rules = GenerationRules.FromResource("Common/VertexFilters/filter_rules");
            // Logic-state bits for "snow", tested by FilterNeedsNormals.
            snowState = rules.GetLogicState(new string[] { "snow" });
        }

        if (filters != null)
            return;
        filters = new Dictionary<string, VertexFilterSettings>();
        var settings = Resources.LoadAll<VertexFilterSettings>("Common/VertexFilters");
        foreach (var setting in settings) {
            string name = setting.name;
            // Strips the six-character suffix, so an asset named "GrassFilter" is keyed "Grass";
            // two assets that reduce to the same key make Add throw.
            if (name.EndsWith("Filter"))
                name = name.Substring(0, name.Length - 6);
            filters.Add(name, setting);
        }
    }

    private static GenerationRules rules;
    private static int snowState;

    public static int GetFlags(string[] inStrs) {
        LoadFilters();
        return rules.GetLogicState(inStrs);
    }

    /// <summary>
    /// True when the flags include the snow state, which whitens vertices by their normals.
    /// </summary>
    public static bool FilterNeedsNormals(int flags) {
        return (flags & snowState) != 0;
    }

    /// <summary>
    /// Edits colors in place. It runs the rule named after the mesh, or "Default", and collects the
    /// named filters in order; a "Snow" symbol turns on snow. For each vertex, the first matching
    /// filter applies and stops the search, except a filter marked "+", which applies and lets
    /// later filters run too.
    /// </summary>
    public static void ApplyColorFilters(string name, int rulesState, Color[] colors, Vector3[] normals) {
        if (colors == null)
            return;

        ProductionRule rule;
        string ruleName = rules.TryGetRule(name, out rule) ? name : "Default";
        SequenceProducer prod = new SequenceProducer(rules, ruleName, null, rulesState);

        List<VertexFilterSettings> childFilters = new List<VertexFilterSettings>();
        bool hasSnow = false;
        int alwaysApplyFlags = 0;

        string symbol;
        while ((symbol = prod.GetNextSymbol()) != null) {
            // Special cases
            if (symbol == "Snow") {
                // Snow is only applied when normals exist; a mesh without them gives an empty array.
                hasSnow = normals != null && normals.Length > 0;
                continue;
            }

            if (symbol.StartsWith("+")) {
                // Bit j marks the filter at list index j; a "+" on the third collected filter sets
                // bit 2.
                alwaysApplyFlags |= 1 << childFilters.Count;
                symbol = symbol.Substring(1);
            }

            VertexFilterSettings filter;
            if (filters.TryGetValue(symbol, out filter)) {
                childFilters.Add(filter);
            }
        }

        // With no filters, colours are left untouched, even when snow is set.
        if (childFilters.Count == 0)
            return;

        for (int i = 0; i < colors.Length; i++) {
            float h, s, v;
            Color.RGBToHSV(colors[i], out h, out s, out v);
            for (int j = 0; j < childFilters.Count; j++) {
                var child = childFilters[j];
                if (child.Matches(h, s, v)) {
                    child.ApplyHSV(ref h, ref s, ref v);
                    if ((alwaysApplyFlags & (1 << j)) == 0)
                        break;
                }
            }
            colors[i] = Color.HSVToRGB(h, s, v);

            // Vertices facing within 60 degrees of up turn grey-white: the linear channel average
            // goes back to gamma, is scaled by 1.5 and blue is lifted. A grey 0.4 vertex becomes
            // (0.6, 0.6, 0.68).
            if (hasSnow && normals[i].y > 0.5f) {
                float ave = Mathf.GammaToLinearSpace(colors[i].r)
                    + Mathf.GammaToLinearSpace(colors[i].g)
                    + Mathf.GammaToLinearSpace(colors[i].b);
                ave = Mathf.LinearToGammaSpace(ave / 3.0f) * 1.5f;
                colors[i] = new Color(ave, ave, ave * 0.8f + 0.2f);
            }
        }
    }

    /// <summary>
    /// Swaps the filter's sharedMesh for a filtered copy holding vertices, normals, colours and
    /// every submesh's indices; a cached copy is reused when present.
    /// </summary>
    public static void RebakeMesh(MeshFilter filter, int flags) {
        const string new_ext = "_rebake";

        LoadFilters();

        if (rebakedMeshes == null) rebakedMeshes = new Dictionary<string, Mesh>();
        else if (rebakedMeshes.ContainsKey(filter.sharedMesh.name + new_ext)) {
            filter.sharedMesh = rebakedMeshes[filter.sharedMesh.name + new_ext];
            return;
        }

        Mesh mesh = filter.sharedMesh;
        // Mesh.normals and Mesh.colors return copies, so filtering leaves the source mesh
        // unchanged.
        Vector3[] normals = mesh.normals;
        Color[] colors = mesh.colors;
        ApplyColorFilters(mesh.name, flags, colors, normals);

        Mesh newMesh = new Mesh();
        newMesh.name = mesh.name + new_ext;
        newMesh.vertices = mesh.vertices;
        newMesh.normals = normals;
        newMesh.colors = colors;
        for (int i = 0; i < mesh.subMeshCount; i++) {
            newMesh.SetIndices(mesh.GetIndices(i), mesh.GetTopology(i), i);
        }
        // Passing false keeps the mesh data readable on the CPU.
        newMesh.UploadMeshData(false);
        rebakedMeshes.Add(newMesh.name, newMesh);
        filter.sharedMesh = newMesh;
    }

    /// <summary>
    /// Merges instances into one world-space mesh whose vertex colours are hemisphere ambient plus
    /// sun diffuse, multiplied by the filtered colour. If uberMesh is given it is cleared and
    /// refilled instead of allocating.
    /// </summary>
    public static Mesh BakeLighting(CombineInstance[] instances, Light light, int flags, Mesh uberMesh = null) {
        LoadFilters();

        Color upperColor = RenderSettings.ambientSkyColor.linear;
        Color midColor = RenderSettings.ambientEquatorColor.linear;
        Color lowerColor = RenderSettings.ambientGroundColor.linear;
        // The light's forward is negated to get the direction toward the light, which the diffuse
        // dot product needs.
        Vector3 sunVector = -light.transform.forward;
        Color sunColor = Color.white * 1.03f; // Cheat 1.03 is intensity: sh_lighting_multiplier

        // Check global theme settings.
        ThemeInfo theme = ThemeInfo.current;
        if (theme.overrideLighting) {
            // Theme lighting replaces the scene light's direction and colour when overrideLighting
            // is set.
            sunVector = Quaternion.Euler(theme.lightRotation) * -Vector3.forward;
            sunColor = theme.lightColor * theme.lightIntensity;
        }

        // Mesh Merge
        int totalVertices = 0;
        foreach (var info in instances)
            totalVertices += info.mesh.vertexCount;

        var positions = new Vector3[totalVertices];
        var colors = new Color[totalVertices];

        List<int> indicies = new List<int>();
        int offset = 0;
        foreach (var instance in instances) {
            Matrix4x4 m = instance.transform;
            int vertCount = instance.mesh.vertexCount;
            var verts = instance.mesh.vertices;
            var normals = instance.mesh.normals;
            var col = instance.mesh.colors;

            // Normals go to world space and are renormalised before filtering, so the snow test
            // and the lighting use world up.
            if (normals != null) {
                for (int j = 0; j < normals.Length; j++)
                    normals[j] = m.MultiplyVector(normals[j]).normalized;
            }
            ApplyColorFilters(instance.mesh.name, flags, col, normals);

            for (int j = 0; j < vertCount; j++) {
                positions[offset + j] = m.MultiplyPoint(verts[j]);

                // Approximate Ambient Light
                Vector3 normal = normals[j];
                float normalDotY = normal.y;
                // Blends by normal.y: 1 gives the sky colour, 0 the equator and -1 the ground; y =
                // 0.5 is half equator, half sky.
                Color ambientColor = normalDotY > 0
                    ? midColor * (1 - normalDotY) + upperColor * (normalDotY)
                    : midColor * (1 + normalDotY) + lowerColor * (-normalDotY);

                // Specular Light
                Color specularColor = sunColor * Mathf.Max(0, Vector3.Dot(normal, sunVector));

                // Ambient is blended in linear space and converted to gamma before the sun term is
                // added and the filtered colour multiplies in.
                colors[offset + j] = (ambientColor.gamma + specularColor) * col[j];
            }

            // A negative determinant means the transform mirrors the mesh and reverses triangle
            // winding; swapping each triangle's second and third index restores it.
            bool flipTriangle = 0.0f > m.determinant;
            for (int i = 0; i < instance.mesh.subMeshCount; i++) {
                int[] meshIndicies = instance.mesh.GetIndices(i);
                // Because indices are local to the mesh, we need to offset through the whole array.
                for (int j = 0; j < meshIndicies.Length; j++) {
                    // After a 100-vertex mesh, the next mesh's index 0 becomes 100.
                    meshIndicies[j] += offset;
                }

                // Unity graphics considers culling from right-handed coordinates to be flipped, so it culls outwards instead of the default.
                // I don't know why they thought this made sense, but we'll just swap the triangle indices instead.
                if (flipTriangle) {
                    for (int j = 0; j < meshIndicies.Length; j += 3) {
                        int temp = meshIndicies[j + 1];
                        meshIndicies[j + 1] = meshIndicies[j + 2];
                        meshIndicies[j + 2] = temp;
                    }
                }

                indicies.AddRange(meshIndicies);
            }

            offset += vertCount;
        }

        // Final Construction
        if (uberMesh == null)
            uberMesh = new Mesh();
        else
            uberMesh.Clear(false);
        uberMesh.vertices = positions;
        uberMesh.colors = colors;
        // All source submeshes collapse into submesh 0.
        uberMesh.SetIndices(indicies.ToArray(), MeshTopology.Triangles, 0);
        uberMesh.RecalculateBounds();
        uberMesh.UploadMeshData(false);

        return uberMesh;
    }

    /// <summary>
    /// Merges instances into one skinned mesh: vertices are baked into world space, and each
    /// instance's vertices are bound fully to a bone with the same array index. The bindpose is the
    /// inverse of the instance transform, so a bone placed at that transform reproduces the
    /// original placement.
    /// </summary>
    public static Mesh CreateSkinnedMesh(CombineInstance[] instances, int flags) {
        LoadFilters();

        // Mesh Merge
        int totalVertices = 0;
        foreach (var info in instances)
            totalVertices += info.mesh.vertexCount;

        var positions = new Vector3[totalVertices];
        var normals = new Vector3[totalVertices];
        var colors = new Color[totalVertices];
        var boneWeight = new BoneWeight[totalVertices];

        List<int> indicies = new List<int>();
        int offset = 0;
        for (int index = 0; index < instances.Length; index++) {
            CombineInstance instance = instances[index];
            Matrix4x4 m = instance.transform;
            int vertCount = instance.mesh.vertexCount;
            var verts = instance.mesh.vertices;
            var col = instance.mesh.colors;
            var normal = instance.mesh.normals;
            if (normal != null) {
                for (int i = 0; i < normal.Length; i++)
                    normal[i] = m.MultiplyVector(normal[i]).normalized;
            }
            ApplyColorFilters(instance.mesh.name, flags, col, normal);

            for (int j = 0; j < vertCount; j++) {
                positions[offset + j] = m.MultiplyPoint(verts[j]);
                normals[offset + j] = normal[j];
                colors[offset + j] = col[j];
                boneWeight[offset + j].boneIndex0 = index;
                boneWeight[offset + j].weight0 = 1;
            }

            bool flipTriangle = 0.0f > m.determinant;
            for (int i = 0; i < instance.mesh.subMeshCount; i++) {
                int[] meshIndicies = instance.mesh.GetIndices(i);
                // Because indices are local to the mesh, we need to offset through the whole array.
                for (int j = 0; j < meshIndicies.Length; j++) {
                    meshIndicies[j] += offset;
                }

                // Unity graphics considers culling from right-handed coordinates to be flipped, so it culls outwards instead of the default.
                // I don't know why they thought this made sense, but we'll just swap the triangle indices instead.
                if (flipTriangle) {
                    for (int j = 0; j < meshIndicies.Length; j += 3) {
                        int temp = meshIndicies[j + 1];
                        meshIndicies[j + 1] = meshIndicies[j + 2];
                        meshIndicies[j + 2] = temp;
                    }
                }

                indicies.AddRange(meshIndicies);
            }

            offset += vertCount;
        }

        // Final Construction
        Mesh mesh = new Mesh();
        mesh.vertices = positions;
        mesh.normals = normals;
        mesh.colors = colors;
        mesh.boneWeights = boneWeight;
        mesh.bindposes = Array.ConvertAll(instances, new Converter<CombineInstance, Matrix4x4>(
            (CombineInstance instance) => { return instance.transform.inverse; }));
        mesh.SetIndices(indicies.ToArray(), MeshTopology.Triangles, 0);
        mesh.RecalculateBounds();
        mesh.UploadMeshData(false);

        return mesh;
    }

    /// <summary>
    /// Concatenates already-skinned meshes without moving vertices. Bindposes are appended in mesh
    /// order and each bone index is shifted by its mesh's bindpose offset. Meshes with 3 and 5
    /// bindposes give offsets 0 and 3 and 8 in total, so bone 2 of the second mesh becomes 5. At
    /// least one mesh is required.
    /// </summary>
    public static Mesh CombineSkinnedMeshes(Mesh[] meshes, int flags) {
        LoadFilters();

        int totalVertices = 0;
        foreach (var mesh in meshes)
            totalVertices += mesh.vertexCount;      

        // Construct Bindposes.
        Matrix4x4[][] allBindPoses = Array.ConvertAll(meshes, new Converter<Mesh, Matrix4x4[]>(mesh => { return mesh.bindposes; }));
        int[] bindPoseSizes = Array.ConvertAll(allBindPoses, new Converter<Matrix4x4[], int>(bindPoseSet => { return bindPoseSet.Length; }));
        int[] bindPoseOffsets = new int[bindPoseSizes.Length];
        bindPoseOffsets[0] = 0;
        for(int i = 1; i < bindPoseSizes.Length; i++) {
            bindPoseOffsets[i] = bindPoseOffsets[i - 1] + bindPoseSizes[i - 1];
        }
        int totalBindPoses = bindPoseOffsets[bindPoseSizes.Length - 1] + bindPoseSizes[bindPoseSizes.Length - 1];
        Matrix4x4[] allNewBindposes = new Matrix4x4[totalBindPoses];
        for(int i = 0; i < meshes.Length; i++) {
            for(int j = 0; j < bindPoseSizes[i]; j++) {
                allNewBindposes[bindPoseOffsets[i] + j] = allBindPoses[i][j];
            }
        }

        // Merge!
        var positions = new Vector3[totalVertices];
        var normals = new Vector3[totalVertices];
        var colors = new Color[totalVertices];
        var boneWeight = new BoneWeight[totalVertices];
        
        List<int> indicies = new List<int>();
        int offset = 0;
        for (int index = 0; index < meshes.Length; index++) {
            var mesh = meshes[index];
            int vertCount = mesh.vertexCount;
            var verts = mesh.vertices;
            var col = mesh.colors;
            var normal = mesh.normals;
            var weights = mesh.boneWeights;
            // Normals are passed in the mesh's own space, since no transform is applied here.
            ApplyColorFilters(mesh.name, flags, col, normal);

            for (int j = 0; j < vertCount; j++) {
                positions[offset + j] = verts[j];
                normals[offset + j] = normal[j];
                colors[offset + j] = col[j];
                boneWeight[offset + j].boneIndex0 = weights[j].boneIndex0 + bindPoseOffsets[index];
                boneWeight[offset + j].boneIndex1 = weights[j].boneIndex1 + bindPoseOffsets[index];
                boneWeight[offset + j].boneIndex2 = weights[j].boneIndex2 + bindPoseOffsets[index];
                boneWeight[offset + j].boneIndex3 = weights[j].boneIndex3 + bindPoseOffsets[index];
                boneWeight[offset + j].weight0 = weights[j].weight0;
                boneWeight[offset + j].weight1 = weights[j].weight1;
                boneWeight[offset + j].weight2 = weights[j].weight2;
                boneWeight[offset + j].weight3 = weights[j].weight3;
            }

            // No winding swap is needed here because vertices keep their original space.
            for (int i = 0; i < mesh.subMeshCount; i++) {
                int[] meshIndicies = mesh.GetIndices(i);
                // Because indices are local to the mesh, we need to offset through the whole array.
                for (int j = 0; j < meshIndicies.Length; j++) {
                    meshIndicies[j] += offset;
                }

                indicies.AddRange(meshIndicies);
            }

            offset += vertCount;
        }

        // Final Construction
        Mesh newMesh = new Mesh();
        newMesh.vertices = positions;
        newMesh.normals = normals;
        newMesh.colors = colors;
        newMesh.boneWeights = boneWeight;
        newMesh.bindposes = allNewBindposes;
        newMesh.SetIndices(indicies.ToArray(), MeshTopology.Triangles, 0);
        newMesh.RecalculateBounds();
        newMesh.UploadMeshData(false);

        return newMesh;
    }
#endregion
}
