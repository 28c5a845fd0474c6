// Stand-in for the game engine (UnityEngine): Instantiate. A game object is copied deeply with its
// children and components; serialized fields are copied (public or [SerializeField] ones of the
// scripts, every field of the engine's own components), and references into the copied hierarchy
// point into the copy, as the engine's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Assembly EngineAssembly = typeof(Object).Assembly;
        // a value the serializer doesn't copy: the copy keeps what its constructor gave it
        private static readonly object Skip = new object();

        internal static Object Instantiate(Object original, Transform parent)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceRoot == null)
            {
                var map0 = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                Object copy = (Object)CreateLike(original);
                CopyFields(original, copy, map0, 0);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) { Engine.RegisterScriptable(so); Engine.CallMessage(so, "Awake"); Engine.CallMessage(so, "OnEnable"); }
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(sourceRoot, map);
            CopyAll(sourceRoot, map);
            root.name = sourceRoot.name + "(Clone)";
            if (parent != null) root.transform.SetParentSilently(parent, false);
            Engine.WakeClone(root);
            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.tag = source.tag;
            copy.SetActiveSilently(source.activeSelf);
            foreach (Component c in source._components.Where(Object.IsAlive))
            {
                if (c is Transform) continue;
                var cc = (Component)CreateLike(c);
                cc.Attach(copy);
                copy._components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform._children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform._parent = copy.transform;
                copy.transform._children.Add(childCopy.transform);
            }
            return copy;
        }

        private static void CopyAll(GameObject source, Dictionary<object, object> map)
        {
            foreach (Component c in source._components.Where(Object.IsAlive)) CopyFields(c, map[c], map, 0);
            foreach (Transform child in source.transform._children) CopyAll(child.gameObject, map);
        }

        private static object CreateLike(object o)
        {
            Type t = o.GetType();
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == EngineAssembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly && !engine || f.IsLiteral) continue;
                    // UnityEvent fields are left out along with delegates, so a clone's events
                    // hold only what its constructor gave them; Unity serializes a UnityEvent and
                    // copies its persistent listeners into the clone.
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
                    if (t == typeof(Transform) && (f.Name == "_parent" || f.Name == "_children")) continue;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!engine && !Serializable(f.FieldType)) continue;
                    yield return f;
                }
            }
        }

        private static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.Assembly == EngineAssembly) return true;
            return t.IsSerializable && !t.IsAbstract && !t.IsInterface && !typeof(IDictionary).IsAssignableFrom(t);
        }

        /// <summary>Fills what the engine's serializer never leaves null in a new script: serialized
        /// strings, lists, arrays, events and [Serializable] objects.</summary>
        internal static void InitializeSerializedFields(object o, int depth = 0)
        {
            for (Type t = o.GetType(); t != null && t.Assembly != EngineAssembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null || f.GetValue(o) != null) continue;
                    Type ft = f.FieldType;
                    object value = null;
                    if (ft == typeof(string)) value = "";
                    else if (ft.IsArray && ft.GetArrayRank() == 1) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
                    else if (depth < 7 && ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && Serializable(ft) && !typeof(Delegate).IsAssignableFrom(ft)
                        && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    {
                        value = Activator.CreateInstance(ft, true);
                        InitializeSerializedFields(value, depth + 1);
                    }
                    if (value != null) f.SetValue(o, value);
                }
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                object value = CopyValue(f.GetValue(source), map, depth);
                if (value != Skip) f.SetValue(target, value);
            }
        }

        private static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            Type t = v.GetType();
            if (v is Object o)
            {
                object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType && t.Assembly == EngineAssembly) return v;
            if (depth > 10) return Skip;
            if (v is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) { object item = CopyValue(array.GetValue(i), map, depth + 1); copy.SetValue(item == Skip ? null : item, i); }
                return copy;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) { object c = CopyValue(item, map, depth + 1); copy.Add(c == Skip ? null : c); }
                return copy;
            }
            if (t.IsValueType && !t.IsSerializable) return v;
            if (!Serializable(t)) return Skip;
            object clone = CreateLike(v);
            CopyFields(v, clone, map, depth + 1);
            return clone;
        }
    }
}
