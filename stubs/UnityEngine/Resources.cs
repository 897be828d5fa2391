// Stand-in of the Unity engine (UnityEngine): Resources.Load from the project's Resources folder on disk, and TextAsset.
using System;
using System.Reflection;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal byte[] data = new byte[0];

        public string text { get { return Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return (byte[])data.Clone(); } }
        public override string ToString() { return text; }
    }

    // Load(path): path without extension, '/' separated, relative to Root (matched without regard to case).
    //   path.txt/.xml/.bytes/.csv -> TextAsset;
    //   path.prefab (one component type name a line, e.g. TextMesh, UnityEngine.TextMesh or a game type; '#' starts a comment)
    //     -> an asset GameObject carrying them, kept out of the scene, meant for Object.Instantiate;
    //   any other file (.mat, .png, .wav, ...) -> a blank object of the type its extension implies if that is of the asked type, else of the asked type;
    //   no such file -> null. The same asset object is answered on every load.
    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".xml", ".bytes", ".csv" };
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static string root;

        // Default: the first "src/Assets/Resources" found going up from the program's folder, then from the current folder.
        public static string Root
        {
            get { return root ?? (root = FindRoot(AppContext.BaseDirectory) ?? FindRoot(Directory.GetCurrentDirectory())); }
            set { root = value; loaded.Clear(); }
        }

        static string FindRoot(string start)
        {
            for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
            {
                string candidate = Path.Combine(d.FullName, "src", "Assets", "Resources");
                if (Directory.Exists(candidate)) return candidate;
            }
            return null;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path) || Root == null) return null;
            Type asked = systemTypeInstance ?? typeof(Object);
            string[] segments = path.Replace('\\', '/').Trim('/').Split('/');
            string dir = Root;
            for (int i = 0; i < segments.Length - 1 && dir != null; i++) dir = Match(Directory.GetDirectories(dir), segments[i]);
            if (dir == null) return null;
            string baseName = segments[segments.Length - 1];
            var files = new List<string>();
            foreach (string f in Directory.GetFiles(dir))
                if (string.Equals(Path.GetFileNameWithoutExtension(f), baseName, StringComparison.OrdinalIgnoreCase) && !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                    files.Add(f);
            // A prefab first, then text, then the rest; the first that gives the asked type wins.
            files.Sort((a, b) => Rank(a) != Rank(b) ? Rank(a).CompareTo(Rank(b)) : string.CompareOrdinal(a, b));
            foreach (string file in files)
            {
                Object o = LoadFile(file, asked);
                if (o != null) return o;
            }
            return null;
        }

        static int Rank(string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            return ext == ".prefab" ? 0 : Array.IndexOf(textExtensions, ext) >= 0 ? 1 : 2;
        }

        static string Match(string[] entries, string name)
        {
            foreach (string e in entries) if (Path.GetFileName(e) == name) return e;
            foreach (string e in entries) if (string.Equals(Path.GetFileName(e), name, StringComparison.OrdinalIgnoreCase)) return e;
            return null;
        }

        static Object LoadFile(string file, Type asked)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(file);
            if (ext == ".prefab")
            {
                if (!asked.IsAssignableFrom(typeof(GameObject)) && !typeof(Component).IsAssignableFrom(asked)) return null;
                var go = Cached(file, typeof(GameObject), () => MakePrefab(file, name)) as GameObject;
                if (asked.IsAssignableFrom(typeof(GameObject))) return go;
                if (typeof(Component).IsAssignableFrom(asked)) return go.GetComponent(asked);
                return null;
            }
            if (Array.IndexOf(textExtensions, ext) >= 0)
            {
                if (!asked.IsAssignableFrom(typeof(TextAsset))) return null;
                return Cached(file, typeof(TextAsset), () => new TextAsset { name = name, data = File.ReadAllBytes(file) });
            }
            Type implied = ImpliedType(ext);
            Type made = implied ?? asked;
            if (!typeof(Object).IsAssignableFrom(made) || typeof(Component).IsAssignableFrom(made) || made == typeof(GameObject) || !asked.IsAssignableFrom(made)) return null;
            return Cached(file, made, () =>
            {
                var o = (Object)Activator.CreateInstance(made, true);
                o.name = name;
                // a material file may name its texture and other values: "member = value" lines
                if (ext == ".mat")
                    foreach (string line in File.ReadAllLines(file))
                        if (line.Contains("=")) Assign(o, line.Substring(0, line.IndexOf('=')).Trim(), line.Substring(line.IndexOf('=') + 1).Trim(), null, file);
                // a blank placeholder texture still has a plain size, so that sums over its pixels stay finite
                if (o is Texture t) t.width = t.height = 2048;
                // and a blank placeholder clip lasts a plain second, so that a sound that does not loop ends
                if (o is AudioClip c) c.length = 1f;
                return o;
            });
        }

        static Type ImpliedType(string ext)
        {
            switch (ext)
            {
                case ".mat": return typeof(Material);
                case ".png": case ".jpg": case ".jpeg": case ".tga": case ".psd": case ".gif": case ".bmp": case ".tif": case ".tiff": case ".exr": return typeof(Texture2D);
                case ".wav": case ".mp3": case ".ogg": case ".aif": case ".aiff": return typeof(AudioClip);
                case ".anim": return typeof(AnimationClip);
                case ".shader": return typeof(Shader);
                case ".asset": case ".mesh": return typeof(Mesh);
                case ".physicmaterial": return typeof(PhysicMaterial);
                default: return null;
            }
        }

        static Object Cached(string file, Type type, Func<Object> make)
        {
            string key = type.FullName + "|" + file;
            Object o;
            if (loaded.TryGetValue(key, out o) && o != null) return o;
            o = make();
            loaded[key] = o;
            return o;
        }

        static GameObject MakePrefab(string file, string name)
        {
            var go = new GameObject(name);
            Engine.MarkAsAsset(go);
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                int hash = line.IndexOf('#');
                if (hash >= 0) line = line.Substring(0, hash).Trim();
                if (line.Length == 0) continue;
                // "Type" puts a component on the prefab; "clips: A, B" gives its Animation blank clips of those names;
                // "child/path: Type, Type" makes a child object at that path carrying those components;
                // "Type.field = value" sets a field of the prefab's component (see Assign).
                GameObject target = go;
                string[] types = { line };
                int equals = line.IndexOf('=');
                if (equals >= 0)
                {
                    string left = line.Substring(0, equals).Trim();
                    int dot = left.LastIndexOf('.');
                    Assign(go.GetComponent(left.Substring(0, dot)), left.Substring(dot + 1), line.Substring(equals + 1).Trim(), go, file);
                    continue;
                }
                int colon = line.LastIndexOf(':');
                if (colon >= 0)
                {
                    string head = line.Substring(0, colon).Trim();
                    types = line.Substring(colon + 1).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (head == "clips")
                    {
                        Animation anim = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
                        foreach (string clip in types) anim.AddClip(new AnimationClip(), clip.Trim());
                        continue;
                    }
                    target = Child(go.transform, head);
                }
                foreach (string type in types)
                {
                    Type t = Engine.FindType(type.Trim());
                    if (t == null || !typeof(Component).IsAssignableFrom(t)) { Debug.LogWarning("Resources: unknown component type '" + type.Trim() + "' in " + file); continue; }
                    if (t == typeof(Transform) || target.GetComponent(t) != null) continue;
                    target.AddComponent(t);
                }
            }
            return go;
        }

        // The serialized value of a field (or property): "@path" is an asset loaded from Resources, a plain value
        // is read as the member's type, and anything else is the path of one of the prefab's children.
        static void Assign(object owner, string member, string value, GameObject root, string file)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            FieldInfo field = owner == null ? null : owner.GetType().GetField(member, all);
            PropertyInfo prop = owner == null || field != null ? null : owner.GetType().GetProperty(member, all);
            Type type = field != null ? field.FieldType : prop != null ? prop.PropertyType : null;
            if (type == null) { Debug.LogWarning("Resources: no member '" + member + "' to set in " + file); return; }
            object v;
            if (value.StartsWith("@")) v = Load(value.Substring(1).Trim(), type);
            else if (type.IsEnum) v = Enum.Parse(type, value);
            else if (type.IsPrimitive || type == typeof(string)) v = Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
            else
            {
                GameObject child = Child(root.transform, value);
                v = type == typeof(GameObject) ? (object)child : type == typeof(Transform) ? child.transform
                    : child.GetComponent(type) ?? child.AddComponent(type);
            }
            if (field != null) field.SetValue(owner, v); else prop.SetValue(owner, v);
        }

        static GameObject Child(Transform parent, string path)
        {
            foreach (string part in path.Split('/'))
            {
                Transform next = parent.Find(part);
                if (next == null)
                {
                    var child = new GameObject(part);
                    Engine.MarkAsAsset(child);
                    child.transform.parent = parent;
                    next = child.transform;
                }
                parent = next;
            }
            return parent.gameObject;
        }
    }
}
