// Stand-in for the Unity engine, which can't be had here: only the members that src/ and the
// start call. Nothing is drawn or heard; the start prints the screen, and sounds and log lines
// go to the console.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Engine.Clone(original);
        }

        /// <summary>
        /// Takes a game object and its children out of the scene.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // Removal happens at once here, where Unity destroys at the end of the frame; a
            // component passed in throws here, where Unity would remove just that component.
            var gameObject = (GameObject) obj;
            foreach (var part in gameObject.GetComponentsInChildren<Transform>())
                Engine.objects.Remove(part.gameObject);
            gameObject.transform.parent = null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            // Inactive objects are found here; Unity skips them.
            return Engine.objects.SelectMany(gameObject => gameObject.components).OfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public Transform transform { get { return (Transform) components[0]; } }

        public void SetActive(bool value)
        {
            // Only the flag changes: no OnEnable or OnDisable is sent, as Unity would.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T) Add(new T());
        }

        internal Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            // Inactive children are included here; Unity leaves them out by default.
            return components.OfType<T>()
                .Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>()))
                .ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public AudioSource audio { get { return gameObject.GetComponent<AudioSource>(); } }
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        /// <summary>
        /// A field, so z can be set in place; in Unity it is a property.
        /// </summary>
        public Vector3 localEulerAngles;

        public Transform parent
        {
            get { return parentTransform; }
            // The local position is kept, where Unity keeps the world position.
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }
    }

    public class MonoBehaviour : Component
    {
        internal int stops;

        /// <summary>
        /// Runs the routine at once up to its first yield; the engine's clock resumes it.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Run(this, routine, stops);
        }

        /// <summary>
        /// Ends this behaviour's routines, the one that calls it too, at their next yield.
        /// </summary>
        public void StopAllCoroutines()
        {
            stops++;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine("sound: " + clip.name);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        public static bool isPlaying { get; set; }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class ExecuteInEditMode : Attribute { }

    public class SelectionBase : Attribute { }

    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    public class Header : Attribute
    {
        public Header(string header) { }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }
}
