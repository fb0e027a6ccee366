/*
 * Builds an endless track along +z ahead of a target by chaining pooled WorldSection objects whose
 * names come from a SequenceProducer run over GenerationRules, and it returns sections that fall
 * behind to the pool. Much of its state is static and outlives a scene: the section pool (kept
 * with DontDestroyOnLoad), the per-theme dictionaries of baked section meshes read from and
 * written to a FileCache, the rules and the seed. Awake must run first: it sets instance, loads
 * the cached bakes, seeds the rng, loads both rule sets and builds the pools. Start takes the
 * scene's "StartSection" as the tail of the chain, StartBuild generates it and fills ahead, and
 * Update then calls UpdateSections every frame while a target is set. WorldSection reads instance
 * and bakedSectionMeshes while it bakes its lighting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

public class WorldBuilder : MonoBehaviour
{
  //------------------------------------//
  // Global stuff

  public static WorldBuilder instance;
  /// <summary>
  /// Raised from AddSection with each new section after its steps are counted but before it is
  /// positioned and generated.
  /// </summary>
  public static event Action<WorldSection> onWorldSectionAdded;

  ObjectPool propsPool;

  public GameObject GetProp(string propName)
  {
    return propsPool.GetObject(propName);
  }

  /// <summary>
  /// Before Awake has built the prop pool there is nowhere to return the prop, so it is destroyed
  /// instead.
  /// </summary>
  public void DespawnProp(GameObject prop)
  {
    if (propsPool != null)
    {
      propsPool.ReleaseObject(prop);
    }
    else
    {
      Destroy(prop);
    }
  }


  //------------------------------------//
  // Editing

  static string axiom = "Level";

  /// <summary>
  /// axiom is static, so the new start symbol also holds for later builders; it takes effect the
  /// next time Awake creates the SequenceProducer.
  /// </summary>
  public void SetAxiom(string newAxiom)
  {
    axiom = newAxiom;
  }


  //------------------------------------//
  // Baked section cache - store the final result of clustering to avoid needing to rebake each playthrough

  static FileCache cache;
  /// <summary>
  /// The theme index that LoadSectionMeshes fills; the load callback receives only a stream, so
  /// callers set this before each cache.Load and put it back to -1 afterwards.
  /// </summary>
  static int bakedSectionTheme = -1;

  /// <summary>
  /// Layout: an int32 section count, then for each section its name, a one-byte mesh count and each
  /// mesh as VertexFilteredMeshInfo. Only the current theme's dictionary is written.
  /// </summary>
  static void SaveSectionMeshes(Stream output)
  {
    var writer = new BinaryWriter(output);
    writer.Write(bakedSectionMeshes[ThemeInfo.currentIndex].Count);
    foreach (var pair in bakedSectionMeshes[ThemeInfo.currentIndex])
    {
      writer.Write(pair.Key);
      var meshList = pair.Value;
      writer.Write((byte)meshList.Length);
      foreach (var mesh in meshList)
      {
        var meshInfo = VertexFilteredMeshInfo.FromMesh(mesh);
        meshInfo.Write(output);
      }
    }
  }

  /// <summary>
  /// Counts outside 1 to 1024 reject the file. Every entry is read before any is added to the
  /// dictionary, so a read that fails partway adds nothing.
  /// </summary>
  static bool LoadSectionMeshes(Stream input)
  {
    var reader = new BinaryReader(input);
    var sectionCount = reader.ReadInt32();
    if (sectionCount <= 0 || sectionCount > 1024)
      return false;
    var meshInfo = new VertexFilteredMeshInfo();
    var names = new string[sectionCount];
    var meshes = new Mesh[sectionCount][];
    for (int i = 0; i < sectionCount; i++)
    {
      names[i] = reader.ReadString();
      int count = reader.ReadByte();
      var meshList = new Mesh[count];
      meshes[i] = meshList;
      for (int j = 0; j < count; j++)
      {
        if (!meshInfo.Read(input))
          return false;
        meshList[j] = meshInfo.ToMesh();
      }
    }
    for (int i = 0; i < sectionCount; i++)
    {
      bakedSectionMeshes[bakedSectionTheme].Add(names[i], meshes[i]);
    }
    return true;
  }

  /// <summary>
  /// Indexed by theme. A null entry means the theme is unloaded, or was never allocated on a device
  /// with 512 MB of memory or less.
  /// </summary>
  public static Dictionary<string, Mesh[]>[] bakedSectionMeshes;

  /// <summary>
  /// Destroys the meshes of every theme except exceptTheme and nulls its entry, so the next Awake
  /// reloads that theme from the cache.
  /// </summary>
  public static void UnloadSectionMeshes(int exceptTheme = -1)
  {
    for (int t = 0; t < bakedSectionMeshes.Length; t++)
    {
      if (t == exceptTheme || bakedSectionMeshes[t] == null)
        continue;
      foreach (var pair in bakedSectionMeshes[t])
      {
        if (pair.Value != null)
          foreach (var mesh in pair.Value)
            Destroy(mesh);
      }
      bakedSectionMeshes[t] = null;
    }
  }


  //------------------------------------//
  // World sections

  static ObjectPool sectionsPool;
  /// <summary>
  /// The theme the pooled sections are currently built for; -1 after ThemeTearDown, so the next
  /// Awake treats the pool as built for another theme.
  /// </summary>
  static int sectionsPoolTheme = -1;
  WorldSection firstSection;
  WorldSection lastSection;


  /// <summary>
  /// Walks the chain from firstSection, saving next before clearing the links, and tears down and
  /// pools each section. Clearing target stops Update. The scene's start section is not in this
  /// chain, because StartBuild starts it at the section after it.
  /// </summary>
  public void CleanUpScene()
  {
    if (sectionsPool == null)
      return;
    for (var next = firstSection; next != null; )
    {
      var nextNext = next.next;
      next.previous = null;
      next.next = null;
      next.gameObject.SetActive(false);
      next.TearDown();
      sectionsPool.ReleaseObject(next.gameObject);
      next = nextNext;
    }
    firstSection = null;
    lastSection = null;
    target = null;
  }


  /// <summary>
  /// Runs only when the pool was built for a different theme than the current one. It strips each
  /// pooled section's rule props and baked renderers, then marks the pool with -1 so that Awake
  /// regenerates it.
  /// </summary>
  public static void ThemeTearDown()
  {
    if (sectionsPool != null && sectionsPoolTheme != ThemeInfo.currentIndex)
    {
      var xForm = sectionsPool.transform;
      for (int i = 0; i < xForm.childCount; i++)
      {
        var section = xForm.GetChild(i).GetComponent<WorldSection>();
        if (section != null)
          section.ThemeTearDown();
      }
      sectionsPoolTheme = -1;
    }
  }


  //------------------------------------//
  // Setup

  public int minDistanceFromEnd= 140;
  /// <summary>
  /// How far the target may pass the first section's end point before UpdateSections recycles that
  /// section.
  /// </summary>
  public int minDistanceFromStart = 120;
  /// <summary>
  /// Sum of sectionSteps over every section added since this builder was created.
  /// </summary>
  public int stepCount;
  public Material bakeMaterial;
  public Light bakeLight;

  static GenerationRules rules;
  static GenerationRules prop_rules;
  /// <summary>
  /// The prop rules' logic state for the current theme. The prop rules number their flags
  /// independently of the section rules, so this state is computed against them.
  /// </summary>
  static int rulesState;
  SequenceProducer sequence;
  System.Random rng;
  /// <summary>
  /// -1 means no seed yet. During Awake, the GetRNGSeed hook may set one, for example to repeat an
  /// earlier run.
  /// </summary>
  public static int rngSeed = -1;
  /// <summary>
  /// When set, FromResource prefers the rules saved under this hash over the current rules.
  /// </summary>
  public static string rulesHash;
  public static string propRulesHash;
  public static Action GetRNGSeed;


  /// <summary>
  /// Loads the rules and then loads each terminal symbol's section prefab asynchronously, waiting
  /// for each load before starting the next.
  /// </summary>
  public static IEnumerator PreloadAsync()
  {
    LoadRules();

    foreach (string sectionName in rules.GetTerminalSymbolsSet())
    {
      var request = Resources.LoadAsync<GameObject>(Global.ResourceRoot + "/Sections/" + sectionName);
      yield return request;
    }
  }


  private void Awake ()
  {
    instance = this;
    // Picks the theme and puts on its sky and ambient light before any section bakes.
    SkyboxRenderer.LoadFromResources(-1, true);

    // Created once per process and shared by every later builder.
    if (cache == null)
      cache = new FileCache("lightbake", Global.LightbakeVersion);

    if (bakedSectionMeshes == null)
    {
      // This first Awake allocates one slot per theme. The memory check below decides whether all
      // themes are preloaded or only the current one further on.
      int themeCount = ThemeInfoSet.instance.data.Length;
      bakedSectionMeshes = new Dictionary<string, Mesh[]>[themeCount];
      //Lots of memory for this, so only bother with higher end models
      if (SystemInfo.systemMemorySize > 512)
      {
        for (int t = 0; t < themeCount; t++)
          bakedSectionMeshes[t] = new Dictionary<string, Mesh[]>();

        for (int t = 0; t < themeCount; t++)
        {
          // Tells LoadSectionMeshes which dictionary this cache file fills.
          bakedSectionTheme = t;
          cache.Load(ThemeInfoSet.instance.data[t].name + ".vfm", LoadSectionMeshes);
        }
        bakedSectionTheme = -1;
      }
    }
    // Reached when the current theme's meshes are not loaded, either on low memory or after
    // UnloadSectionMeshes. Only that theme is then loaded.
    if (bakedSectionMeshes[ThemeInfo.currentIndex] == null)
    {
      bakedSectionTheme = ThemeInfo.currentIndex;
      bakedSectionMeshes[bakedSectionTheme] = new Dictionary<string, Mesh[]>();
      cache.Load(ThemeInfoSet.instance.data[bakedSectionTheme].name + ".vfm", LoadSectionMeshes);
      bakedSectionTheme = -1;
    }
    // False when the cache gave no meshes for this theme; in that case a store of the theme's
    // meshes is requested at the end of Awake, after the pools are set up.
    bool haveCachedBakes = bakedSectionMeshes[ThemeInfo.currentIndex].Count > 0;


    // The pool left over from an earlier scene was built for another theme. Each pooled section
    // tries to rebuild from the cached meshes; if any cannot, the whole pool is destroyed and
    // rebuilt further down.
    if (sectionsPool != null && sectionsPoolTheme != ThemeInfo.currentIndex)
    {
      //Ideally, this would destroy all the section instances, and then regenerate from the pooled models directly
      //But because of the inheritance patterns here, that basically results in an infinite loop
      var xForm = sectionsPool.transform;
      for (int i = 0; i < xForm.childCount; i++)
      {
        var section = xForm.GetChild(i).GetComponent<WorldSection>();
        if (section == null || !section.TryRegenerate())
        {
          Destroy(sectionsPool.gameObject);
          sectionsPool = null;
          break;
        }
      }
      // This is also set when the pool was destroyed; the rebuild below then sets it again.
      sectionsPoolTheme = ThemeInfo.currentIndex;
    }

    // The seed is reset on each Awake. When the hook supplies none, a random seed is drawn and
    // then used to seed rng, so rngSeed alone reproduces the run.
    rngSeed = -1;
    if (GetRNGSeed != null)
      GetRNGSeed();
    if (rngSeed < 0)
    {
      rng = new System.Random();
      rngSeed = rng.Next();
    }
    rng = new System.Random(rngSeed);
    LoadRules();
    LoadPropRules();

    // The section pool is built once from every prefab under Sections and kept across scene loads.
    if (sectionsPool == null)
    {
      GameObject[] allSections = Resources.LoadAll<GameObject>(Global.ResourceRoot + "/Sections");
      var poolObject = new GameObject();
      GameObject.DontDestroyOnLoad(poolObject);
      poolObject.name = "Section_Pool";
      sectionsPool = poolObject.AddComponent<ObjectPool>();
      sectionsPool.Init(allSections, true);
      sectionsPoolTheme = ThemeInfo.currentIndex;
    }

    // The sequence starts from axiom, with the section rules' logic state for the current theme's
    // flags.
    sequence = new SequenceProducer(rules, axiom, rng, rules.GetLogicState(ThemeInfo.current.stateFlags));

    // Prop prefabs come from the common folder and the theme folder. This pool is not kept across
    // loads, so it goes with the scene.
    var propArrays = new GameObject[][]
    {
      Resources.LoadAll<GameObject>("Common/Props"),
      Resources.LoadAll<GameObject>(Global.ResourceRoot + "/Props")
    };
    var propPoolObject = new GameObject();
    propPoolObject.name = "Prop_Pool";
    propsPool = propPoolObject.AddComponent<ObjectPool>();
    propsPool.Init(propArrays, true);


    if (!haveCachedBakes)
    {
      // SaveSectionMeshes writes the current theme's dictionary as it stands when the cache runs
      // the callback.
      cache.Store(ThemeInfo.current.name + ".vfm", SaveSectionMeshes);
    }
  }

  /// <summary>
  /// instance is cleared only if it still points here, so a newer builder that replaced it is left
  /// alone.
  /// </summary>
  private void OnDestroy()
  {
    CleanUpScene();
    if (this == instance)
      instance = null;
  }


  /// <summary>
  /// Without a "StartSection" object carrying a WorldSection, lastSection stays unset and
  /// StartBuild cannot be used.
  /// </summary>
  void Start ()
  {
    GameObject startSectionObj = GameObject.Find("StartSection");
    WorldSection startSection = startSectionObj == null ? null : startSectionObj.GetComponent<WorldSection>();
    if (startSection == null)
      return;
    lastSection = startSection;
  }


  /// <summary>
  /// The start section is generated first. Sections are then added, at most 40, until the chain's
  /// end is at least minDistanceFromEnd ahead of the target. For example, with the target at z 0, a
  /// start section ending at 20 and sections 30 long, sections ending at 50, 80, 110 and 140 are
  /// added, and the loop stops at 140. firstSection begins after the start section, so
  /// UpdateSections never recycles the start section.
  /// </summary>
  public void StartBuild(Transform target)
  {
    this.target = target;
    var initialSection = lastSection;
    initialSection.Generate(rng.Next());
    float atZ = target.position.z;
    int tries = 0;
    while ((int)(lastSection.GetEndPoint().position.z - atZ) < minDistanceFromEnd && tries++ < 40)
    {
      AddSection();
    }
    firstSection = initialSection.next;
  }


  /// <summary>
  /// A leading "-" on a symbol means the section is placed reversed. If the pool yields no object,
  /// nothing is added, although the sequence has already advanced.
  /// </summary>
  void AddSection()
  {
    var nextSymbol = sequence.GetNextSymbol();
    bool reverse = false;
    if (nextSymbol.StartsWith("-"))
    {
      nextSymbol = nextSymbol.Substring(1);
      reverse = true;
    }
    GameObject nextSectionObj = sectionsPool.GetObject(nextSymbol);
    if (nextSectionObj == null)
      return;
    WorldSection nextSection = nextSectionObj.GetComponent<WorldSection>();
    
    stepCount += nextSection.sectionSteps;
    if (onWorldSectionAdded != null)
      onWorldSectionAdded(nextSection);

    // In the forward case, the position is chosen so the section's startPoint lands on the
    // previous end.
    Vector3 prevEnd = lastSection.GetEndPoint().position;
    if (reverse)
    {
      // Rotating 180° about y maps a local (x, y, z) to (-x, y, -z), and the endPoint becomes the
      // entry. For an endPoint at local (1, 0, 30), the position is prevEnd + (1, 0, 30), which
      // puts the rotated endPoint on prevEnd.
      var nextStart = nextSection.endPoint.localPosition;
      nextSection.xForm.position = prevEnd - new Vector3(-nextStart.x, nextStart.y, -nextStart.z);
      nextSection.xForm.localRotation = Quaternion.Euler(0, 180, 0);
    }
    else
    {
      nextSection.xForm.position = prevEnd - nextSection.startPoint.localPosition;
      nextSection.xForm.localRotation = Quaternion.identity;
    }
    // This makes GetStartPoint and GetEndPoint swap for this section.
    nextSection.reversed = reverse;
    nextSection.previous = lastSection;
    lastSection.next = nextSection;

    lastSection = nextSection;
    nextSectionObj.SetActive(true);
    // The section is activated before Generate, so its OnEnable setup has already run when the
    // generate callbacks fire.
    nextSection.Generate(rng.Next());
  }


  /// <summary>
  /// Each call adds at most one section and recycles at most one, so catching up after a large jump
  /// takes several frames.
  /// </summary>
  public void UpdateSections()
  {
    float targetZ = target.position.z;
    float lastEndZ = lastSection.GetEndPoint().position.z;
    
    int distToBuildTopOut = (int)(lastEndZ-targetZ);
    if (distToBuildTopOut < minDistanceFromEnd)
    {
      AddSection();
    }

    float firstEndZ = firstSection.GetEndPoint().position.z;
    // The first section is recycled once the target is more than minDistanceFromStart past its end
    // point.
    if (targetZ-firstEndZ > minDistanceFromStart)
    {
      var newFirstSection = firstSection.next;
      
      firstSection.gameObject.SetActive(false);
      firstSection.TearDown();
      firstSection.next = null;
      newFirstSection.previous = null;
      sectionsPool.ReleaseObject(firstSection.gameObject);

      firstSection = newFirstSection;
    }
  }


  /// <summary>
  /// Null before StartBuild and after CleanUpScene; Update does nothing while it is null.
  /// </summary>
  Transform target;

  private void Update ()
  {
    if (target == null)
      return;
    UpdateSections();
  }


  public WorldSection GetFirstSection()
  {
    return firstSection;
  }


  public WorldSection GetLastSection()
  {
    return lastSection;
  }



  /// <summary>
  /// Covers the chain from firstSection to the end, so the start section is not visited.
  /// </summary>
  public void ForEachActiveSection(Action<WorldSection> action)
  {
    for (var section = firstSection; section != null; section = section.next)
    {
      action(section);
    }
  }



  //------------------------------------//
  // Logging

  public void LogCounts()
  {
    sectionsPool.LogCounts("sectionsPoolCounts");
    propsPool.LogCounts("propsPoolCounts");
  }



  //------------------------------------//
  // Rules

  private static void LoadRules()
  {
    // Called from both PreloadAsync and Awake. Each call reparses the rules, choosing them by
    // rulesHash.
    rules = GenerationRules.FromResource(Global.ResourceRoot + "/rules", rulesHash);
  }

  private static void LoadPropRules()
  {
    prop_rules = GenerationRules.FromResource(Global.ResourceRoot + "/prop_rules", propRulesHash);
    rulesState = prop_rules.GetLogicState(ThemeInfo.current.stateFlags);
  }

  public static GenerationRules GetRules()
  {
    return rules;
  }

  public static GenerationRules GetPropRules()
  {
    return prop_rules;
  }

  public static int GetPropRulesStateForTheme()
  {
    return rulesState;
  }
}
