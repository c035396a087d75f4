// Stands in for SimpleJSON (JSON parser): nodes over System.Text.Json.Nodes, written back compact with only
// quotes, backslashes and control characters escaped.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public class JSONNode
    {
        private static readonly JsonSerializerOptions _options =
            new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private readonly JsonNode _node;

        internal JSONNode(JsonNode node)
        {
            _node = node;
        }

        public override string ToString()
        {
            return _node == null ? "null" : _node.ToJsonString(_options);
        }
    }

    public class JSONObject : JSONNode
    {
        internal JSONObject(JsonObject node) : base(node)
        {
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            JsonNode node = JsonNode.Parse(aJSON);
            return node is JsonObject obj ? new JSONObject(obj) : new JSONNode(node);
        }
    }
}
