/*
 * Tests the vertex colour pipeline: per-mesh colour filters chosen by flags, rebaked mesh copies
 * cached per name, lighting baked into combined meshes, skinned meshes built from combine
 * instances, and the section bake file that a later start loads. The constructor resets the theme
 * to 0 and clears WorldBuilder.bakedSectionMeshes, so each test starts without cached bakes. The
 * helpers filter one colour at a time and compare colours within a small tolerance.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class VertexFilterTests : TestHost
{
    public VertexFilterTests()
    {
        ThemeInfo.SetTheme(0);
        WorldBuilder.bakedSectionMeshes = null;
    }

    static void Near(Color expected, Color actual)
    {
        // Sums the absolute RGB differences and ignores alpha, so a total under 0.01 passes.
        Color d = expected - actual;
        Assert.True(Mathf.Abs(d.r) + Mathf.Abs(d.g) + Mathf.Abs(d.b) < 0.01f, expected + " != " + actual);
    }

    static Color Filter(string mesh, string flag, Color color, Vector3? normal)
    {
        // A one-element array is filtered in place; normals are passed only when one is given.
        var colors = new[] { color };
        VertexFilter.ApplyColorFilters(mesh, VertexFilter.GetFlags(new[] { flag }), colors, normal == null ? null : new[] { normal.Value });
        return colors[0];
    }

    static Mesh SceneMesh(string path)
    {
        return Host.FindByPath(path).GetComponent<MeshFilter>().sharedMesh;
    }

    static CombineInstance Combine(Mesh mesh, Matrix4x4 m)
    {
        return new CombineInstance { mesh = mesh, transform = m };
    }

    [Fact]
    public void ColourFiltersApplyTheFirstMatchInRuleOrder()
    {
        // Both colours share saturation 0.6 and value 0.5; only the hue differs, 0.3 against 0.
        Color green = Color.HSVToRGB(0.3f, 0.6f, 0.5f), red = Color.HSVToRGB(0f, 0.6f, 0.5f);
        // Desert: greens turn to sand and stop there; the rest take the next filter, Darken.
        Near(Color.HSVToRGB(0.11f, 0.42f, 0.55f), Filter("Ground", "desert", green, null));
        // Red skips the sand rule and is only darkened, from value 0.5 to 0.45.
        Near(Color.HSVToRGB(0f, 0.6f, 0.45f), Filter("Ground", "desert", red, null));
        // A mesh with a rule of its own keeps to it; flags no rule names change nothing.
        Near(green, Filter("Road", "desert", green, null));
        Near(green, Filter("Ground", "battle", green, null));
        // Snow: "+Darken" lets Frost apply too; Snow whitens upward faces, only when there are normals.
        Color frosted = Color.HSVToRGB(0.3f, 0.15f, 0.635f);
        Near(frosted, Filter("Ground", "snow", green, Vector3.right));
        Near(frosted, Filter("Ground", "snow", green, null));
        Color snowy = Filter("Ground", "snow", green, Vector3.up);
        // The upward-facing result is grey-white with blue lifted: g equals r, and b is 0.8r +
        // 0.2.
        Near(new Color(snowy.r, snowy.r, snowy.r * 0.8f + 0.2f), snowy);
        Assert.True(snowy.r > 0.8f);
        // Road keeps to its own rule under snow: only darkened, with no frost or whitening even
        // facing up.
        Near(Color.HSVToRGB(0.3f, 0.6f, 0.45f), Filter("Road", "snow", green, Vector3.up));
    }

    [Fact]
    public void RebakeMeshKeepsOneRecolouredCopyPerMeshName()
    {
        SceneManager.LoadScene(GameManager.mainScene);
        var road = Host.FindByPath("StartSection/Meshes/Road").GetComponent<MeshFilter>();
        var pooledRoad = Host.FindByPath("Section_Pool/Straight(Clone)/Meshes/Road").GetComponent<MeshFilter>();
        Mesh source = road.sharedMesh;
        Color grey = source.colors[0];
        // The start section and the pooled section begin with separate mesh objects.
        Assert.NotSame(source, pooledRoad.sharedMesh);

        VertexFilter.RebakeMesh(road, VertexFilter.GetFlags(new[] { "snow" }));
        Mesh rebaked = road.sharedMesh;
        Assert.Equal("Road_rebake", rebaked.name);
        // The copy's colours match the snow filter with an upward normal, while the source mesh
        // keeps its grey and its indices.
        Near(Filter("Road", "snow", grey, Vector3.up), rebaked.colors[0]);
        Assert.Equal(grey, source.colors[0]);
        Assert.Equal(source.GetIndices(0), rebaked.GetIndices(0));

        // Another mesh of that name gets the same copy, whatever the flags.
        VertexFilter.RebakeMesh(pooledRoad, 0);
        // Flags 0 still return the copy cached for "Road", not a new bake.
        Assert.Same(rebaked, pooledRoad.sharedMesh);
    }

    [Fact]
    public void BakeLightingLightsTheMergedMeshAndFlipsMirroredTriangles()
    {
        ThemeInfo.SetTheme(2);
        var theme = ThemeInfo.current;
        theme.ApplyAmbientLightSettings();
        SceneManager.LoadScene(GameManager.mainScene);
        Mesh road = SceneMesh("StartSection/Meshes/Road");
        // A scale of -1 on x mirrors the copy, which is also moved 50 along z.
        var mirror = Matrix4x4.TRS(new Vector3(0, 0, 50), Quaternion.identity, new Vector3(-1, 1, 1));

        // Winter overrides the scene's sun with its own.
        var baked = VertexFilter.BakeLighting(new[] { Combine(road, Matrix4x4.identity), Combine(road, mirror) }, WorldBuilder.instance.bakeLight, 0);
        // The road has four vertices, so the mirrored copy starts at index 4 and baked vertex 5 is
        // road vertex 1 moved by the mirror.
        Assert.Equal(mirror.MultiplyPoint(road.vertices[1]), baked.vertices[5]);
        // The mirrored triangles read 4,5,6 and 5,7,6 rather than 4,6,5 and 5,6,7: the last two
        // corners are swapped.
        Assert.Equal(new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6 }, baked.GetIndices(0));
        // The y of the direction the light comes from, 1 when the sun is straight overhead.
        float sunUp = (Quaternion.Euler(theme.lightRotation) * -Vector3.forward).y;
        // Ambient sky as linear then gamma, plus light colour times intensity times sunUp, all
        // times the vertex colour.
        Color lit = (theme.ambientSkyColor.linear.gamma + theme.lightColor * theme.lightIntensity * sunUp) * road.colors[0];
        Near(lit, baked.colors[0]);
        // Vertex 7, the mirrored copy's last, gets the same light as vertex 0.
        Near(lit, baked.colors[7]);
    }

    [Fact]
    public void SkinnedMeshesKeepBoneWeightsAndBindPoses()
    {
        SceneManager.LoadScene(GameManager.mainScene);
        Mesh road = SceneMesh("StartSection/Meshes/Road"), ground = SceneMesh("StartSection/Meshes/StartSectionGround");
        var moved = Matrix4x4.TRS(new Vector3(3, 0, 0), Quaternion.Euler(0, 90, 0), Vector3.one);
        var mirror = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(-1, 1, 1));

        var skinned = VertexFilter.CreateSkinnedMesh(new[] { Combine(road, moved), Combine(ground, mirror) }, 0);
        // Each combine instance becomes one bone: the road's four vertices use bone 0 and the
        // ground's four use bone 1, each at full weight.
        Assert.Equal(new[] { 0, 0, 0, 0, 1, 1, 1, 1 }, skinned.boneWeights.Select(w => w.boneIndex0));
        Assert.All(skinned.boneWeights, w => Assert.Equal(1f, w.weight0));
        // Each bind pose is the inverse of its instance's matrix, and the vertices are stored
        // already transformed.
        Assert.Equal(new[] { moved.inverse, mirror.inverse }, skinned.bindposes);
        Assert.Equal(moved.MultiplyPoint(road.vertices[2]), skinned.vertices[2]);
        Assert.Equal(new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6 }, skinned.GetIndices(0));

        // Bone indices of each later mesh move past the bind poses before it.
        var single = VertexFilter.CreateSkinnedMesh(new[] { Combine(road, Matrix4x4.identity) }, 0);
        var combined = VertexFilter.CombineSkinnedMeshes(new[] { skinned, single }, 0);
        Assert.Equal(skinned.bindposes.Concat(single.bindposes), combined.bindposes);
        // The single mesh's bone moves to index 2, past the two bind poses of the first mesh.
        Assert.Equal(new[] { 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 2 }, combined.boneWeights.Select(w => w.boneIndex0));
        // The second mesh's indices shift by 8, the first mesh's vertex count.
        Assert.Equal(skinned.GetIndices(0).Concat(single.GetIndices(0).Select(i => i + 8)), combined.GetIndices(0));
    }

    [Fact]
    public void SectionsAreBakedLitAndCachedForTheNextStart()
    {
        ThemeInfo theme = ThemeInfo.current;
        Color sky = theme.ambientSkyColor;
        SceneManager.LoadScene(GameManager.mainScene);
        var start = Host.FindByPath("StartSection").transform;
        // The source renderers are switched off, and everything fits in one Bake_0 of 8 vertices,
        // four from the road and four from the ground.
        Assert.All(start.Find("Meshes").GetComponentsInChildren<MeshRenderer>(), r => Assert.False(r.enabled));
        Mesh bake = start.Find("Bake_0").GetComponent<MeshFilter>().sharedMesh;
        Assert.Null(start.Find("Bake_1"));
        Assert.Equal(8, bake.vertexCount);
        // The ground's outer corner, lit by the sky and the scene's sun.
        int corner = Array.FindIndex(bake.vertices, v => v.x > 7.9f);
        float sunUp = -WorldBuilder.instance.bakeLight.transform.forward.y;
        Color ground = SceneMesh("StartSection/Meshes/StartSectionGround").colors[0];
        // White light at intensity 1.03 stands for the scene's sun here.
        Near((RenderSettings.ambientSkyColor.linear.gamma + Color.white * 1.03f * sunUp) * ground, bake.colors[corner]);

        // The parent folder is used for Restart and is deleted when the test ends.
        string data = Path.GetDirectoryName(Application.persistentDataPath);
        string file = Path.Combine(Application.persistentDataPath, "lightbake", "Countryside.vfm");
        Color32[] baked = WorldBuilder.bakedSectionMeshes[0]["Straight"][0].colors32;
        byte[] stored = File.ReadAllBytes(file);
        try
        {
            // The next start loads the file rather than baking with the theme's other light.
            theme.ambientSkyColor = Color.black;
            Restart(data);
            Mesh loaded = WorldBuilder.bakedSectionMeshes[0]["Straight"][0];
            Assert.Same(loaded, SceneMesh("Section_Pool/Straight(Clone)/Bake_0"));
            Assert.Equal(baked, loaded.colors32);
            // The file is not written again on a successful load.
            Assert.Equal(stored, File.ReadAllBytes(file));

            // A file with a broken trailer is dropped: the sections are baked and stored again.
            stored[stored.Length - 1] ^= 0x40;
            File.WriteAllBytes(file, stored);
            Restart(data);
            Assert.NotEqual(baked[0], WorldBuilder.bakedSectionMeshes[0]["Straight"][0].colors32[0]);
            Assert.NotEqual(stored, File.ReadAllBytes(file));
        }
        finally
        {
            // Restores the sky and the host, then removes the data folder, even when an assertion
            // fails.
            theme.ambientSkyColor = sky;
            theme.ApplyAmbientLightSettings();
            Host.Reset();
            Directory.Delete(data, true);
        }
    }

    /// <summary>A new start of the app on the same data folder, into the main scene.</summary>
    static void Restart(string data)
    {
        Start(data);
        // Cleared so that the bakes must come from the file or from a new bake.
        WorldBuilder.bakedSectionMeshes = null;
        SceneManager.LoadScene(GameManager.mainScene);
    }

    // A wrong trailer is refused in SectionsAreBakedLitAndCachedForTheNextStart.
    [Fact]
    public void MeshInfoRefusesAWrongMagicNumber()
    {
        SceneManager.LoadScene(GameManager.mainScene);
        var output = new MemoryStream();
        VertexFilteredMeshInfo.FromMesh(SceneMesh("StartSection/Bake_0")).Write(output);
        byte[] bytes = output.ToArray();
        // Flipping a bit in the first byte spoils the magic number, so Read returns false.
        bytes[0] ^= 0x40;
        Assert.False(new VertexFilteredMeshInfo().Read(new MemoryStream(bytes)));
    }
}
