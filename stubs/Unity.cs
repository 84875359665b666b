// Stand-in for the Unity engine: objects, components, game time and the frame loop, with only
// what AutoHost, its host and its tests call. Not the engine.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { HideAndDontSave = 61 }

    public struct Scene
    {
        public string name;
    }

    public class Object
    {
        internal static readonly List<Object> world = new List<Object>();
        public HideFlags hideFlags;

        /// <summary>
        /// Every object of that type that is not destroyed, components enabled or not.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return world.OfType<T>().ToArray();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).scene.name = "DontDestroyOnLoad";
        }

        public static void Destroy(Object obj)
        {
            world.Remove(obj);
            if (obj is GameObject go)
                go.components.ForEach(c => world.Remove(c));
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public string name;
        public Scene scene;

        public GameObject(string name)
        {
            this.name = name;
            world.Add(this);
        }

        /// <summary>
        /// Nothing here deactivates an object.
        /// </summary>
        public bool activeInHierarchy => true;

        /// <summary>
        /// Calls the component's Awake at once, as the engine does.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            world.Add(component);
            Engine.Call(component, "Awake");
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public static class Time
    {
        /// <summary>
        /// Game seconds since the start, moved only by Engine.Frame.
        /// </summary>
        public static float time { get; internal set; }
    }

    /// <summary>
    /// The engine's frame loop, which the host calls in place of the engine.
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// One frame: time moves by step, then each enabled behaviour gets its Update. Behaviours
        /// added during the frame start on the next one.
        /// </summary>
        public static void Frame(float step)
        {
            Time.time += step;
            foreach (Behaviour b in Object.world.OfType<Behaviour>().ToArray())
                if (b.enabled)
                    Call(b, "Update");
        }

        /// <summary>
        /// An empty world at time 0.
        /// </summary>
        public static void Reset()
        {
            Object.world.Clear();
            Time.time = 0f;
        }

        internal static void Call(object target, string method)
        {
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, null);
        }
    }
}
