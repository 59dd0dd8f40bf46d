// Stand-in for the Unity engine: serialized fields (what an Inspector would hold), Instantiate's copy, JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Picks the fields Unity would serialize for a type, caching the list per type, and uses that
    /// same list for three jobs. It fills null fields with Inspector-like defaults, recursing into
    /// nested objects up to a fixed depth. It clones a hierarchy for Instantiate in two passes: it
    /// first builds every copied object and a map from source to copy, then copies fields so that
    /// references to objects inside the hierarchy point at their copies. It also feeds JsonUtility
    /// through a Newtonsoft contract resolver.
    /// </summary>
    internal static class SerializedFields
    {
        const int MaxDepth = 4;

        /// <summary>What an Inspector holds for a field of an abstract UI type.</summary>
        internal static Type Concrete(Type type)
        {
            if (type == typeof(TMPro.TMP_Text)) return typeof(TMPro.TextMeshProUGUI);
            if (type == typeof(UnityEngine.UI.Graphic) || type == typeof(UnityEngine.UI.MaskableGraphic)) return typeof(UnityEngine.UI.Image);
            return type;
        }
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] found;
            if (fieldCache.TryGetValue(type, out found)) return found;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!IsSerializable(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            found = list.ToArray();
            fieldCache[type] = found;
            return found;
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Unity does not serialize a jagged array or a list of lists, but here an element that
            // is itself an array or list passes this test, so such nesting is treated as
            // serializable.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t == typeof(decimal)) return false;
            return t.IsSerializable && t.Namespace != "System" && !(t.IsGenericType && t.Namespace == "System.Collections.Generic");
        }

        static bool IsPlainClass(Type t)
        {
            return t.IsClass && !t.IsArray && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        /// <summary>
        /// Gives each null serialized field what an Inspector would hold: a component type a new child
        /// carrying it, a GameObject a new child, a [Serializable] class a new instance, arrays and lists
        /// empty, strings empty. Null elements of arrays and lists the scene list sized are filled too.
        /// </summary>
        internal static void FillFields(object target, int depth)
        {
            if (depth > MaxDepth || target == null) return;
            GameObject owner = (target as Component)?.gameObject;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                object value = f.GetValue(target);
                if (value == null)
                {
                    // An Inspector cannot set a hidden field, so an object reference there stays None.
                    if (typeof(Object).IsAssignableFrom(f.FieldType) && f.IsDefined(typeof(HideInInspector))) continue;
                    value = Make(f.FieldType, f.Name, owner, depth);
                    if (value != null) f.SetValue(target, value);
                }
                else if (value is IList list && (f.FieldType.IsArray || f.FieldType.IsGenericType))
                {
                    Type element = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i] == null || (list[i] is Object o && !o)) list[i] = Make(element, f.Name + "[" + i + "]", owner, depth);
                        else if (IsPlainClass(element)) FillFields(list[i], depth + 1);
                    }
                }
                else if (IsPlainClass(f.FieldType) && !(value is Object))
                {
                    FillFields(value, depth + 1);
                }
            }
        }

        static object Make(Type type, string name, GameObject owner, int depth)
        {
            type = Concrete(type);
            if (type == typeof(string)) return string.Empty;
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            // Unity itself creates no GameObject or component for a null reference, so such a
            // field stays None until assigned; this stub builds a child carrying the type instead.
            if (type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract))
            {
                if (owner == null || depth >= MaxDepth) return null;
                var child = new GameObject(name);
                child.transform.SetParent(owner.transform, false);
                child.isPlaceholder = type == typeof(GameObject);
                if (child.isPlaceholder) return child;
                Component c = typeof(Transform).IsAssignableFrom(type) ? child.transform : child.AddComponent(type);
                foreach (Component each in child.components.ToList()) FillFields(each, depth + 1);
                return c;
            }
            if (IsPlainClass(type) && type.IsSerializable)
            {
                object instance = Activator.CreateInstance(type, true);
                FillFields(instance, depth + 1);
                return instance;
            }
            return null;
        }

        /// <summary>Instantiate: clones a hierarchy with its components' serialized fields, references inside it pointed at the clone.</summary>
        internal static GameObject CloneHierarchy(GameObject source, Transform parent, bool worldPositionStays)
        {
            var previous = EngineLoop.BeginBuild(false);
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneObject(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            }
            if (parent != null)
            {
                Vector3 world = source.transform.position;
                root.transform.parentValue = parent;
                parent.children.Add(root.transform);
                if (worldPositionStays) root.transform.position = world;
            }
            EngineLoop.EndBuild(previous, false);
            return root;
        }

        static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.activeSelfValue = source.activeSelfValue;
            go.tag = source.tag;
            go.layer = source.layer;
            go.isPlaceholder = source.isPlaceholder;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components.Skip(1))
            {
                if (c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObjectValue = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneObject(child.gameObject, map);
                childCopy.transform.parentValue = go.transform;
                go.transform.children.Add(childCopy.transform);
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, CloneValue(f.GetValue(from), map));
        }

        static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            if (value is Object o)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(CloneValue(item, map));
                return copy;
            }
            if (t.IsValueType) return value;
            // As Unity's serializer, a class without a parameterless constructor is made without running one.
            object instance = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(value, instance, map);
            return instance;
        }

        // ---------- JsonUtility's contract: Unity's rules over Newtonsoft.Json ----------

        internal sealed class UnityContract : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                // Fields holding a UnityEngine.Object are dropped from the JSON entirely, whereas
                // Unity's JsonUtility writes such a field as an object holding its instance ID.
                return Fields(objectType).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                return p;
            }
        }

        /// <summary>A value of the wrong type for its field is skipped, as Unity skips it; only bad text throws.</summary>
        internal static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContract(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            NullValueHandling = NullValueHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            Error = (sender, e) => { if (e.ErrorContext.Member != null) e.ErrorContext.Handled = true; },
        };
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return string.Empty;
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, SerializedFields.JsonSettings);
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            try
            {
                // Unity throws an ArgumentException when asked to create a MonoBehaviour or
                // ScriptableObject from JSON; this stub has no such check and tries to build the
                // instance.
                return Newtonsoft.Json.Linq.JToken.Parse(json).ToObject(type, JsonSerializer.Create(SerializedFields.JsonSettings));
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            try
            {
                JsonSerializer.Create(SerializedFields.JsonSettings).Populate(Newtonsoft.Json.Linq.JToken.Parse(json).CreateReader(), objectToOverwrite);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }
    }
}
