// Stand-in for the Unity engine, which can't run here: not Unity, only the members that the game's
// scripts call, plus a small player loop (PlayerLoop: scene load, frames, scaled time, invokes and
// coroutines) that runs them as Unity would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // Like Unity, these see the components of active objects only.
        public static T FindObjectOfType<T>() where T : Component => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Component =>
            PlayerLoop.objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            PlayerLoop.objects.Add(this);
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // Unlike Unity, which runs Awake on a component added to an active object at once,
            // this stub wakes no script here; scripts get Awake and Start only from a scene load
            // or SetActive.
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // An object switched on for the first time after the scene loaded gets its Awake and Start then.
        public void SetActive(bool value)
        {
            bool woken = value && !activeSelf;
            activeSelf = value;
            if (woken) PlayerLoop.Wake(this);
        }

        // Reaches the scripts' private message methods, such as OnTriggerEnter, as Unity does.
        public void SendMessage(string methodName, object value)
        {
            // A message no script handles is silently ignored here; Unity's SendMessage by default
            // logs an error when it finds no receiver.
            foreach (MonoBehaviour script in components.OfType<MonoBehaviour>().ToArray()) script.Send(methodName, value);
        }

        public static GameObject Find(string name) => PlayerLoop.objects.FirstOrDefault(o => o.activeSelf && o.name == name);
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => PlayerLoop.objects.FirstOrDefault(o => o.activeSelf && o.tag == tag);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal int stage; // 1 after Awake, 2 after Start

        public void StartCoroutine(IEnumerator routine) => PlayerLoop.Resume(this, routine);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            PlayerLoop.timed.Add(new PlayerLoop.Timed { owner = this, method = methodName, due = Time.time + time, rate = repeatRate });

        public void CancelInvoke() => PlayerLoop.timed.RemoveAll(t => t.owner == this && t.method != null);

        internal void Send(string methodName, params object[] args) =>
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
    }

    public static class PlayerLoop
    {
        internal class Timed
        {
            public MonoBehaviour owner;
            public string method;
            public IEnumerator routine;
            public float due, rate;
        }

        // Builds the scene with a build index; the game registers its scenes here.
        public static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Timed> timed = new List<Timed>();

        internal static void Load(int index)
        {
            objects.Clear();
            timed.Clear();
            Application.loadedLevel = index;
            if (Scenes.TryGetValue(index, out Action build)) build();
            Wake(objects.ToArray());
        }

        internal static void Wake(params GameObject[] woken)
        {
            Send(woken, 1, "Awake");
            // Start follows Awake in the same call here, whereas Unity delays Start until just
            // before the script's first Update.
            Send(woken, 2, "Start");
        }

        static void Send(GameObject[] woken, int stage, string message)
        {
            foreach (GameObject o in woken)
                foreach (MonoBehaviour script in o.components.OfType<MonoBehaviour>().ToArray())
                    if (o.activeSelf && script.stage < stage)
                    {
                        script.stage = stage;
                        script.Send(message);
                    }
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
                timed.Add(new Timed { owner = owner, routine = routine, due = Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0) });
        }

        // One frame: scaled time moves on, Update runs, then the invokes and coroutines that fall due.
        // At timeScale 0 nothing timed moves on.
        public static void Frame(float seconds)
        {
            float step = seconds * Time.timeScale;
            Time.time += step;
            foreach (MonoBehaviour script in Object.FindObjectsOfType<MonoBehaviour>())
                if (script.enabled) script.Send("Update");
            // At timeScale 0 this stub resumes no coroutine, while Unity still resumes one that
            // yielded null on the next frame.
            if (step <= 0) return;
            foreach (Timed t in timed.ToArray())
            {
                if (t.due > Time.time || !timed.Contains(t)) continue;
                if (t.method == null)
                {
                    timed.Remove(t);
                    Resume(t.owner, t.routine);
                }
                else
                {
                    t.due += t.rate;
                    t.owner.Send(t.method);
                }
            }
        }
    }

    public static class Application
    {
        public static RuntimePlatform platform;
        public static int loadedLevel;
        public static void LoadLevel(int index) => PlayerLoop.Load(index);
    }

    public enum RuntimePlatform { LinuxPlayer, Android }

    public enum KeyCode { Escape }

    public static class Input
    {
        // The keys held down in this frame.
        public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        public static bool GetKey(KeyCode key) => held.Contains(key);
    }

    public static class Time
    {
        public static float timeScale = 1, time;
    }

    public static class AudioListener
    {
        public static bool pause;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    // Kept in memory for the run.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue) => ints.TryGetValue(key, out int value) ? value : defaultValue;
        public static void SetInt(string key, int value) => ints[key] = value;
    }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public static readonly Vector3 zero = new Vector3();
    }

    public struct Quaternion { }

    public class Collider : Component { }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool isKinematic;
        bool sleeping;
        public void Sleep() => sleeping = true;
        public bool IsSleeping() => sleeping;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => Debug.Log("AudioSource " + gameObject.name + " plays " + clip.name);
    }

    public class HeaderAttribute : Attribute
    {
        public int order;
        public HeaderAttribute(string header) { }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Image : Component
    {
        public float fillAmount = 1;
    }
}
