// Stand-in for Unity's engine services and built-in components (UnityEngine): time, input, log, saved
// prefs, JSON, cameras, box-collider ray casts, renderers, lights, animators and audio. Nothing is drawn or
// heard: what a player would see or hear is logged. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static double timeAsDouble;
        public static float time => (float)timeAsDouble;
        public static float deltaTime;
        public static int frameCount;
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        // Set by the host; a key counts as released for one frame.
        public static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
    }

    public static class Application
    {
        public static int targetFrameRate;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class PlayerPrefs
    {
        // Set by the host: the file that keeps the prefs between runs.
        public static string file = "player.prefs.json";

        static string loadedFile;
        static Dictionary<string, string> prefs;

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (loadedFile != file)
                    prefs = File.Exists(loadedFile = file)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
                        : new Dictionary<string, string>();
                return prefs;
            }
        }

        public static string GetString(string key, string defaultValue = "") => Prefs.GetValueOrDefault(key, defaultValue);
        public static void SetString(string key, string value) => Prefs[key] = value;
        /// <summary>
        /// Only Save writes the file here; Unity also writes the prefs to disk when the application
        /// quits.
        /// </summary>
        public static void Save() => File.WriteAllText(file, JsonSerializer.Serialize(Prefs));
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// System.Text.Json writes public fields and public properties, but not private
        /// [SerializeField] fields; Unity's JsonUtility writes public and [SerializeField] fields
        /// and no properties.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

        public static T FromJson<T>(string json)
        {
            var o = JsonSerializer.Deserialize<T>(json, options);
            Object.Fill(o);
            return o;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main =>
            Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");

        // The screen plane lies in front of the camera, a hundred pixels to a unit.
        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            transform.position + transform.rotation * new Vector3(position.x / 100, position.y / 100, position.z);
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    // A box in its object's rotated frame: center and size.
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            hitInfo = default;
            hitInfo.distance = float.MaxValue;
            foreach (var box in Object.FindObjectsOfType<BoxCollider>().Where(b => b.enabled))
            {
                var inv = Quaternion.Inverse(box.transform.rotation);
                // The box is not scaled by its transform here, unlike Unity, whose box collider
                // grows with the object's scale.
                var o = inv * (origin - box.transform.position) - box.center;
                var d = inv * direction.normalized;
                float near = float.MinValue, far = float.MaxValue;
                var axis = 0;
                for (var i = 0; i < 3; i++)
                {
                    var h = box.size[i] / 2;
                    if (d[i] == 0)
                    {
                        if (Math.Abs(o[i]) > h) far = -1;
                        continue;
                    }
                    var (t1, t2) = ((-h - o[i]) / d[i], (h - o[i]) / d[i]);
                    if (Math.Min(t1, t2) > near) (near, axis) = (Math.Min(t1, t2), i);
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near < 0 || near > far || near >= hitInfo.distance) continue;
                var n = new Vector3(axis == 0 ? -Math.Sign(d.x) : 0, axis == 1 ? -Math.Sign(d.y) : 0, axis == 2 ? -Math.Sign(d.z) : 0);
                hitInfo = new RaycastHit
                {
                    distance = near, point = origin + direction.normalized * near,
                    normal = box.transform.rotation * n, collider = box
                };
            }
            return hitInfo.collider != null;
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer
    {
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool blocksRaycasts = true;
    }

    public class ParticleSystem : Component
    {
        public void Play() => Debug.Log("particles: " + name);
    }

    public class AudioClip : Object
    {
        // Unity makes an empty clip of that name; here it is the blank placeholder for the sound.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float pitch = 1;
        public void Play() => Debug.Log("sound: " + clip.name + (loop ? " (loop)" : ""));
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName, stringParameter;
    }

    public class AnimationClip : Object
    {
        public float length;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    // Plays no curves: SetTrigger runs the clip named like the trigger, sending its events by SendMessage;
    // Play only records the pose asked for.
    public class Animator : Behaviour
    {
        static readonly List<Animator> playing = new List<Animator>();
        public List<AnimationClip> clips = new List<AnimationClip>();
        public string stateName;
        public float normalizedTime;
        AnimationClip clip;
        float clipTime;

        public void SetTrigger(string name)
        {
            clip = clips.FirstOrDefault(c => c.name == name);
            clipTime = 0;
            if (clip != null && !playing.Contains(this)) playing.Add(this);
        }

        /// <summary>
        /// The layer argument is ignored here, while Unity plays the state in that layer.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            this.stateName = stateName;
            this.normalizedTime = normalizedTime;
        }

        internal static void Tick(float deltaTime)
        {
            foreach (var a in playing.ToList())
            {
                if (!a.gameObject.activeInHierarchy || !a.enabled) continue;
                var (c, from) = (a.clip, a.clipTime);
                a.clipTime += deltaTime;
                foreach (var e in c.events.Where(e => e.time >= from && e.time < a.clipTime))
                    if (a.clip == c) a.gameObject.SendMessage(e.functionName, e.stringParameter);
                if (a.clip == c && a.clipTime >= c.length) playing.Remove(a);
            }
        }
    }
}
