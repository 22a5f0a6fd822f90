// Stand-in for LitJson's JsonMapper, JsonWriter and [JsonIgnore]: maps JSON to and from the public fields of the
// game's classes (nested classes, arrays, List<T>, Dictionary<string,T>, enums as ints), with the importers and
// exporters the game registers. Parsing and writing are done by Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LitJson
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonIgnoreAttribute : Attribute { }

    public delegate TValue ImporterFunc<TJson, TValue>(TJson input);
    public delegate void ExporterFunc<T>(T obj, JsonWriter writer);

    // What an exporter writes to (the game's float exporter writes a double).
    public class JsonWriter
    {
        internal readonly Newtonsoft.Json.JsonWriter w;
        internal JsonWriter(Newtonsoft.Json.JsonWriter w) { this.w = w; }

        public void Write(double value) { w.WriteValue(value); }
    }

    public static class JsonMapper
    {
        static readonly Dictionary<(Type, Type), Func<object, object>> importers = new Dictionary<(Type, Type), Func<object, object>>();
        static readonly Dictionary<Type, Action<object, JsonWriter>> exporters = new Dictionary<Type, Action<object, JsonWriter>>();

        public static void RegisterImporter<TJson, TValue>(ImporterFunc<TJson, TValue> importer)
        {
            importers[(typeof(TJson), typeof(TValue))] = input => importer((TJson)input);
        }

        public static void RegisterExporter<T>(ExporterFunc<T> exporter)
        {
            exporters[typeof(T)] = (obj, writer) => exporter((T)obj, writer);
        }

        public static JsonData ToObject(string json)
        {
            return JsonData.Wrap(Parse(json));
        }

        public static T ToObject<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default(T);
            object value = Read(Parse(json), typeof(T));
            return value == null ? default(T) : (T)value;
        }

        public static string ToJson(object obj)
        {
            StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
            using (JsonTextWriter w = new JsonTextWriter(sw))
            {
                Write(obj, new JsonWriter(w));
            }
            return sw.ToString();
        }

        static JToken Parse(string json)
        {
            // Strings stay strings (no date guessing), as LitJson leaves them.
            JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
            return JToken.ReadFrom(reader);
        }

        static object Read(JToken t, Type type)
        {
            if (t == null || t.Type == JTokenType.Null) return null;

            Func<object, object> importer = FindImporter(t, type, out object input);
            if (importer != null) return importer(input);

            if (type == typeof(JsonData)) return new JsonData(t);
            if (type.IsEnum) return Enum.ToObject(type, (long)t);
            // Any value that Convert.ChangeType can turn into the target type is accepted here,
            // such as a numeric string into an int. LitJson throws unless a registered or built-in
            // importer matches.
            if (t is JValue v) return Convert.ChangeType(v.Value, type, CultureInfo.InvariantCulture);

            if (type.IsArray)
            {
                JArray ja = (JArray)t;
                Array array = Array.CreateInstance(type.GetElementType(), ja.Count);
                for (int i = 0; i < ja.Count; i++) array.SetValue(Read(ja[i], type.GetElementType()), i);
                return array;
            }

            object obj = Activator.CreateInstance(type);
            if (obj is IList list)
            {
                Type itemType = type.GetGenericArguments()[0];
                foreach (JToken item in (JArray)t) list.Add(Read(item, itemType));
            }
            else if (obj is IDictionary dict)
            {
                Type valueType = type.GetGenericArguments()[1];
                foreach (JProperty p in ((JObject)t).Properties()) dict[p.Name] = Read(p.Value, valueType);
            }
            else
            {
                foreach (JProperty p in ((JObject)t).Properties())
                {
                    // Only public fields are filled here, while LitJson also sets writable public
                    // properties.
                    FieldInfo f = type.GetField(p.Name, BindingFlags.Public | BindingFlags.Instance);
                    if (f == null || f.IsDefined(typeof(JsonIgnoreAttribute))) continue;
                    object value = Read(p.Value, f.FieldType);
                    if (value != null || !f.FieldType.IsValueType) f.SetValue(obj, value);
                }
            }
            return obj;
        }

        // An importer registered for the target type and the token's own kind (int, long, double, string, bool),
        // else one registered for JsonData.
        static Func<object, object> FindImporter(JToken t, Type type, out object input)
        {
            Func<object, object> f;
            if (t is JValue v)
            {
                object natural = new JsonData(t).GetNatural();
                // An integer token also finds an importer registered for long or double here.
                // LitJson looks only under the token's own type: int, or long when the value does
                // not fit in an int.
                Type[] kinds = t.Type == JTokenType.Integer ? new[] { natural.GetType(), typeof(long), typeof(double) } : new[] { natural.GetType() };
                foreach (Type kind in kinds)
                {
                    if (importers.TryGetValue((kind, type), out f))
                    {
                        input = Convert.ChangeType(natural, kind, CultureInfo.InvariantCulture);
                        return f;
                    }
                }
            }
            input = new JsonData(t);
            // Objects and arrays can reach a JsonData importer here, while LitJson applies
            // importers only to primitive values.
            return importers.TryGetValue((typeof(JsonData), type), out f) ? f : null;
        }

        static void Write(object obj, JsonWriter writer)
        {
            Newtonsoft.Json.JsonWriter w = writer.w;
            if (obj == null) { w.WriteNull(); return; }

            Type type = obj.GetType();
            if (exporters.TryGetValue(type, out Action<object, JsonWriter> exporter)) { exporter(obj, writer); return; }

            if (obj is JsonData d) d.token.WriteTo(w);
            else if (obj is Enum) w.WriteValue(Convert.ToInt64(obj));
            else if (obj is string || type.IsPrimitive) w.WriteValue(obj);
            else if (obj is IDictionary dict)
            {
                w.WriteStartObject();
                foreach (DictionaryEntry e in dict)
                {
                    w.WritePropertyName(Convert.ToString(e.Key, CultureInfo.InvariantCulture));
                    Write(e.Value, writer);
                }
                w.WriteEndObject();
            }
            else if (obj is IEnumerable items)
            {
                w.WriteStartArray();
                foreach (object item in items) Write(item, writer);
                w.WriteEndArray();
            }
            else
            {
                w.WriteStartObject();
                // Only public fields are written here, while LitJson also writes readable public
                // properties.
                foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (f.IsDefined(typeof(JsonIgnoreAttribute))) continue;
                    w.WritePropertyName(f.Name);
                    Write(f.GetValue(obj), writer);
                }
                w.WriteEndObject();
            }
        }
    }
}
