using UnityEngine;
using System;
using System.IO;

/// <summary>
/// Files kept in a folder of the data folder. Each file starts with the cache's version, and a
/// file of another version counts as missing.
/// </summary>
public class FileCache
{
    string name;
    int version;

    public FileCache(string name, int version)
    {
        this.name = name;
        this.version = version;
    }

    string GetPath(string filename)
    {
        return Path.Combine(Application.persistentDataPath, name, filename);
    }

    /// <summary>
    /// Runs the loader at once on the file after its version. A file of another version, a file
    /// that ends too soon, or one the loader refuses is deleted.
    /// </summary>
    public void Load(string filename, Func<Stream, bool> loader)
    {
        string path = GetPath(filename);
        if (!File.Exists(path))
            return;
        bool loaded;
        using (var stream = File.OpenRead(path))
        {
            try
            {
                loaded = new BinaryReader(stream).ReadInt32() == version && loader(stream);
            }
            catch (EndOfStreamException)
            {
                loaded = false;
            }
        }
        if (!loaded)
            File.Delete(path);
    }

    public void Store(string filename, Action<Stream> saver)
    {
        string path = GetPath(filename);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (var stream = File.Create(path))
        {
            new BinaryWriter(stream).Write(version);
            saver(stream);
        }
    }
}
