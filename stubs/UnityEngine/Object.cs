// Stand-in for the Unity engine: objects, game objects, components and the transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object compares equal to null and tests false, as in the engine.
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Engine.Clone(original, null);
            Transform t = (copy as GameObject)?.transform ?? (copy as Component).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        public static void Destroy(Object obj) => Engine.pendingDestroy.Add(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            Transform t = (target as GameObject)?.transform ?? (target as Component).transform;
            while (t.parent != null)
                t = t.parent;
            t.gameObject.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Engine.All())
                if (go.activeInHierarchy && go.GetComponent<T>() is T found)
                    return found;
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool asset, dontDestroy;

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            Engine.roots.Add(this);
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            // The name is copied once, when the component is attached, so a later rename of the
            // game object or component leaves the other as it was, unlike Unity, where a
            // component's name is the game object's name.
            component.name = name;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Attach(Activator.CreateInstance<T>());
            Engine.Refresh(this);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t)
                    return t;
            return default;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            activeSelf = value;
            Engine.Refresh(this);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.All())
                if (go.name == name && go.activeInHierarchy)
                    return go;
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        private bool m_enabled = true;
        internal bool awoken, on, started;

        public bool enabled
        {
            get => m_enabled;
            set { m_enabled = value; Engine.Refresh(gameObject); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public Coroutine StartCoroutine(string methodName) =>
            StartCoroutine((IEnumerator)Engine.Method(GetType(), methodName).Invoke(this, null));

        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(routine);
    }

    /// <summary>An asset: lives outside the scenes and gets no messages.</summary>
    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable is sent here, unlike Unity, which sends both to a new
        /// ScriptableObject.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }

    /// <summary>Position only, without rotation or scale: children follow their parent's position.</summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new();
        private Transform m_parent;
        public Vector3 localPosition;
        /// <summary>
        /// Here rotation and eulerAngles are separate fields, so setting one leaves the other
        /// unchanged, unlike Unity, where both express the same rotation.
        /// </summary>
        public Quaternion rotation = Quaternion.identity;
        public Vector3 eulerAngles;

        public Transform parent { get => m_parent; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            get => m_parent == null ? localPosition : m_parent.position + localPosition;
            set => localPosition = m_parent == null ? value : value - m_parent.position;
        }

        public void Translate(float x, float y, float z) => localPosition += new Vector3(x, y, z);

        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            if (m_parent != null)
                m_parent.children.Remove(this);
            else
                Engine.roots.Remove(gameObject);
            m_parent = newParent;
            if (newParent != null)
                newParent.children.Add(this);
            else if (!gameObject.asset)
                Engine.roots.Add(gameObject);
            position = worldPosition;
            Engine.Refresh(gameObject);
        }
    }
}
