// The stand-in's own driver (not a Unity class): scenes, the frame loop, destroy and invoke queues, reset.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FixedStep = 0.02f;

        static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static string pendingScene;
        static int buildDepth;

        // Exceptions and LogError lines since the last reset, for the tests to check.
        public static readonly List<string> Errors = new List<string>();
        public static Action<string> LogSink = Console.WriteLine;
        public static bool QuitRequested { get; internal set; }
        public static string ActiveScene { get; private set; } = "";
        // Called once a frame after the fixed step, before Start and Update (the start feeds input here).
        public static event Action BeforeUpdate;
        public static event Action AfterFrame;
        // What the scripts' OnGUI labelled in the last frame.
        public static IReadOnlyList<string> GuiLabels
        {
            get { return GUI.labels; }
        }

        class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public int frame;
        }

        internal static bool Building
        {
            get { return buildDepth > 0; }
        }

        public static void RegisterScene(string name, Action builder)
        {
            sceneBuilders[name] = builder;
        }

        // Runs a builder with nothing awoken, then awakens what it made, as a loaded scene is.
        public static void Build(Action builder)
        {
            int first = objects.Count;
            buildDepth++;
            try
            {
                builder();
            }
            finally
            {
                buildDepth--;
            }
            if (buildDepth == 0)
            {
                foreach (GameObject go in objects.Skip(first).ToList())
                {
                    if (go && go.activeInHierarchy)
                    {
                        Lifecycle.Activate(go, false);
                    }
                }
            }
        }

        // Marks an object and its children as a prefab: an asset outside the scene, only cloned.
        public static GameObject MakePrefab(GameObject go)
        {
            go.isAsset = true;
            return go;
        }

        // Loads a scene at once (the start's first scene); the scripts' LoadScene waits for the frame's end.
        public static void LoadScene(string name)
        {
            if (!sceneBuilders.TryGetValue(name, out Action builder))
            {
                throw new ArgumentException("Scene '" + name + "' couldn't be loaded: no builder is registered");
            }
            foreach (GameObject go in objects.ToList())
            {
                if (go && go.transform.parentValue == null && !go.isAsset && !go.keepOnLoad)
                {
                    DestroyNow(go);
                }
            }
            ActiveScene = name;
            Build(builder);
        }

        internal static void RequestScene(string name)
        {
            pendingScene = name;
        }

        public static void Step()
        {
            Time.BeginFrame();
            Lifecycle.StartPending();
            // FixedUpdate and the physics step run exactly once per frame here, while Unity runs
            // them zero or more times per frame depending on elapsed time.
            Lifecycle.CallAll("FixedUpdate", true);
            PhysicsWorld.Step();
            BeforeUpdate?.Invoke();
            Lifecycle.StartPending();
            Lifecycle.CallAll("Update", false);
            Coroutines.ResumeDue(false);
            RunInvokes();
            // OnGUI once a frame (no Update work: the flag only skips the engine's own updates).
            GUI.labels.Clear();
            // Unity calls OnGUI several times a frame, once per GUI event such as layout and
            // repaint, while here each script gets a single call.
            Lifecycle.CallAll("OnGUI", true);
            Coroutines.ResumeDue(true);
            EndFrame();
            AfterFrame?.Invoke();
        }

        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FixedStep));
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                Step();
            }
        }

        static void EndFrame()
        {
            // Queued destroys take effect only here, after OnGUI and end-of-frame coroutines,
            // whereas Unity destroys after the current Update loop and before rendering, so an
            // object destroyed in Update still gets OnGUI in this host.
            List<KeyValuePair<Object, float>> due = destroyQueue.Where(d => d.Value <= Time.time + 0.0001f).ToList();
            foreach (KeyValuePair<Object, float> d in due)
            {
                destroyQueue.Remove(d);
                if (d.Key)
                {
                    DestroyNow(d.Key);
                }
            }
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                LoadScene(scene);
            }
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToList())
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            behaviours.Clear();
            destroyQueue.Clear();
            invokes.Clear();
            Coroutines.Clear();
            sceneBuilders.Clear();
            pendingScene = null;
            buildDepth = 0;
            Errors.Clear();
            GUI.labels.Clear();
            QuitRequested = false;
            ActiveScene = "";
            BeforeUpdate = null;
            AfterFrame = null;
            Time.Reset();
            // Unity seeds its generator differently at each launch, while every reset here seeds
            // it with Random.DefaultSeed.
            Random.InitState(Random.DefaultSeed);
            PhysicsWorld.Reset();
            Input.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        // The scene's live objects in creation order, prefabs left out.
        public static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject go in objects)
            {
                if (!go.destroyed && !go.transform.root.gameObject.isAsset)
                {
                    yield return go;
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float time)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, time));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    Lifecycle.Deactivate(go);
                }
                Transform t = go.transform;
                if (t.parentValue != null)
                {
                    t.parentValue.children.Remove(t);
                    t.parentValue = null;
                }
                DestroyHierarchy(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    // Destroying a Transform is ignored silently here, while Unity logs an error
                    // for it.
                    return;
                }
                if (c is Behaviour b)
                {
                    if (b.enabledSent)
                    {
                        Lifecycle.Disable(b);
                    }
                    Coroutines.StopAll(b as MonoBehaviour);
                    if (b.awoken)
                    {
                        Messages.Call(b, "OnDestroy");
                    }
                    behaviours.Remove(b);
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else if (obj != null)
            {
                obj.destroyed = true;
            }
        }

        static void DestroyHierarchy(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToList())
            {
                DestroyHierarchy(child.gameObject);
            }
            foreach (Component c in go.components.ToList())
            {
                if (c is Behaviour b)
                {
                    Coroutines.StopAll(b as MonoBehaviour);
                    if (b.awoken)
                    {
                        Messages.Call(b, "OnDestroy");
                    }
                    behaviours.Remove(b);
                }
                c.destroyed = true;
            }
            invokes.RemoveAll(i => i.owner.gameObject == go);
            go.destroyed = true;
            objects.Remove(go);
        }

        internal static void ScheduleInvoke(MonoBehaviour owner, string method, float time)
        {
            invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + time, frame = Time.frameCount });
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.Where(i => i.frame < Time.frameCount && i.time <= Time.time + 0.0001f).ToList())
            {
                invokes.Remove(i);
                if (i.owner && i.owner.gameObject.activeInHierarchy)
                {
                    Messages.Call(i.owner, i.method);
                }
            }
        }

        internal static void Log(string line)
        {
            LogSink?.Invoke(line);
        }

        internal static void Error(string line)
        {
            Errors.Add(line);
            LogSink?.Invoke(line);
        }
    }
}
