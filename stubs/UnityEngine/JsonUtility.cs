// Stand-in for the game engine (UnityEngine): JsonUtility with the engine's rules. Only fields
// are written, base class first: public or [SerializeField], not [NonSerialized], static,
// readonly or const, and of a type the engine serializes: numbers, bool, char, string, enums (as
// numbers), [Serializable] classes and structs, the engine's structs (Vector3, Color...), and
// one-dimensional arrays and List<T> of those. Properties, dictionaries, other collections,
// interfaces and references to engine objects are skipped. A null string is written as "", a null
// array or list as [] and a null nested object as one holding its defaults, at most 10 deep.
// OnBeforeSerialize of an ISerializationCallbackReceiver runs before the object is written,
// OnAfterDeserialize after it is read. Newtonsoft.Json reads and writes the text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public static class JsonUtility
    {
        private const int MaxDepth = 10;
        private static readonly Assembly EngineAssembly = typeof(Object).Assembly;
        private static readonly Assembly CoreAssembly = typeof(object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>"" for null and "{}" for what is not an object (a number, an array...), as in the engine.</summary>
        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            if (!(obj is Object) && !IsObjectType(obj.GetType())) return "{}";
            return WriteObject(obj, 0).ToString(Formatting.None);
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default(T);
            if (typeof(Object).IsAssignableFrom(typeof(T))) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + typeof(T).Name + ".'");
            return (T)ReadObject(Parse(json), Create(typeof(T)));
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (!string.IsNullOrEmpty(json)) ReadObject(Parse(json), objectToOverwrite);
        }

        private static JObject Parse(string json)
        {
            try { return JObject.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
        }

        // ---- which fields ----

        private static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] found;
            if (_fields.TryGetValue(type, out found)) return found;
            var chain = new List<Type>();
            for (Type t = type; t != null && t.Assembly != CoreAssembly && !(t.Assembly == EngineAssembly && typeof(Object).IsAssignableFrom(t)); t = t.BaseType)
                chain.Insert(0, t);
            found = chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && IsSerializable(f.FieldType))
                .ToArray();
            _fields[type] = found;
            return found;
        }

        private static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive && t != typeof(IntPtr) && t != typeof(UIntPtr) || t.IsEnum || t == typeof(string)) return true;
            Type element = ElementType(t);
            if (element != null) return ElementType(element) == null && !element.IsArray && IsSerializable(element);
            return !t.IsArray && IsObjectType(t);
        }

        private static bool IsObjectType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t.IsAbstract || t.IsInterface || t.IsArray || t.Assembly == CoreAssembly) return false;
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsSerializable || t.IsValueType && t.Assembly == EngineAssembly;
        }

        /// <summary>The element type of a one-dimensional array or a List&lt;T&gt;, else null.</summary>
        private static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        private static object Create(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        // ---- writing ----

        private static JObject WriteObject(object obj, int depth)
        {
            (obj as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            var json = new JObject();
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                JToken value = Write(f.GetValue(obj), f.FieldType, depth);
                if (value != null) json.Add(f.Name, value);
            }
            return json;
        }

        private static JToken Write(object value, Type type, int depth)
        {
            if (type == typeof(string)) return new JValue((string)value ?? "");
            if (type.IsEnum) return new JValue(Convert.ToInt64(value));
            if (type.IsPrimitive) return new JValue(value);
            Type element = ElementType(type);
            if (element != null)
            {
                var array = new JArray();
                if (value != null)
                    foreach (object item in (IEnumerable)value)
                    {
                        JToken written = Write(item, element, depth);
                        if (written != null) array.Add(written);
                    }
                return array;
            }
            if (depth >= MaxDepth) return null;
            return WriteObject(value ?? Create(type), depth + 1);
        }

        // ---- reading ----

        private static object ReadObject(JObject json, object target)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                JToken token;
                if (json.TryGetValue(f.Name, out token)) f.SetValue(target, Read(token, f.FieldType, f.GetValue(target)));
            }
            (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return target;
        }

        /// <summary>The value of the token as the type; what was there when the token doesn't fit.</summary>
        private static object Read(JToken token, Type type, object existing)
        {
            if (token.Type == JTokenType.Null) return existing;
            if (type == typeof(string) || type.IsPrimitive || type.IsEnum) return token.ToObject(type);
            Type element = ElementType(type);
            if (element != null)
            {
                var array = token as JArray;
                if (array == null) return existing;
                List<object> items = array.Select(item => Read(item, element, null)).ToList();
                if (type.IsArray)
                {
                    Array result = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) result.SetValue(items[i], i);
                    return result;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in items) list.Add(item);
                return list;
            }
            var obj = token as JObject;
            return obj == null ? existing : ReadObject(obj, existing ?? Create(type));
        }
    }
}
