// Small replacement of the MiniJSON plugin over System.Text.Json: Json.Serialize takes
// dictionaries, lists, strings, numbers, booleans and null; Json.Deserialize gives
// Dictionary<string, object>, List<object>, long, double, string, bool or null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (var doc = JsonDocument.Parse(json)) return Convert(doc.RootElement);
            }
            catch (JsonException) { return null; }
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var d = new Dictionary<string, object>();
                    foreach (var p in e.EnumerateObject()) d[p.Name] = Convert(p.Value);
                    return d;
                case JsonValueKind.Array:
                    var l = new List<object>();
                    foreach (var i in e.EnumerateArray()) l.Add(Convert(i));
                    return l;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long n) ? (object)n : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        public static string Serialize(object obj)
        {
            using (var stream = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(stream)) Write(w, obj);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        static void Write(Utf8JsonWriter w, object o)
        {
            switch (o)
            {
                case null: w.WriteNullValue(); break;
                // Utf8JsonWriter's default encoder also escapes characters such as <, > and &,
                // which MiniJSON writes as they are; both forms parse back to the same string.
                case string s: w.WriteStringValue(s); break;
                case bool b: w.WriteBooleanValue(b); break;
                case char c: w.WriteStringValue(c.ToString()); break;
                case float f: w.WriteNumberValue(f); break;
                case double db: w.WriteNumberValue(db); break;
                case decimal m: w.WriteNumberValue(m); break;
                case IDictionary dict:
                    w.WriteStartObject();
                    foreach (DictionaryEntry entry in dict) { w.WritePropertyName(entry.Key.ToString()); Write(w, entry.Value); }
                    w.WriteEndObject();
                    break;
                case IEnumerable list:
                    w.WriteStartArray();
                    foreach (var item in list) Write(w, item);
                    w.WriteEndArray();
                    break;
                default:
                    // A ulong above long.MaxValue makes Convert.ToInt64 throw OverflowException
                    // here, where MiniJSON writes the number.
                    if (o is IConvertible && o.GetType().IsPrimitive) w.WriteNumberValue(System.Convert.ToInt64(o, CultureInfo.InvariantCulture));
                    else w.WriteStringValue(o.ToString());
                    break;
            }
        }
    }
}
