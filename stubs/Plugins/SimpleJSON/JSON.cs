// Stand-in for SimpleJSON's JSON.Parse: hands the parsing to System.Text.Json and builds SimpleJSON nodes.
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>
        /// The tree of the JSON text; null for null, empty or blank text; throws on text that is not JSON.
        /// Numbers, booleans and null become value nodes holding their text ("12", "true", "null"), as callers
        /// read them through Value, AsInt, AsBool or ToString.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON))
            {
                return null;
            }
            var options = new JsonDocumentOptions
            {
                AllowTrailingCommas = true,
                CommentHandling = JsonCommentHandling.Skip
            };
            using (JsonDocument doc = JsonDocument.Parse(aJSON, options))
            {
                return Convert(doc.RootElement);
            }
        }

        private static JSONNode Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JSONClass();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        obj[p.Name] = Convert(p.Value);
                    }
                    return obj;
                case JsonValueKind.Array:
                    var array = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        array.Add(Convert(item));
                    }
                    return array;
                case JsonValueKind.String:
                    return new JSONData(e.GetString());
                default:
                    // Number, true, false, null: their text.
                    return new JSONData(e.GetRawText());
            }
        }
    }
}
