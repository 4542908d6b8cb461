// Stand-in for the Unity engine's player loop: the scene's roots, Awake/OnEnable/Start/Update, coroutines,
// Invoke and the deferred Destroy. The host program (example/) drives it frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<Object> destroyAtEndOfFrame = new List<Object>();
        internal static List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<Action> nextFrame = new List<Action>();

        /// <summary>Exceptions thrown by the scripts; the engine logs them and goes on.</summary>
        public static List<Exception> errors = new List<Exception>();

        /// <summary>True while a coroutine, an Invoke or an SDK's answer waits for a later frame.</summary>
        internal static bool Waiting => coroutines.Count > 0 || invokes.Count > 0 || nextFrame.Count > 0;

        public static IEnumerable<GameObject> Roots => roots.ToList();

        /// <summary>Runs an action on the next frame (the SDK stand-ins answer this way).</summary>
        internal static void Later(Action action) => nextFrame.Add(action);

        internal static IEnumerable<GameObject> ActiveObjects()
        {
            var stack = new Stack<GameObject>(roots.Where(r => r.activeSelf).Reverse());
            while (stack.Count > 0)
            {
                GameObject g = stack.Pop();
                yield return g;
                for (int i = g.transform.childCount - 1; i >= 0; i--)
                    if (g.transform.GetChild(i).gameObject.activeSelf) stack.Push(g.transform.GetChild(i).gameObject);
            }
        }

        internal static void Call(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                Exception cause = e is TargetInvocationException t ? t.InnerException : e;
                errors.Add(cause);
                Console.Error.WriteLine(cause);
            }
        }

        static void Send(MonoBehaviour behaviour, string methodName)
        {
            MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            // Only parameterless methods are found and their return value is dropped, so an
            // IEnumerator Start here gives back an iterator whose body never runs, while Unity
            // runs such a Start as a coroutine.
            if (method != null && !behaviour.destroyed) Call(() => method.Invoke(behaviour, null));
        }

        internal static void Wake(Component component)
        {
            if (!(component is MonoBehaviour behaviour)) return;
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled) Send(behaviour, "OnEnable");
        }

        /// <summary>Awake (the first time) and OnEnable for what a newly active object holds.</summary>
        internal static void Activate(GameObject root)
        {
            foreach (Component component in root.components.ToList()) Wake(component);
            foreach (Transform child in root.transform)
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner };
            coroutine.stack.Push(routine);
            Step(coroutine);
            if (!coroutine.done) coroutines.Add(coroutine);
            return coroutine;
        }

        static bool Ready(object waitingFor) => waitingFor switch
        {
            WaitForSeconds wait => Time.time >= wait.until,
            WWW www => www.isDone,
            Coroutine other => other.done,
            _ => true,
        };

        static void Step(Coroutine coroutine)
        {
            while (coroutine.stack.Count > 0)
            {
                IEnumerator top = coroutine.stack.Peek();
                bool moved = false;
                Call(() => moved = top.MoveNext());
                if (!moved)
                {
                    coroutine.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    coroutine.stack.Push(nested);
                    continue;
                }
                coroutine.waitingFor = top.Current;
                return;
            }
            coroutine.done = true;
        }

        /// <summary>One frame: the clock moves on by deltaTime seconds, then Start, Update, the SDKs' answers,
        /// Invoke, coroutines, and last the objects destroyed during the frame.</summary>
        public static void Frame(float deltaTime)
        {
            Time.time += deltaTime;
            List<MonoBehaviour> behaviours = ActiveObjects().SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.enabled).ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in behaviours) Send(behaviour, "Update");

            List<Action> answers = nextFrame;
            nextFrame = new List<Action>();
            answers.ForEach(Call);

            foreach (var due in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(due);
                Send(due.owner, due.method);
            }

            // A coroutine ends here only when its owner is destroyed, whereas Unity also stops it
            // when the owner's GameObject is deactivated, though not when the behaviour is only
            // disabled.
            foreach (Coroutine coroutine in coroutines.ToList())
                if (coroutine.owner.destroyed) coroutine.done = true;
                else if (Ready(coroutine.waitingFor)) Step(coroutine);
            coroutines.RemoveAll(c => c.done);

            foreach (Object obj in destroyAtEndOfFrame.ToList()) DestroyNow(obj);
            destroyAtEndOfFrame.Clear();
        }

        /// <summary>Runs frames on the real clock until nothing waits or maxSeconds passed.</summary>
        public static void RunUntilIdle(double maxSeconds = 3)
        {
            var clock = Stopwatch.StartNew();
            double last = 0;
            do
            {
                Thread.Sleep(10);
                double now = clock.Elapsed.TotalSeconds;
                Frame((float)(now - last));
                last = now;
            } while (Waiting && clock.Elapsed.TotalSeconds < maxSeconds);
        }

        internal static void DestroyNow(Object obj)
        {
            // Destroying sends neither OnDisable nor OnDestroy to the removed behaviours, unlike
            // Unity, which sends them to the behaviours being destroyed.
            if (obj is null || obj.destroyed) return;
            obj.destroyed = true;
            if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                return;
            }
            var gameObject = (GameObject)obj;
            if (gameObject.transform.parent is null) roots.Remove(gameObject);
            else gameObject.transform.parent.children.Remove(gameObject.transform);
            foreach (Component part in gameObject.components) part.destroyed = true;
            foreach (Transform child in gameObject.transform.children.ToList()) DestroyNow(child.gameObject);
        }
    }
}
