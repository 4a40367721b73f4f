// Stand-in for the parts of the Unity engine that the game calls. It is not Unity: objects,
// components and a player loop in memory, with sound, URLs and logs printed as one line each.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine.Events;

namespace UnityEngine {
    public class Object {
        public virtual string name { get; set; }

        public static GameObject Instantiate(GameObject original, Transform parent) {
            GameObject copy = original.Copy();
            copy.transform.SetParent(parent);
            return copy;
        }
    }

    public class GameObject : Object {
        internal List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<RectTransform>();
        }

        /// <summary>
        /// Only the flag changes here; Unity would also call OnEnable or OnDisable on the object's
        /// behaviours.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }
        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T AddComponent<T>() where T : Component, new() {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        internal GameObject Copy() {
            GameObject copy = new GameObject(name) { activeSelf = activeSelf };
            foreach (Component component in components.Skip(1)) {
                copy.components.Add(component.CopyTo(copy));
            }
            foreach (Transform child in transform.children) {
                child.gameObject.Copy().transform.SetParent(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>() {
            // Inactive objects are included here, while Unity's GetComponentsInChildren skips them
            // unless asked to include them.
            return gameObject.components.OfType<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
        }

        internal Component CopyTo(GameObject owner) {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            foreach (FieldInfo field in GetType().GetFields()) {
                if (field.GetValue(this) is UnityEventBase unityEvent) { field.SetValue(copy, unityEvent.Copy()); }
            }
            return copy;
        }
    }

    public class Transform : Component {
        internal List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public int childCount => children.Count;
        public Vector3 localPosition;

        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform newParent) {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        public Transform Find(string path) {
            Transform found = this;
            foreach (string part in path.Split('/')) { found = found?.children.Find(c => c.name == part); }
            return found;
        }
    }

    public class RectTransform : Transform { }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class Coroutine {
        internal IEnumerator routine;
    }

    public class AsyncOperation {
        internal Task task;
    }

    public class MonoBehaviour : Behaviour {
        public Coroutine StartCoroutine(IEnumerator routine) {
            Coroutine coroutine = new Coroutine { routine = routine };
            if (routine.MoveNext()) { PlayerLoop.coroutines.Add(coroutine); }
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine) { PlayerLoop.coroutines.Remove(coroutine); }
        /// <summary>
        /// The delay is rounded to whole 1/30 s frames, where Unity counts real elapsed time.
        /// </summary>
        public void Invoke(string methodName, float time) { PlayerLoop.invokes.Add((this, methodName, PlayerLoop.frame + (int)Math.Round(time / Time.deltaTime))); }
        public void CancelInvoke(string methodName) { PlayerLoop.invokes.RemoveAll(i => i.behaviour == this && i.method == methodName); }
    }

    /// <summary>
    /// The host's side of the engine: loads a scene (Awake on every MonoBehaviour, then Start) and
    /// runs frames of 1/30 s of game time. A frame waits for a web request that a coroutine yielded.
    /// </summary>
    public static class PlayerLoop {
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<(MonoBehaviour behaviour, string method, int frame)> invokes = new List<(MonoBehaviour, string, int)>();
        internal static int frame;

        public static void Load(params GameObject[] roots) {
            coroutines.Clear();
            invokes.Clear();
            frame = 0;
            AudioListener.volume = 1;
            PlayerPrefs.prefs = null;
            MonoBehaviour[] behaviours = roots.SelectMany(r => r.transform.GetComponentsInChildren<MonoBehaviour>()).ToArray();
            // Awake and Start are called even on inactive objects and disabled behaviours, which
            // Unity would not do.
            foreach (string message in new[] { "Awake", "Start" }) {
                foreach (MonoBehaviour behaviour in behaviours) { Call(behaviour, message); }
            }
        }

        public static void Frame() {
            frame++;
            foreach (var due in invokes.Where(i => i.frame <= frame).ToList()) {
                invokes.Remove(due);
                Call(due.behaviour, due.method);
            }
            foreach (Coroutine coroutine in coroutines.ToList()) {
                if (!coroutines.Contains(coroutine)) { continue; }
                (coroutine.routine.Current as AsyncOperation)?.task.Wait();
                if (!coroutine.routine.MoveNext()) { coroutines.Remove(coroutine); }
            }
        }

        static void Call(MonoBehaviour behaviour, string method) {
            behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
        }
    }

    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Vector2Int {
        public int x, y;
        public Vector2Int(int x, int y) { this.x = x; this.y = y; }
    }

    public struct Color {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Mathf {
        public static float Repeat(float t, float length) { return t - (float)Math.Floor(t / length) * length; }
    }

    public static class Time {
        /// <summary>
        /// Fixed at 1/30 s, whereas in Unity it is the measured length of the last frame.
        /// </summary>
        public static float deltaTime => 1f / 30;
    }

    public static class Debug {
        public static void Log(object message) { Console.WriteLine("log: " + message); }
    }

    public static class Application {
        public static void OpenURL(string url) { Console.WriteLine("open url: " + url); }
    }

    /// <summary>
    /// Kept in memory and written to <see cref="file"/> (in the working directory) on Save; read
    /// back from it after each scene load.
    /// </summary>
    public static class PlayerPrefs {
        public static string file = "PlayerPrefs.json";
        internal static Dictionary<string, string> prefs;
        static Dictionary<string, string> Prefs => prefs ??= File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();

        public static int GetInt(string key, int defaultValue = 0) { return Prefs.TryGetValue(key, out string value) ? int.Parse(value) : defaultValue; }
        public static void SetInt(string key, int value) { Prefs[key] = value.ToString(); }
        public static string GetString(string key, string defaultValue = "") { return Prefs.TryGetValue(key, out string value) ? value : defaultValue; }
        public static void SetString(string key, string value) { Prefs[key] = value; }
        public static void Save() { File.WriteAllText(file, JsonSerializer.Serialize(Prefs)); }
    }

    public class Material : Object { }
    public class Sprite : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class AudioClip : Object { }

    public class TextAsset : Object {
        public string text;
    }

    public static class Resources {
        /// <summary>Loads Resources/PATH.* beside the program; a texture is known by its name only.</summary>
        public static T Load<T>(string path) where T : Object, new() {
            string directory = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(directory) ? Directory.GetFiles(directory, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null) { return null; }
            T asset = new T { name = Path.GetFileName(path) };
            if (asset is TextAsset textAsset) { textAsset.text = File.ReadAllText(file); }
            return asset;
        }
    }

    public static class JsonUtility {
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true }); }
    }

    public static class AudioListener {
        public static float volume = 1;
    }

    public class AudioSource : Behaviour {
        public void PlayOneShot(AudioClip clip) { Console.WriteLine("sound: " + clip.name + " at " + AudioListener.volume.ToString(CultureInfo.InvariantCulture)); }
    }

    public class HeaderAttribute : Attribute {
        public HeaderAttribute(string header) { }
    }

    public class HideInInspectorAttribute : Attribute { }
}

namespace UnityEngine.Networking {
    public class WWWForm {
        internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    public class DownloadHandler {
        public string text;
    }

    public class UnityWebRequest : IDisposable {
        public enum Result { Success, ConnectionError, ProtocolError }
        /// <summary>
        /// Requests here give up after 10 seconds; a UnityWebRequest has no timeout unless one is
        /// set.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        string url;
        WWWForm form;
        public Result result;
        public string error;
        public DownloadHandler downloadHandler = new DownloadHandler();

        public static UnityWebRequest Post(string url, WWWForm form) { return new UnityWebRequest { url = url, form = form }; }
        public AsyncOperation SendWebRequest() { return new AsyncOperation { task = Send() }; }
        /// <summary>
        /// Does nothing here, where Unity's Dispose releases the request's native resources.
        /// </summary>
        public void Dispose() { }

        async Task Send() {
            try {
                using HttpResponseMessage response = await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                downloadHandler.text = await response.Content.ReadAsStringAsync();
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                error = response.IsSuccessStatusCode ? null : "HTTP/1.1 " + (int)response.StatusCode;
            }
            catch (Exception e) {
                result = Result.ConnectionError;
                error = e.Message;
            }
        }
    }
}
