// Stand-in for LitJson's JsonData: a parsed JSON value (object, array or primitive), read as the game reads it.
// It wraps a Newtonsoft.Json JToken; a missing key or a JSON null reads as null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LitJson
{
    public class JsonData : IDictionary
    {
        internal readonly JToken token;

        internal JsonData(JToken token) { this.token = token; }

        internal static JsonData Wrap(JToken t)
        {
            return t == null || t.Type == JTokenType.Null ? null : new JsonData(t);
        }

        public JsonData this[string key]
        {
            // A missing key, a JSON null or a value that is not an object gives null here, where
            // LitJson throws for a missing key or a non-object.
            get { return IsObject ? Wrap(((JObject)token)[key]) : null; }
        }

        public JsonData this[int index]
        {
            get { return Wrap(((JArray)token)[index]); }
        }

        public int Count
        {
            // A primitive value gives 0 here, where LitJson throws.
            get { return token is JContainer c ? c.Count : 0; }
        }

        public bool IsArray { get { return token.Type == JTokenType.Array; } }
        public bool IsObject { get { return token.Type == JTokenType.Object; } }

        public ICollection<string> Keys
        {
            get { return IsObject ? ((JObject)token).Properties().Select(p => p.Name).ToList() : new List<string>(); }
        }

        public bool Contains(string key)
        {
            return IsObject && ((JObject)token).ContainsKey(key);
        }

        // The value as a plain .NET object: int (long if too big), double, string or bool.
        public object GetNatural()
        {
            switch (token.Type)
            {
                case JTokenType.Integer:
                    long l = (long)token;
                    return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
                case JTokenType.Float: return (double)token;
                case JTokenType.String: return (string)token;
                case JTokenType.Boolean: return (bool)token;
                default: return this;
            }
        }

        public string GetString() { return (string)token; }

        public override string ToString()
        {
            // Objects and arrays give compact JSON text here, while LitJson returns fixed
            // placeholder text for them.
            return token is JValue v ? Convert.ToString(v.Value, CultureInfo.InvariantCulture) : token.ToString(Formatting.None);
        }

        public static explicit operator int(JsonData d) { return (int)d.token; }
        public static explicit operator long(JsonData d) { return (long)d.token; }
        public static explicit operator double(JsonData d) { return (double)d.token; }
        public static explicit operator bool(JsonData d) { return (bool)d.token; }
        public static explicit operator string(JsonData d) { return d == null ? null : (string)d.token; }


        // IDictionary (FacebookTool casts to it for Contains); read-only view of an object.
        bool IDictionary.Contains(object key) { return Contains((string)key); }
        /// <summary>
        /// The dictionary view is read-only here, unlike LitJson's JsonData, which can be changed
        /// through it.
        /// </summary>
        object IDictionary.this[object key] { get { return this[(string)key]; } set { throw new NotSupportedException(); } }
        ICollection IDictionary.Keys { get { return Keys.ToList(); } }
        ICollection IDictionary.Values { get { return Keys.Select(k => this[k]).ToList(); } }
        bool IDictionary.IsReadOnly { get { return true; } }
        bool IDictionary.IsFixedSize { get { return true; } }
        void IDictionary.Add(object key, object value) { throw new NotSupportedException(); }
        void IDictionary.Clear() { throw new NotSupportedException(); }
        void IDictionary.Remove(object key) { throw new NotSupportedException(); }
        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            return Keys.ToDictionary(k => k, k => this[k]).GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator() { return ((IDictionary)this).GetEnumerator(); }
        void ICollection.CopyTo(Array array, int index) { throw new NotSupportedException(); }
        object ICollection.SyncRoot { get { return this; } }
        bool ICollection.IsSynchronized { get { return false; } }
    }
}
