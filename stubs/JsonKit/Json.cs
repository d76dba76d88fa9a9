// Stand-in for Topten.JsonKit: Json.Format / Json.Parse handing on to System.Text.Json. Not the real thing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Topten.JsonKit
{
    public static class Json
    {
        static readonly JsonSerializerOptions options = new() { IncludeFields = true, WriteIndented = true };

        public static string Format(object o) => JsonSerializer.Serialize(o, o?.GetType() ?? typeof(object), options);

        /// <summary>object, Dictionary&lt;string, object&gt; and List&lt;object&gt; come back as plain .NET values
        /// (string, long or double, bool, null, nested dictionaries and lists); other types via System.Text.Json.
        /// Bad input throws.</summary>
        public static T Parse<T>(string data)
        {
            if (typeof(T) == typeof(object) || typeof(T) == typeof(Dictionary<string, object>) || typeof(T) == typeof(List<object>))
            {
                using var doc = JsonDocument.Parse(data);
                return (T)Plain(doc.RootElement);
            }
            return JsonSerializer.Deserialize<T>(data, options);
        }

        static object Plain(JsonElement e) => e.ValueKind switch
        {
            JsonValueKind.Object => e.EnumerateObject().ToDictionary(p => p.Name, p => Plain(p.Value)),
            JsonValueKind.Array => e.EnumerateArray().Select(Plain).ToList(),
            JsonValueKind.String => e.GetString(),
            JsonValueKind.Number => e.TryGetInt64(out var l) ? (object)l : e.GetDouble(),
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            _ => null,
        };
    }
}
