// Stand-in for what the Unity editor and its serializer do for a component: default values of serialized fields, the
// scene's references (a blank scene: see DESIGN.md) and Instantiate's copy of an object tree. Written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static bool IsEngineType(Type t) => t.Namespace != null && t.Namespace.StartsWith("UnityEngine");

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, const, readonly or [NonSerialized].</summary>
        internal static IEnumerable<FieldInfo> Serialized(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Instance))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsNotSerialized && !f.IsLiteral)
                        yield return f;
        }

        static bool IsSerializableClass(Type t) => t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
            && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null;

        /// <summary>Unity never leaves a serialized class, array, list or string null.</summary>
        internal static void FillDefaults(object target, int depth = 0)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in Serialized(target.GetType()))
            {
                Type t = f.FieldType;
                object current = f.GetValue(target);
                if (current != null)
                {
                    if (IsSerializableClass(t)) FillDefaults(current, depth + 1);
                    continue;
                }
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
                else if (IsSerializableClass(t) && !t.IsAbstract)
                {
                    object value = Activator.CreateInstance(t);
                    FillDefaults(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        /// <summary>Fills null object references as the missing scene would have: an object named after the field, a
        /// project component of that type in the same root hierarchy, or a new blank child carrying the engine type.</summary>
        internal static void FillSceneReferences(MonoBehaviour mb)
        {
            Transform root = mb.transform.root;
            foreach (FieldInfo f in Serialized(mb.GetType()))
            {
                Type t = f.FieldType;
                if (typeof(Object).IsAssignableFrom(t))
                {
                    if ((Object)f.GetValue(mb) == null) f.SetValue(mb, Find(mb, root, t, f.Name));
                }
                else if (t.IsArray && typeof(Component).IsAssignableFrom(t.GetElementType()) || t == typeof(GameObject[]))
                {
                    var array = (Array)f.GetValue(mb);
                    for (int i = 0; array != null && i < array.Length; i++)
                        if ((Object)array.GetValue(i) == null && IsEngineType(t.GetElementType()))
                            array.SetValue(Find(mb, root, t.GetElementType(), f.Name + i), i);
                }
            }
        }

        static Object Find(MonoBehaviour mb, Transform root, Type t, string name)
        {
            bool isObject = t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
            if (!isObject) return null;
            Transform named = root.name == name ? root : root.FindDeep(name);
            if (named != null)
            {
                if (t == typeof(GameObject)) return named.gameObject;
                Component c = named.gameObject.GetComponent(t);
                if (c != null) return c;
            }
            if (!IsEngineType(t) || t == typeof(Camera))
            {
                Component found = root.gameObject.GetComponentsInChildren<Component>(true).FirstOrDefault(c => t.IsInstanceOfType(c));
                if (found != null || !IsEngineType(t)) return found;
            }
            if (t.IsAbstract) return null;
            Transform blank = PlayerLoopStandIn.NewBlank(name, mb.transform);
            if (t == typeof(GameObject)) return blank.gameObject;
            return blank.gameObject.GetComponent(t);
        }
    }

    internal static class Cloner
    {
        internal static Dictionary<Object, Object> lastMap;

        internal static GameObject CloneTree(GameObject source, Transform parent, (Vector3 position, Quaternion rotation)? pose)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyObjects(source, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            copy.name = source.name + "(Clone)";
            if (parent != null) copy.transform.SetParent(parent, false);
            if (pose.HasValue) { copy.transform.position = pose.Value.position; copy.transform.rotation = pose.Value.rotation; }
            lastMap = map;
            if (source.selfActive)
            {
                copy.selfActive = true;
                if (copy.activeInHierarchy) GameObject.Activate(copy);
            }
            return copy;
        }

        static GameObject CopyObjects(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, isBlank = source.isBlank, selfActive = false };
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Skip(1).Where(c => !c.destroyed))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.go = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children.Where(t => !t.destroyed))
            {
                GameObject childCopy = CopyObjects(child.gameObject, map);
                childCopy.selfActive = child.gameObject.selfActive;
                PlayerLoopStandIn.roots.Remove(childCopy);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Transform tf)
            {
                var tt = (Transform)to;
                tt.localPosition = tf.localPosition; tt.localRotation = tf.localRotation; tt.localScale = tf.localScale;
            }
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            IEnumerable<FieldInfo> fields = SerializedFields.IsEngineType(from.GetType()) ? EngineFields(from.GetType()) : SerializedFields.Serialized(from.GetType());
            foreach (FieldInfo f in fields) f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
        }

        static IEnumerable<FieldInfo> EngineFields(Type type)
        {
            for (Type t = type; t != typeof(Transform) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Instance))
                    if (!f.IsInitOnly && !f.IsNotSerialized && !f.IsLiteral && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case string _: return value;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                    return arr;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) copy.Add(CopyValue(item, map, depth + 1));
                    return copy;
            }
            Type t = value.GetType();
            // A struct is returned as it is, so Object references inside it still point into the
            // source tree, while Unity's Instantiate remaps them to the copies.
            if (t.IsValueType || depth > 7 || !t.IsDefined(typeof(SerializableAttribute), false) || t.GetConstructor(Type.EmptyTypes) == null) return value;
            object clone = Activator.CreateInstance(t);
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(Instance))
                    if (!f.IsNotSerialized && !f.IsLiteral && !f.IsInitOnly) f.SetValue(clone, CopyValue(f.GetValue(value), map, depth + 1));
            return clone;
        }
    }
}
