// Stand-in for Unity's Instantiate copying (Unity engine): serialized fields copied, inner references remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
    internal static class Cloner
    {
        private sealed class ByReference : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) => ReferenceEquals(a, b);
            public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
        }

        private static readonly Type[] EngineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform) };

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Tuple<Vector3, Quaternion> pose)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(new ByReference());
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null)
            {
                Object copy = (Object)New(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CopyObject(srcRoot, map, pairs);
            foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map, 0);
            root.name = srcRoot.name + "(Clone)";
            if (worldSpace && pose == null) root.transform.position = srcRoot.transform.position;
            if (parent != null) root.transform.SetParent(parent, false);
            if (pose != null)
            {
                root.transform.position = pose.Item1;
                root.transform.rotation = pose.Item2;
            }
            if (srcRoot.m_ActiveSelf) root.SetActive(true);
            return (Object)map[original];
        }

        private static GameObject CopyObject(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.m_ActiveSelf = false;
            map[src] = go;
            Transform st = src.transform;
            Transform t = st is RectTransform ? go.AddComponent<RectTransform>() : go.transform;
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            if (st is RectTransform sr && t is RectTransform r)
            {
                r.m_AnchorMin = sr.m_AnchorMin;
                r.m_AnchorMax = sr.m_AnchorMax;
                r.m_Pivot = sr.m_Pivot;
                r.m_SizeDelta = sr.m_SizeDelta;
            }
            map[st] = t;
            foreach (Component sc in src.m_Components.Skip(1).Where(c => !c.m_Destroyed))
            {
                var c = (Component)Activator.CreateInstance(sc.GetType(), true);
                c.m_GameObject = go;
                if (sc is Behaviour sb) ((Behaviour)c).m_Enabled = sb.m_Enabled;
                go.m_Components.Add(c);
                EngineHost.ComponentAdded(c);
                map[sc] = c;
                pairs.Add(new KeyValuePair<Component, Component>(sc, c));
            }
            foreach (Transform child in st.m_Children)
            {
                GameObject cc = CopyObject(child.gameObject, map, pairs);
                cc.m_ActiveSelf = child.gameObject.m_ActiveSelf;
                cc.transform.m_Parent = t;
                t.m_Children.Add(cc.transform);
            }
            return go;
        }

        private static object New(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return FormatterServices.GetUninitializedObject(type);
            }
        }

        private static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object) && !EngineBases.Contains(t); t = t.BaseType)
            {
                bool stub = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((stub && !f.IsNotSerialized) || IsSerialized(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
            }
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (f.IsPublic || Marked(f)) return true;
            int end = f.Name.IndexOf(">k__BackingField", StringComparison.Ordinal);
            PropertyInfo p = end > 1 ? f.DeclaringType.GetProperty(f.Name.Substring(1, end - 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
            return p != null && Marked(p);
        }

        private static bool Marked(MemberInfo m)
        {
            return m.GetCustomAttributes(true).Any(a => a is SerializeField || a.GetType().Name == "OdinSerializeAttribute" || a.GetType().Name == "SerializeReference");
        }

        private static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            // A null field stays null here; Unity's serializer, without SerializeReference, fills
            // a null field of a [Serializable] class with a new instance.
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is Delegate || type.IsPointer || depth > 10) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            // A struct without [Serializable] keeps its value here; Unity does not serialize it,
            // so its copy keeps what the new object's constructor set.
            if (type.IsValueType && !type.IsDefined(typeof(SerializableAttribute), false)) return value;
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            // Generic dictionaries are copied here; Unity's own serializer does not store them, so
            // its copy keeps whatever the new object's constructor set.
            if (value is IDictionary dict && type.IsGenericType)
            {
                var copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in dict) copy[CopyValue(e.Key, map, depth + 1)] = CopyValue(e.Value, map, depth + 1);
                return copy;
            }
            // Such an object is shared by the original and the copy; Unity does not serialize
            // classes without [Serializable] and leaves the copy's field as its constructor set
            // it.
            if (!type.IsValueType && !type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(Object).Assembly) return value;
            // References to one object stay shared in the copy; Unity, without SerializeReference,
            // gives each reference its own copy.
            if (map.TryGetValue(value, out object seen)) return seen;
            object result = New(type);
            if (!type.IsValueType) map[value] = result;
            CopyFields(value, result, map, depth + 1);
            return result;
        }
    }
}
