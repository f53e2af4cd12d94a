// Stand-in for the Unity engine's modules (input, physics, cameras, rendering, audio, resources, scenes,
// application, saved preferences, the games service and Android plugins): only the members the game
// calls. Nothing is drawn or heard; sounds, opened addresses and plugin calls are printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { Escape }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    /// <summary>Input fed by the host: one finger at most, and keys pressed for one frame.</summary>
    public static class Input
    {
        /// <summary>
        /// This is false by default here, so GetMouseButton(0) stays false until the game sets it,
        /// whereas Unity turns it on by default; mousePosition follows the touch either way.
        /// </summary>
        public static bool simulateMouseWithTouches;
        public static int touchCount => Engine.touches.Count;
        public static Touch GetTouch(int index) => Engine.touches[index];
        public static bool GetMouseButton(int button) => button == 0 && simulateMouseWithTouches && touchCount > 0;
        public static Vector3 mousePosition => touchCount > 0 ? (Vector3)Engine.touches[0].position : Vector3.zero;
        /// <summary>
        /// GetKey is true only in the frame the host reports the key, exactly like GetKeyDown,
        /// whereas Unity's GetKey stays true for as long as the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) => Engine.keysDown.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Engine.keysDown.Contains(key);
    }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;
    }

    public class WheelCollider : Collider
    {
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            // This gives the collider's own transform, with no suspension travel or wheel spin,
            // unlike Unity, which returns the simulated wheel's pose.
            pos = transform.position;
            quat = transform.rotation;
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public static class Physics
    {
        /// <summary>The nearest active box collider on the ray, its box taken along the world axes.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = new RaycastHit();
            float best = maxDistance;
            foreach (BoxCollider box in Engine.sceneObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<BoxCollider>()))
            {
                Vector3 scale = box.transform.lossyScale, c = box.transform.position + box.transform.rotation * Vector3.Scale(scale, box.center);
                Vector3 half = Vector3.Scale(scale, box.size) * 0.5f;
                // Because near starts at 0, a ray whose origin is inside a box hits it at its
                // origin, at distance 0, whereas Unity does not report colliders that contain the
                // ray's origin.
                float near = 0, far = best;
                if (!Slab(ray.origin.x, ray.direction.x, c.x, Math.Abs(half.x), ref near, ref far)
                    || !Slab(ray.origin.y, ray.direction.y, c.y, Math.Abs(half.y), ref near, ref far)
                    || !Slab(ray.origin.z, ray.direction.z, c.z, Math.Abs(half.z), ref near, ref far))
                    continue;
                best = near;
                hitInfo = new RaycastHit { collider = box, point = ray.origin + ray.direction * near };
            }
            return hitInfo.collider != null;
        }

        static bool Slab(float origin, float direction, float centre, float half, ref float near, ref float far)
        {
            if (Math.Abs(direction) < 1e-9f)
                return Math.Abs(origin - centre) <= half;
            float t1 = (centre - half - origin) / direction, t2 = (centre + half - origin) / direction;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return near <= far;
        }
    }

    /// <summary>Cameras are orthographic: screen pixels are world x and y, and rays run along +z.</summary>
    public class Camera : Behaviour
    {
        public Color backgroundColor;
        public RenderTexture targetTexture;

        public static Camera main => Engine.sceneObjects.Where(g => g.activeInHierarchy && g.tag == "MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        public Ray ScreenPointToRay(Vector3 position) => new Ray(new Vector3(position.x, position.y, transform.position.z), Vector3.forward);
        /// <summary>
        /// This renders nothing, so a targetTexture keeps whatever it held, while Unity draws the
        /// camera's view into it.
        /// </summary>
        public void Render() { }
    }

    public class Light : Behaviour { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play() => Debug.Log("Sound " + clip?.name);
        public void PlayOneShot(AudioClip clip) => Debug.Log("Sound " + clip?.name);
        public void PlayOneShot(AudioClip clip, float volumeScale) => PlayOneShot(clip);
    }

    public class ParticleSystem : Component
    {
        public CollisionModule collision => new CollisionModule();

        public struct CollisionModule
        {
            public void SetPlane(int index, Transform transform) { }
        }
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Texture : Object { }

    public enum TextureFormat { RGB24 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply(bool updateMipmaps) { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1280 by 720, while Unity reports the real screen or window size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public enum FogMode { Linear = 1, ExponentialSquared = 3 }

    public static class RenderSettings
    {
        public static float ambientIntensity = 1;
        public static Color ambientSkyColor;
        public static bool fog;
        public static Color fogColor;
        public static FogMode fogMode = FogMode.ExponentialSquared;
        public static float fogStartDistance, fogEndDistance = 300;
    }

    public static class Resources
    {
        public static Object Load(string path) => Engine.ResourceLoader?.Invoke(path);
    }

    public enum SystemLanguage { French, Portuguese, Russian, Spanish, Unknown }

    public static class Application
    {
        /// <summary>The machine's language, from LC_ALL or LANG where set, else the user's culture.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LC_ALL");
                if (string.IsNullOrEmpty(lang))
                    lang = Environment.GetEnvironmentVariable("LANG");
                if (string.IsNullOrEmpty(lang))
                    lang = CultureInfo.CurrentUICulture.Name;
                switch (lang.Length >= 2 ? lang.Substring(0, 2).ToLowerInvariant() : "")
                {
                    case "fr": return SystemLanguage.French;
                    case "pt": return SystemLanguage.Portuguese;
                    case "ru": return SystemLanguage.Russian;
                    case "es": return SystemLanguage.Spanish;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
    }

    /// <summary>Stands in for the games service: a reported score is printed, and no service takes it.</summary>
    public static class Social
    {
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("ReportScore " + score + " to " + board);
            callback?.Invoke(false);
        }
    }

    /// <summary>Stands in for Android's Java plugins: each call is printed.</summary>
    public class AndroidJavaObject
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Debug.Log("AndroidJavaObject " + className + "(" + string.Join(", ", args) + ")");
        }

        public void Call(string methodName, params object[] args) => Debug.Log(className + "." + methodName + "(" + string.Join(", ", args) + ")");
    }

    /// <summary>Saved preferences, kept as key=value lines in PlayerPrefs.txt in the working directory.</summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FileName))
                    {
                        foreach (string line in File.ReadAllLines(FileName))
                        {
                            int eq = line.IndexOf('=');
                            if (eq > 0)
                                values[line.Substring(0, eq)] = line.Substring(eq + 1);
                        }
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) =>
            Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void SetFloat(string key, float value) => Values[key] = value.ToString("R", CultureInfo.InvariantCulture);
        public static void SetString(string key, string value) => Values[key] = value;
        public static void DeleteAll() => Values.Clear();
        /// <summary>
        /// Only Save writes the file, so values set after the last Save are lost when the program
        /// ends, whereas Unity also writes preferences when the application quits.
        /// </summary>
        public static void Save() => File.WriteAllLines(FileName, Values.Select(p => p.Key + "=" + p.Value));
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public class AsyncOperation
    {
        readonly string scene;
        internal AsyncOperation(string scene) { this.scene = scene; }

        /// <summary>0.9 while the scene waits to load at the frame's end, 1 once it has.</summary>
        public float progress => Engine.activeScene == scene && Engine.pendingScene == null ? 1f : 0.9f;
    }

    /// <summary>A load happens at the frame's end: the scene's objects are destroyed and the host builds the named scene.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Engine.pendingScene = sceneName;
            return new AsyncOperation(sceneName);
        }

        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}
