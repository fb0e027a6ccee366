// Part of the start (stands in for Unity's scene and prefab files): the world's prefabs (road sections
// and props) and the main scene's WorldBuilder, sun and StartSection.
using UnityEngine;

public static partial class Scenes
{
    // The one material that the sections' meshes and WorldBuilder.bakeMaterial share, so the meshes are baked.
    static Material bakeMaterial;

    static partial void RegisterWorldPrefabs()
    {
        bakeMaterial = new Material();
        bakeMaterial.name = "Bake";
        // Curve ends 4 m to the side of its start: laid reversed ("-Curve"), its EndPoint joins the road.
        RegisterSection("Straight", new Vector3(0, 0, 20), true);
        RegisterSection("Curve", new Vector3(4, 0, 30), true);
        RegisterSection("Bumps", new Vector3(0, 0, 24), false);
        foreach (string prop in new[] { "Tree", "Bush", "Rock" })
            RegisterProp("Common/Props/" + prop);
        foreach (string prop in new[] { "Cactus", "SnowTree" })
            RegisterProp("Game/Props/" + prop);
    }

    static void RegisterSection(string name, Vector3 end, bool boxField)
    {
        Host.RegisterPrefab("Game/Sections/" + name, () =>
        {
            GameObject section = MakeSection(name, end, boxField);
            if (name == "Bumps")
            {
                // One of two bump heights, picked each time the section is laid.
                SceneBuilder.Build(section, @"
                    Variants : RandomObjectOnEnable
                    Variants/Low
                    Variants/High
                    Variants.RandomObjectOnEnable.objects = [@Variants/Low, @Variants/High]");
            }
            return section;
        });
    }

    /// <summary>A prop that the weapons and a protected vehicle's hit throw clear: a PropEjector over its body.</summary>
    static void RegisterProp(string path)
    {
        Host.RegisterPrefab(path, () =>
        {
            GameObject prop = SceneBuilder.Build(new GameObject(path.Substring(path.LastIndexOf('/') + 1)), "Body : BoxCollider Rigidbody");
            prop.transform.Find("Body").GetComponent<Rigidbody>().isKinematic = true;
            prop.AddComponent<PropEjector>();
            return prop;
        });
    }

    /// <summary>
    /// A section from StartPoint at its origin to EndPoint at end: a ground and a road mesh under
    /// "Meshes" on the bake material, a roadside RandomPropField (in a box area, or on the default tile
    /// strip without one), a "Landmark" RuleProp and a pickup spawn point on the road halfway (between the ends, where the vehicle drives).
    /// </summary>
    static GameObject MakeSection(string name, Vector3 end, bool boxField)
    {
        GameObject section = SceneBuilder.Build(new GameObject(name), @"
            StartPoint
            EndPoint
            Meshes
            Field : RandomPropField
            Field.RandomPropField.axiom = ""Roadside""
            Field.RandomPropField.min = 1
            Field.RandomPropField.max = 2
            Landmark : RuleProp
            Landmark.RuleProp.axiom = ""Landmark""
            PickupSpawn : MeshRenderer PickupSpawn");
        section.AddComponent<WorldSection>();
        Transform t = section.transform;
        t.Find("EndPoint").localPosition = end;
        t.Find("Landmark").localPosition = new Vector3(-6, 0, end.z / 2);
        t.Find("PickupSpawn").localPosition = new Vector3(end.x / 2, 0.5f, end.z / 2);
        AddMesh(t.Find("Meshes"), MakeQuad(name + "Ground", 16, end.z, new Color(0.3f, 0.6f, 0.2f)));
        AddMesh(t.Find("Meshes"), MakeQuad("Road", 4, end.z, new Color(0.4f, 0.4f, 0.4f)));
        Transform field = t.Find("Field");
        if (boxField)
        {
            field.localPosition = new Vector3(8, 0, end.z / 2);
            var box = field.gameObject.AddComponent<BoxCollider>();
            box.center = new Vector3(0, 2, 0);
            box.size = new Vector3(10, 4, end.z);
        }
        else
        {
            field.localPosition = new Vector3(-20, 0, 0);
        }
        return section;
    }

    static void AddMesh(Transform parent, Mesh mesh)
    {
        var go = new GameObject(mesh.name);
        go.transform.SetParent(parent, false);
        go.AddComponent<MeshFilter>().sharedMesh = mesh;
        go.AddComponent<MeshRenderer>().sharedMaterial = bakeMaterial;
    }

    /// <summary>A flat, upward-facing quad of one colour, width across x, from z 0 to length.</summary>
    static Mesh MakeQuad(string name, float width, float length, Color color)
    {
        var mesh = new Mesh();
        mesh.name = name;
        float w = width / 2;
        mesh.vertices = new[] { new Vector3(-w, 0, 0), new Vector3(w, 0, 0), new Vector3(-w, 0, length), new Vector3(w, 0, length) };
        mesh.normals = new[] { Vector3.up, Vector3.up, Vector3.up, Vector3.up };
        mesh.colors = new[] { color, color, color, color };
        mesh.SetIndices(new[] { 0, 2, 1, 1, 2, 3 }, MeshTopology.Triangles, 0);
        mesh.RecalculateBounds();
        return mesh;
    }

    static partial void BuildWorld()
    {
        // The WorldBuilder wakes first: it loads the prop rules the StartSection's RuleProp reads.
        GameObject builder = SceneBuilder.Build(@"
            WorldBuilder : WorldBuilder
            Sun : Light
            WorldBuilder.WorldBuilder.bakeLight = @Sun");
        var worldBuilder = builder.GetComponent<WorldBuilder>();
        worldBuilder.bakeMaterial = bakeMaterial;
        worldBuilder.bakeLight.transform.rotation = Quaternion.Euler(50, -30, 0);
        MakeSection("StartSection", new Vector3(0, 0, 40), true);
    }
}
