// Stand-in for Unity's Resources folder (no Unity counterpart type): text assets from the Resources folder
// beside the program, ScriptableObjects from JSON, and blank prefabs / sprites for the art that is not here.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal static class Assets
    {
        static readonly Dictionary<(string, Type), Object> s_cache = new Dictionary<(string, Type), Object>();
        static readonly string[] TEXT_EXTENSIONS = { ".json", ".txt", ".bytes", ".csv", ".xml" };

        internal static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");
        internal static void Reset() => s_cache.Clear();

        internal static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (s_cache.TryGetValue((path, type), out Object cached) && cached) return cached;
            Object o = Make(path, type);
            if (o != null) s_cache[(path, type)] = o;
            return o;
        }

        static Object Make(string path, Type type)
        {
            string name = Path.GetFileName(path);
            string file = TextFile(path);
            if (type == typeof(TextAsset) || (type == typeof(Object) && file != null))
                return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = name };
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                if (file == null) return null;
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                Newtonsoft.Json.JsonConvert.PopulateObject(File.ReadAllText(file), so);
                so.name = name;
                return so;
            }
            if (type == typeof(Sprite)) return new Sprite(path);
            if (type == typeof(GameObject) || type == typeof(Object))
                return Objects.Build(name, Objects.FindBehaviourType(name), path);   // a prefab asset: never alive
            if (typeof(Component).IsAssignableFrom(type))
                return Objects.Build(name, Objects.FindBehaviourType(name), path).GetComponent(type);
            if (type.IsAbstract) return null;
            var blank = (Object)Activator.CreateInstance(type, true);
            blank.name = name;
            return blank;
        }

        static string TextFile(string path)
        {
            foreach (string ext in TEXT_EXTENSIONS)
            {
                string f = Path.Combine(Root, path + ext);
                if (File.Exists(f)) return f;
            }
            return null;
        }

        /// <summary>The view file of a prefab or scene (values a blank placeholder cannot give), or null.</summary>
        internal static JObject ReadView(string path)
        {
            string f = Path.Combine(Root, path + ".json");
            if (!File.Exists(f)) return null;
            try { return JObject.Parse(File.ReadAllText(f)); }
            catch (Newtonsoft.Json.JsonException) { return null; }   // a data file, not a view file
        }
    }
}
