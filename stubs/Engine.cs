// A stand-in for Unity's player loop and scene loading, not Unity: one Frame() call runs one frame of 1/60 s
// (input edges, physics, Start/Update, coroutines, destroys, a scene load asked for in the frame).
// Register, Prefab, Frame and Run are the host's calls, in place of the scene files and the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public static class Engine
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public int frame;
            public float time;
        }

        internal static readonly List<GameObject> objects = new();
        internal static readonly List<GameObject> doomed = new();
        internal static string sceneToLoad, activeScene;
        static readonly List<Routine> routines = new();
        static readonly Dictionary<string, Action> scenes = new();
        static bool loading;
        static int frame;

        public static void Register(string sceneName, Action build) => scenes[sceneName] = build;

        // takes a GameObject out of the scene: it gets no messages and no physics, and exists to be instantiated
        public static GameObject Prefab(GameObject gameObject)
        {
            foreach (var g in Tree(gameObject)) { g.inScene = false; objects.Remove(g); }
            return gameObject;
        }

        public static void Run(float seconds)
        {
            for (var n = (int)MathF.Round(seconds / Time.deltaTime); n > 0; n--) Frame();
        }

        public static void Frame()
        {
            Time.time = ++frame * Time.deltaTime;
            foreach (var button in new[] { Keyboard.current.spaceKey, Keyboard.current.escapeKey, Mouse.current.leftButton, Mouse.current.rightButton })
                button.Edge();
            Physics.Step();
            var behaviours = Live<MonoBehaviour>().ToList();
            foreach (var b in behaviours.Where(Runs).Where(b => !b.started))
            {
                b.Wake();
                b.started = true;
                b.Send("Start");
            }
            foreach (var b in behaviours.Where(Runs)) b.Send("Update");
            foreach (var r in routines.ToList())
                if (r.owner.destroyed || Runs(r.owner) && frame >= r.frame && Time.time + Time.deltaTime / 2 >= r.time && !Step(r))
                    routines.Remove(r);
            foreach (var g in doomed.Where(g => !g.destroyed).ToList())
            {
                g.transform.Attach(null);
                Kill(Tree(g).ToList());
            }
            doomed.Clear();
            if (sceneToLoad != null) Load();
        }

        static bool Runs(MonoBehaviour b) => b.enabled && b.gameObject.activeInHierarchy;

        static void Load()
        {
            Kill(objects.ToList());
            routines.Clear();
            loading = true;
            scenes[sceneToLoad]();
            loading = false;
            (activeScene, sceneToLoad) = (sceneToLoad, null);
            foreach (var b in Live<MonoBehaviour>().ToList()) b.Wake();
        }

        static void Kill(List<GameObject> gameObjects)
        {
            foreach (var g in gameObjects)
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
                objects.Remove(g);
            }
        }

        // Awake runs when a component is added or instantiated on an active object, and after a scene load
        internal static void Wake(GameObject root)
        {
            if (loading || !root.inScene) return;
            foreach (var b in Tree(root).Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList()) b.Wake();
        }

        internal static IEnumerable<GameObject> Tree(GameObject root) =>
            root.transform.children.ToList().SelectMany(child => Tree(child.gameObject)).Prepend(root);

        internal static IEnumerable<T> Live<T>() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>());

        // the first step runs at once; yield return null waits a frame, WaitForSeconds that much game time
        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps)
        {
            var routine = new Routine { owner = owner, steps = steps };
            if (Step(routine)) routines.Add(routine);
        }

        static bool Step(Routine routine)
        {
            if (!routine.steps.MoveNext()) return false;
            routine.frame = frame + 1;
            routine.time = routine.steps.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
            return true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float deltaTime => 1f / 60;
        public static float time { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.sceneToLoad = sceneName;
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}
