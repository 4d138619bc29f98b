// Stand-in for Unity's services and plain components: PlayerPrefs (a text file), Resources (files
// beside the program), Application, Input, Time, Debug, and components that only hold state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public static class Time
    {
        public static float deltaTime;
        public static float time;
    }

    public static class Application
    {
        public static string productName = "";
    }

    public static class Input
    {
        public static Vector3 mousePosition;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    /// <summary>Kept in the text file that PLAYERPREFS_FILE names (else PlayerPrefs.txt), one key=value a line, written on every Set.</summary>
    public static class PlayerPrefs
    {
        static string loadedPath;
        static Dictionary<string, string> data;

        static Dictionary<string, string> Data()
        {
            string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.txt";
            if (path != loadedPath)
            {
                loadedPath = path;
                data = File.Exists(path) ? File.ReadAllLines(path).Where(l => l.Contains('=')).ToDictionary(l => l.Split('=')[0], l => l.Substring(l.IndexOf('=') + 1)) : new Dictionary<string, string>();
            }
            return data;
        }

        static void Set(string key, string value)
        {
            Data()[key] = value;
            File.WriteAllLines(loadedPath, data.Select(p => p.Key + "=" + p.Value));
        }

        public static bool HasKey(string key) { return Data().ContainsKey(key); }
        /// <summary>
        /// A stored value that isn't an integer makes int.Parse throw here, whereas Unity's GetInt
        /// gives the default.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) { return HasKey(key) ? int.Parse(data[key]) : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return HasKey(key) ? data[key] : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
        public static void SetString(string key, string value) { Set(key, value); }
    }

    /// <summary>Files in the Resources folder beside the program.</summary>
    public static class Resources
    {
        static string Dir(string path) { return Path.Combine(AppContext.BaseDirectory, "Resources", path); }

        public static T[] LoadAll<T>(string path) where T : Object, new()
        {
            if (!Directory.Exists(Dir(path))) return new T[0];
            // Every file in the folder becomes a T holding only its name, whatever its type; Unity
            // loads only assets of type T, with their content.
            return Directory.GetFiles(Dir(path)).OrderBy(f => f).Select(f => new T { name = Path.GetFileNameWithoutExtension(f) }).ToArray();
        }

        public static T Load<T>(string path) where T : TextAsset, new()
        {
            // A missing file throws here; Unity's Load gives null.
            return new T { name = path, text = File.ReadAllText(Dir(path) + ".txt") };
        }
    }

    public class Sprite : Object { }
    public class TextAsset : Object { public string text; }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, unlike Unity, which gives null for a shader it can't
        /// find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Shader shader;
        public Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; colors = new Dictionary<string, Color>(source.colors); }
        public void SetColor(string name, Color value) { colors[name] = value; }
    }

    public class Renderer : Component
    {
        public Material material = new Material(Shader.Find("Legacy Shaders/Diffuse"));
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Animator : Behaviour
    {
        public Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetFloat(string name, float value) { floats[name] = value; }
    }

    public class Camera : Behaviour { }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public float mass = 1;
    }

    /// <summary>A sphere: radius times the object's scale.</summary>
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public float radius = 0.5f;
        /// <summary>
        /// Only the x scale counts here; Unity's sphere collider scales its radius by the largest
        /// axis.
        /// </summary>
        internal float worldRadius { get { return radius * transform.lossyScale.x; } }
    }

    /// <summary>Plays nothing: records whether it plays.</summary>
    public class AudioSource : Behaviour
    {
        public bool loop;
        public bool isPlaying;
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour { public string text = ""; public Color color = Color.white; }
    public class Image : MonoBehaviour { public Sprite sprite; public Color color = Color.white; public void SetNativeSize() { } }
    public class InputField : MonoBehaviour { public string text = ""; }
    public class Slider : MonoBehaviour { public float value; }
    public class Button : MonoBehaviour { }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
}
