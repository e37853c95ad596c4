// Stand-in for Unity's player loop, Time, Input and Debug. Engine is the stand-in's own entry point:
// RunFrame runs one frame (Start, Update, coroutines, tweens, LateUpdate, then the destroys),
// PressKey feeds the keyboard, and Reset clears the scene so that a test starts afresh.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>Hook for the tween engine, run after the coroutines: (scaled, unscaled) delta time.</summary>
        public static Action<float, float> TweenUpdate;
        /// <summary>Hook run by Reset, so the tween engine drops its tweens too.</summary>
        public static Action OnReset;

        internal static void Register(GameObject go) => objects.Add(go);

        /// <summary>Every live object, roots in creation order, each followed by its children.</summary>
        public static List<GameObject> AllObjects()
        {
            var list = new List<GameObject>();
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null) Walk(go, list);
            return list;
        }

        static void Walk(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (var child in go.transform.children) Walk(child.gameObject, list);
        }

        public static void PressKey(KeyCode key) => pressed.Add(key);

        public static void RunFrame(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            // deltaTime is dt times timeScale with no upper limit here, whereas Unity caps each
            // frame's deltaTime at Time.maximumDeltaTime.
            Time.deltaTime = dt * Time.timeScale;
            Time.unscaledTime += dt;
            Time.time += Time.deltaTime;
            down.Clear();
            down.UnionWith(pressed);
            pressed.Clear();

            var behaviours = Behaviours();
            foreach (var mb in behaviours)
                if (!mb.started && mb.awoken && mb.isActiveAndEnabled) { mb.started = true; mb.Send("Start"); }
            foreach (var mb in behaviours)
                if (mb.started && mb.isActiveAndEnabled) mb.Send("Update");

            foreach (var co in coroutines.ToArray())
                if (!co.done && co.yieldFrame < Time.frameCount) co.Step();
            coroutines.RemoveAll(c => c.done);

            TweenUpdate?.Invoke(Time.deltaTime, Time.unscaledDeltaTime);

            foreach (var mb in Behaviours())
                if (mb.started && mb.isActiveAndEnabled) mb.Send("LateUpdate");

            var queue = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (var o in queue) DestroyNow(o);
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in AllObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines.ToArray())
                if (co.owner == (object)owner) co.Stop();
        }

        internal static void QueueDestroy(Object o)
        {
            if (!destroyQueue.Contains(o)) destroyQueue.Add(o);
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is Component c)
            {
                if (c is MonoBehaviour mb) Retire(mb);
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                return;
            }
            var go = (GameObject)o;
            Kill(go);
            go.transform.Detach();
        }

        static void Retire(MonoBehaviour mb)
        {
            StopCoroutines(mb);
            mb.Sleep();
            if (mb.awoken) mb.Send("OnDestroy");
        }

        static void Kill(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) Retire(mb);
                c.destroyed = true;
            }
            foreach (var child in go.transform.children.ToArray()) Kill(child.gameObject);
            go.destroyed = true;
            objects.Remove(go);
        }

        /// <summary>Drops every object, coroutine, tween and key at once, without messages: a fresh scene.</summary>
        public static void Reset()
        {
            foreach (var go in objects)
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
            }
            objects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            pressed.Clear();
            down.Clear();
            Time.frameCount = 0;
            Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0f;
            Time.timeScale = 1f;
            OnReset?.Invoke();
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public enum KeyCode
    {
        E = 101
    }

    public static class Input
    {
        /// <summary>True during the frame after the key was pressed.</summary>
        public static bool GetKeyDown(KeyCode key) => Engine.down.Contains(key);
    }

    public static class Debug
    {
        /// <summary>
        /// Log, LogWarning, LogError and LogException write a bracketed level tag and the text to
        /// standard output, not to Unity's console or player log.
        /// </summary>
        public static void Log(object message) => Console.WriteLine("[log] " + message);
        public static void LogWarning(object message) => Console.WriteLine("[warning] " + message);
        public static void LogError(object message) => Console.WriteLine("[error] " + message);
        public static void LogException(Exception e) => Console.WriteLine("[exception] " + e);
    }
}
