// Stand-in for the Unity 4 engine (UnityEngine.dll): the player loop (Awake, Start, FixedUpdate,
// Update, coroutines, LateUpdate), object copies, scene loading, time, input, the log, saved
// preferences and resources. Written for this project; not Unity's code. `Engine` is the host's
// side: it registers the scenes and prefabs that the engine would load from files, and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    /// <summary>
    /// Runs the game as frames driven by the host. Each Frame takes a step from targetFrameRate
    /// (sixty a second when it is unset) times timeScale, runs pending Start calls, then as many
    /// FixedUpdate and rigid-body steps as the accumulated time holds. It then runs Update, one
    /// step of every coroutine, LateUpdate and the audio clocks, and last loads any level asked for
    /// during the frame. Objects and components register here, and Live yields only those that are
    /// not destroyed and are active in the hierarchy. While a scene or a copy is built, the loading
    /// flag holds Awake back until AwakeTree wakes the finished tree, and prefabs never wake.
    /// Script messages are found by reflection and cached per type and name.
    /// </summary>
    public static class Engine {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Component> components = new List<Component>();
        internal static List<KeyValuePair<MonoBehaviour, IEnumerator>> coroutines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
        internal static bool building_prefab, loading;
        internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        internal static Dictionary<string, int> layers = new Dictionary<string, int>();
        internal static Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static object pending_level;
        static float fixed_time;
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        // Where the engine's console goes: Debug.Log, OpenURL and script exceptions.
        public static Action<string> log = Console.WriteLine;
        // Told the name of each scene once it is built.
        public static Action<string> sceneLoaded;

        // A new, empty world: nothing registered, time and settings as at the engine's start.
        public static void Reset() {
            foreach (GameObject go in objects) go.destroyed = true;
            objects.Clear(); components.Clear(); coroutines.Clear(); prefabs.Clear(); scenes.Clear();
            layers.Clear(); axes.Clear();
            pending_level = null; fixed_time = 0;
            Time.timeScale = 1; Time.smoothDeltaTime = 0; Time.deltaTime = 0;
            Application.targetFrameRate = -1; Application.loadedLevel = 0; Application.loadedLevelName = "";
            LightmapSettings.lightmaps = new LightmapData[0];
            RenderSettings.skybox = null; RenderSettings.ambientLight = new Color(0.2f, 0.2f, 0.2f);
            AudioListener.volume = 1; QualitySettings.SetQualityLevel(2, false);
        }

        // The objects of the loaded scenes, prefabs left out.
        public static IEnumerable<GameObject> SceneObjects { get { return objects.Where(o => !o.prefab && !o.destroyed).ToArray(); } }

        public static void AddScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }
        public static void AddLayer(string name, int layer) { layers[name] = layer; }
        public static void SetAxis(string name, float value) { axes[name] = value; }

        // Builds an object that lives outside every scene: never found, updated or awoken.
        public static GameObject Prefab(string path, Func<GameObject> build) {
            building_prefab = true;
            try { return prefabs[path] = build(); } finally { building_prefab = false; }
        }

        public static void LoadLevel(object level) {
            int index = level is int ? (int)level : scenes.FindIndex(s => s.Key == (string)level);
            if (index < 0 || index >= scenes.Count) { log("Level '" + level + "' couldn't be loaded."); return; }
            foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null && !go.keep && !go.prefab) DestroyTree(go);
            Application.loadedLevel = index;
            Application.loadedLevelName = scenes[index].Key;
            loading = true;
            try { scenes[index].Value(); } finally { loading = false; }
            foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) AwakeTree(go);
            if (sceneLoaded != null) sceneLoaded(scenes[index].Key);
        }

        public static void Frame() {
            float dt = (Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 60f) * Time.timeScale;
            Time.smoothDeltaTime = Time.smoothDeltaTime == 0 ? dt : Time.smoothDeltaTime + (dt - Time.smoothDeltaTime) * 0.2f;
            Time.deltaTime = dt;
            Starts();
            fixed_time += dt;
            while (fixed_time >= Time.fixedDeltaTime) {
                fixed_time -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Starts();
                CallAll("FixedUpdate");
                foreach (Rigidbody rb in Live<Rigidbody>()) rb.Step(Time.fixedDeltaTime);
                Time.deltaTime = dt;
            }
            Starts();
            CallAll("Update");
            foreach (var co in coroutines.ToArray()) {
                // Each coroutine moves one step per frame whatever it yields, so WaitForSeconds
                // and other yield instructions last a single frame here, unlike Unity, which
                // honours them.
                if (!co.Key || !co.Key.gameObject.activeInHierarchy || !Invoke(co.Key, "coroutine", () => co.Value.MoveNext())) coroutines.Remove(co);
            }
            CallAll("LateUpdate");
            foreach (AudioSource source in Live<AudioSource>()) source.Advance(dt);
            if (pending_level != null) {
                object level = pending_level;
                pending_level = null;
                LoadLevel(level);
            }
        }

        // Runs frames until that much game time has passed.
        public static void Run(float seconds) {
            for (float t = 0; t < seconds; t += Time.deltaTime) Frame();
        }

        internal static IEnumerable<T> Live<T>() where T : Component {
            foreach (Component c in components.ToArray()) {
                if (c is T && !c.destroyed && c.owner.activeInHierarchy) yield return (T)c;
            }
        }

        static void Starts() {
            for (bool more = true; more; ) {
                more = false;
                foreach (MonoBehaviour mb in Live<MonoBehaviour>()) {
                    if (mb.started || !mb.awoken || !mb.enabled || mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
                    mb.started = more = true;
                    Call(mb, "Start", null);
                }
            }
        }

        static void CallAll(string method) {
            foreach (MonoBehaviour mb in Live<MonoBehaviour>()) {
                if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, method, null);
            }
        }

        internal static void Call(Component c, string method, object argument) {
            string key = c.GetType().FullName + "." + method;
            MethodInfo m;
            if (!methods.TryGetValue(key, out m)) {
                for (Type t = c.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType) {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (argument == null ? 0 : 1));
                }
                methods[key] = m;
            }
            // A Start or other message written as an IEnumerator is called, but its enumerator is
            // dropped, unlike Unity, which runs it as a coroutine.
            if (m != null) Invoke(c, method, () => m.Invoke(c, argument == null ? null : new[] { argument }));
        }

        // A script's exception is printed, like the engine's console, and the frame goes on.
        static bool Invoke(Component c, string method, Func<object> call) {
            try {
                object result = call();
                return result is bool && (bool)result;
            } catch (Exception e) {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                log(e.GetType().Name + ": " + e.Message + " (" + c.GetType().Name + "." + method + " on " + c.name + ")");
                return false;
            }
        }

        internal static void Attach(GameObject go, Component c) {
            c.owner = go;
            go.components.Add(c);
            components.Add(c);
            if (!loading && !go.prefab && go.activeInHierarchy) Awake(c);
        }

        static void Awake(Component c) {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            if (c is MonoBehaviour) Call(c, "Awake", null);
        }

        internal static void AwakeTree(GameObject go) {
            if (loading || go.prefab || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray()) Awake(c);
            foreach (Transform child in go.transform.children.ToArray()) AwakeTree(child.gameObject);
        }

        internal static void Remove(Component c) {
            c.destroyed = true;
            c.owner.components.Remove(c);
            components.Remove(c);
        }

        internal static void DestroyTree(GameObject go) {
            if (go.destroyed) return;
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToArray()) Remove(c);
            go.destroyed = true;
            go.transform.parent = null;
            objects.Remove(go);
        }

        // Instantiate: new objects and components (their initialisers run), then the serialised
        // fields copied, references into the original pointing at the copy's own parts.
        internal static GameObject Copy(GameObject original) {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            bool was_prefab = building_prefab;
            building_prefab = false;
            GameObject copy = CopyTree(original, null, map);
            building_prefab = was_prefab;
            foreach (var pair in map) {
                if (pair.Key is Transform) {
                    Transform from = (Transform)pair.Key, to = (Transform)pair.Value;
                    to.localPosition = from.localPosition; to.localRotation = from.localRotation; to.localScale = from.localScale;
                } else if (pair.Key is Component) {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            copy.name = original.name + "(Clone)";
            AwakeTree(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject from, Transform parent, Dictionary<object, object> map) {
            bool was_loading = loading;
            loading = true;
            GameObject to = new GameObject(from.name) { tag = from.tag, layer = from.layer, active = from.active };
            to.transform.parent = parent;
            map[from] = to;
            map[from.transform] = to.transform;
            foreach (Component c in from.components) {
                if (c is Transform) continue;
                map[c] = to.AddComponent(c.GetType());
            }
            loading = was_loading;
            foreach (Transform child in from.transform.children) CopyTree(child.gameObject, to.transform, map);
            return to;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map) {
            // Only public fields are copied, unlike Unity's Instantiate, which also copies private
            // fields marked SerializeField.
            foreach (FieldInfo f in from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
                if (f.IsInitOnly || f.IsNotSerialized) continue;
                object value;
                if (CopyValue(f.FieldType, f.GetValue(from), map, out value)) f.SetValue(to, value);
            }
        }

        static bool CopyValue(Type type, object value, Dictionary<object, object> map, out object copy) {
            copy = value;
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(Vector3) || type == typeof(Quaternion) || type == typeof(Color)) return true;
            if (typeof(Object).IsAssignableFrom(type)) {
                object mapped;
                if (value != null && map.TryGetValue(value, out mapped)) copy = mapped;
                return true;
            }
            if (value == null) return type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) || type.IsSerializable && type.IsClass;
            if (type.IsArray) {
                Array from = (Array)value, to = Array.CreateInstance(type.GetElementType(), from.Length);
                for (int i = 0; i < from.Length; i++) {
                    object item;
                    if (!CopyValue(type.GetElementType(), from.GetValue(i), map, out item)) return false;
                    to.SetValue(item, i);
                }
                copy = to;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
                IList to = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) {
                    object c;
                    if (!CopyValue(type.GetGenericArguments()[0], item, map, out c)) return false;
                    to.Add(c);
                }
                copy = to;
                return true;
            }
            if (type.IsSerializable && type.IsClass) {
                copy = Activator.CreateInstance(type);
                CopyFields(value, copy, map);
                return true;
            }
            return false;
        }
    }

    public static class Time {
        public static float deltaTime { get; internal set; }
        public static float smoothDeltaTime { get; internal set; }
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;
    }

    public static class Application {
        public static int targetFrameRate = -1;
        public static int loadedLevel { get; internal set; }
        public static string loadedLevelName { get; internal set; }

        // The new scene comes at the end of the frame.
        public static void LoadLevel(string name) { Engine.pending_level = name; }
        public static void LoadLevel(int index) { Engine.pending_level = index; }
        /// <summary>
        /// Only logs the address, unlike Unity, which opens it.
        /// </summary>
        public static void OpenURL(string url) { Engine.log("OpenURL: " + url); }
    }

    public static class Input {
        /// <summary>
        /// Always zero, unlike Unity, which reports the device's accelerometer.
        /// </summary>
        public static Vector3 acceleration { get { return Vector3.zero; } }

        /// <summary>
        /// An axis that was never set gives 0, unlike Unity, which throws for an axis not defined
        /// in the input settings.
        /// </summary>
        public static float GetAxisRaw(string axisName) {
            float value;
            return Engine.axes.TryGetValue(axisName, out value) ? value : 0f;
        }
    }

    public static class Screen {
        public static int sleepTimeout;
        /// <summary>
        /// Fixed at 480, unlike Unity, which reports the real screen height.
        /// </summary>
        public static int height { get { return 480; } }
    }

    public static class SleepTimeout {
        public const int NeverSleep = -1;
    }

    public static class Debug {
        public static void Log(object message) { Engine.log(message == null ? "Null" : message.ToString()); }
    }

    public static class Resources {
        public static Object Load(string path) {
            GameObject prefab;
            return Engine.prefabs.TryGetValue(path, out prefab) ? prefab : null;
        }
    }

    // Kept in a file (its path a setting) that outlives the run; written by Save.
    public static class PlayerPrefs {
        static string file = "PlayerPrefs.txt";
        static Dictionary<string, string> values;

        public static string path {
            get { return file; }
            set { file = value; values = null; }
        }

        static Dictionary<string, string> Values {
            get {
                if (values == null) {
                    values = new Dictionary<string, string>();
                    if (File.Exists(file)) {
                        foreach (string line in File.ReadAllLines(file)) {
                            string[] parts = line.Split('\t');
                            if (parts.Length == 2) values[parts[0]] = parts[1];
                        }
                    }
                }
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", CultureInfo.InvariantCulture); }

        public static int GetInt(string key) {
            string v;
            int result;
            return Values.TryGetValue(key, out v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        public static float GetFloat(string key) {
            string v;
            float result;
            return Values.TryGetValue(key, out v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0f;
        }

        /// <summary>
        /// Writes only when called, unlike Unity, which also saves the preferences when the
        /// application quits.
        /// </summary>
        public static void Save() { File.WriteAllLines(file, Values.Select(p => p.Key + "\t" + p.Value)); }
    }
}
