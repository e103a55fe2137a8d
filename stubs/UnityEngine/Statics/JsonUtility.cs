// Stand-in for the Unity engine: JsonUtility, following the engine serializer's rules: public fields and
// [SerializeField] private ones (not static, const, readonly or [NonSerialized]); nested classes only when
// [Serializable] (a null one is written as an empty instance); arrays and List<T> of those; enums as numbers;
// no properties, dictionaries or nested collections. FromJson builds with the default constructor and keeps
// the values of fields that the text does not name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            Type t = obj.GetType();
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum) throw new ArgumentException("JsonUtility.ToJson does not support engine types.");
            using (var ms = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                    WriteObject(w, obj, 0);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type.IsPrimitive || type == typeof(string) || type.IsEnum || type.IsAbstract) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object obj = New(type);
            using (var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }))
                obj = ReadInto(obj, doc.RootElement, 0);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            using (var doc = JsonDocument.Parse(json))
                ReadInto(objectToOverwrite, doc.RootElement, 0);
        }

        // ---- which fields ----

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            var chain = new List<Type>();
            for (Type b = t; b != null && b != typeof(object) && b != typeof(ValueType); b = b.BaseType) chain.Insert(0, b);
            foreach (Type b in chain)
                foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute))) continue;
                    if (!f.IsPublic && !HasAttr(f, "SerializeField")) continue;
                    if (!Supported(f.FieldType, true)) continue;
                    yield return f;
                }
        }

        static bool HasAttr(MemberInfo m, string name)
        {
            foreach (object a in m.GetCustomAttributes(true))
            {
                string n = a.GetType().Name;
                if (n == name || n == name + "Attribute") return true;
            }
            return false;
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static Type ElementOf(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        static bool Supported(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || t == typeof(decimal)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if ((t.IsArray && t.GetArrayRank() == 1) || IsList(t)) return allowCollection && Supported(ElementOf(t), false);
            // Unity also serializes fields whose type is a [Serializable] generic class. Here
            // every generic type other than List<T> is refused, so such fields are skipped when
            // reading and writing.
            if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericType) return false;
            if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object New(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        // ---- writing ----

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            if (obj is Rect r)
            {
                w.WriteNumber("x", r.x); w.WriteNumber("y", r.y); w.WriteNumber("width", r.width); w.WriteNumber("height", r.height);
            }
            else if (depth <= MaxDepth)
            {
                foreach (FieldInfo f in Fields(obj.GetType()))
                {
                    object v = f.GetValue(obj);
                    if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum && f.FieldType != typeof(string) && depth + 1 > MaxDepth && !f.FieldType.IsValueType) continue;
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.FieldType, v, depth + 1);
                }
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, Type t, object v, int depth)
        {
            if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
            if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
            if (t == typeof(float)) { w.WriteNumberValue((float)v); return; }
            if (t == typeof(double)) { w.WriteNumberValue((double)v); return; }
            if (t == typeof(decimal)) { w.WriteNumberValue((decimal)v); return; }
            if (t == typeof(ulong)) { w.WriteNumberValue((ulong)v); return; }
            if (t == typeof(char)) { w.WriteNumberValue((int)(char)v); return; }
            if (t.IsPrimitive) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            if (t.IsArray || IsList(t))
            {
                Type et = ElementOf(t);
                w.WriteStartArray();
                if (v != null)
                    foreach (object e in (IEnumerable)v) WriteValue(w, et, e ?? New(et), depth);
                w.WriteEndArray();
                return;
            }
            WriteObject(w, v ?? New(t), depth);
        }

        // ---- reading ----

        static object ReadInto(object obj, JsonElement e, int depth)
        {
            if (e.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON parse error: the root must be an object.");
            if (obj is Rect r)
            {
                foreach (var p in e.EnumerateObject())
                    switch (p.Name)
                    {
                        case "x": r.x = p.Value.GetSingle(); break;
                        case "y": r.y = p.Value.GetSingle(); break;
                        case "width": r.width = p.Value.GetSingle(); break;
                        case "height": r.height = p.Value.GetSingle(); break;
                    }
                return r;
            }
            var byName = new Dictionary<string, FieldInfo>();
            foreach (FieldInfo f in Fields(obj.GetType())) byName[f.Name] = f;
            foreach (var p in e.EnumerateObject())
            {
                if (!byName.TryGetValue(p.Name, out FieldInfo f)) continue;
                f.SetValue(obj, ReadValue(f.FieldType, p.Value, f.GetValue(obj), depth + 1));
            }
            return obj;
        }

        static object ReadValue(Type t, JsonElement e, object current, int depth)
        {
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? null : e.GetRawText();
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
            if (t.IsEnum) return Enum.ToObject(t, Number(e));
            if (t == typeof(char)) return (char)(long)Number(e);
            if (t.IsPrimitive || t == typeof(decimal))
            {
                double d = Number(e);
                if (t == typeof(float) || t == typeof(double) || t == typeof(decimal)) return Convert.ChangeType(d, t);
                return Convert.ChangeType(Math.Truncate(d), t);
            }
            if (t.IsArray || IsList(t))
            {
                Type et = ElementOf(t);
                var items = new List<object>();
                if (e.ValueKind == JsonValueKind.Array)
                    foreach (var x in e.EnumerateArray()) items.Add(ReadValue(et, x, null, depth));
                if (t.IsArray)
                {
                    Array a = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (object x in items) list.Add(x);
                return list;
            }
            if (e.ValueKind != JsonValueKind.Object) return current ?? New(t);
            return ReadInto(current ?? New(t), e, depth);
        }

        static double Number(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Number: return e.GetDouble();
                case JsonValueKind.True: return 1;
                case JsonValueKind.String: return double.TryParse(e.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d) ? d : 0;
                default: return 0;
            }
        }
    }
}
