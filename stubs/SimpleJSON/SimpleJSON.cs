// Stand-in for the SimpleJSON library (JSONNode/JSONClass/JSONArray/JSONData), plain code written for this project; Newtonsoft.Json parses and writes.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    // A plain JSONNode is the empty value that a missing key or index reads as: "" / 0 / false.
    public class JSONNode
    {
        public virtual JSONNode this[string key] { get { return new JSONNode(); } }
        public virtual string Value { get { return ""; } }

        // A missing value reads as an empty array; a present value that is no array reads as null.
        public virtual JSONArray AsArray { get { return new JSONArray(); } }
        public int AsInt { get { return (int)Number; } }
        public float AsFloat { get { return (float)Number; } }
        public bool AsBool { get { bool b; return bool.TryParse(Value, out b) ? b : Number != 0; } }

        double Number { get { double d; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0; } }

        public static implicit operator string(JSONNode node) { return node == null ? null : node.Value; }

        /// <summary>Null when the text is not JSON.</summary>
        public static JSONNode Parse(string text)
        {
            try
            {
                var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None };
                var token = JToken.ReadFrom(reader);
                return reader.Read() ? null : From(token);
            }
            catch (JsonException) { return null; }
        }

        static JSONNode From(JToken token)
        {
            if (token is JObject obj)
            {
                var result = new JSONClass();
                foreach (var property in obj.Properties()) { result.Add(property.Name, From(property.Value)); }
                return result;
            }
            if (token is JArray array)
            {
                var result = new JSONArray();
                foreach (var item in array) { result.Add(From(item)); }
                return result;
            }
            var value = ((JValue)token).Value;
            return value == null ? new JSONNode() : new JSONData(value);
        }

        internal virtual void Write(JsonWriter writer) { writer.WriteNull(); }

        public override string ToString()
        {
            var text = new StringWriter(CultureInfo.InvariantCulture);
            var writer = new JsonTextWriter(text);
            Write(writer);
            writer.Flush();
            return text.ToString();
        }
    }

    public class JSONData : JSONNode
    {
        readonly object m_Data;

        public JSONData(string value) { m_Data = value; }
        public JSONData(int value) { m_Data = value; }
        public JSONData(float value) { m_Data = value; }
        public JSONData(bool value) { m_Data = value; }
        internal JSONData(object value) { m_Data = value; }

        public override string Value
        {
            get { return m_Data is bool b ? (b ? "true" : "false") : System.Convert.ToString(m_Data, CultureInfo.InvariantCulture); }
        }
        public override JSONArray AsArray { get { return null; } }
        /// <summary>
        /// Ints, floats and bools are written as JSON numbers and true/false. SimpleJSON's own
        /// JSONData keeps its value as a string and writes it quoted.
        /// </summary>
        internal override void Write(JsonWriter writer) { writer.WriteValue(m_Data); }
    }

    public class JSONClass : JSONNode
    {
        readonly OrderedDictionary<string, JSONNode> m_Items = new OrderedDictionary<string, JSONNode>();

        public override JSONNode this[string key] { get { JSONNode node; return m_Items.TryGetValue(key, out node) ? node : new JSONNode(); } }
        public override JSONArray AsArray { get { return null; } }

        /// <summary>Adds the key, or replaces its value when it is already there.</summary>
        public void Add(string key, JSONNode item) { m_Items[key] = item; }

        internal override void Write(JsonWriter writer)
        {
            writer.WriteStartObject();
            foreach (var pair in m_Items) { writer.WritePropertyName(pair.Key); pair.Value.Write(writer); }
            writer.WriteEndObject();
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> m_Items = new List<JSONNode>();

        public JSONNode this[int index] { get { return index >= 0 && index < m_Items.Count ? m_Items[index] : new JSONNode(); } }
        public int Count { get { return m_Items.Count; } }
        public override JSONArray AsArray { get { return this; } }

        public void Add(JSONNode item) { m_Items.Add(item); }

        internal override void Write(JsonWriter writer)
        {
            writer.WriteStartArray();
            foreach (var item in m_Items) { item.Write(writer); }
            writer.WriteEndArray();
        }
    }
}
