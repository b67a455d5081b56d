// Replacement for the MinimalJson library, built on System.Text.Json: the members the game calls.
using System.Globalization;
using System.Text.Json;
using Nodes = System.Text.Json.Nodes;

namespace MinimalJson
{
    public class JsonValue
    {
        internal readonly Nodes.JsonNode _node;

        internal JsonValue(Nodes.JsonNode node)
        {
            _node = node;
        }

        internal static JsonValue Wrap(Nodes.JsonNode node)
        {
            return node is Nodes.JsonObject obj ? new JsonObject(obj) : new JsonValue(node);
        }

        public double asDouble()
        {
            return double.Parse(_node.ToJsonString(), CultureInfo.InvariantCulture);
        }

        public int asInt()
        {
            return (int)asDouble();
        }

        public string asString()
        {
            return _node == null ? null : _node.GetValue<string>();
        }

        public override string ToString()
        {
            return _node == null ? "null" : _node.ToJsonString();
        }
    }

    public class JsonObject : JsonValue
    {
        public JsonObject() : base(new Nodes.JsonObject())
        {
        }

        internal JsonObject(Nodes.JsonObject node) : base(node)
        {
        }

        Nodes.JsonObject Members
        {
            get { return (Nodes.JsonObject)_node; }
        }

        public static JsonObject readFrom(string text)
        {
            try
            {
                // Invalid text, or a value that is not an object, gives null here, whereas
                // MinimalJson throws.
                return Nodes.JsonNode.Parse(text) is Nodes.JsonObject obj ? new JsonObject(obj) : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public JsonValue get(string name)
        {
            return Members.TryGetPropertyValue(name, out Nodes.JsonNode node) ? Wrap(node) : null;
        }

        JsonObject Put(string name, Nodes.JsonNode value)
        {
            Members[name] = value;
            return this;
        }

        /// <summary>
        /// In MinimalJson, add appends a member even when the name already exists; here add
        /// replaces an existing member exactly like set.
        /// </summary>
        public JsonObject add(string name, string value) { return Put(name, value); }
        public JsonObject add(string name, int value) { return Put(name, value); }
        public JsonObject add(string name, bool value) { return Put(name, value); }
        public JsonObject add(string name, float value) { return Put(name, value); }
        public JsonObject add(string name, double value) { return Put(name, value); }
        public JsonObject set(string name, string value) { return Put(name, value); }
        public JsonObject set(string name, int value) { return Put(name, value); }
        public JsonObject set(string name, bool value) { return Put(name, value); }
        public JsonObject set(string name, float value) { return Put(name, value); }
        public JsonObject set(string name, double value) { return Put(name, value); }

        public JsonObject set(string name, JsonValue value)
        {
            return Put(name, value._node.Parent == null ? value._node : value._node.DeepClone());
        }
    }
}
