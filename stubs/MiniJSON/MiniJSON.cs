// Replacement for the MiniJSON helper script (JSON <-> Hashtable / ArrayList / string / double / bool / null), built on System.Text.Json.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

public static class MiniJSON
{
	// Objects -> Hashtable, arrays -> ArrayList, numbers -> double; text that is not JSON gives null.
	public static object JsonDecode(string json)
	{
		if (json == null) return null;
		try
		{
			using (var doc = JsonDocument.Parse(json))
				return ToObject(doc.RootElement);
		}
		catch (JsonException) { return null; }
	}

	public static string JsonEncode(object json)
	{
		using (var ms = new MemoryStream())
		{
			using (var w = new Utf8JsonWriter(ms))
				Write(w, json);
			return Encoding.UTF8.GetString(ms.ToArray());
		}
	}

	static object ToObject(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				var table = new Hashtable();
				foreach (var p in e.EnumerateObject()) table[p.Name] = ToObject(p.Value);
				return table;
			case JsonValueKind.Array:
				var list = new ArrayList();
				foreach (var v in e.EnumerateArray()) list.Add(ToObject(v));
				return list;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}

	static void Write(Utf8JsonWriter w, object o)
	{
		switch (o)
		{
			case null: w.WriteNullValue(); break;
			case string s: w.WriteStringValue(s); break;
			case bool b: w.WriteBooleanValue(b); break;
			case char c: w.WriteStringValue(c.ToString()); break;
			case IDictionary d:
				w.WriteStartObject();
				foreach (DictionaryEntry en in d)
				{
					w.WritePropertyName(Convert.ToString(en.Key, CultureInfo.InvariantCulture));
					Write(w, en.Value);
				}
				w.WriteEndObject();
				break;
			case IEnumerable l:
				w.WriteStartArray();
				foreach (var v in l) Write(w, v);
				w.WriteEndArray();
				break;
			case ulong u: w.WriteNumberValue(u); break;
			case float f: w.WriteNumberValue(f); break;
			case double f: w.WriteNumberValue(f); break;
			case decimal m: w.WriteNumberValue(m); break;
			case int or uint or long or short or ushort or byte or sbyte: w.WriteNumberValue(Convert.ToInt64(o)); break;
			default: w.WriteStringValue(Convert.ToString(o, CultureInfo.InvariantCulture)); break;
		}
	}
}
