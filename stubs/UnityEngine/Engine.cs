// The engine stand-in's host side: the one world of objects, the frame loop, messages, coroutines, Instantiate's
// cloning, Unity's serialization defaults and scene loading. The example (and the tests) drive it; Unity is not rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> world = new List<GameObject>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<string> sceneOrder = new List<string>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static List<Component> deferred;
        static string pendingScene;
        static AsyncOperation pendingOperation;
        static bool inFrame;
        static float fixedAccumulator;

        internal static bool BuildingAsset;
        public static string CurrentScene { get; private set; } = "";
        /// <summary>Stand-in systems (network, tweens, ...) that run once a frame, before the scripts' Update.</summary>
        public static event Action FrameSystems;
        /// <summary>Runs after each fixed step (physics contacts and triggers).</summary>
        public static event Action FixedSystems;
        /// <summary>Stand-ins clear their static state here when the world is reset.</summary>
        public static event Action Resetting;

        // ---- world ----
        internal static void Register(GameObject go) { if (!go.isAsset) world.Add(go); }
        internal static List<GameObject> LiveObjects() { world.RemoveAll(g => g.destroyed); return world.ToList(); }
        public static IEnumerable<GameObject> Roots => LiveObjects().Where(g => g.transform.parent == null);

        /// <summary>Builds a prefab (an asset outside the world: no messages until it is instantiated).</summary>
        public static GameObject BuildPrefab(string name, Action<GameObject> build)
        {
            bool was = BuildingAsset;
            BuildingAsset = true;
            try
            {
                var root = new GameObject(name);
                build?.Invoke(root);
                foreach (var c in root.GetComponentsInChildren<Component>(true)) SerializationDefaults(c, true);
                return root;
            }
            finally { BuildingAsset = was; }
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
            if (!sceneOrder.Contains(name)) sceneOrder.Add(name);
        }
        internal static string SceneName(int index) => index >= 0 && index < sceneOrder.Count ? sceneOrder[index] : null;

        public static AsyncOperation LoadScene(string name)
        {
            if (!scenes.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return null; }
            pendingScene = name;
            pendingOperation = new AsyncOperation();
            var op = pendingOperation;
            // Called outside Step, the scene is built at once, before this returns. Unity's
            // SceneManager.LoadScene loads it only in the next frame. Called inside Step, the load
            // waits for the end of that frame.
            if (!inFrame) DoLoadScene();
            return op;
        }

        static void DoLoadScene()
        {
            var name = pendingScene;
            var op = pendingOperation;
            pendingScene = null;
            pendingOperation = null;
            foreach (var go in Roots.Where(g => !g.dontDestroyOnLoad).ToList()) DestroyNow(go);
            CurrentScene = name;
            var outer = deferred;
            deferred = new List<Component>();
            var loaded = deferred;
            try { scenes[name](); }
            catch (Exception e) { Debug.LogException(e); }
            finally { deferred = outer; }
            foreach (var c in loaded) SerializationDefaults(c, true);
            foreach (var c in loaded) if (!c.destroyed && c.gameObject.activeInHierarchy) Activate(c);
            if (op != null) op.isDone = true;
        }

        /// <summary>Clears the world and every stand-in's state: a fresh process, for tests.</summary>
        public static void Reset()
        {
            foreach (var go in world) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            world.Clear();
            destroyQueue.Clear();
            pendingScene = null;
            deferred = null;
            inFrame = false;
            fixedAccumulator = 0;
            CurrentScene = "";
            Time.Reset();
            Input.Reset();
            Resources.Clear();
            PlayerPrefs.Reload();
            Application.Reset();
            Resetting?.Invoke();
        }

        // ---- frame loop ----
        public const float FrameStep = 1f / 60f;

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-5f; t += FrameStep) Step();
        }

        public static void Step(float dt = FrameStep)
        {
            inFrame = true;
            try
            {
                Time.Advance(dt);
                Input.BeginFrame();
                RunStarts();
                fixedAccumulator += Time.deltaTime;
                while (Time.timeScale > 0 && fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
                {
                    fixedAccumulator -= Time.fixedDeltaTime;
                    Time.fixedTime += Time.fixedDeltaTime;
                    Time.inFixedStep = true;
                    foreach (var c in ActiveComponents()) { if (c is MonoBehaviour mb) { if (mb.enabledFlag && mb.started) Call(mb, "FixedUpdate"); } else if (Enabled(c)) Guard(c.EngineFixedUpdate); }
                    FixedSystems?.Invoke();
                    Time.inFixedStep = false;
                }
                FrameSystems?.Invoke();
                RunStarts();
                foreach (var mb in ActiveBehaviours()) if (mb.started) Call(mb, "Update");
                ResumeCoroutines(null);
                RunInvokes();
                foreach (var c in ActiveComponents()) if (!(c is MonoBehaviour) && Enabled(c)) Guard(c.EngineUpdate);
                foreach (var mb in ActiveBehaviours()) if (mb.started) Call(mb, "LateUpdate");
                GUI.labels.Clear();
                // OnGUI runs once a frame here. Unity calls it at least twice a frame, once for
                // the layout event and once for repaint, and more often on input.
                foreach (var mb in ActiveBehaviours()) Call(mb, "OnGUI");
                ResumeCoroutines(typeof(WaitForEndOfFrame));
                RunDestroys();
                if (pendingScene != null) DoLoadScene();
            }
            finally
            {
                Time.inFixedStep = false;
                Input.EndFrame();
                inFrame = false;
            }
        }

        static void Guard(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }
        static bool Enabled(Component c) => !(c is Behaviour b) || b.enabledFlag;

        static List<Component> ActiveComponents()
        {
            var list = new List<Component>();
            foreach (var go in LiveObjects()) if (go.activeInHierarchy) list.AddRange(go.components);
            return list;
        }
        static IEnumerable<MonoBehaviour> ActiveBehaviours() =>
            ActiveComponents().OfType<MonoBehaviour>().Where(m => !m.destroyed && m.enabledFlag && m.go.activeInHierarchy);

        static void RunStarts()
        {
            foreach (var mb in ActiveBehaviours().ToList())
            {
                if (mb.started || !mb.awoken || mb.destroyed || !mb.enabledFlag || !mb.go.activeInHierarchy) continue;
                mb.started = true;
                Call(mb, "Start");
            }
        }

        static void RunInvokes()
        {
            foreach (var mb in ActiveComponents().OfType<MonoBehaviour>())
            {
                for (int i = 0; i < mb.invokes.Count; i++)
                {
                    var inv = mb.invokes[i];
                    if (inv.time > Time.time + 1e-5f) continue;
                    if (inv.repeat >= 0) mb.invokes[i] = (inv.method, inv.time + Math.Max(inv.repeat, 1e-3f), inv.repeat);
                    else mb.invokes.RemoveAt(i--);
                    Call(mb, inv.method);
                    if (mb.destroyed) break;
                }
            }
        }

        // ---- lifecycle ----
        internal static void ComponentAdded(Component c)
        {
            if (c.go.isAsset) return;
            if (deferred != null) { deferred.Add(c); return; }
            if (c.go.activeInHierarchy) Activate(c);
        }

        static void Activate(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
                if (mb.enabledFlag && !mb.destroyed && mb.go.activeInHierarchy) Call(mb, "OnEnable");
            }
            else if (Enabled(c)) Guard(() => c.EngineActivated(true));
        }

        static void Deactivate(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken && mb.enabledFlag) Call(mb, "OnDisable");
                mb.StopAllCoroutines();
            }
            else if (Enabled(c)) Guard(() => c.EngineActivated(false));
        }

        static List<Component> HierarchyComponents(GameObject root)
        {
            var list = new List<Component>();
            void Walk(Transform t)
            {
                if (t.gameObject != root && !t.gameObject.activeSelfFlag) return;
                list.AddRange(t.gameObject.components);
                foreach (var ch in t.children.ToList()) Walk(ch);
            }
            Walk(root.transform);
            return list;
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (go.isAsset) return;
            foreach (var c in HierarchyComponents(go))
            {
                if (c.destroyed) continue;
                if (deferred != null && deferred.Contains(c)) continue;
                if (nowActive) Activate(c); else Deactivate(c);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.go == null || b.go.isAsset || !b.go.activeInHierarchy || (deferred != null && deferred.Contains(b))) return;
            if (b is MonoBehaviour mb)
            {
                if (!mb.awoken) return;
                Call(mb, b.enabledFlag ? "OnEnable" : "OnDisable");
            }
            else Guard(() => b.EngineActivated(b.enabledFlag));
        }

        internal static void QueueDestroy(Object obj, float t) => destroyQueue.Add((obj, Time.time + t));

        static void RunDestroys()
        {
            var due = destroyQueue.Where(d => d.time <= Time.time + 1e-5f).ToList();
            destroyQueue.RemoveAll(d => d.time <= Time.time + 1e-5f);
            foreach (var d in due) DestroyNow(d.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go)
            {
                bool active = go.activeInHierarchy;
                var hierarchy = go.GetComponentsInChildren<Transform>(true).Reverse().ToList();
                // every OnDestroy runs while the whole hierarchy can still be reached; then it is gone
                foreach (var t in hierarchy)
                    foreach (var c in t.gameObject.components.ToList()) DestroyComponent(c, active && t.gameObject.activeInHierarchy, false);
                foreach (var t in hierarchy) { foreach (var c in t.gameObject.components) c.destroyed = true; t.gameObject.destroyed = true; }
                go.transform.parentT?.children.Remove(go.transform);
            }
            else if (obj is Component comp)
            {
                if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
                DestroyComponent(comp, comp.go.activeInHierarchy);
                comp.go.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active, bool mark = true)
        {
            if (c.destroyed) return;
            if (active && !c.go.isAsset) Deactivate(c);
            if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.invokes.Clear(); if (mb.awoken) Call(mb, "OnDestroy"); }
            c.destroyed = mark;
        }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a message on one script as Unity does: public or not, any exception logged; an IEnumerator result runs as a coroutine.</summary>
        public static bool Call(Component target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null || target.destroyed) return m != null;
            var ps = m.GetParameters();
            var actual = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                actual[i] = args != null && i < args.Length ? args[i] : ps[i].HasDefaultValue ? ps[i].DefaultValue : null;
            try
            {
                var result = m.Invoke(target, actual);
                if (result is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e, null);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options)
        {
            if (!go.activeInHierarchy) return;
            bool received = false;
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                received |= Call(mb, name, value == null ? null : new[] { value });
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        /// <summary>Sends a message to every script of every active object (as PUN sends its callbacks).</summary>
        public static void SendToAll(string name, params object[] args)
        {
            foreach (var mb in ActiveComponents().OfType<MonoBehaviour>().ToList())
                if (!mb.destroyed && mb.go.activeInHierarchy) Call(mb, name, args);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, methodName = name };
            co.stack.Push(routine);
            owner.coroutines.Add(co);
            Advance(co);
            return co;
        }

        class Wait { public float until; public int frame; public Type kind; }

        static void Advance(Coroutine co)
        {
            while (!co.done && co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; break; }
                if (!moved) { co.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is Coroutine)) { co.stack.Push(nested); continue; }
                // Any other yielded object is kept as it is and resumes at the next Update-phase
                // pass. That pass can come later in this same frame if the coroutine started
                // before it. Unity waits a frame for a yielded object it does not recognise.
                co.waitFor = y is WaitForSeconds w ? new Wait { until = Time.time + w.seconds, frame = Time.frameCount }
                    : y is WaitForEndOfFrame ? new Wait { kind = typeof(WaitForEndOfFrame), frame = -1 }
                    : y ?? new Wait { until = float.MinValue, frame = Time.frameCount };
                return;
            }
            co.done = true;
            co.owner.coroutines.Remove(co);
        }

        static void ResumeCoroutines(Type phase)
        {
            foreach (var mb in ActiveComponents().OfType<MonoBehaviour>())
            {
                foreach (var co in mb.coroutines.ToList())
                {
                    if (co.done) { mb.coroutines.Remove(co); continue; }
                    if (mb.destroyed || !mb.go.activeInHierarchy) continue;
                    bool ready = co.waitFor switch
                    {
                        Wait w => w.kind == phase && (phase != null || (Time.time + 1e-5f >= w.until && Time.frameCount > w.frame)),
                        Coroutine other => phase == null && other.done,
                        AsyncOperation op => phase == null && op.isDone,
                        _ => phase == null,
                    };
                    if (ready) Advance(co);
                }
            }
        }

        // ---- Instantiate ----
        /// <summary>Instantiate with a hook that runs on the clone before its Awake (PhotonView ids, instantiation data).</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Action<GameObject> beforeAwake) =>
            (GameObject)Clone(original, position, rotation, null, beforeAwake);

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent, Action<GameObject> beforeAwake = null)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null)
            {
                // Instantiating an asset that is neither a GameObject nor a component copies every
                // field, private and non-serialized ones included. Unity's Instantiate copies only
                // the fields it serializes.
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, map, true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var outer = deferred;
            deferred = new List<Component>();
            var made = deferred;
            GameObject newRoot;
            try
            {
                newRoot = CloneHierarchy(srcRoot.transform, map);
                newRoot.name = srcRoot.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map, c.GetType().Assembly == typeof(Engine).Assembly);
                var t = newRoot.transform;
                if (parent != null) t.SetParent(parent, false);
                if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
                else if (parent == null) { t.localPosition = srcRoot.transform.position; t.localRotation = srcRoot.transform.rotation; }
                beforeAwake?.Invoke(newRoot);
            }
            finally { deferred = outer; }
            foreach (var c in made)
            {
                if (deferred != null) deferred.Add(c);
                else if (!c.destroyed && c.go.activeInHierarchy) Activate(c);
            }
            return (Object)map[original];
        }

        static GameObject CloneHierarchy(Transform src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { layer = src.gameObject.layer, tag = src.gameObject.tag, hideFlags = src.gameObject.hideFlags };
            go.activeSelfFlag = src.gameObject.activeSelfFlag;
            map[src.gameObject] = go;
            map[src] = go.transform;
            go.transform.localPosition = src.localPosition;
            go.transform.localRotation = src.localRotation;
            go.transform.localScale = src.localScale;
            foreach (var c in src.gameObject.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = go;
                go.components.Add(copy);
                if (!go.isAsset) deferred.Add(copy);
                map[c] = copy;
            }
            foreach (var child in src.children.Where(c => !c.destroyed))
            {
                var childGo = CloneHierarchy(child, map);
                childGo.transform.parentT = go.transform;
                go.transform.children.Add(childGo.transform);
            }
            return go;
        }

        static IEnumerable<FieldInfo> InstanceFields(Type t, Type stopAt)
        {
            for (; t != null && t != stopAt && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializableType(f.FieldType);

        static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            // Lists and arrays whose elements are themselves lists or arrays pass this check.
            // Unity does not serialize nested containers.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsValueType && t.Namespace == "UnityEngine") || IsSerializableClass(t);
        }
        static bool IsSerializableClass(Type t) => t.IsSerializable && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);

        static void CopyFields(object src, object dst, Dictionary<object, object> map, bool allFields)
        {
            if (src is Behaviour sb) ((Behaviour)dst).enabledFlag = sb.enabledFlag;
            foreach (var f in InstanceFields(src.GetType(), null))
                if (allFields || IsSerialized(f)) f.SetValue(dst, CloneValue(f.GetValue(src), map, allFields));
        }

        static object CloneValue(object v, Dictionary<object, object> map, bool engineOwned)
        {
            if (v == null || v is string || v is Delegate || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (map.TryGetValue(v, out var done)) return done;
            var type = v.GetType();
            if (v is Array arr)
            {
                var copy = Array.CreateInstance(type.GetElementType(), arr.Length);
                map[v] = copy;
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CloneValue(arr.GetValue(i), map, engineOwned), i);
                return copy;
            }
            if (v is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                map[v] = copy;
                foreach (var item in list) copy.Add(CloneValue(item, map, engineOwned));
                return copy;
            }
            if (v is IDictionary dict && type.IsGenericType)
            {
                var copy = (IDictionary)Activator.CreateInstance(type);
                map[v] = copy;
                foreach (DictionaryEntry e in dict) copy[CloneValue(e.Key, map, engineOwned)] = CloneValue(e.Value, map, engineOwned);
                return copy;
            }
            if (!(IsSerializableClass(type) || (engineOwned && type.Assembly == typeof(Engine).Assembly))) return engineOwned ? v : null;
            var clone = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            map[v] = clone;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(clone, CloneValue(f.GetValue(v), map, engineOwned));
            return clone;
        }

        // ---- Unity's serialization of scene and prefab fields ----
        static readonly HashSet<string> displayTypes = new HashSet<string> {
            "Text", "Image", "Slider", "Toggle", "Button", "InputField", "CanvasGroup", "TextMesh", "GUIText", "Renderer",
            "ParticleSystem", "AudioSource", "Camera", "Light", "RawImage", "MeshRenderer", "SpriteRenderer" };

        /// <summary>Null strings become "", null arrays and lists empty, null serializable classes new; with placeholders
        /// (a scene or prefab load), unassigned GameObject, asset and display-component fields get blank stand-ins: missing art.</summary>
        internal static void SerializationDefaults(Component c, bool placeholders)
        {
            if (c.GetType().Assembly == typeof(Engine).Assembly || c.destroyed) return;
            foreach (var f in InstanceFields(c.GetType(), null).Where(IsSerialized))
            {
                var v = f.GetValue(c);
                if (v is Object existing && !existing.destroyed) continue;
                if (v != null && !(v is Object)) { if (IsSerializableClass(v.GetType()) && !v.GetType().IsValueType) FillDefaults(v, 1); continue; }
                var value = DefaultFor(f.FieldType, 0);
                if (value == null && placeholders) value = Placeholder(c, f.Name, f.FieldType);
                if (value != null) f.SetValue(c, value);
            }
        }

        static object DefaultFor(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            // Nested serializable classes are created only to a fixed depth here, seven levels
            // below the field. Unity's own serialization depth limit is 10 levels.
            if (depth < 7 && t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && IsSerializableClass(t) && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var v = Activator.CreateInstance(t);
                FillDefaults(v, depth + 1);
                return v;
            }
            return null;
        }

        static void FillDefaults(object v, int depth)
        {
            foreach (var f in v.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(IsSerialized))
                if (f.GetValue(v) == null && !typeof(Object).IsAssignableFrom(f.FieldType)) f.SetValue(v, DefaultFor(f.FieldType, depth));
        }

        static Object Placeholder(Component owner, string fieldName, Type type)
        {
            if (type == typeof(GameObject)) return Blank(owner, fieldName);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (!displayTypes.Contains(type.Name)) return null;
                var concrete = type.IsAbstract ? typeof(Engine).Assembly.GetType("UnityEngine.MeshRenderer") : type;
                return Blank(owner, fieldName).AddComponent(concrete);
            }
            if (type.IsAbstract || type == typeof(Object) || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = fieldName;
            return asset;
        }

        static GameObject Blank(Component owner, string name)
        {
            var go = new GameObject(name) { hideFlags = HideFlags.HideInHierarchy, layer = owner.gameObject.layer };
            go.transform.SetParent(owner.transform, false);
            return go;
        }
    }
}
