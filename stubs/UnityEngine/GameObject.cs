// Stand-in for Unity's UnityEngine.GameObject, written for this project: a named object with a Transform
// and components, a tag and a layer, active or not; messages by method name; lookups by tag.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal string m_Tag = "Untagged";
        private string m_GoName;
        // Scene membership, the same for a whole tree: kept across scene loads, or an asset outside any scene.
        internal bool m_DontDestroyOnLoad;
        internal bool m_IsPrefab;

        /// <summary>A new active GameObject with a Transform, at the root of the current scene (engine use;
        /// the host creates objects with Host.Create).</summary>
        internal GameObject(string name)
        {
            m_GoName = name ?? "";
            Transform t = (Transform)Engine.CreateComponentInstance(typeof(Transform));
            t.m_GameObject = this;
            m_Transform = t;
            m_Components.Add(t);
            Engine.RegisterGameObject(this);
        }

        internal override string GetNameInternal() { return m_GoName; }

        internal override void SetNameInternal(string value) { m_GoName = value ?? ""; }

        public Transform transform { get { return m_Transform; } }

        public GameObject gameObject { get { return this; } }

        public string tag
        {
            get { return m_Tag; }
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public int layer { get; set; }

        public bool activeSelf { get { return m_ActiveSelf; } }

        /// <summary>Active itself and all its parents active.</summary>
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; !ReferenceEquals(t, null); t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                        return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value)
                return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was != now)
                Engine.OnActiveInHierarchyChanged(this, now);
        }

        // ---------------------------------------------------------------- components

        public T AddComponent<T>() where T : Component
        {
            return (T)Engine.AddComponent(this, typeof(T));
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T && !c.m_Destroyed)
                    return (T)(object)c;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T && !c.m_Destroyed)
                    result.Add((T)(object)c);
            }
            return result.ToArray();
        }

        /// <summary>On this object or a child, depth first, this object first. The object itself is always
        /// searched; below it, inactive children are skipped (Unity's default without includeInactive).</summary>
        public T GetComponentInChildren<T>()
        {
            return FindInChildren<T>(this);
        }

        private static T FindInChildren<T>(GameObject go)
        {
            T own = go.GetComponent<T>();
            if (own != null)
                return own;
            foreach (Transform child in go.m_Transform.m_Children)
            {
                if (!child.m_GameObject.m_ActiveSelf)
                    continue;
                T found = FindInChildren<T>(child.m_GameObject);
                if (found != null)
                    return found;
            }
            return default(T);
        }

        /// <summary>On this object and its children, depth first in hierarchy order. The object itself is
        /// always searched; below it, inactive children are skipped (as GetComponentInChildren).</summary>
        public T[] GetComponentsInChildren<T>()
        {
            List<T> result = new List<T>();
            CollectInChildren(this, result);
            return result.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, List<T> result)
        {
            foreach (Component c in go.m_Components)
            {
                if (c is T && !c.m_Destroyed)
                    result.Add((T)(object)c);
            }
            foreach (Transform child in go.m_Transform.m_Children)
            {
                if (child.m_GameObject.m_ActiveSelf)
                    CollectInChildren(child.m_GameObject, result);
            }
        }

        /// <summary>On this object or a parent, nearest first; active objects only.</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; !ReferenceEquals(t, null); t = t.m_Parent)
            {
                GameObject go = t.m_GameObject;
                if (!go.activeInHierarchy)
                    continue;
                T found = go.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }

        // ---------------------------------------------------------------- messages

        /// <summary>Calls the method of that name (public or not, with no parameter or one) on every
        /// MonoBehaviour of this object. Nothing is sent to an inactive object. No receiver is an error.</summary>
        public void SendMessage(string methodName)
        {
            Engine.SendMessage(this, methodName, null, false, true);
        }

        /// <summary>As SendMessage, on this object and all its active children.</summary>
        public void BroadcastMessage(string methodName)
        {
            Engine.BroadcastMessage(this, methodName);
        }

        // ---------------------------------------------------------------- tags

        /// <summary>An active GameObject of the loaded scene with that tag, else null.</summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.LiveGameObjects())
            {
                if (go.m_Tag == tag)
                    return go;
            }
            return null;
        }

        /// <summary>Every active GameObject of the loaded scene with that tag.</summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject go in Engine.LiveGameObjects())
            {
                if (go.m_Tag == tag)
                    result.Add(go);
            }
            return result.ToArray();
        }
    }
}
