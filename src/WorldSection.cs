/*
 * One piece of track. Setup, run once from Awake or OnEnable, finds the StartPoint and EndPoint
 * children, derives the length and step count, generates the rule props and bakes the lighting.
 * Baking merges renderers that use WorldBuilder's bake material under child roots named Meshes,
 * Bumps, Road or Animated into a few meshes, grouped by local z. These are cached per theme in
 * WorldBuilder.bakedSectionMeshes under the prefab name, so later instances reuse them. Generate
 * runs the queued generate callbacks on a Random built from a seed and keeps it, so later
 * subscribers run at once. TearDown runs the teardown callbacks and drops the Random, so a pooled
 * section can be generated again. WorldBuilder places the section and keeps its previous and next
 * links.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class WorldSection : MonoBehaviour
{
  [NonSerialized]
  public Transform xForm;
  [NonSerialized]
  public Transform startPoint;
  [NonSerialized]
  public Transform endPoint;
  [NonSerialized]
  public float sectionLength;
  [NonSerialized]
  public int sectionSteps;
  [NonSerialized]
  public bool reversed;

  [NonSerialized]
  public WorldSection previous;
  [NonSerialized]
  public WorldSection next;

  /// <summary>
  /// Invoked with the section at the end of every Generate.
  /// </summary>
  public static Action<WorldSection> AddScoreMarker;

  /// <summary>
  /// Generate callbacks are consumed as they run and teardown callbacks are consumed by TearDown,
  /// so a subscriber must register again for each generation.
  /// </summary>
  Queue<Action<System.Random>> generateQueue = new Queue<Action<System.Random>>();
  Queue<Action> teardownQueue = new Queue<Action>();
  System.Random rng;

  bool rulePropsGenerated;
  bool lightingBaked;


  /// <summary>
  /// For a reversed section, the endPoint is the end the track enters by.
  /// </summary>
  public Transform GetStartPoint()
  {
    return reversed ? endPoint : startPoint;
  }


  public Transform GetEndPoint()
  {
    return reversed ? startPoint : endPoint;
  }


  /// <summary>
  /// Returns when the theme's flags select no vertex filter. Otherwise, every MeshFilter under the
  /// mesh roots is rebaked with those flags.
  /// </summary>
  void Reskin()
  {
    int flags = VertexFilter.GetFlags(ThemeInfo.current.stateFlags);
    if (flags == 0)
      return;
    for (int i = 0; i < xForm.childCount; i++)
    {
      var meshRoot = xForm.GetChild(i);
      if (meshRoot.name.StartsWith("Meshes") || meshRoot.name.StartsWith("Bumps") || meshRoot.name.StartsWith("Road"))
      {
        var meshes = meshRoot.GetComponentsInChildren<MeshFilter>();
        foreach (var meshFilter in meshes)
        {
          VertexFilter.RebakeMesh(meshFilter, flags);
        }
      }
    }
  }


  protected virtual void Setup()
  {
    // xForm marks setup as done, so the calls from both Awake and OnEnable do the work once.
    if (xForm != null)
      return;
    xForm = transform;
    startPoint = xForm.Find("StartPoint");
    endPoint = xForm.Find("EndPoint");
    sectionLength = (endPoint.position - startPoint.position).magnitude;
    // The local z span is rounded, then halved with integer division: a span of 30.6 rounds to 31,
    // which gives 15 steps.
    sectionSteps = Mathf.RoundToInt(endPoint.localPosition.z - startPoint.localPosition.z) / 2;

    GenerateRuleProps();
    
    BakeLighting();
  }


  /// <summary>
  /// Runs once per instance; BakeLighting also calls it, so the props exist before their meshes are
  /// gathered.
  /// </summary>
  void GenerateRuleProps()
  {
    if (rulePropsGenerated)
      return;
    rulePropsGenerated = true;

    var rootProps = GetComponentsInChildren<RuleProp>(true);
    foreach (var prop in rootProps)
    {
      prop.Generate();
    }
  }


  public void BakeLighting(bool forceRebake = false)
  {
    // The bake material and light come from the builder. Without one, this returns before
    // lightingBaked is set, so the call from Start can try again.
    if (WorldBuilder.instance==null || (lightingBaked && !forceRebake))
      return;
    lightingBaked = true;

    GenerateRuleProps();
    
    var mat = WorldBuilder.instance.bakeMaterial;

    Mesh[] uberMeshs = null;
    var inverseTransform = Matrix4x4.identity;
    List<float> positions = null;
    List<CombineInstance> combines = null;

    var cleanName = gameObject.name;
    // "(Clone)" is 7 characters. Stripping it makes every instance use the prefab's name as its
    // cache key.
    if (cleanName.EndsWith("(Clone)"))
      cleanName = cleanName.Substring(0, cleanName.Length-7);

    bool gotCached = WorldBuilder.bakedSectionMeshes[ThemeInfo.currentIndex].TryGetValue(cleanName, out uberMeshs);
    // A forced rebake ignores the cached meshes for gathering but still holds them in uberMeshs,
    // so they can be handed back to be rebaked.
    bool useCached = gotCached && !forceRebake;
    if (!useCached)
    {
      inverseTransform = transform.worldToLocalMatrix;
      positions = new List<float>();
      combines = new List<CombineInstance>();
    }

    for (int i = 0; i < xForm.childCount; i++)
    {
      var meshRoot = xForm.GetChild(i);
      if (meshRoot.name.StartsWith("Meshes") || meshRoot.name.StartsWith("Bumps") || meshRoot.name.StartsWith("Road") || meshRoot.name.StartsWith("Animated"))
      {
        var rootProps = meshRoot.GetComponentsInChildren<RuleProp>(true);
        foreach (var prop in rootProps)
        {
          // Marks the props whose meshes go into the bake; TryRegenerate later hides only these
          // props' renderers.
          prop.isBaked = true;
        }

        // Inactive renderers are gathered only on a forced rebake.
        var mrs = meshRoot.GetComponentsInChildren<MeshRenderer>(forceRebake);
        foreach (var mr in mrs)
        {
          // Only renderers using the bake material are merged. They are disabled whether or not
          // the cache is used, because the baked meshes draw them.
          if (mr == null || mr.sharedMaterial != mat)
            continue;
          mr.enabled = false;
          if (!useCached)
          {
            var mf = mr.GetComponent<MeshFilter>();
            var combine = new CombineInstance();
            combine.mesh = mf.sharedMesh;
            // Brings each piece into section-local space, so the baked meshes can sit at the
            // section's origin.
            combine.transform = inverseTransform * mf.transform.localToWorldMatrix;
            // The sort key is the far z edge of the piece's bounds in section space: a centre z of
            // 10 with a z extent of 3 gives 13.
            float maxSize = Mathf.Abs(combine.transform.MultiplyVector(combine.mesh.bounds.extents).z);
            var pos = combine.transform.MultiplyPoint3x4(combine.mesh.bounds.center).z + maxSize;
            positions.Add(pos);
            combines.Add(combine);
          }
        }
      }
    }

    if (!useCached)
    {
      if (combines.Count > 0)
      {
        var posArray = positions.ToArray();
        var combineArray = combines.ToArray();
        // Sorts the pieces by that key, so each baked mesh covers a contiguous band of z.
        Array.Sort(posArray, combineArray);

        const float MaxMeshSpan = 150;
        float minPos = posArray[0];
        float maxPos = posArray[posArray.Length-1];

        int flags = VertexFilter.GetFlags(ThemeInfo.current.stateFlags);
        // One mesh per 150 units of key span, rounded up. Epsilon makes a span of 0 still give 1,
        // and a span of 320 gives 3.
        int uberMeshCount = Mathf.CeilToInt(float.Epsilon + (maxPos - minPos) / MaxMeshSpan);
        // Pieces per mesh, rounded up: 4 pieces over 3 meshes gives 2 each, which the next line
        // reduces to 2 meshes.
        int uberMeshPieceCount = (combines.Count + uberMeshCount - 1) / uberMeshCount;
        // Only as many meshes as the pieces fill, so none is left empty.
        uberMeshCount = (combines.Count + uberMeshPieceCount - 1) / uberMeshPieceCount;
        // On a forced rebake the cached array is resized to the new count and each old mesh in it
        // is passed back to be rebaked.
        Array.Resize(ref uberMeshs, uberMeshCount);
        for (int u = 0; u < uberMeshCount; u++)
        {
          int start = u * uberMeshPieceCount;
          // The last mesh takes whatever pieces remain.
          int length = Mathf.Min((u+1) * uberMeshPieceCount, combines.Count) - start;
          var pieces = new CombineInstance[length];
          Array.Copy(combineArray, start, pieces, 0, length);
          // The mesh already at this slot, which is null on a first bake, is passed in along with
          // the pieces.
          uberMeshs[u] = VertexFilter.BakeLighting(pieces, WorldBuilder.instance.bakeLight, flags, uberMeshs[u]);
          uberMeshs[u].name = cleanName + "_B" + u;
        }
      }

      // A forced rebake replaces the cached entry, whose array may have been resized.
      WorldBuilder.bakedSectionMeshes[ThemeInfo.currentIndex][cleanName] = uberMeshs;
    }

    // Renderers are added only when no Bake_0 child exists, so a repeated bake does not add a
    // second set.
    if (uberMeshs != null && transform.FindChild("Bake_0") == null)
    {
      SetupBakedMeshRenderers(uberMeshs, mat);
    }
  }


  /// <summary>
  /// One child per mesh at the local origin, since the meshes are already in section space. Shadows
  /// and probes are turned off.
  /// </summary>
  void SetupBakedMeshRenderers(Mesh[] uberMeshs, Material bakeMaterial)
  {
    GameObject[] bakeObjs = new GameObject[uberMeshs.Length];
    for (int i = 0; i < uberMeshs.Length; i++)
    {
      bakeObjs[i] = new GameObject("Bake_" + i);
      bakeObjs[i].transform.SetParent(transform, false);
      bakeObjs[i].transform.localPosition = Vector3.zero;
      var mf = bakeObjs[i].AddComponent<MeshFilter>();
      mf.mesh = uberMeshs[i];
      var mr = bakeObjs[i].AddComponent<MeshRenderer>();
      mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
      mr.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
      mr.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
      mr.sharedMaterial = bakeMaterial;
    }
  }


  /// <summary>
  /// Strips the rule props and destroys the Bake_0, Bake_1 and later children, stopping at the
  /// first index that is missing. The meshes themselves stay in the builder's cache.
  /// </summary>
  public void ThemeTearDown()
  {
    var rootProps = GetComponentsInChildren<RuleProp>(true);
    foreach (var prop in rootProps)
    {
      prop.TearDown();
    }
    for (int i = 0; ; i++)
    {
      var existing = transform.FindChild("Bake_" + i);
      if (existing == null)
        break;
      Destroy(existing.gameObject);
    }
  }


  /// <summary>
  /// Returns false, changing nothing, when the current theme has no cached meshes for this prefab;
  /// WorldBuilder then discards the whole pool. Otherwise, it regenerates the rule props, hides
  /// their bake-material renderers, and swaps the Bake_ children for ones showing the cached
  /// meshes.
  /// </summary>
  public bool TryRegenerate()
  {
    Mesh[] uberMeshs = null;
    var cleanName = gameObject.name;
    if (cleanName.EndsWith("(Clone)"))
      cleanName = cleanName.Substring(0, cleanName.Length-7);

    bool gotCached = WorldBuilder.bakedSectionMeshes[ThemeInfo.currentIndex].TryGetValue(cleanName, out uberMeshs);
    if (!gotCached)
      return false;

    var mat = WorldBuilder.instance.bakeMaterial;

    var rootProps = GetComponentsInChildren<RuleProp>(true);
    foreach (var prop in rootProps)
    {
      prop.TearDown();
      prop.Generate();
      // Only props marked in BakeLighting have their geometry in the cached meshes, so only their
      // new renderers are hidden.
      if (!prop.isBaked)
        continue;
      var mrs = prop.GetComponentsInChildren<MeshRenderer>();
      foreach (var mr in mrs)
      {
        if (mr == null || mr.sharedMaterial != mat)
          continue;
        mr.enabled = false;
      }
    }

    for (int i = 0; ; i++)
    {
      var existing = transform.FindChild("Bake_" + i);
      if (existing == null)
        break;
      Destroy(existing.gameObject);
    }

    if (uberMeshs != null)
    {
      SetupBakedMeshRenderers(uberMeshs, mat);
    }
    return true;
  }


  /// <summary>
  /// Both this and OnEnable call Setup; the guard in Setup makes the work happen only once.
  /// </summary>
  void Awake()
  {
    Setup();
  }


  void OnEnable()
  {
    Setup();
  }


  /// <summary>
  /// Bakes again in case no WorldBuilder existed at Awake; otherwise the lightingBaked guard makes
  /// this do nothing.
  /// </summary>
  void Start ()
  {
    BakeLighting();
  }


  /// <summary>
  /// After Generate, the callback runs at once on the same Random, continuing its sequence. Before
  /// Generate, it waits in the queue.
  /// </summary>
  public void OnGenerate(Action<System.Random> callback)
  {
    if (rng != null)
      callback(rng);
    else
      generateQueue.Enqueue(callback);
  }

  public void OnTearDown(Action callback)
  {
    teardownQueue.Enqueue(callback);
  }


  /// <summary>
  /// Callbacks run in registration order on one Random. rng is set only after the queue is empty,
  /// so a callback that registers another during the loop enqueues it, and the loop then runs it
  /// too.
  /// </summary>
  public void Generate(int seed)
  {
    var rng = new System.Random(seed);
    while (generateQueue.Count > 0)
      generateQueue.Dequeue()(rng);
    this.rng = rng;
    if (AddScoreMarker != null)
      AddScoreMarker(this);
  }

  /// <summary>
  /// Runs the teardown callbacks in registration order. Clearing rng makes later OnGenerate calls
  /// queue until the next Generate.
  /// </summary>
  public void TearDown()
  {
    while (teardownQueue.Count > 0)
      teardownQueue.Dequeue()();
    rng = null;
  }
}
