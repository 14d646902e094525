using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Plays the host's part: builds scenes from the scene table, steps frames of 1/30 s (or of the
    /// rate the game asks for), takes command lines and prints what changed after each (texts, toggles, objects shown or hidden, scene loads, log lines).
    /// Commands:
    ///   &lt;Method&gt; [args] [@Button]  calls that method on the first active component of the scene that
    ///                              has it (@Button's own first), as a button, an animation event or an
    ///                              engine message would; the selected object is @Button, else one
    ///                              named after the method
    ///   &lt;Type&gt;.&lt;Method&gt; [args]     calls a static method of the game (a JSON {...} word fills a class)
    ///   wait &lt;seconds&gt;             runs frames
    ///   seed &lt;n&gt;                   seeds the engine's Random, so a run can be repeated
    ///   click &lt;Object&gt;             clicks the Button on that object (its onClick listeners)
    ///   key &lt;KeyCode&gt;              presses a key: down for one frame, up the next
    ///   mouse &lt;x&gt; &lt;y&gt; | mouse up  holds the left mouse button at that screen point, or lets it go
    ///   type &lt;Object&gt; &lt;text&gt;       types the text into the InputField on that object (its name or
    ///                              slash path), then ends the edit
    ///   set &lt;Type&gt;.&lt;field&gt; &lt;value&gt;  sets a field (or static field) of the scene's component of that
    ///                              type (an active one first); a list's items are separated by commas
    ///   show &lt;Object&gt;              shows that hidden object, as a button wired to its SetActive would
    ///   pref int|float|string &lt;key&gt; &lt;value&gt;  saves a PlayerPrefs value, as the app saved it before
    ///   scene &lt;Name&gt;               loads a scene
    ///   quit                       ends
    /// </summary>
    public static partial class Host
    {
        public const float FrameTime = 1f / 30f;
        public static TextWriter Out = TextWriter.Null;
        /// <summary>The part of the program the start scene belongs to: build indices are read in it.</summary>
        public static string Part;
        static readonly HashSet<GameObject> s_HostObjects = new HashSet<GameObject>();
        static Dictionary<UnityEngine.Object, string> s_Texts = new Dictionary<UnityEngine.Object, string>();
        static Dictionary<GameObject, bool> s_Active = new Dictionary<GameObject, bool>();
        static Dictionary<GameObject, string> s_Paths = new Dictionary<GameObject, string>();
        static int s_SceneLoads;

        static partial void StartServices();

        /// <summary>Sets the engine up (settings, services, scene builder) and loads the start scene.</summary>
        public static void Start(string scene, TextWriter output)
        {
            Out = output ?? TextWriter.Null;
            SceneDef def = SceneTable.Find(scene) ?? throw new ArgumentException("No scene " + scene + " in the scene table.");
            Part = def.Part;
            if (Environment.GetEnvironmentVariable("GAMESPARKS_DATA") == null)
                Environment.SetEnvironmentVariable("GAMESPARKS_DATA", Path.Combine(AppContext.BaseDirectory, "data", "gamesparks.json"));
            Debug.Sink = (t, m) => Out.WriteLine((t == LogType.Log ? "log: " : t.ToString().ToLowerInvariant() + ": ") + m);
            SceneManager.SceneBuilder = Build;
            SceneManager.SceneNames = i => SceneTable.ByIndex(i, Part)?.Name ?? i.ToString();
            SceneManager.BuildIndexOf = n => SceneTable.Find(n, Part)?.BuildIndex ?? -1;
            StartServices();
            Snapshot();
            SceneManager.LoadNow(def.Name);
            Frame();
            PrintChanges();
        }

        static void Build(string name)
        {
            SceneDef def = SceneTable.Find(name, Part);
            if (def == null) { Out.WriteLine("error: no scene " + name + " in the scene table"); return; }
            var build = new SceneBuild(def);
            foreach (Type t in def.Components) build.Shared(t, t.Name);
            def.Setup?.Invoke(build);
        }

        /// <summary>How long a frame lasts: 1/30 s (Android's default), or the rate the code asks for
        /// with Application.targetFrameRate, which the engine keeps to.</summary>
        public static float FrameLength { get { return Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : FrameTime; } }

        /// <summary>One frame.</summary>
        public static void Frame()
        {
            EngineLoop.Step(FrameLength);
            Input.EndFrame();
        }

        /// <summary>Runs frames for that many seconds (at least one frame).</summary>
        public static void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds;
            do Frame(); while (Time.unscaledTime < end - FrameLength / 2);
        }

        /// <summary>The first active component of type T in the scene.</summary>
        public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

        /// <summary>Runs one command line; false when the line asks to quit.</summary>
        public static bool Command(string line)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            Out.WriteLine("> " + line.Trim());
            try
            {
                switch (words[0])
                {
                    case "quit": return false;
                    case "wait": Run(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
                    case "seed": UnityEngine.Random.InitState(int.Parse(words[1], CultureInfo.InvariantCulture)); break;
                    case "scene": SceneManager.LoadScene(words[1]); Frame(); break;
                    case "key":
                        var key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1]);
                        Input.KeysDown.Add(key);
                        Frame();
                        Input.KeysUp.Add(key);
                        Frame();
                        break;
                    case "mouse":
                        if (words[1] == "up") { Input.MouseButtons.Remove(0); Input.MouseButtonsUp.Add(0); }
                        else
                        {
                            Input.mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0);
                            if (Input.MouseButtons.Add(0)) Input.MouseButtonsDown.Add(0);
                        }
                        Frame();
                        break;
                    case "click":
                        Button b = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(x => x.name == words[1]);
                        if (b == null) Out.WriteLine("error: no active button " + words[1]);
                        else { b.Click(); Frame(); }
                        break;
                    case "type":
                        InputField[] fields = UnityEngine.Object.FindObjectsOfType<InputField>();
                        InputField field = fields.FirstOrDefault(x => PathOf(x.gameObject) == words[1]) ?? fields.FirstOrDefault(x => x.name == words[1]);
                        if (field == null) Out.WriteLine("error: no active input field " + words[1]);
                        else { field.text = string.Join(" ", words.Skip(2)); field.onEndEdit.Invoke(field.text); }
                        break;
                    case "set": Set(words[1], string.Join(" ", words.Skip(2))); break;
                    case "show":
                        GameObject hidden = EngineLoop.AllGameObjects().FirstOrDefault(g => g.name == words[1] && !g.activeSelf && (g.transform.parent == null || g.transform.parent.gameObject.activeInHierarchy));
                        if (hidden == null) Out.WriteLine("error: no hidden object " + words[1]);
                        else { hidden.SetActive(true); Frame(); }
                        break;
                    case "pref":
                        string value = string.Join(" ", words.Skip(3));
                        if (words[1] == "int") PlayerPrefs.SetInt(words[2], int.Parse(value, CultureInfo.InvariantCulture));
                        else if (words[1] == "float") PlayerPrefs.SetFloat(words[2], float.Parse(value, CultureInfo.InvariantCulture));
                        else PlayerPrefs.SetString(words[2], value);
                        break;
                    default:
                        string button = words.Skip(1).FirstOrDefault(w => w.StartsWith("@"))?.Substring(1);
                        Call(words[0], button, words.Skip(1).Where(w => !w.StartsWith("@")).ToArray());
                        Frame();
                        break;
                }
            }
            catch (Exception e) { Out.WriteLine("error: " + e.Message); }
            PrintChanges();
            return true;
        }

        /// <summary>Calls a method by name on the first active component that has it (the named
        /// button's own first), with its parameters parsed from the words; a returned IEnumerator runs
        /// as a coroutine of that component.</summary>
        public static object Call(string method, string button, params string[] args)
        {
            foreach (GameObject go in EngineLoop.AllGameObjects().Where(g => g.activeInHierarchy).OrderBy(g => g.name == button ? 0 : 1))
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                {
                    MethodInfo m = FindMethod(mb.GetType(), method, args.Length);
                    if (m == null) continue;
                    Select(button ?? method);
                    object[] values = m.GetParameters().Select((p, i) => i < args.Length ? Parse(args[i], p.ParameterType) : p.HasDefaultValue ? p.DefaultValue : Default(p.ParameterType)).ToArray();
                    object r;
                    try { r = m.Invoke(mb, values); }
                    catch (TargetInvocationException e) { EngineLoop.Exceptions.Add(e.InnerException); Out.WriteLine("exception: " + e.InnerException); return null; }
                    if (r is IEnumerator routine) return mb.StartCoroutine(routine);
                    return r;
                }
            if (method.Contains('.')) return CallStatic(method, args);
            Out.WriteLine("error: no active component has " + method);
            return null;
        }

        /// <summary>Calls a static method of the game (Type.Method), as the code that uses it would; a
        /// returned IEnumerator runs as a coroutine of a host object.</summary>
        static object CallStatic(string name, string[] args)
        {
            string typeName = name.Substring(0, name.LastIndexOf('.')), methodName = name.Substring(name.LastIndexOf('.') + 1);
            Type type = typeof(CSlotMachineBase).Assembly.GetTypes().FirstOrDefault(t => t.FullName == typeName || t.Name == typeName);
            MethodInfo m = type?.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(x => x.Name == methodName && !x.IsGenericMethod && x.GetParameters().Length >= args.Length)
                .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            if (m == null) { Out.WriteLine("error: no static method " + name); return null; }
            object[] values = m.GetParameters().Select((p, i) => i < args.Length ? Parse(args[i], p.ParameterType) : p.HasDefaultValue ? p.DefaultValue : Default(p.ParameterType)).ToArray();
            object r;
            try { r = m.Invoke(null, values); }
            catch (TargetInvocationException e) { EngineLoop.Exceptions.Add(e.InnerException); Out.WriteLine("exception: " + e.InnerException); return null; }
            if (!(r is IEnumerator routine)) return r;
            var runner = new GameObject("HostRunner");
            s_HostObjects.Add(runner);
            UnityEngine.Object.DontDestroyOnLoad(runner);
            return runner.AddComponent<MonoBehaviour>().StartCoroutine(routine);
        }

        /// <summary>The method of that name taking exactly the words given, else the one taking fewest more (defaults fill the rest).</summary>
        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            return type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(m => m.Name == name && !m.IsGenericMethod && m.GetParameters().Length >= argCount)
                .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
        }

        /// <summary>Selects the clicked button: the named object, else one named after the action.</summary>
        public static void Select(string name)
        {
            GameObject go = GameObject.Find(name);
            if (go == null)
            {
                go = new GameObject(name);
                s_HostObjects.Add(go);
            }
            EventSystem.current.SetSelectedGameObject(go);
            s_HostObjects.Add(EventSystem.current.gameObject);
        }

        static object Default(Type t) { return t.IsValueType ? Activator.CreateInstance(t) : t.GetConstructor(Type.EmptyTypes) != null && !typeof(UnityEngine.Object).IsAssignableFrom(t) ? Activator.CreateInstance(t) : null; }

        public static object Parse(string word, Type t)
        {
            if (t == typeof(string)) return word;
            if (t == typeof(int)) return int.Parse(word, CultureInfo.InvariantCulture);
            if (t == typeof(long)) return long.Parse(word, CultureInfo.InvariantCulture);
            if (t == typeof(float)) return float.Parse(word, CultureInfo.InvariantCulture);
            if (t == typeof(double)) return double.Parse(word, CultureInfo.InvariantCulture);
            if (t == typeof(bool)) return word == "1" || word.Equals("true", StringComparison.OrdinalIgnoreCase);
            if (t.IsEnum) return Enum.Parse(t, word);
            if (typeof(Component).IsAssignableFrom(t)) return GameObject.Find(word)?.GetComponent(t);
            if (t == typeof(GameObject)) return GameObject.Find(word);
            var implicitOp = t.GetMethods(BindingFlags.Static | BindingFlags.Public).FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == t && m.GetParameters()[0].ParameterType == typeof(int));
            if (implicitOp != null) return implicitOp.Invoke(null, new object[] { int.Parse(word) });
            if (word.StartsWith("{")) return JsonUtility.FromJson(word, t);
            // A list or array: its items separated by commas, each read as the item type.
            Type item = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            if (item != null)
            {
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
                foreach (string w in word.Split(',', StringSplitOptions.RemoveEmptyEntries)) list.Add(Parse(w, item));
                if (!t.IsArray) return list;
                Array array = Array.CreateInstance(item, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            return Default(t);
        }

        static void Set(string target, string value)
        {
            string[] parts = target.Split('.');
            foreach (GameObject go in EngineLoop.AllGameObjects().OrderBy(g => g.activeInHierarchy ? 0 : 1))
                foreach (Component c in go.GetComponents<Component>())
                {
                    if (c.GetType().Name != parts[0]) continue;
                    FieldInfo f = c.GetType().GetField(parts[1], BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                    if (f == null) continue;
                    f.SetValue(c, Parse(value, f.FieldType));
                    return;
                }
            Out.WriteLine("error: no field " + target);
        }

        // --- what changed ---
        static string PathOf(GameObject go)
        {
            string p = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent) p = t.name + "/" + p;
            return p;
        }

        static void Snapshot()
        {
            s_Texts = new Dictionary<UnityEngine.Object, string>();
            s_Active = new Dictionary<GameObject, bool>();
            s_Paths = new Dictionary<GameObject, string>();
            foreach (GameObject go in EngineLoop.AllGameObjects())
            {
                if (s_HostObjects.Contains(go)) continue;
                s_Active[go] = go.activeInHierarchy;
                s_Paths[go] = PathOf(go);
                foreach (Text t in go.GetComponents<Text>()) s_Texts[t] = t.text;
                foreach (InputField f in go.GetComponents<InputField>()) s_Texts[f] = f.text;
                foreach (Toggle t in go.GetComponents<Toggle>()) s_Texts[t] = t.isOn ? "on" : "off";
            }
            s_SceneLoads = SceneManager.LoadedScenes.Count;
        }

        /// <summary>Prints the scene loads, texts changed and objects shown or hidden since the last print.</summary>
        public static void PrintChanges()
        {
            var oldTexts = s_Texts;
            var oldActive = s_Active;
            var oldPaths = s_Paths;
            int oldLoads = s_SceneLoads;
            Snapshot();
            foreach (string s in SceneManager.LoadedScenes.Skip(oldLoads)) Out.WriteLine("scene: " + s);
            bool loaded = SceneManager.LoadedScenes.Count > oldLoads;
            foreach (var kv in s_Texts)
            {
                if (!(kv.Key is Component c) || !c.gameObject.activeInHierarchy) continue;
                oldTexts.TryGetValue(kv.Key, out string was);
                if (was != kv.Value && !(was == null && kv.Value == "")) Out.WriteLine("  " + PathOf(c.gameObject) + ": \"" + kv.Value + "\"" + (was != null ? " (was \"" + was + "\")" : ""));
            }
            foreach (var kv in s_Active)
            {
                bool had = oldActive.TryGetValue(kv.Key, out bool was);
                if (had && was != kv.Value) Out.WriteLine("  " + (kv.Value ? "shown: " : "hidden: ") + PathOf(kv.Key));
                // A new object (a spawned screen or copy) is shown once, at the top of its new tree.
                else if (!had && kv.Value && !loaded && (kv.Key.transform.parent == null || oldActive.ContainsKey(kv.Key.transform.parent.gameObject)))
                    Out.WriteLine("  shown: " + PathOf(kv.Key));
            }
            // An active object destroyed is hidden, printed once, at the top of the tree that went.
            if (!loaded)
            {
                var gone = oldActive.Where(kv => kv.Value && !s_Active.ContainsKey(kv.Key)).Select(kv => oldPaths[kv.Key]).ToList();
                foreach (string path in gone)
                    if (!gone.Contains(path.Substring(0, Math.Max(0, path.LastIndexOf('/'))))) Out.WriteLine("  hidden: " + path);
            }
            if (loaded) Out.WriteLine("  (" + s_Active.Count(kv => kv.Value) + " objects active)");
        }
    }
}
