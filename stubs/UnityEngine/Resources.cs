// Stand-in for UnityEngine.Resources: Assets/Resources/<path>.* — views give prefabs, text files TextAssets, missing art and sound blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly string[] TextExtensions = { ".txt", ".lua", ".xml", ".bytes", ".json", ".csv" };

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        /// <summary>A GameObject (or a component type) comes from a view, a prefab loaded once and kept outside the scene;
        /// null when there is no view, except under atlas/, which gives a blank atlas (a UIAtlas when NGUI is loaded).
        /// A TextAsset comes from a text file. Texture, Texture2D, AudioClip and Material are blank placeholders named
        /// like the file (the path's last part). Untyped: the view, else the text file, else null.</summary>
        public static Object Load(string path, Type type)
        {
            bool component = typeof(Component).IsAssignableFrom(type);
            if (type == typeof(GameObject) || component || type == typeof(Object))
            {
                GameObject prefab = Prefab(path);
                if (prefab != null) return component ? prefab.GetComponent(type) : prefab;
                if (type != typeof(Object)) return null;
            }
            string name = Path.GetFileName(path), kind = type == typeof(Texture) ? "Texture2D" : type.Name;
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                string file = Find(path, TextExtensions);
                return file == null ? null : Cached("text:" + file, () => new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file)));
            }
            if (kind == "Texture2D") return Cached("Texture2D:" + path, () => new Texture2D(name));
            if (kind == "AudioClip") return Cached("AudioClip:" + path, () => new AudioClip(name));
            if (kind == "Material") return Cached("Material:" + path, () => new Material(name));
            return null;
        }

        /// <summary>Nothing here holds memory worth freeing; loaded prefabs and assets stay cached.</summary>
        public static void UnloadUnusedAssets() { }

        static Object Cached(string key, Func<Object> make)
        {
            if (!loaded.TryGetValue(key, out Object o)) loaded[key] = o = make();
            return o;
        }

        static GameObject Prefab(string path)
        {
            string file = Find(path, new[] { Views.Extension });
            if (file != null)
                return (GameObject)Cached("view:" + file, () =>
                {
                    List<GameObject> roots = Views.Load(file);
                    if (roots.Count != 1) throw new InvalidDataException(file + ": a prefab view has one root, not " + roots.Count);
                    return roots[0];
                });
            if (!path.StartsWith("atlas/", StringComparison.OrdinalIgnoreCase)) return null;
            return (GameObject)Cached("atlas:" + path, () =>
            {
                GameObject g = Host.NewAsset(Path.GetFileName(path));
                if (Views.FindType("UIAtlas") is Type atlas) g.AddComponent(atlas);
                return g;
            });
        }

        // The file Assets/Resources/<path><ext> (or <path> itself when it ends in one of the extensions), names matched ignoring case.
        static string Find(string path, string[] extensions)
        {
            string dir = Path.Combine(Application.dataPath, "Resources");
            string[] parts = path.Split('/');
            for (int k = 0; k < parts.Length - 1 && dir != null; k++)
                dir = Array.Find(Directory.Exists(dir) ? Directory.GetDirectories(dir) : new string[0], d => string.Equals(Path.GetFileName(d), parts[k], StringComparison.OrdinalIgnoreCase));
            if (dir == null || !Directory.Exists(dir)) return null;
            string last = parts[parts.Length - 1];
            string[] files = Directory.GetFiles(dir);
            foreach (string ext in extensions)
            {
                string f = Array.Find(files, x => string.Equals(Path.GetFileName(x), last + ext, StringComparison.OrdinalIgnoreCase));
                if (f != null) return f;
            }
            if (Array.IndexOf(extensions, Path.GetExtension(last).ToLowerInvariant()) < 0) return null;
            return Array.Find(files, x => string.Equals(Path.GetFileName(x), last, StringComparison.OrdinalIgnoreCase));
        }
    }
}
