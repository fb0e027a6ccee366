// Part of the start (stands in for Unity's scene and prefab files): builds objects from lines of text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Each line is one of:
///   Path/To/Object : Component Component ...   makes the object, its missing parents and the components;
///                                              a '!' before the path leaves the object inactive.
///   Path/To/Object.Component.field = value     sets a field: @Path (an object, or its component of the
///                                              field's type), [value, value] for arrays and lists,
///                                              "text", a number, true/false or an enum member name.
/// Paths start below the root given to Build; with no root the first part names a scene root object.
/// </summary>
public static class SceneBuilder
{
    static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

    public static GameObject Build(string spec)
    {
        return Build(null, spec);
    }

    public static GameObject Build(GameObject root, string spec)
    {
        GameObject first = null;
        var inactive = new List<GameObject>();
        foreach (string raw in spec.Split('\n'))
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("//"))
                continue;
            int eq = line.IndexOf(" = ", StringComparison.Ordinal);
            if (eq > 0)
            {
                SetField(root, line.Substring(0, eq).Trim(), line.Substring(eq + 3).Trim());
                continue;
            }
            string[] parts = line.Split(new[] { ':' }, 2);
            string path = parts[0].Trim();
            bool off = path.StartsWith("!");
            GameObject go = Make(root, off ? path.Substring(1) : path);
            if (first == null)
                first = go;
            if (off)
                inactive.Add(go);
            if (parts.Length > 1)
                foreach (string name in parts[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    if (go.GetComponent(FindType(name)) == null)
                        go.AddComponent(FindType(name));
        }
        foreach (GameObject go in inactive)
            go.SetActive(false);
        return root ?? first;
    }

    /// <summary>The object at the path below root (or a scene root object), made with its parents when missing.</summary>
    public static GameObject Make(GameObject root, string path)
    {
        string[] names = path.Split('/');
        Transform parent = root != null ? root.transform : null;
        foreach (string name in names)
        {
            Transform next = parent != null ? parent.Find(name) : FindRoot(name);
            if (next == null)
            {
                next = new GameObject(name).transform;
                if (parent != null)
                    next.SetParent(parent, false);
            }
            parent = next;
        }
        return parent.gameObject;
    }

    static Transform FindRoot(string name)
    {
        foreach (GameObject go in Host.ActiveObjects())
            if (go.transform.parent == null && go.name == name)
                return go.transform;
        return null;
    }

    public static Type FindType(string name)
    {
        Type type;
        if (types.TryGetValue(name, out type))
            return type;
        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            if (assembly.IsDynamic)
                continue;
            foreach (Type t in assembly.GetExportedTypes())
                if (t.Name == name && !t.IsNested && typeof(Component).IsAssignableFrom(t))
                    type = t;
        }
        if (type == null)
            throw new ArgumentException("No component type named " + name);
        types[name] = type;
        return type;
    }

    static void SetField(GameObject root, string target, string value)
    {
        int fieldDot = target.LastIndexOf('.');
        int compDot = target.LastIndexOf('.', fieldDot - 1);
        GameObject go = Make(root, target.Substring(0, compDot));
        Component component = go.GetComponent(FindType(target.Substring(compDot + 1, fieldDot - compDot - 1)));
        string name = target.Substring(fieldDot + 1);
        FieldInfo field = null;
        for (Type t = component.GetType(); field == null && t != null; t = t.BaseType)
            field = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        if (field == null)
            throw new ArgumentException("No field " + target);
        field.SetValue(component, Parse(root, field.FieldType, value));
    }

    static object Parse(GameObject root, Type type, string value)
    {
        if (value.StartsWith("["))
        {
            string[] items = value.Trim('[', ']').Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
            Array array = Array.CreateInstance(element, items.Length);
            for (int i = 0; i < items.Length; i++)
                array.SetValue(Parse(root, element, items[i].Trim()), i);
            if (type.IsArray)
                return array;
            var list = (IList)Activator.CreateInstance(type);
            foreach (object item in array)
                list.Add(item);
            return list;
        }
        if (value.StartsWith("@"))
        {
            GameObject go = Make(root, value.Substring(1));
            if (type == typeof(GameObject))
                return go;
            return go.GetComponent(type);
        }
        if (value.StartsWith("\""))
            return value.Trim('"');
        if (type.IsEnum)
            return Enum.Parse(type, value);
        return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }
}
