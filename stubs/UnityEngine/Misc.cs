// Stand-in for the rest of the game engine (UnityEngine) that the scripts call: input, time,
// logging, saved preferences, resources, JSON, held-value components and scene loading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public enum KeyCode
    {
        Escape = 27
    }

    /// <summary>The host sets the input for the next frame through Engine.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();
        internal static bool _mouseDown;

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKeyDown(KeyCode key) => _keys.Contains(key);
        /// <summary>
        /// Only button 0 can report a click here, while Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && _mouseDown;

        internal static void Clear()
        {
            _keys.Clear();
            _mouseDown = false;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        private static string _persistentDataPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".star-puzzle");

        /// <summary>The Assets folder beside the program, which holds Resources.</summary>
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Assets");

        /// <summary>Where PlayerPrefs keeps its file; the host may point it elsewhere.</summary>
        public static string persistentDataPath
        {
            get => _persistentDataPath;
            // Unity's persistentDataPath is read-only. Here, setting it also drops the loaded
            // preferences, so the next read comes from the new folder's file.
            set { _persistentDataPath = value; PlayerPrefs._values = null; }
        }
    }

    /// <summary>Kept in a JSON file in Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> _values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, object> Values => _values ??= File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
            : new Dictionary<string, object>();

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key) => Values.TryGetValue(key, out var v) && v is long l ? (int)l : 0;
        public static string GetString(string key) => Values.TryGetValue(key, out var v) && v is string s ? s : "";
        public static void SetInt(string key, int value) => Set(key, (long)value);
        public static void SetString(string key, string value) => Set(key, value);

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            // Unity keeps a change in memory until Save or quit, instead of writing the file on
            // each Set.
            Save();
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public static class Resources
    {
        /// <summary>A TextAsset from Application.dataPath/Resources/path.json (or .txt), else null.</summary>
        public static Object Load(string path)
        {
            var file = new[] { ".json", ".txt" }.Select(ext => Path.Combine(Application.dataPath, "Resources", path + ext))
                .FirstOrDefault(File.Exists);
            return file == null ? null : new TextAsset(File.ReadAllText(file));
        }
    }

    /// <summary>
    /// Handed on to Newtonsoft.Json with the engine's rules: fields only (public ones and private
    /// ones with SerializeField), enums as numbers, and no array or serializable-class field left
    /// null.
    /// </summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new FieldsResolver() };

        /// <summary>
        /// Newtonsoft also takes Dictionary fields and top-level arrays, which Unity's JsonUtility
        /// does not.
        /// </summary>
        public static T FromJson<T>(string json) => (T)FillNulls(JsonConvert.DeserializeObject<T>(json, Settings));

        public static string ToJson(object obj, bool prettyPrint = false)
        {
            return JsonConvert.SerializeObject(FillNulls(obj), prettyPrint ? Formatting.Indented : Formatting.None, Settings);
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            return type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField)));
        }

        private static bool IsSerializableClass(Type type) => type.IsClass && type.Namespace?.StartsWith("System") != true
                                                              && type.IsDefined(typeof(SerializableAttribute));

        private static object FillNulls(object obj)
        {
            foreach (var field in SerializedFields(obj.GetType()))
            {
                var value = field.GetValue(obj);
                if (field.FieldType.IsArray)
                {
                    var array = (Array)value ?? Array.CreateInstance(field.FieldType.GetElementType(), 0);
                    field.SetValue(obj, array);
                    foreach (var item in array) if (item != null && IsSerializableClass(item.GetType())) FillNulls(item);
                }
                else if (IsSerializableClass(field.FieldType))
                {
                    field.SetValue(obj, FillNulls(value ?? Activator.CreateInstance(field.FieldType)));
                }
            }
            return obj;
        }

        private class FieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) => SerializedFields(objectType).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }
        }
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class Renderer : Component
    {
        public int sortingOrder;
        public int sortingLayerID;
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[2];

        public Color startColor;
        public Color endColor;
        public bool useWorldSpace;

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
    }

    public static class SortingLayer
    {
        private static readonly List<string> _names = new List<string> { "Default" };

        public static int NameToID(string name)
        {
            if (!_names.Contains(name)) _names.Add(name);
            return _names.IndexOf(name);
        }
    }

    public static class Gizmos
    {
        public static Color color;

        /// <summary>
        /// Draws nothing, whereas Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Takes effect at the end of the frame; the host registers what builds each scene.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}
