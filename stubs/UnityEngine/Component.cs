// Stand-in for UnityEngine (the engine is not rebuilt): Component and Behaviour, the parts a GameObject is made of.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go == null ? null : go.transform; } }
        internal override string GetName() { return go == null ? null : go.name; }
        internal override void SetName(string value) { go.name = value; }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type) { return go.GetComponentsInChildren(type); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }

        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var m in go.components.OfType<MonoBehaviour>().ToList())
                received |= Engine.Send(m, methodName, value) != Engine.NoReceiver;
            if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Behaviour : Component
    {
        bool _enabled = true;
        internal bool live;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (go != null && this is MonoBehaviour m) Engine.Sync(m);
            }
        }
    }
}
