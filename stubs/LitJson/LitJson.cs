// Stand-in for LitJson (JSON reader and writer) as the project uses it, in the global namespace
// and with its own Script_SetData: only the members the game calls, on System.Text.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

/// <summary>
/// A JSON value: null, a string, a number, a boolean, an object (keys kept in the order set) or an
/// array. The string indexer makes the value an object.
/// </summary>
public class JsonData
{
    private object m_value; // string, long, double, bool, OrderedDictionary<string, JsonData>, List<JsonData> or null

    public JsonData() { }

    private JsonData(object value) { m_value = value; }

    public static implicit operator JsonData(string value) { return new JsonData(value); }
    public static implicit operator JsonData(int value) { return new JsonData((long)value); }
    public static implicit operator JsonData(long value) { return new JsonData(value); }

    /// <summary>The member of an object; null when there is none.</summary>
    public JsonData this[string key]
    {
        get
        {
            JsonData v;
            return Members.TryGetValue(key, out v) ? v : null;
        }
        set { Members[key] = value; }
    }

    /// <summary>Sets a member from a script value: a JsonData as it is, strings, numbers and
    /// booleans as JSON values, null as JSON null.</summary>
    public static void Script_SetData(JsonData data, string key, object value)
    {
        data[key] = FromObject(value);
    }

    public string ToJson()
    {
        var stream = new MemoryStream();
        using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            Write(writer, this);
        return Encoding.UTF8.GetString(stream.ToArray());
    }

    /// <summary>A string or number as its text (what callers parse); objects and arrays as JSON.</summary>
    public override string ToString()
    {
        if (m_value == null) return "";
        if (m_value is string s) return s;
        if (m_value is double d) return d.ToString("R", CultureInfo.InvariantCulture);
        if (m_value is bool b) return b ? "True" : "False";
        if (m_value is long l) return l.ToString(CultureInfo.InvariantCulture);
        return ToJson();
    }

    private OrderedDictionary<string, JsonData> Members
    {
        get
        {
            if (m_value == null) m_value = new OrderedDictionary<string, JsonData>();
            var members = m_value as OrderedDictionary<string, JsonData>;
            if (members == null) throw new InvalidOperationException("JSON value is not an object");
            return members;
        }
    }

    private static JsonData FromObject(object value)
    {
        if (value == null) return null;
        if (value is JsonData j) return j;
        if (value is string s) return s;
        if (value is bool b) return new JsonData(b);
        if (value is float || value is double || value is decimal) return new JsonData(Convert.ToDouble(value, CultureInfo.InvariantCulture));
        if (value is IConvertible) return new JsonData(Convert.ToInt64(value, CultureInfo.InvariantCulture));
        return value.ToString();
    }

    private static void Write(Utf8JsonWriter w, JsonData data)
    {
        object v = data == null ? null : data.m_value;
        if (v == null) { w.WriteNullValue(); return; }
        switch (v)
        {
            case string s: w.WriteStringValue(s); break;
            case long l: w.WriteNumberValue(l); break;
            case double d: w.WriteNumberValue(d); break;
            case bool b: w.WriteBooleanValue(b); break;
            case List<JsonData> list:
                w.WriteStartArray();
                foreach (JsonData item in list) Write(w, item);
                w.WriteEndArray();
                break;
            case OrderedDictionary<string, JsonData> members:
                w.WriteStartObject();
                foreach (KeyValuePair<string, JsonData> m in members)
                {
                    w.WritePropertyName(m.Key);
                    Write(w, m.Value);
                }
                w.WriteEndObject();
                break;
        }
    }

    internal static JsonData Read(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                var data = new JsonData();
                foreach (JsonProperty p in e.EnumerateObject()) data.Members[p.Name] = Read(p.Value);
                return data;
            case JsonValueKind.Array:
                var list = new List<JsonData>();
                foreach (JsonElement item in e.EnumerateArray()) list.Add(Read(item));
                return new JsonData(list);
            case JsonValueKind.String: return e.GetString();
            case JsonValueKind.Number:
                long l;
                return e.TryGetInt64(out l) ? new JsonData(l) : new JsonData(e.GetDouble());
            case JsonValueKind.True: return new JsonData(true);
            case JsonValueKind.False: return new JsonData(false);
            default: return null;
        }
    }
}

public static class JsonMapper
{
    /// <summary>Parses JSON text; malformed text throws (System.Text.Json.JsonException).</summary>
    public static JsonData ToObject(string json)
    {
        using (JsonDocument doc = JsonDocument.Parse(json))
            return JsonData.Read(doc.RootElement) ?? new JsonData();
    }
}
