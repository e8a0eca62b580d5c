// Stand-in for the MiniJson plugin, written for this project from the game's calls; the JSON work is System.Text.Json's.
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Json;

/// <summary>
/// Converts between JSON text and Hashtable (objects), ArrayList (arrays), string, double
/// (numbers), bool and null.
/// </summary>
public static class MiniJson
{
	/// <summary>JSON text of value; other number types are written as numbers, anything else as its string.</summary>
	public static string Encode(object value)
	{
		using (MemoryStream stream = new MemoryStream())
		{
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
			{
				Write(writer, value);
			}
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	/// <summary>The value of json, or null if json is null, empty or not valid JSON.</summary>
	public static object Decode(string json)
	{
		if (string.IsNullOrEmpty(json))
		{
			return null;
		}
		try
		{
			using (JsonDocument document = JsonDocument.Parse(json))
			{
				return Read(document.RootElement);
			}
		}
		catch (JsonException)
		{
			return null;
		}
	}

	static void Write(Utf8JsonWriter writer, object value)
	{
		switch (value)
		{
			case null:
				writer.WriteNullValue();
				break;
			case string s:
				writer.WriteStringValue(s);
				break;
			case bool b:
				writer.WriteBooleanValue(b);
				break;
			case IDictionary dictionary:
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in dictionary)
				{
					writer.WritePropertyName(entry.Key.ToString());
					Write(writer, entry.Value);
				}
				writer.WriteEndObject();
				break;
			case IEnumerable list:
				writer.WriteStartArray();
				foreach (object item in list)
				{
					Write(writer, item);
				}
				writer.WriteEndArray();
				break;
			case sbyte or byte or short or ushort or int or uint or long or ulong or float or double or decimal:
				writer.WriteNumberValue(System.Convert.ToDouble(value));
				break;
			default:
				writer.WriteStringValue(value.ToString());
				break;
		}
	}

	static object Read(JsonElement element)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach (JsonProperty property in element.EnumerateObject())
				{
					table[property.Name] = Read(property.Value);
				}
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in element.EnumerateArray())
				{
					list.Add(Read(item));
				}
				return list;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				return element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}
}
