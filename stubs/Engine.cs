// Stand-in for the Unity player's frame loop; not Unity API. Scenes are registered by name with the
// code that builds them; Frame runs one frame as the engine does: Awake, Start, Update, then the
// coroutines and Invokes that are due, then a LoadLevel asked for during the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Stubs
{
    public static class Engine
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Routine> routines = new List<Routine>();
        internal static string sceneName, pendingLoad;
        internal static double time;

        // Set by Application.Quit.
        public static bool quit;

        public static void Register(string name, Action build) { scenes[name] = build; }

        // Destroys the loaded scene's objects and builds the named one.
        public static void Load(string name)
        {
            objects.ToList().ForEach(UnityEngine.Object.Destroy);
            routines.Clear();
            pendingLoad = null;
            sceneName = name;
            scenes[name]();
        }

        public static void Frame()
        {
            Call("Awake", c => !c.awoken, c => c.awoken = true);
            Call("Start", c => c.awoken && !c.started && c.enabled, c => c.started = true);
            Call("Update", c => c.started && c.enabled, c => { });
            time += Time.deltaTime;
            foreach (Routine r in routines.ToList())
            {
                if (r.until <= time + 1e-6)
                {
                    routines.Remove(r);
                    r.Step();
                }
            }
            if (pendingLoad != null)
            {
                Load(pendingLoad);
            }
        }

        static void Call(string method, Func<MonoBehaviour, bool> due, Action<MonoBehaviour> mark)
        {
            foreach (MonoBehaviour c in objects.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
            {
                if (c && c.gameObject.activeInHierarchy && due(c))
                {
                    mark(c);
                    Send(c, method);
                }
            }
        }

        // Calls a method by name, private ones too, as Unity does for its messages.
        internal static void Send(object target, string method)
        {
            MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null)
            {
                Safe(() => m.Invoke(target, null));
            }
        }

        // An exception thrown by a script is logged and the frame goes on, as in Unity.
        public static void Safe(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.Log((e as TargetInvocationException)?.InnerException ?? e);
            }
        }
    }

    class Routine
    {
        public MonoBehaviour owner;
        public IEnumerator body;
        public double until;

        // Runs the body up to its next yield: null waits a frame, WaitForSeconds waits scaled time.
        public void Step()
        {
            bool more = false;
            Engine.Safe(() => more = owner && body.MoveNext());
            if (more)
            {
                until = Engine.time + (body.Current is WaitForSeconds w ? w.seconds : 0);
                Engine.routines.Add(this);
            }
        }
    }
}
