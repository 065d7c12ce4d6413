// Stand-in for SimpleJSON: JSON.Parse hands the parsing to System.Text.Json; a missing key or index gives an empty node.
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) => new JSONNode(JsonDocument.Parse(aJSON).RootElement);
    }

    public class JSONNode
    {
        readonly JsonElement element;

        internal JSONNode(JsonElement element) { this.element = element; }

        public JSONNode this[string aKey] =>
            new JSONNode(element.ValueKind == JsonValueKind.Object && element.TryGetProperty(aKey, out JsonElement _value) ? _value : default);

        public JSONNode this[int aIndex] =>
            new JSONNode(element.ValueKind == JsonValueKind.Array && aIndex >= 0 && aIndex < element.GetArrayLength() ? element[aIndex] : default);

        public int Count => element.ValueKind == JsonValueKind.Array ? element.GetArrayLength()
            : element.ValueKind == JsonValueKind.Object ? element.EnumerateObject().Count() : 0;

        public string Value => element.ValueKind == JsonValueKind.String ? element.GetString()
            : element.ValueKind is JsonValueKind.Number or JsonValueKind.True or JsonValueKind.False ? element.GetRawText() : string.Empty;

        public int AsInt => double.TryParse(Value, out double _number) ? (int)_number : 0;

        /// <summary>
        /// AsBool falls back to AsInt here, so text that is not a boolean is true only when it
        /// reads as a nonzero number. SimpleJSON's base AsBool returns true for any nonempty text.
        /// </summary>
        public bool AsBool => bool.TryParse(Value, out bool _flag) ? _flag : AsInt != 0;
    }
}
