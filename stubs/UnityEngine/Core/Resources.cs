// Stand-in for the Unity engine: Resources (files under <app>/Resources, JSON ScriptableObjects, host-registered prefabs), TextAsset, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        internal static void Reset()
        {
            s_Cache.Clear();
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        // The same asset object is returned for the same path and type, as in Unity.
        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + "|" + path;
            Object asset;
            if (s_Cache.TryGetValue(key, out asset) && asset)
            {
                return asset;
            }
            asset = LoadUncached(path, systemTypeInstance);
            if ((object)asset != null)
            {
                s_Cache[key] = asset;
            }
            return asset;
        }

        static Object LoadUncached(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                GameObject go = Engine.LoadPrefab(path);
                if ((object)go != null || type == typeof(GameObject))
                {
                    return go;
                }
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = Engine.LoadPrefab(path);
                return (object)go != null ? go.GetComponent(type) : null;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                string json = Path.Combine(Root, path + ".json");
                return File.Exists(json) ? JsonAsset.Read(json, type, name) : null;
            }
            string file = FindFile(path);
            if (file == null)
            {
                return null;
            }
            Object asset;
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                // With type Object any found file, images included, comes back as a TextAsset,
                // whereas Unity gives the file's own asset type, such as a Texture2D.
                asset = new TextAsset(File.ReadAllBytes(file));
            }
            else if (type == typeof(Texture2D) || type == typeof(Sprite))
            {
                Texture2D texture = new Texture2D(0, 0);
                texture.LoadImage(File.ReadAllBytes(file));
                texture.name = name;
                asset = type == typeof(Sprite)
                    ? Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f))
                    : texture;
            }
            else
            {
                // Any other type with a matching file of any extension yields a blank instance of
                // that type; Unity returns null when no asset of the requested type exists at the
                // path.
                asset = JsonAsset.CreateBlank(type);
            }
            if ((object)asset != null)
            {
                asset.name = name;
            }
            return asset;
        }

        // Resources/<path>.<any extension>
        static string FindFile(string path)
        {
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            List<string> files = new List<string>();
            foreach (string f in Directory.GetFiles(dir, name + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta"))
                {
                    files.Add(f);
                }
            }
            files.Sort(StringComparer.Ordinal);
            return files.Count > 0 ? files[0] : null;
        }

        // Everything of the type under the folder (subfolders too), in path order.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<string> paths = new List<string>();
            if (typeof(T) == typeof(GameObject) || typeof(Component).IsAssignableFrom(typeof(T)))
            {
                foreach (string p in Engine.prefabBuilders.Keys)
                {
                    if (p == path || p.StartsWith(path.TrimEnd('/') + "/"))
                    {
                        paths.Add(p);
                    }
                }
            }
            else
            {
                string dir = Path.Combine(Root, path);
                if (Directory.Exists(dir))
                {
                    foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                    {
                        if (f.EndsWith(".meta"))
                        {
                            continue;
                        }
                        string rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
                        int dot = rel.LastIndexOf('.');
                        if (dot > rel.LastIndexOf('/'))
                        {
                            rel = rel.Substring(0, dot);
                        }
                        if (!paths.Contains(rel))
                        {
                            paths.Add(rel);
                        }
                    }
                }
                else
                {
                    paths.Add(path);
                }
            }
            paths.Sort(StringComparer.Ordinal);
            List<T> found = new List<T>();
            foreach (string p in paths)
            {
                T asset = Load<T>(p);
                if ((object)asset != null)
                {
                    found.Add(asset);
                }
            }
            return found.ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            // Loads synchronously right away and makes the request without passing it the loaded
            // asset; Unity's LoadAsync loads in the background and hands the asset over through
            // the request.
            Load<T>(path);
            return new ResourceRequest();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Unloads nothing and leaves the load cache intact; Unity frees assets that nothing
            // references.
            return new AsyncOperation();
        }
    }

    // Fills an asset's serialized (public) fields by name from JSON.
    internal static class JsonAsset
    {
        internal static Object Read(string file, Type type, string name)
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
            {
                Object asset = (Object)Convert(doc.RootElement, type);
                asset.name = name;
                return asset;
            }
        }

        internal static Object CreateBlank(Type type)
        {
            if (type.IsAbstract)
            {
                return null;
            }
            return (Object)Activator.CreateInstance(type, true);
        }

        static void Fill(object target, JsonElement obj)
        {
            foreach (JsonProperty prop in obj.EnumerateObject())
            {
                FieldInfo field = FindField(target.GetType(), prop.Name);
                if (field != null)
                {
                    field.SetValue(target, Convert(prop.Value, field.FieldType));
                }
            }
        }

        static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Skips non-public fields even when they are marked SerializeField, which
                    // Unity serializes.
                    if (!f.IsPublic || f.IsNotSerialized)
                    {
                        continue;
                    }
                    if (f.Name == name)
                    {
                        return f;
                    }
                }
            }
            return null;
        }

        static object Convert(JsonElement v, Type type)
        {
            if (v.ValueKind == JsonValueKind.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(string))
            {
                return v.GetString();
            }
            if (type == typeof(bool))
            {
                return v.GetBoolean();
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, v.GetInt64());
            }
            if (type == typeof(long))
            {
                return v.GetInt64();
            }
            if (type.IsPrimitive)
            {
                return System.Convert.ChangeType(v.GetDouble(), type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                Array array = Array.CreateInstance(element, v.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in v.EnumerateArray())
                {
                    array.SetValue(Convert(item, element), i++);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in v.EnumerateArray())
                {
                    list.Add(Convert(item, element));
                }
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                // a string names another asset by its Resources path; an object is an asset inline
                if (v.ValueKind == JsonValueKind.String)
                {
                    return Resources.Load(v.GetString(), type);
                }
                if (v.ValueKind != JsonValueKind.Object)
                {
                    return null;
                }
                Object asset = CreateBlank(type);
                Fill(asset, v);
                if (asset is ScriptableObject)
                {
                    Engine.SendAwakeAndEnable((ScriptableObject)asset);
                }
                return asset;
            }
            object instance = Activator.CreateInstance(type, true);
            Fill(instance, v);
            return instance;
        }
    }

    public partial class TextAsset : Object
    {
        internal byte[] m_Bytes;

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(m_Bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public byte[] bytes { get { return m_Bytes; } }

        public override string ToString()
        {
            return text;
        }
    }

    public partial class ScriptableObject : Object
    {
    }
}
