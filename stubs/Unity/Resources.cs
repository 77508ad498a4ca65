// Stand-in for UnityEngine.Resources and PlayerPrefs. Resources.Load reads the game's data:
// Resources/<path>.json (an asset: "type" names its class, the other keys fill its public fields,
// an asset field holds the other asset's path) and Resources/<path>.wav for an AudioClip.
// PlayerPrefs keeps ints and floats in a file under Application.persistentDataPath.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            if (cache.TryGetValue(path, out var cached) && cached) return cached;
            Object asset = null;
            var file = Path.Combine(Root, path);
            if (typeof(AudioClip).IsAssignableFrom(type))
            {
                // The .wav file is only checked for existence and its contents are never read.
                // Unity's loaded AudioClip carries the audio data.
                if (File.Exists(file + ".wav")) asset = new AudioClip();
            }
            else if (File.Exists(file + ".json"))
            {
                using var doc = JsonDocument.Parse(File.ReadAllText(file + ".json"));
                var root = doc.RootElement;
                var assetType = FindType(root.GetProperty("type").GetString());
                var so = ScriptableObject.CreateInstance(assetType);
                so.name = Path.GetFileName(path);
                cache[path] = so;
                Fill(so, root);
                asset = so;
            }
            if (asset == null) return null;
            asset.name = Path.GetFileName(path);
            cache[path] = asset;
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        static Type FindType(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
            ?? throw new InvalidDataException("Unknown asset type " + name);

        static void Fill(object target, JsonElement json)
        {
            foreach (var prop in json.EnumerateObject())
            {
                if (prop.Name == "type") continue;
                var field = target.GetType().GetField(prop.Name, BindingFlags.Instance | BindingFlags.Public)
                    ?? throw new InvalidDataException($"{target.GetType().Name} has no field {prop.Name}");
                field.SetValue(target, Read(prop.Value, field.FieldType));
            }
        }

        static object Read(JsonElement json, Type type)
        {
            if (json.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return json.GetString();
            if (type == typeof(int)) return json.GetInt32();
            if (type == typeof(float)) return json.GetSingle();
            if (type == typeof(bool)) return json.GetBoolean();
            if (type.IsEnum) return Enum.Parse(type, json.GetString());
            if (type == typeof(Color))
                return ColorUtility.TryParseHtmlString(json.GetString(), out var color) ? color
                    : throw new InvalidDataException("Bad colour " + json.GetString());
            if (typeof(Object).IsAssignableFrom(type)) return Load(json.GetString(), type);
            if (type.IsArray)
            {
                var items = json.EnumerateArray().Select(e => Read(e, type.GetElementType())).ToArray();
                var array = Array.CreateInstance(type.GetElementType(), items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var e in json.EnumerateArray()) list.Add(Read(e, type.GetGenericArguments()[0]));
                return list;
            }
            var value = Activator.CreateInstance(type);
            Fill(value, json);
            return value;
        }
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> values;

        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (System.IO.File.Exists(File))
                    foreach (var line in System.IO.File.ReadAllLines(File))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) =>
            Values.TryGetValue(key, out var v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;

        public static void SetInt(string key, int value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void SetFloat(string key, float value) => Values[key] = value.ToString("R", CultureInfo.InvariantCulture);

        /// <summary>Writes the file; Application.Quit saves too, as Unity does.</summary>
        public static void Save()
        {
            if (values == null) return;
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllLines(File, values.Select(kv => kv.Key + "\t" + kv.Value));
        }
    }
}
