/*
 * Tests the endless world that WorldBuilder lays out from pooled sections as a target moves. Build
 * fixes the random seed through WorldBuilder's hook, loads the main scene and starts the build at
 * a fresh target. Chain then reads the section list through the next links. The tests check how
 * sections join and advance one a frame, where props go, that a seed gives the same world again,
 * and how a theme change treats the section pool. Label, FieldProps, Snapshot and Landmarks turn
 * sections into strings and lists to compare.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class WorldTests : TestHost
{
    public WorldTests()
    {
        ThemeInfo.SetTheme(0);
        WorldBuilder.bakedSectionMeshes = null;
    }

    /// <summary>
    /// The transform handed to StartBuild; tests move it along z to make the builder add and
    /// release sections.
    /// </summary>
    Transform target;

    /// <summary>Loads the main scene with the seed given through WorldBuilder's hook; builds from z 0.</summary>
    List<WorldSection> Build(int seed)
    {
        // The hook is restored after the load, so later loads don't keep this seed.
        Action hook = WorldBuilder.GetRNGSeed;
        WorldBuilder.GetRNGSeed = () => WorldBuilder.rngSeed = seed;
        SceneManager.LoadScene(GameManager.mainScene);
        WorldBuilder.GetRNGSeed = hook;
        Host.Step();
        target = new GameObject("Target").transform;
        WorldBuilder.instance.StartBuild(target);
        return Chain(GameObject.Find("StartSection").GetComponent<WorldSection>());
    }

    static List<WorldSection> Chain(WorldSection first)
    {
        var chain = new List<WorldSection> { first };
        // Follows next links until null; the first section is included.
        while (chain[chain.Count - 1].next != null)
            chain.Add(chain[chain.Count - 1].next);
        return chain;
    }

    static string Label(WorldSection s)
    {
        // Reversed sections get a "-" prefix, and "(Clone)" is dropped from pooled names.
        return (s.reversed ? "-" : "") + s.name.Replace("(Clone)", "");
    }

    static List<Transform> FieldProps(WorldSection s)
    {
        // The children of every RandomPropField in the section, so an empty list means its props
        // were taken away.
        return s.GetComponentsInChildren<RandomPropField>().SelectMany(f => f.transform.Cast<Transform>()).ToList();
    }

    [Fact]
    public void StartBuildLaysSectionsAheadAndUpdateMovesThemOn()
    {
        var chain = Build(25);

        // Seed 25 gives this order, with the last curve laid reversed.
        Assert.Equal("StartSection Straight Curve Straight Straight -Curve", string.Join(" ", chain.Select(Label)));
        for (int i = 1; i < chain.Count; i++)
            Assert.True((chain[i].GetStartPoint().position - chain[i - 1].GetEndPoint().position).magnitude < 1e-3f, Label(chain[i]));
        var reversed = chain[5];
        Assert.Equal(180f, reversed.transform.eulerAngles.y, 2);
        // A reversed section is turned 180 degrees, and its start point is its endPoint transform.
        Assert.Equal(reversed.endPoint, reversed.GetStartPoint());
        // Laid until the end is at least minDistanceFromEnd (140) ahead, and no further.
        Assert.True(chain[5].GetEndPoint().position.z >= 140 && chain[4].GetEndPoint().position.z < 140);

        var builder = WorldBuilder.instance;
        // At z 50 one frame adds one section at the end and releases the first.
        target.position = new Vector3(0, 0, 50);
        Host.Step();
        Assert.Same(chain[5], builder.GetLastSection().previous);
        Assert.Same(chain[1], builder.GetFirstSection());

        // Far ahead: still one section added and one released a frame; its props go back to the pool.
        var props = FieldProps(chain[1]);
        Assert.NotEmpty(props);
        // A jump to z 400 still adds and releases only one section in that frame.
        target.position = new Vector3(0, 0, 400);
        Host.Step();
        Assert.Same(chain[5], builder.GetLastSection().previous.previous);
        Assert.Same(chain[2], builder.GetFirstSection());
        // The released section is unlinked from both neighbours and deactivated.
        Assert.True(chain[2].previous == null && chain[1].next == null && !chain[1].gameObject.activeSelf);
        Assert.Empty(FieldProps(chain[1]));
        Assert.All(props, p => Assert.True(p.parent.name == "Prop_Pool" && !p.gameObject.activeSelf));
    }

    [Fact]
    public void SectionsPlaceSpacedOutPropsOnFreeTilesAndOneRulePropEach()
    {
        var chain = Build(32);
        Assert.Contains(chain, s => s.name.StartsWith("Bumps"));
        var all = new List<Transform>();
        foreach (var section in chain)
        {
            var field = section.GetComponentInChildren<RandomPropField>();
            var box = field.GetComponent<BoxCollider>();
            // A box field's tiles lie inside the box; without one, tiles -3..5 and one row a section step.
            Vector3 min = box != null ? box.bounds.min : field.transform.position + new Vector3(-6, 0, 0);
            Vector3 max = box != null ? box.bounds.max : field.transform.position + new Vector3(10, 0, 2 * section.sectionSteps);
            var props = FieldProps(section);
            Assert.NotEmpty(props);
            foreach (var p in props)
            {
                Vector3 pos = p.position;
                // x may touch the bounds, but z must lie strictly inside them.
                Assert.True(pos.x >= min.x && pos.x <= max.x && pos.z > min.z && pos.z < max.z, section.name + " " + pos);
                if (p.name.StartsWith("Bush"))
                    Assert.Equal(Quaternion.identity, p.localRotation);
                if (p.name.StartsWith("Tree"))
                    Assert.Equal(0f, p.localEulerAngles.y % 90f, 3);
            }
            // At most max (2) props a row.
            Assert.All(props.GroupBy(p => Mathf.RoundToInt(p.position.z)), row => Assert.True(row.Count() <= 2));
            all.AddRange(props);
            // Each section has exactly one landmark, a Tree, from its RuleProps.
            Assert.Equal(new[] { "Tree(Clone)" }, Landmarks(section));
        }
        Assert.Contains(all, p => p.name.StartsWith("Bush"));
        Assert.Contains(all, p => p.name.StartsWith("Rock"));
        // Spaced out: no two props on neighbouring tiles of one row or of following rows, across sections too.
        foreach (var a in all)
            foreach (var b in all)
                if (a != b && Mathf.Abs(a.position.z - b.position.z) < 2.1f)
                    Assert.True(Mathf.Abs(a.position.x - b.position.x) > 3.9f, a.position + " " + b.position);
    }

    static string Snapshot(List<WorldSection> chain, bool variants = true)
    {
        // One line a section with label and position, optional Low/High variant states, then one
        // line a prop with name, position and rotation.
        var lines = new List<string>();
        foreach (var s in chain)
        {
            lines.Add(Label(s) + " " + s.transform.position);
            var v = s.transform.Find("Variants");
            if (v != null && variants)
                lines.Add("low " + v.Find("Low").gameObject.activeSelf + " high " + v.Find("High").gameObject.activeSelf);
            foreach (var p in FieldProps(s))
                lines.Add(p.name + " " + p.position + " " + p.eulerAngles);
        }
        return string.Join("\n", lines);
    }

    [Fact]
    public void TheSameSeedGivesTheSameWorld()
    {
        var chain = Build(6);
        string first = Snapshot(chain), firstNoVariants = Snapshot(chain, false);
        Assert.Contains("low", first);
        // The pool's child count, to show that the next build creates no new sections.
        int pooled = chain[1].transform.parent.childCount;

        // A reload returns the sections to the pool, and the next world reuses them.
        SceneManager.LoadScene(GameManager.mainScene);
        // Every pooled section is inactive and unlinked after the reload; the StartSection is
        // skipped because it isn't pooled.
        Assert.All(chain.Skip(1), s => Assert.True(!s.gameObject.activeSelf && s.next == null && s.previous == null));
        Host.Step();
        var again = Build(6);
        Assert.Equal(pooled, again[1].transform.parent.childCount);
        // After pool reuse only the layout is compared; variant states are left out.
        Assert.Equal(firstNoVariants, Snapshot(again, false));

        Start();
        // After a fresh Start the full snapshot, variants included, repeats for seed 6, and seed 7
        // gives another world.
        Assert.Equal(first, Snapshot(Build(6)));
        Assert.NotEqual(first, Snapshot(Build(7)));
    }

    /// <summary>The names of the props of the RuleProps under root, one a RuleProp.</summary>
    static string[] Landmarks(Component root)
    {
        // Includes inactive RuleProps; each must hold exactly one prop, and duplicate names are
        // merged.
        var rules = root.GetComponentsInChildren<RuleProp>(true);
        Assert.All(rules, r => Assert.Equal(1, r.transform.childCount));
        return rules.Select(r => r.transform.GetChild(0).name).Distinct().ToArray();
    }

    [Fact]
    public void AThemeChangeRebuildsOrRegeneratesThePooledSections()
    {
        var pool = Build(6)[1].transform.parent;

        // As GameManager.Restart does: a theme with no bakes yet gets a new pool.
        ThemeInfo.SetTheme(1);
        WorldBuilder.ThemeTearDown();
        SceneManager.LoadScene(GameManager.mainScene);
        Host.Step();
        // The old pool has been destroyed, so Unity's comparison with null is true.
        Assert.True(pool == null);
        var desertPool = GameObject.Find("Section_Pool").transform;
        Assert.Equal(new[] { "Cactus(Clone)" }, Landmarks(desertPool));
        // The new theme's bakes are stored under theme index 1.
        Assert.True(WorldBuilder.bakedSectionMeshes[1].ContainsKey("Straight"));

        // Back to a theme with bakes: the same pool regenerates its props and bakes.
        ThemeInfo.SetTheme(0);
        WorldBuilder.ThemeTearDown();
        SceneManager.LoadScene(GameManager.mainScene);
        Host.Step();
        // The pool object is kept, but its landmarks become Trees again and each section's Bake_0
        // is theme 0's cached mesh.
        Assert.Same(desertPool, GameObject.Find("Section_Pool").transform);
        Assert.Equal(new[] { "Tree(Clone)" }, Landmarks(desertPool));
        foreach (Transform section in desertPool)
            Assert.Same(WorldBuilder.bakedSectionMeshes[0][section.name.Replace("(Clone)", "")][0],
                section.Find("Bake_0").GetComponent<MeshFilter>().sharedMesh);
    }
}
