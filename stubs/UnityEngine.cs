// Stand-in for the Unity engine (UnityEngine): objects, components, scripts' messages, coroutines and
// invokes, run frame by frame by Engine, which the host drives. Only the members the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        /// <summary>Clones a GameObject with its children and components; the clone's references to
        /// parts of the original point at the clone's copies, and the clone joins the scene.</summary>
        public static Object Instantiate(Object original)
        {
            // The cast throws InvalidCastException when a component is passed, unlike Unity, whose
            // Instantiate also takes a component, clones its whole GameObject and returns the
            // matching component of the clone.
            var source = (GameObject)original;
            var map = new Dictionary<Object, Object>();
            GameObject clone = Engine.Copy(source, null, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Value is Component c && !(c is Transform))
                    Engine.Repoint(c, map);
            }
            Engine.Refresh(clone);
            return clone;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var source = (GameObject)original;
            bool active = source.activeSelf;
            // The pose is set before the clone wakes, as the engine does.
            source.SetActiveQuiet(false);
            var clone = (GameObject)Instantiate(original);
            source.SetActiveQuiet(active);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            clone.SetActive(active);
            return clone;
        }

        /// <summary>Removes the object (a GameObject with its children, or one component) at the frame's end.</summary>
        public static void Destroy(Object obj)
        {
            // Scripts on a destroyed object or a destroyed script get OnDisable from Engine but
            // never OnDestroy, unlike Unity, which calls OnDestroy on each such script that had
            // been active.
            if (obj != null)
                Engine.destroyQueue.Add(obj);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, inScene = true;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.sceneObjects.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            active = value;
            Engine.Refresh(this);
        }

        internal void SetActiveQuiet(bool value) => active = value;

        internal T Attach<T>(T component) where T : Component
        {
            component.owner = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = Attach(new T());
            Engine.Refresh(this);
            return component;
        }

        public Component AddComponent(Type componentType)
        {
            Component component = Attach((Component)Activator.CreateInstance(componentType));
            Engine.Refresh(this);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>
        /// Inactive children are searched and their components returned in this stub, unlike Unity,
        /// whose GetComponentInChildren&lt;T&gt;() only returns components on active GameObjects.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            if (found != null)
                return found;
            foreach (Transform child in transform.children)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public void SendMessage(string methodName) => Engine.Send(this, methodName, false, null);
        public void SendMessage(string methodName, object value) => Engine.Send(this, methodName, true, value);
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        /// <summary>
        /// Only the getter is overridden, so setting name on a component writes the component's own
        /// hidden field and the GameObject keeps its name, unlike Unity, where setting a
        /// component's name renames its GameObject.
        /// </summary>
        public override string name => owner.name;

        public T GetComponent<T>() => owner.GetComponent<T>();
        public void SendMessage(string methodName) => owner.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => owner.SendMessage(methodName, value);

        internal Component CloneFor(GameObject target)
        {
            var copy = (Component)MemberwiseClone();
            return target.Attach(copy);
        }
    }

    public class Transform : Component
    {
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 localEulerAngles => localRot.eulerAngles;

        public Vector3 lossyScale => parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl);

        public Vector3 position
        {
            get => parentTransform == null ? localPos : parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPos);
            set
            {
                if (parentTransform == null)
                    localPos = value;
                else
                {
                    Vector3 s = parentTransform.lossyScale, p = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
                    localPos = new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
                }
            }
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRot : parentTransform.rotation * localRot;
            set => localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        /// <summary>Setting the parent keeps the world pose.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 pos = position;
                Quaternion rot = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = pos;
                rotation = rot;
            }
        }

        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Only direct children whose name matches exactly are found, unlike Unity, where
        /// Transform.Find also takes a slash-separated path to reach deeper descendants.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);
        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);

        internal void CopyPose(Transform from)
        {
            localPos = from.localPos;
            localRot = from.localRot;
            localScl = from.localScl;
        }

        internal void AttachTo(Transform newParent)
        {
            parentTransform = newParent;
            newParent?.children.Add(this);
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                isEnabled = value;
                Engine.Refresh(owner);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal ScriptState state = new ScriptState();

        public void Invoke(string methodName, float time) => state.invokes.Add(new Invocation { method = methodName, at = Engine.now + time, repeat = -1 });
        public void InvokeRepeating(string methodName, float time, float repeatRate) => state.invokes.Add(new Invocation { method = methodName, at = Engine.now + time, repeat = repeatRate });
        public void CancelInvoke(string methodName) => state.invokes.RemoveAll(i => i.method == methodName);

        public void StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        /// <summary>
        /// Both overloads return nothing, unlike Unity, whose StartCoroutine returns a Coroutine. A
        /// named method that does not return IEnumerator is still called once here instead of being
        /// rejected.
        /// </summary>
        public void StartCoroutine(string methodName, object value) => Engine.Call(this, methodName, value != null, value);

        public static void print(object message) => Debug.Log(message);
    }

    internal sealed class ScriptState
    {
        public bool awoken, started, live;
        public readonly List<Routine> routines = new List<Routine>();
        public readonly List<Invocation> invokes = new List<Invocation>();
    }

    internal sealed class Invocation
    {
        public string method;
        public double at;
        public float repeat;
    }

    internal sealed class Routine
    {
        public IEnumerator body;
        public double resumeAt;
        public int resumeFrame;
        public bool atEndOfFrame;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }

    public static class Time
    {
        /// <summary>
        /// deltaTime is always 0.01 and time is frame count times 0.01, unlike Unity, where both
        /// follow real frame durations that change from frame to frame.
        /// </summary>
        public static float deltaTime => Engine.FrameTime;
        public static float time => (float)Engine.now;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    /// <summary>
    /// The host's side of the engine: it builds scenes through SceneBuilder, gives Resources.Load its
    /// objects through ResourceLoader, feeds input and contacts, and runs frames of a fixed step.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 0.01f;
        public static Action<string> SceneBuilder;
        public static Func<string, Object> ResourceLoader;
        /// <summary>Exceptions thrown by scripts: printed and kept, and the frame goes on, as in the engine.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Touch> touches = new List<Touch>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
        static readonly List<KeyValuePair<GameObject, GameObject>> contacts = new List<KeyValuePair<GameObject, GameObject>>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static Vector2 touchAt, touchBefore;
        static bool building;
        internal static string pendingScene, activeScene = "";
        internal static int frameCount;
        internal static double now;

        public static IEnumerable<GameObject> Objects => sceneObjects.ToList();

        /// <summary>A scene object by name, active or not; the first made wins.</summary>
        public static GameObject Find(string name) => sceneObjects.FirstOrDefault(g => g.name == name);

        /// <summary>Keeps the object and its children out of the scene: they run nothing, only their clones do.</summary>
        public static void Prefab(GameObject go)
        {
            go.inScene = false;
            sceneObjects.Remove(go);
            foreach (Transform child in go.transform.children)
                Prefab(child.gameObject);
        }

        public static void LoadScene(string name)
        {
            foreach (GameObject go in sceneObjects.ToList())
                Remove(go);
            sceneObjects.Clear();
            contacts.Clear();
            pendingScene = null;
            activeScene = name;
            building = true;
            try
            {
                SceneBuilder(name);
            }
            finally
            {
                building = false;
            }
            Console.WriteLine("Scene " + name + " loaded");
            foreach (GameObject go in sceneObjects.ToList())
            {
                if (go.transform.parent == null)
                    Refresh(go);
            }
        }

        public static void Touch(float x, float y)
        {
            if (touches.Count == 0)
                touchBefore = new Vector2(x, y);
            touchAt = new Vector2(x, y);
            touches.Clear();
            touches.Add(new Touch { fingerId = 0, position = touchAt, deltaPosition = touchAt - touchBefore });
        }

        public static void Release() => touches.Clear();
        public static void PressKey(KeyCode key) => keysPressed.Add(key);

        /// <summary>A trigger contact between a zone and another object begins; stay is sent every frame until it ends.</summary>
        public static void BeginContact(GameObject zone, GameObject other)
        {
            contacts.Add(new KeyValuePair<GameObject, GameObject>(zone, other));
            Trigger("OnTriggerEnter", zone, other);
        }

        public static void EndContact(GameObject zone, GameObject other)
        {
            contacts.Remove(new KeyValuePair<GameObject, GameObject>(zone, other));
            Trigger("OnTriggerExit", zone, other);
        }

        static void Trigger(string message, GameObject zone, GameObject other)
        {
            Send(zone, message, true, other.GetComponent<Collider>());
            Send(other, message, true, zone.GetComponent<Collider>());
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--)
                Step();
        }

        /// <summary>One frame: Start, FixedUpdate, Update, invokes, coroutines, tweens, trigger stays,
        /// LateUpdate, end-of-frame coroutines, then destroys and a pending scene load.</summary>
        public static void Step()
        {
            frameCount++;
            now = frameCount * (double)FrameTime;
            keysDown.Clear();
            keysDown.UnionWith(keysPressed);
            keysPressed.Clear();

            foreach (MonoBehaviour mb in Live())
            {
                if (!mb.state.started && mb.state.live)
                {
                    mb.state.started = true;
                    Call(mb, "Start", false, null);
                }
            }
            Each("FixedUpdate");
            Each("Update");
            foreach (MonoBehaviour mb in Scripts())
            {
                foreach (Invocation inv in mb.state.invokes.ToList())
                {
                    if (inv.at > now + 1e-6 || !mb.state.invokes.Contains(inv))
                        continue;
                    if (inv.repeat < 0)
                        mb.state.invokes.Remove(inv);
                    else
                        inv.at += inv.repeat;
                    Call(mb, inv.method, false, null);
                }
            }
            Resume(false);
            Holoville.HOTween.HOTween.Step();
            foreach (var contact in contacts.ToList())
                Trigger("OnTriggerStay", contact.Key, contact.Value);
            Each("LateUpdate");
            Resume(true);

            foreach (Object obj in destroyQueue.ToList())
            {
                if (obj is GameObject go)
                    Remove(go);
                else if (obj is Component c && !c.destroyed)
                {
                    c.destroyed = true;
                    c.owner.components.Remove(c);
                    if (c is MonoBehaviour mb && mb.state.live)
                        Call(mb, "OnDisable", false, null);
                }
            }
            destroyQueue.Clear();
            touchBefore = touchAt;
            for (int i = 0; i < touches.Count; i++)
                touches[i] = new Touch { fingerId = 0, position = touchAt };
            if (pendingScene != null)
                LoadScene(pendingScene);
        }

        static IEnumerable<MonoBehaviour> Scripts() =>
            sceneObjects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList());

        static IEnumerable<MonoBehaviour> Live() => Scripts().Where(mb => mb.state.live).ToList();

        static void Each(string message)
        {
            foreach (MonoBehaviour mb in Live())
            {
                if (mb.state.live && !mb.destroyed)
                    Call(mb, message, false, null);
            }
        }

        static void Resume(bool endOfFrame)
        {
            foreach (MonoBehaviour mb in Scripts())
            {
                foreach (Routine r in mb.state.routines.ToList())
                {
                    if (r.atEndOfFrame == endOfFrame && frameCount >= r.resumeFrame && now >= r.resumeAt - 1e-6 && mb.state.routines.Contains(r))
                        Advance(mb, r);
                }
            }
        }

        static void Advance(MonoBehaviour mb, Routine r)
        {
            bool more;
            try
            {
                more = r.body.MoveNext();
            }
            catch (Exception e)
            {
                Fail(e);
                more = false;
            }
            if (!more)
            {
                mb.state.routines.Remove(r);
                return;
            }
            object current = r.body.Current;
            r.atEndOfFrame = current is WaitForEndOfFrame;
            r.resumeFrame = r.atEndOfFrame ? frameCount : frameCount + 1;
            r.resumeAt = current is WaitForSeconds w ? now + w.seconds : 0;
        }

        static void Fail(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null)
                e = t.InnerException;
            Errors.Add(e);
            Console.Error.WriteLine(e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim());
        }

        static MethodInfo Method(Type type, string name, bool withArgument)
        {
            if (!methods.TryGetValue((type, name + withArgument), out MethodInfo found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    var candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1).OrderBy(m => m.GetParameters().Length).ToList();
                    found = withArgument ? candidates.LastOrDefault() : candidates.FirstOrDefault();
                }
                methods[(type, name + withArgument)] = found;
            }
            return found;
        }

        /// <summary>The parameter type of a script's message, for the host to convert its argument.</summary>
        public static Type ParameterOf(GameObject go, string message) =>
            go.components.OfType<MonoBehaviour>().Select(mb => Method(mb.GetType(), message, true))
                .Where(m => m != null && m.GetParameters().Length == 1).Select(m => m.GetParameters()[0].ParameterType).FirstOrDefault();

        /// <summary>Calls a script's method by name; one that returns IEnumerator runs as a coroutine.</summary>
        internal static bool Call(MonoBehaviour mb, string name, bool hasArgument, object argument)
        {
            MethodInfo m = Method(mb.GetType(), name, hasArgument);
            if (m == null)
                return false;
            object result;
            try
            {
                result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (Exception e)
            {
                Fail(e);
                return true;
            }
            if (result is IEnumerator body)
            {
                if (!mb.gameObject.activeInHierarchy)
                    Console.Error.WriteLine("Coroutine " + name + " couldn't be started: " + mb.name + " is inactive");
                else
                {
                    var routine = new Routine { body = body };
                    mb.state.routines.Add(routine);
                    Advance(mb, routine);
                }
            }
            return true;
        }

        internal static void Send(GameObject go, string message, bool hasArgument, object argument)
        {
            if (!go.activeInHierarchy)
                return;
            bool received = false;
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
                received |= Call(mb, message, hasArgument, argument);
            if (!received && !message.StartsWith("OnTrigger"))
                Console.Error.WriteLine("SendMessage " + message + " has no receiver on " + go.name);
        }

        /// <summary>Wakes, enables or disables the scripts below an object after a change of state:
        /// Awake once the object is first active, OnEnable and OnDisable as it goes live or stops.</summary>
        internal static void Refresh(GameObject go)
        {
            bool active = go.activeInHierarchy && go.inScene && !go.destroyed && !building;
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (active && !mb.state.awoken)
                {
                    mb.state.awoken = true;
                    Call(mb, "Awake", false, null);
                }
                bool live = active && mb.enabled && !mb.destroyed;
                if (live && !mb.state.live)
                {
                    mb.state.live = true;
                    Call(mb, "OnEnable", false, null);
                }
                else if (!live && mb.state.live)
                {
                    mb.state.live = false;
                    Call(mb, "OnDisable", false, null);
                }
                if (!go.activeInHierarchy)
                    mb.state.routines.Clear();
            }
            foreach (Transform child in go.transform.children.ToList())
                Refresh(child.gameObject);
        }

        static void Remove(GameObject go)
        {
            if (go.destroyed)
                return;
            go.SetActiveQuiet(false);
            Refresh(go);
            MarkDestroyed(go);
            go.transform.parent?.children.Remove(go.transform);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            sceneObjects.Remove(go);
            foreach (Component c in go.components)
                c.destroyed = true;
            foreach (Transform child in go.transform.children)
                MarkDestroyed(child.gameObject);
        }

        internal static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.SetActiveQuiet(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.CopyPose(source.transform);
            copy.transform.AttachTo(parent);
            foreach (Component c in source.components)
            {
                if (c is Transform)
                    continue;
                Component clone = c.CloneFor(copy);
                clone.destroyed = false;
                if (clone is MonoBehaviour mb)
                    mb.state = new ScriptState();
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children)
                Copy(child.gameObject, copy.transform, map);
            return copy;
        }

        internal static void Repoint(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.FieldType != typeof(ScriptState))
                        f.SetValue(c, Repointed(f.GetValue(c), map));
                }
            }
        }

        static object Repointed(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out Object copy) ? copy : o;
            if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(Repointed(copy.GetValue(i), map), i);
                return copy;
            }
            return value;
        }
    }
}
