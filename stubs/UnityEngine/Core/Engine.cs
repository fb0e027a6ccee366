// Stand-in for the Unity engine: the player loop (lifecycle messages, frames, coroutines, destroys, Instantiate, scene loads).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        // Scene components other than Transforms, in creation order (the order messages are sent in).
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Component> pendingStart = new List<Component>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();

        internal sealed class SceneEntry
        {
            public int buildIndex;
            public string name;
            public Action build;
        }

        internal static readonly List<SceneEntry> scenes = new List<SceneEntry>();
        internal static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        internal static int prefabDepth;        // > 0 while a prefab is being built: new objects are assets
        internal static bool deferLifecycle;    // while a scene is being built: Awake/OnEnable wait for the end

        // ---- messages ----

        sealed class Messages
        {
            /// <summary>
            /// Only these eight messages are ever sent to scripts; Unity also sends others, such as
            /// OnApplicationPause, OnApplicationQuit, OnValidate and the physics and collision
            /// messages, which no script receives here.
            /// </summary>
            public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy;
        }

        static readonly Dictionary<Type, Messages> messageCache = new Dictionary<Type, Messages>();

        static readonly HashSet<Type> coreTypes = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject)
        };

        static Messages MessagesOf(Type type)
        {
            Messages m;
            if (!messageCache.TryGetValue(type, out m))
            {
                m = new Messages
                {
                    Awake = FindMessage(type, "Awake"),
                    OnEnable = FindMessage(type, "OnEnable"),
                    Start = FindMessage(type, "Start"),
                    FixedUpdate = FindMessage(type, "FixedUpdate"),
                    Update = FindMessage(type, "Update"),
                    LateUpdate = FindMessage(type, "LateUpdate"),
                    OnDisable = FindMessage(type, "OnDisable"),
                    OnDestroy = FindMessage(type, "OnDestroy"),
                };
                messageCache[type] = m;
            }
            return m;
        }

        // The most derived declaration (of any visibility) wins, as in Unity.
        static MethodInfo FindMessage(Type type, string name)
        {
            for (Type t = type; t != null && !coreTypes.Contains(t); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }

        static void Call(object target, MethodInfo method)
        {
            if (method == null)
            {
                return;
            }
            try
            {
                // A message declared as IEnumerator, such as a coroutine Start, is invoked but its
                // returned enumerator is dropped, so none of its body runs; Unity runs such a
                // Start as a coroutine.
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                // An exception thrown by a message is rethrown to the caller, which ends the rest
                // of the frame, load or destroy in progress; Unity logs it and goes on with the
                // other scripts.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static void SendAwakeAndEnable(ScriptableObject so)
        {
            Messages m = MessagesOf(so.GetType());
            Call(so, m.Awake);
            Call(so, m.OnEnable);
        }

        // ---- objects and lifecycle ----

        internal static void Register(GameObject go)
        {
            go.m_IsAsset = prefabDepth > 0;
            if (!go.m_IsAsset)
            {
                sceneObjects.Add(go);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.m_GameObject.m_IsAsset)
            {
                return;
            }
            components.Add(c);
            if (!deferLifecycle && c.m_GameObject.activeInHierarchy)
            {
                Activate(c);
            }
        }

        // Awake once, then OnEnable if enabled and still active; queues Start.
        static void Activate(Component c)
        {
            if (c.m_Destroyed)
            {
                return;
            }
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Call(c, MessagesOf(c.GetType()).Awake);
            }
            if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy)
            {
                return;
            }
            Behaviour b = c as Behaviour;
            if (b != null && !b.m_Enabled)
            {
                return;
            }
            if (!c.m_EnabledState)
            {
                c.m_EnabledState = true;
                Call(c, MessagesOf(c.GetType()).OnEnable);
            }
            if (!c.m_Started && !c.m_StartQueued && c.m_EnabledState)
            {
                c.m_StartQueued = true;
                pendingStart.Add(c);
            }
        }

        static void Disable(Component c, bool stopCoroutines)
        {
            if (c.m_EnabledState)
            {
                c.m_EnabledState = false;
                Call(c, MessagesOf(c.GetType()).OnDisable);
            }
            if (stopCoroutines && c is MonoBehaviour)
            {
                StopCoroutines((MonoBehaviour)c);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if ((object)b.m_GameObject == null || b.m_GameObject.m_IsAsset || !b.m_Awoken || b.m_Destroyed || !b.m_GameObject.activeInHierarchy)
            {
                return;
            }
            if (b.m_Enabled)
            {
                Activate(b);
            }
            else
            {
                Disable(b, false);
            }
        }

        // The objects of go's subtree that are active in hierarchy, or null when no messages are due.
        internal static List<GameObject> ActiveSubtree(GameObject go)
        {
            if (go.m_IsAsset || deferLifecycle)
            {
                return null;
            }
            return CollectActive(go);
        }

        static List<GameObject> CollectActive(GameObject go)
        {
            List<GameObject> list = new List<GameObject>();
            if (go.activeInHierarchy)
            {
                CollectActive(go, list);
            }
            return list;
        }

        static void CollectActive(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.m_Transform.m_Children)
            {
                if (child.m_GameObject.m_ActiveSelf)
                {
                    CollectActive(child.m_GameObject, list);
                }
            }
        }

        static void CollectAll(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.m_Transform.m_Children)
            {
                CollectAll(child.m_GameObject, list);
            }
        }

        // After SetActive or SetParent: OnDisable for what went inactive, Awake/OnEnable for what became active.
        internal static void ActiveChanged(GameObject go, List<GameObject> before)
        {
            if (before == null || go.m_Destroyed)
            {
                return;
            }
            List<GameObject> after = CollectActive(go);
            HashSet<GameObject> beforeSet = new HashSet<GameObject>(before, ReferenceEqualityComparer.Instance);
            HashSet<GameObject> afterSet = new HashSet<GameObject>(after, ReferenceEqualityComparer.Instance);
            foreach (GameObject g in before)
            {
                if (!afterSet.Contains(g))
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        Disable(c, true);
                    }
                }
            }
            foreach (GameObject g in after)
            {
                if (!beforeSet.Contains(g))
                {
                    ActivateObject(g);
                }
            }
        }

        static void ActivateObject(GameObject g)
        {
            foreach (Component c in g.m_Components.ToArray())
            {
                if (!g.activeInHierarchy)
                {
                    return;
                }
                Activate(c);
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj)
        {
            if (!obj || IsAsset(obj) || pendingDestroy.Contains(obj))
            {
                return;
            }
            pendingDestroy.Add(obj);
        }

        // Unity refuses to destroy assets (prefabs).
        static bool IsAsset(Object obj)
        {
            GameObject go = obj as GameObject;
            if ((object)go == null && obj is Component)
            {
                go = ((Component)obj).m_GameObject;
            }
            return (object)go != null && go.m_IsAsset;
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_Destroyed)
            {
                return;
            }
            if (obj is GameObject)
            {
                DestroyGameObject((GameObject)obj);
            }
            else if (obj is Transform)
            {
                // Destroying a Transform is silently ignored here; Unity refuses it too, but logs
                // an error.
                return;
            }
            else if (obj is Component)
            {
                Component c = (Component)obj;
                Disable(c, true);
                if (c.m_Awoken)
                {
                    Call(c, MessagesOf(c.GetType()).OnDestroy);
                }
                c.m_Destroyed = true;
                c.m_GameObject.m_Components.Remove(c);
            }
            else
            {
                // Any other object, a ScriptableObject included, is only marked destroyed and gets
                // no OnDisable or OnDestroy; Unity sends both to a ScriptableObject when it is
                // destroyed.
                obj.m_Destroyed = true;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            List<GameObject> all = new List<GameObject>();
            CollectAll(go, all);
            if (!go.m_IsAsset)
            {
                foreach (GameObject g in CollectActive(go))
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        Disable(c, true);
                    }
                }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        if (c.m_Awoken && !c.m_Destroyed)
                        {
                            Call(c, MessagesOf(c.GetType()).OnDestroy);
                        }
                    }
                }
            }
            Transform parent = go.m_Transform.m_Parent;
            if (parent != null)
            {
                parent.m_Children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
            }
            MarkDestroyed(all);
        }

        static void MarkDestroyed(List<GameObject> all)
        {
            foreach (GameObject g in all)
            {
                g.m_Destroyed = true;
                foreach (Component c in g.m_Components)
                {
                    c.m_Destroyed = true;
                    if (c is MonoBehaviour)
                    {
                        StopCoroutines((MonoBehaviour)c);
                    }
                }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null || owner.m_Destroyed || owner.m_GameObject.m_IsAsset || !owner.m_GameObject.activeInHierarchy)
            {
                return null;
            }
            Coroutine co = new Coroutine();
            co.m_Owner = owner;
            co.m_Stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.m_Owner == (object)owner)
                {
                    co.m_Done = true;
                }
            }
        }

        // Runs the routine to its next yield; a yielded IEnumerator runs to its end first.
        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch
                {
                    co.m_Done = true;
                    // An exception ends this coroutine and is rethrown into StartCoroutine or the
                    // frame; Unity logs it, ends only that coroutine and goes on.
                    throw;
                }
                if (co.m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                    {
                        co.m_Done = true;
                    }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator)
                {
                    co.m_Stack.Push((IEnumerator)yielded);
                    continue;
                }
                // Anything else that is yielded, a Coroutine included, only waits for a later
                // frame and resumes there after Update; Unity makes a yielded Coroutine wait until
                // that coroutine has ended.
                co.m_WaitFrame = Time.s_FrameCount;
                if (yielded is WaitForSeconds)
                {
                    co.m_ResumeTime = Time.s_Time + ((WaitForSeconds)yielded).m_Seconds;
                }
                return;
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.m_Done)
                {
                    continue;
                }
                if (co.m_Owner.m_Destroyed)
                {
                    co.m_Done = true;
                    continue;
                }
                if (Time.s_FrameCount <= co.m_WaitFrame || Time.s_Time < co.m_ResumeTime)
                {
                    continue;
                }
                co.m_ResumeTime = 0;
                Advance(co);
            }
        }

        // ---- the frame ----

        internal static void Step(float dt)
        {
            Time.s_FrameCount++;
            Time.s_UnscaledDeltaTime = dt;
            Time.s_UnscaledTime += dt;
            Time.s_DeltaTime = dt * Time.s_TimeScale;
            Time.s_Time += Time.s_DeltaTime;

            RunStarts();
            // Neither dt nor the number of fixed steps in one frame is capped, so a long dt runs
            // every missed FixedUpdate; Unity limits a frame's time to Time.maximumDeltaTime.
            while (Time.s_FixedDeltaTime > 0 && Time.s_FixedTime + Time.s_FixedDeltaTime <= Time.s_Time + 1e-6)
            {
                Time.s_FixedTime += Time.s_FixedDeltaTime;
                Time.s_InFixedStep = true;
                try
                {
                    SendToAll(m => m.FixedUpdate);
                }
                finally
                {
                    Time.s_InFixedStep = false;
                }
            }
            RunStarts();
            SendToAll(m => m.Update);
            RunCoroutines();
            SendToAll(m => m.LateUpdate);

            int count = posted.Count;
            Action action;
            for (int i = 0; i < count && posted.TryDequeue(out action); i++)
            {
                action();
            }

            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object obj in batch)
                {
                    DestroyNow(obj);
                }
            }
            sceneObjects.RemoveAll(g => g.m_Destroyed);
            components.RemoveAll(c => c.m_Destroyed);
            coroutines.RemoveAll(c => c.m_Done);
            Input.EndFrame();
        }

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                Component[] batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (Component c in batch)
                {
                    c.m_StartQueued = false;
                    if (c.m_Destroyed || c.m_Started || !c.m_EnabledState)
                    {
                        continue;
                    }
                    c.m_Started = true;
                    Call(c, MessagesOf(c.GetType()).Start);
                }
            }
        }

        static void SendToAll(Func<Messages, MethodInfo> message)
        {
            foreach (Component c in components.ToArray())
            {
                MethodInfo m = message(MessagesOf(c.GetType()));
                if (m != null && !c.m_Destroyed && c.m_Started && c.m_EnabledState)
                {
                    Call(c, m);
                }
            }
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject;
            if ((object)source == null && original is Component)
            {
                source = ((Component)original).m_GameObject;
            }
            if ((object)source == null)
            {
                Object copy = original.ShallowCopy();
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<GameObject> made = new List<GameObject>();
            GameObject root = CopyTree(source, map, made);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            root.m_Name = source.m_Name + "(Clone)";
            if (parent != null)
            {
                root.m_Transform.SetParentRaw(parent, worldPositionStays);
            }
            if (position.HasValue)
            {
                root.m_Transform.position = position.Value;
                root.m_Transform.rotation = rotation.Value;
            }
            if (!root.m_IsAsset)
            {
                foreach (GameObject g in made)
                {
                    foreach (Component c in g.m_Components)
                    {
                        if (!(c is Transform))
                        {
                            components.Add(c);
                        }
                    }
                }
                if (!deferLifecycle)
                {
                    foreach (GameObject g in made)
                    {
                        if (!g.m_Destroyed && g.activeInHierarchy)
                        {
                            ActivateObject(g);
                        }
                    }
                }
            }
            return original is GameObject ? root : map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<GameObject> made)
        {
            GameObject g = new GameObject(true);
            g.m_Name = src.m_Name;
            g.m_ActiveSelf = src.m_ActiveSelf;
            g.layer = src.layer;
            g.tag = src.tag;
            Register(g);
            made.Add(g);
            map[src] = g;
            foreach (Component c in src.m_Components)
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = g;
                if (c is Transform)
                {
                    Transform t = (Transform)c;
                    Transform tc = (Transform)copy;
                    tc.m_LocalPosition = t.m_LocalPosition;
                    tc.m_LocalRotation = t.m_LocalRotation;
                    tc.m_LocalScale = t.m_LocalScale;
                    g.m_Transform = tc;
                }
                else if (c is Behaviour)
                {
                    ((Behaviour)copy).m_Enabled = ((Behaviour)c).m_Enabled;
                }
                g.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                GameObject cg = CopyTree(child.m_GameObject, map, made);
                cg.m_Transform.m_Parent = g.m_Transform;
                g.m_Transform.m_Children.Add(cg.m_Transform);
            }
            return g;
        }

        sealed class FieldSpec
        {
            public FieldInfo field;
            public bool serialized;
        }

        static readonly Dictionary<Type, List<FieldSpec>> fieldCache = new Dictionary<Type, List<FieldSpec>>();

        static List<FieldSpec> FieldsOf(Type type)
        {
            List<FieldSpec> list;
            if (!fieldCache.TryGetValue(type, out list))
            {
                list = new List<FieldSpec>();
                for (Type t = type; t != null && !coreTypes.Contains(t); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Only public fields without [NonSerialized] count as serialized; a
                        // private [SerializeField] field, which Unity serializes, is handled like
                        // other private state, so an array, List, [Serializable] object or null in
                        // it is not carried to the copy.
                        list.Add(new FieldSpec
                        {
                            field = f,
                            serialized = f.IsPublic && !f.IsNotSerialized,
                        });
                    }
                }
                fieldCache[type] = list;
            }
            return list;
        }

        // Values, strings and object references are copied (references into the copied hierarchy remapped);
        // serialized arrays, lists and [Serializable] classes are copied deep; other private state (and
        // delegates) keep what the new component's constructor made, as Unity only copies serialized data.
        static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldSpec spec in FieldsOf(src.GetType()))
            {
                object value = spec.field.GetValue(src);
                if (value is Object)
                {
                    spec.field.SetValue(dst, Remap((Object)value, map));
                }
                else if (value == null)
                {
                    if (spec.serialized)
                    {
                        // A null stays null on the copy; in an array, List or [Serializable] class
                        // field, Unity's copy would hold an empty array or List or a new instance
                        // instead.
                        spec.field.SetValue(dst, null);
                    }
                }
                else if (value is string || value.GetType().IsValueType)
                {
                    // Private and [NonSerialized] values and strings are copied too, as are object
                    // references in any field; Unity carries over only serialized fields, so its
                    // copy keeps the constructor's values there.
                    spec.field.SetValue(dst, value);
                }
                else if (spec.serialized && !(value is Delegate))
                {
                    spec.field.SetValue(dst, CopyValue(value, map, 0));
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsValueType || depth > 10)
            {
                return value;
            }
            if (value is Object)
            {
                return Remap((Object)value, map);
            }
            Type type = value.GetType();
            Array array = value as Array;
            if (array != null && array.Rank == 1)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    copy.Add(CopyValue(item, map, depth + 1));
                }
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate)
                && (type.Namespace == null || !type.Namespace.StartsWith("System")))
            {
                object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
                    }
                }
                return copy;
            }
            // Anything else, such as a Dictionary, a HashSet or a multi-dimensional array, is
            // shared by original and copy; Unity does not serialize these, so its copy keeps its
            // own value from the constructor.
            return value;
        }

        static Object Remap(Object o, Dictionary<Object, Object> map)
        {
            Object copy;
            return map.TryGetValue(o, out copy) ? copy : o;
        }

        // ---- prefabs and scenes ----

        internal static GameObject LoadPrefab(string path)
        {
            GameObject go;
            if (prefabs.TryGetValue(path, out go))
            {
                return go;
            }
            Func<GameObject> build;
            if (!prefabBuilders.TryGetValue(path, out build))
            {
                return null;
            }
            prefabDepth++;
            try
            {
                go = build();
            }
            finally
            {
                prefabDepth--;
            }
            go.m_Name = path.Substring(path.LastIndexOf('/') + 1);
            prefabs[path] = go;
            return go;
        }

        internal static void LoadScene(SceneEntry entry)
        {
            foreach (GameObject go in sceneObjects.ToArray())
            {
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad)
                {
                    DestroyNow(go);
                }
            }
            SceneManager.s_Active = new Scene(entry.buildIndex, entry.name);
            int start = sceneObjects.Count;
            deferLifecycle = true;
            try
            {
                entry.build();
            }
            finally
            {
                deferLifecycle = false;
            }
            foreach (GameObject g in sceneObjects.GetRange(start, sceneObjects.Count - start))
            {
                if (!g.m_Destroyed && g.activeInHierarchy)
                {
                    ActivateObject(g);
                }
            }
        }

        // Host.Reset: every object is dropped. Scene objects go as they do when a scene is unloaded, so that
        // OnDisable and OnDestroy drop their hooks; assets go without messages.
        internal static void Clear()
        {
            foreach (GameObject go in sceneObjects.ToArray())
            {
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null)
                {
                    DestroyNow(go);
                }
            }
            List<GameObject> all = new List<GameObject>(sceneObjects);
            all.AddRange(prefabs.Values);
            foreach (GameObject go in all)
            {
                List<GameObject> tree = new List<GameObject>();
                CollectAll(go, tree);
                MarkDestroyed(tree);
            }
            sceneObjects.Clear();
            components.Clear();
            coroutines.Clear();
            pendingStart.Clear();
            pendingDestroy.Clear();
            Action dropped;
            while (posted.TryDequeue(out dropped))
            {
            }
            scenes.Clear();
            prefabBuilders.Clear();
            prefabs.Clear();
            prefabDepth = 0;
            deferLifecycle = false;
            SceneManager.s_Active = new Scene(-1, null);
        }
    }
}
