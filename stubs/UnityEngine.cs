// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): only the members that the
// scripts in src/ and the example call, under Unity's names. Objects live in the loaded scene of
// Stubs.Engine, the frame loop; sound, rendering and input are not modelled.
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object is false and == null, as in Unity.
        static bool Dead(Object o) => (object)o == null || o.destroyed;
        public static implicit operator bool(Object o) => !Dead(o);
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        internal virtual Object Copy() => (Object)MemberwiseClone();
        public static T Instantiate<T>(T original) where T : Object => (T)original.Copy();

        /// <summary>
        /// Destroy takes effect at once here, removing the object and its children from the scene.
        /// Unity waits until the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject g)
            {
                Engine.objects.Where(o => (object)o.transform.parent == g.transform).ToList().ForEach(Destroy);
                Engine.objects.Remove(g);
                g.components.ForEach(c => c.destroyed = true);
            }
            if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        bool active = true;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (!transform.parent || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) { active = value; }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this, name = name };
            if (c is Transform t)
            {
                // A RectTransform takes the place of the plain Transform, as in Unity.
                components.Remove(transform);
                transform = t;
            }
            components.Add(c);
            return c;
        }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);

        // Calls the method of that name, public or not, on every component of this object.
        public void SendMessage(string methodName)
        {
            foreach (Component c in components.ToList())
            {
                Engine.Send(c, methodName);
            }
        }

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        /// <summary>
        /// Here any tag string is accepted and an unmatched one gives null. Unity throws for a tag
        /// that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

        internal override Object Copy()
        {
            GameObject g = new GameObject(name) { tag = tag, active = active };
            g.components.Clear();
            foreach (Component c in components)
            {
                Component k = (Component)c.Copy();
                k.gameObject = g;
                if (k is MonoBehaviour b)
                {
                    b.awoken = b.started = false;
                }
                if (k is Transform t)
                {
                    g.transform = t;
                }
                g.components.Add(k);
            }
            return g;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        // Runs the body at once up to its first yield; the frame loop resumes it.
        public void StartCoroutine(System.Collections.IEnumerator routine)
        {
            new Routine { owner = this, body = routine }.Step();
        }
        public void StopAllCoroutines() => Engine.routines.RemoveAll(r => r.owner == this);
        /// <summary>
        /// Invoke runs through a coroutine here, so StopAllCoroutines also cancels pending Invokes.
        /// In Unity the two are separate.
        /// </summary>
        public void Invoke(string methodName, float time) => StartCoroutine(Later(methodName, time));
        System.Collections.IEnumerator Later(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Engine.Send(this, methodName);
        }
        public static void print(object message) => Debug.Log(message);
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        /// <summary>
        /// Setting parent here keeps localPosition, so the world position moves. Unity's parent
        /// setter keeps the world position instead.
        /// </summary>
        public Transform parent;
        /// <summary>
        /// Position here is the parent's position plus localPosition, ignoring rotation and scale,
        /// which Unity's full transform applies.
        /// </summary>
        public Vector3 position
        {
            get => parent ? parent.position + localPosition : localPosition;
            set => localPosition = parent ? value - parent.position : value;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta, anchoredPosition;
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }
        public override string ToString() => $"({x}, {y}, {z})";
    }

    public struct Color
    {
        public float r, g, b, a;
        public static Color black => new Color { a = 1 };
        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }

    public static class Time
    {
        public static float timeScale = 1;
        internal static float step = 1 / 60f;
        /// <summary>
        /// Every frame lasts exactly 1/60 s before scaling here, whatever the real time. Unity
        /// measures each frame.
        /// </summary>
        public static float deltaTime => step * timeScale;
    }

    // Kept in memory for the run.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) { ints[key] = value; }
        public static void DeleteAll() { ints.Clear(); }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Application
    {
        // Not Unity API: the address that OpenURL was last asked to open.
        public static string openedURL;

        public static void LoadLevel(string name) { Engine.pendingLoad = name; }
        public static bool isLoadingLevel => Engine.pendingLoad != null;
        public static string loadedLevelName => Engine.sceneName;
        public static void OpenURL(string url)
        {
            openedURL = url;
            Console.WriteLine("Application.OpenURL: opens " + url);
        }
        public static void Quit() { Engine.quit = true; }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public class AudioSource : Behaviour
    {
        public bool mute;
        public float volume = 1;
        /// <summary>
        /// PlayOneShot does nothing in this stub. Unity plays the clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
    }

    public class AudioClip : Object { }
    public class Animator : Behaviour { }
    public class Camera : Behaviour { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.sceneName };
    }
}
