// Stand-in for what Unity's player does by itself and the start has to drive here: the scene's
// objects, the lifecycle messages, the game clock that coroutines wait on, and the cloning behind
// Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int stops;
            public float resumeAt;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Routine> waiting = new List<Routine>();
        private static float time;

        /// <summary>
        /// Empties the scene, so a scene built anew doesn't see the last one's objects.
        /// </summary>
        public static void NewScene()
        {
            objects.Clear();
            waiting.Clear();
            time = 0;
        }

        /// <summary>
        /// Calls the named message (OnEnable, Start) on every component that has it.
        /// </summary>
        public static void Send(string message)
        {
            foreach (var component in objects.SelectMany(gameObject => gameObject.components).ToList())
                component.GetType()
                    .GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                    ?.Invoke(component, null);
        }

        public static bool Waiting
        {
            get { return waiting.Any(routine => routine.stops == routine.owner.stops); }
        }

        /// <summary>
        /// Advances game time by one frame and resumes the routines whose wait is over.
        /// </summary>
        public static void Frame(float seconds)
        {
            time += seconds;
            foreach (var routine in waiting.ToList())
            {
                if (routine.stops != routine.owner.stops)
                    waiting.Remove(routine);
                else if (routine.resumeAt <= time + 0.0001f)
                {
                    waiting.Remove(routine);
                    Run(routine.owner, routine.body, routine.stops);
                }
            }
        }

        internal static void Run(MonoBehaviour owner, IEnumerator body, int stops)
        {
            if (body.MoveNext())
            {
                var wait = body.Current as WaitForSeconds;
                waiting.Add(new Routine { owner = owner, body = body, stops = stops, resumeAt = time + (wait == null ? 0 : wait.seconds) });
            }
        }

        /// <summary>
        /// Copies the game object (of a component: its game object) with its components and
        /// children; references to parts of the original are pointed at the copy's parts.
        /// </summary>
        internal static T Clone<T>(T original) where T : Object
        {
            var copies = new Dictionary<Object, Object>();
            var component = original as Component;
            Copy(component == null ? (GameObject) (Object) original : component.gameObject, null, copies);
            foreach (var pair in copies.Where(pair => pair.Key is MonoBehaviour))
            {
                for (var type = pair.Key.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var value = field.GetValue(pair.Key);
                        field.SetValue(pair.Value, value is Object part && copies.ContainsKey(part) ? copies[part] : value);
                    }
                }
            }
            return (T) copies[original];
        }

        private static void Copy(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(original.name);
            copy.SetActive(original.activeSelf);
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localEulerAngles = original.transform.localEulerAngles;
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (var component in original.components.Skip(1))
                copies[component] = copy.Add((Component) Activator.CreateInstance(component.GetType()));
            foreach (var child in original.transform.children)
                Copy(child.gameObject, copy.transform, copies);
        }
    }
}
