// Stand-in for the SimpleJSON library (hands on to System.Text.Json): read-only JSON nodes.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    /// <summary>A node, or a missing one: a missing key (or JSON null) compares equal to null,
    /// reads as "" / 0 / false and has no children.</summary>
    public class JSONNode
    {
        internal readonly JsonNode n;
        internal JSONNode(JsonNode node) { n = node; }

        public static JSONNode Parse(string json) { return Wrap(JsonNode.Parse(json)); }

        internal static JSONNode Wrap(JsonNode node) { return node is JsonArray ? new JSONArray(node) : new JSONNode(node); }

        /// <summary>
        /// Only a getter here: SimpleJSON's own indexer also has a setter that adds or replaces a
        /// member, so with this stub no node can be built or changed.
        /// </summary>
        public JSONNode this[string key]
        {
            get { JsonObject o = n as JsonObject; return Wrap(o != null && o.TryGetPropertyValue(key, out JsonNode v) ? v : null); }
        }

        public JSONNode this[int index]
        {
            get { JsonArray a = n as JsonArray; return Wrap(a != null && index >= 0 && index < a.Count ? a[index] : null); }
        }

        public int Count
        {
            get { return n is JsonArray a ? a.Count : n is JsonObject o ? o.Count : 0; }
        }

        /// <summary>A string's text, a number's or boolean's JSON text, "" when missing.</summary>
        public string Value
        {
            get
            {
                if (!(n is JsonValue v)) return n == null ? "" : n.ToJsonString();
                return v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : v.ToJsonString();
            }
        }

        public double AsDouble
        {
            get { double d; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0; }
        }

        public int AsInt { get { return (int)AsDouble; } }
        public float AsFloat { get { return (float)AsDouble; } }

        public bool AsBool
        {
            get { bool b; return bool.TryParse(Value, out b) ? b : AsDouble != 0; }
        }

        /// <summary>The array, or an empty one when this is not an array.</summary>
        public JSONArray AsArray { get { return this as JSONArray ?? new JSONArray(new JsonArray()); } }

        /// <summary>An array's elements or an object's member values.</summary>
        public IEnumerable<JSONNode> Childs
        {
            get
            {
                if (n is JsonArray a) foreach (JsonNode c in a) yield return Wrap(c);
                else if (n is JsonObject o) foreach (KeyValuePair<string, JsonNode> kv in o) yield return Wrap(kv.Value);
            }
        }

        /// <summary>An object's members by key.</summary>
        public IEnumerable<KeyValuePair<string, JSONNode>> AllChilds
        {
            get
            {
                if (n is JsonObject o)
                    foreach (KeyValuePair<string, JsonNode> kv in o) yield return new KeyValuePair<string, JSONNode>(kv.Key, Wrap(kv.Value));
            }
        }

        public static implicit operator string(JSONNode d) { return ReferenceEquals(d, null) ? null : d.Value; }

        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.n == null;
            JSONNode bn = b as JSONNode;
            if (b == null || (bn != null && bn.n == null)) return aNull;
            if (aNull) return false;
            return bn != null && JsonNode.DeepEquals(a.n, bn.n);
        }

        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return ReferenceEquals(this, obj); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return n == null ? "null" : n.ToJsonString(); }
    }

    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        internal JSONArray(JsonNode node) : base(node) { }
        public IEnumerator<JSONNode> GetEnumerator() { return Childs.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
