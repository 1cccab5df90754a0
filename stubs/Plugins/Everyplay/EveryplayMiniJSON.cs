// Stand-in for the Everyplay SDK's EveryplayMiniJSON.Json: parses JSON (via System.Text.Json) into dictionaries and lists.
using System.Collections.Generic;
using System.Text.Json;

namespace EveryplayMiniJSON
{
    public static class Json
    {
        /// <summary>
        /// Dictionary&lt;string, object&gt; for objects, List&lt;object&gt; for arrays, string, long or double, bool,
        /// null; null for text that is not JSON.
        /// </summary>
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    return Convert(doc.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        dict[p.Name] = Convert(p.Value);
                    }
                    return dict;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        list.Add(Convert(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    // Whole numbers that fit a long come back as long, others as double: 1e2 gives
                    // 100.0 here, whereas MiniJSON, which picks long only when there is no dot,
                    // gives 0.
                    if (e.TryGetInt64(out l))
                    {
                        return l;
                    }
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
