// Stand-in for Unity's engine: components on a GameObject; AddComponent calls the component's Awake as Unity does.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    }

    public class MonoBehaviour : Component { }

    public class GameObject
    {
        private readonly List<Component> _components = new List<Component>();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            _components.Add(component);
            // Only Awake is called, at once; Unity would also call Start and Update later from its
            // frame loop.
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }

        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();
    }
}
