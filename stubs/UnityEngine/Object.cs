// Stand-in for Unity's UnityEngine.Object, written for this project: the base of every engine object. A
// destroyed object compares equal to null and converts to false; Destroy takes effect at the end of the
// frame; Instantiate clones a whole GameObject tree the way Unity's serialization copies it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextInstanceId;

        internal readonly int m_InstanceId;
        // True once the object is really destroyed (not merely queued by Destroy).
        internal bool m_Destroyed;
        // True from Destroy(obj) until the end-of-frame destruction.
        internal bool m_PendingDestroy;
        private string m_Name;

        public Object()
        {
            m_InstanceId = ++s_NextInstanceId;
        }

        public string name
        {
            get { return GetNameInternal(); }
            set { SetNameInternal(value); }
        }

        internal virtual string GetNameInternal() { return m_Name ?? ""; }

        internal virtual void SetNameInternal(string value) { m_Name = value; }

        internal static bool IsNullOrDestroyed(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNullOrDestroyed(x);
            bool yNull = IsNullOrDestroyed(y);
            if (xNull || yNull)
                return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !IsNullOrDestroyed(exists); }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object))
                return false;
            return this == o;
        }

        public override int GetHashCode() { return m_InstanceId; }

        public override string ToString()
        {
            if (m_Destroyed)
                return "null";
            return name + " (" + GetType().FullName + ")";
        }

        // ---------------------------------------------------------------- destruction

        /// <summary>Destroys the object at the end of the frame (a GameObject with its whole tree; a
        /// component is removed from its GameObject).</summary>
        public static void Destroy(Object obj)
        {
            Engine.QueueDestroy(obj);
        }

        /// <summary>Destroys the object after t seconds of scaled time (then at that frame's end).</summary>
        public static void Destroy(Object obj, float t)
        {
            if (IsNullOrDestroyed(obj))
                return;
            if (t <= 0f)
            {
                Engine.QueueDestroy(obj);
                return;
            }
            Engine.After(t, () => Engine.QueueDestroy(obj));
        }

        /// <summary>Keeps a root GameObject (or the root GameObject of a component) across scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null)
            {
                Component c = target as Component;
                if (c != null)
                    go = c.gameObject;
            }
            if (go == null)
                return;
            if (!ReferenceEquals(go.transform.m_Parent, null))
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            Engine.SetSceneFlags(go, true, false);
        }

        // ---------------------------------------------------------------- finding

        /// <summary>The first component (or GameObject) of type T on an object active in the loaded scene.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object o in Engine.FindLiveObjects(typeof(T), true))
                return (T)o;
            return null;
        }

        /// <summary>Every component (or GameObject) of type T on objects active in the loaded scene.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<Object> found = Engine.FindLiveObjects(typeof(T), false);
            T[] result = new T[found.Count];
            for (int i = 0; i < result.Length; i++)
                result[i] = (T)found[i];
            return result;
        }

        // ---------------------------------------------------------------- cloning

        /// <summary>A copy of original: a GameObject (or a component's GameObject) is cloned with its whole tree
        /// into the current scene, at the original's world position and rotation, without a parent.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            if (IsNullOrDestroyed(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            Transform t = TransformOf(original);
            if (t == null)
                return (T)CloneLoose(original);
            return (T)ObjectCloner.Clone(original, t.position, t.rotation);
        }

        /// <summary>As Instantiate(original), at the given world position and rotation.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            if (IsNullOrDestroyed(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (TransformOf(original) == null)
                return (T)CloneLoose(original);
            return (T)ObjectCloner.Clone(original, position, rotation);
        }

        private static Transform TransformOf(Object o)
        {
            GameObject go = o as GameObject;
            if (go != null)
                return go.transform;
            Component c = o as Component;
            if (c != null && c.gameObject != null)
                return c.transform;
            return null;
        }

        // An asset that is not part of a GameObject (a material, a clip): a field-by-field copy.
        private static Object CloneLoose(Object original)
        {
            // No constructor runs, and every field is copied, non-serialized ones too; Unity's
            // Instantiate of a ScriptableObject builds a new instance and copies only its
            // serialized fields.
            Object copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
            ObjectCloner.CopyAllFields(original, copy, original.GetType(), typeof(Object), null);
            // A fresh identity for the copy.
            typeof(Object).GetField("m_InstanceId", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(copy, ++s_NextInstanceId);
            copy.m_Destroyed = false;
            copy.m_PendingDestroy = false;
            copy.m_Name = original.name + "(Clone)";
            return copy;
        }
    }

    /// <summary>
    /// Instantiate's copy, done the way Unity's serialization copies a prefab: each component is constructed
    /// fresh (its field initializers run), then its serialized fields are copied: public instance fields that are
    /// not [NonSerialized] or readonly and [SerializeField] non-public ones, through base classes, when their type
    /// is one Unity serializes. Arrays and List&lt;T&gt; are copied as new collections, [Serializable] plain class
    /// instances are deep-copied, and references to GameObjects and components inside the cloned tree point at
    /// their clones; references outside it are kept. The engine's own components (classes of this stand-in
    /// assembly) have all their fields copied, as Unity copies a built-in component's native state.
    /// </summary>
    internal static class ObjectCloner
    {
        private const int MaxDepth = 10; // Unity's serialization depth limit for nested plain classes

        private enum FieldKind { Plain, Reference, Array, List, SerializableClass, SerializableStruct, Shallow }

        private sealed class FieldPlan
        {
            public FieldInfo field;
            public FieldKind kind;
        }

        private static readonly Dictionary<Type, FieldPlan[]> s_Plans = new Dictionary<Type, FieldPlan[]>();
        private static readonly Dictionary<Type, bool> s_Serializable = new Dictionary<Type, bool>();
        private static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;

        internal static Object Clone(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject sourceRoot = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> sources = new List<Component>();
            List<Component> clones = new List<Component>();

            GameObject cloneRoot = CloneTree(sourceRoot, null, map, sources, clones);
            cloneRoot.SetNameInternal(sourceRoot.name + "(Clone)");

            for (int i = 0; i < sources.Count; i++)
            {
                Component src = sources[i];
                Component dst = clones[i];
                if (src is Transform)
                    CopyAllFields(src, dst, src.GetType(), typeof(Transform), map); // a RectTransform's own state
                else
                    CopyComponentFields(src, dst, map);
            }

            Transform rt = cloneRoot.transform;
            rt.m_LocalPosition = position;
            rt.m_LocalRotation = Transform.Normalize(rotation);
            rt.m_LocalScale = sourceRoot.transform.m_LocalScale;

            Engine.OnInstantiated(cloneRoot, clones);

            return ReferenceEquals(original, sourceRoot) ? cloneRoot : map[original];
        }

        private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map,
            List<Component> sources, List<Component> clones)
        {
            GameObject go = new GameObject(src.name);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.m_Tag = src.m_Tag;
            go.layer = src.layer;
            map[src] = go;

            Transform srcT = src.transform;
            if (srcT.GetType() != typeof(Transform))
                Engine.ReplaceTransform(go, srcT.GetType());
            Transform t = go.transform;
            t.m_LocalPosition = srcT.m_LocalPosition;
            t.m_LocalRotation = srcT.m_LocalRotation;
            t.m_LocalScale = srcT.m_LocalScale;
            if (!ReferenceEquals(parent, null))
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            map[srcT] = t;
            sources.Add(srcT);
            clones.Add(t);

            foreach (Component c in src.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed)
                    continue;
                Component copy = Engine.CreateComponentInstance(c.GetType());
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                Behaviour b = c as Behaviour;
                if (b != null)
                    ((Behaviour)copy).m_Enabled = b.m_Enabled;
                map[c] = copy;
                sources.Add(c);
                clones.Add(copy);
            }

            foreach (Transform child in srcT.m_Children.ToArray())
            {
                if (!child.gameObject.m_Destroyed)
                    CloneTree(child.gameObject, t, map, sources, clones);
            }
            return go;
        }

        private static void CopyComponentFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            Type stop = src is MonoBehaviour ? typeof(MonoBehaviour) : (src is Behaviour ? typeof(Behaviour) : typeof(Component));
            for (Type t = src.GetType(); t != null && t != stop; t = t.BaseType)
            {
                if (t.Assembly == s_EngineAssembly)
                    CopyDeclaredFieldsAll(src, dst, t, map);
                else
                    CopyDeclaredFieldsSerialized(src, dst, t, map, 0);
            }
        }

        /// <summary>Copies every instance field declared from type down to (not including) stop.</summary>
        internal static void CopyAllFields(object src, object dst, Type type, Type stop, Dictionary<Object, Object> map)
        {
            for (Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
                CopyDeclaredFieldsAll(src, dst, t, map);
        }

        private static void CopyDeclaredFieldsAll(object src, object dst, Type t, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                object v = f.GetValue(src);
                f.SetValue(dst, CopyNative(v, map));
            }
        }

        // The engine's own state: Object references remapped, collections renewed, everything else as it is.
        private static object CopyNative(object v, Dictionary<Object, Object> map)
        {
            if (v == null)
                return null;
            Object o = v as Object;
            if (!ReferenceEquals(o, null))
                return Remap(o, map);
            Array a = v as Array;
            if (a != null && a.Rank == 1)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    copy.SetValue(CopyNative(a.GetValue(i), map), i);
                return copy;
            }
            Type vt = v.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)v)
                    list.Add(CopyNative(item, map));
                return list;
            }
            return v;
        }

        private static Object Remap(Object o, Dictionary<Object, Object> map)
        {
            Object clone;
            if (map != null && map.TryGetValue(o, out clone))
                return clone;
            return o;
        }

        private static void CopyDeclaredFieldsSerialized(object src, object dst, Type t, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldPlan plan in PlanFor(t))
            {
                object v = plan.field.GetValue(src);
                plan.field.SetValue(dst, CopySerialized(v, plan.kind, plan.field.FieldType, map, depth));
            }
        }

        private static object CopySerialized(object v, FieldKind kind, Type declared, Dictionary<Object, Object> map, int depth)
        {
            // A null value stays null in the clone here, but Unity's serialization puts an empty
            // string, an empty array or list, or a new instance of the [Serializable] class in
            // that field instead.
            if (v == null)
                return null;
            switch (kind)
            {
                case FieldKind.Plain:
                    return v;
                case FieldKind.Reference:
                    return Remap((Object)v, map);
                case FieldKind.Array:
                {
                    Array a = (Array)v;
                    Type et = declared.GetElementType();
                    FieldKind ek = KindOf(et);
                    Array copy = Array.CreateInstance(et, a.Length);
                    for (int i = 0; i < a.Length; i++)
                        copy.SetValue(CopySerialized(a.GetValue(i), ek, et, map, depth), i);
                    return copy;
                }
                case FieldKind.List:
                {
                    Type et = declared.GetGenericArguments()[0];
                    FieldKind ek = KindOf(et);
                    IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                    foreach (object item in (IList)v)
                        list.Add(CopySerialized(item, ek, et, map, depth));
                    return list;
                }
                case FieldKind.SerializableClass:
                case FieldKind.SerializableStruct:
                {
                    if (depth >= MaxDepth)
                        return null;
                    // The copy takes the value's runtime type, so a derived instance keeps its own
                    // fields; Unity serializes a plain class field by its declared type, so it
                    // would give back an instance of the declared class.
                    Type vt = v.GetType();
                    object copy = NewPlain(vt);
                    for (Type t = vt; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                        CopyDeclaredFieldsSerialized(v, copy, t, map, depth + 1);
                    return copy;
                }
                default:
                    return v;
            }
        }

        private static object NewPlain(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true); // field initializers run, as in Unity
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        private static FieldPlan[] PlanFor(Type t)
        {
            FieldPlan[] plans;
            if (s_Plans.TryGetValue(t, out plans))
                return plans;
            List<FieldPlan> list = new List<FieldPlan>();
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                    continue;
                bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), true);
                if (!serialized)
                    continue;
                if (!IsSerializableFieldType(f.FieldType, true))
                    continue;
                list.Add(new FieldPlan { field = f, kind = KindOf(f.FieldType) });
            }
            plans = list.ToArray();
            s_Plans[t] = plans;
            return plans;
        }

        private static FieldKind KindOf(Type t)
        {
            if (typeof(Object).IsAssignableFrom(t))
                return FieldKind.Reference;
            if (t.IsArray)
                return FieldKind.Array;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return FieldKind.List;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
                return FieldKind.Plain;
            if (t.IsValueType)
                return t.Assembly == s_EngineAssembly ? FieldKind.Plain : FieldKind.SerializableStruct;
            if (t.Assembly == s_EngineAssembly)
                return FieldKind.Shallow;
            return FieldKind.SerializableClass;
        }

        // The field types Unity serializes.
        private static bool IsSerializableFieldType(Type t, bool allowCollection)
        {
            bool cached;
            if (allowCollection && s_Serializable.TryGetValue(t, out cached))
                return cached;
            bool result;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string))
                result = true;
            else if (typeof(Object).IsAssignableFrom(t))
                result = true;
            else if (t.IsArray)
                result = allowCollection && t.GetArrayRank() == 1 && IsSerializableFieldType(t.GetElementType(), false);
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                result = allowCollection && IsSerializableFieldType(t.GetGenericArguments()[0], false);
            else if (t.IsInterface || t.IsAbstract || t.IsPointer || typeof(Delegate).IsAssignableFrom(t) || t.IsGenericTypeDefinition)
                result = false;
            else if (t.Assembly == s_EngineAssembly)
                result = t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
            else if (t.IsGenericType)
                result = false;
            else
                result = t.IsDefined(typeof(SerializableAttribute), false)
                    && (t.Namespace == null || !(t.Namespace == "System" || t.Namespace.StartsWith("System.", StringComparison.Ordinal)));
            if (allowCollection)
                s_Serializable[t] = result;
            return result;
        }
    }
}
