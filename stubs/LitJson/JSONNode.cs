// Stand-in for the SimpleJSON-like LitJson.JSONNode the game keeps its purchase flags and star awards in; parsing by System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace LitJson
{
	/// <summary>An object, an array or a value. A value is kept as text and written bare when that text
	/// is itself a number, array or object ("1" gives 1, "[]" gives []), quoted otherwise; so a value
	/// "[]" added to an object reads back as an array once the object's text is parsed again.
	/// A missing key reads as an empty node whose text is "".</summary>
	public class JSONNode
	{
		Dictionary<string, JSONNode> fields;
		List<JSONNode> items;
		string value;

		/// <summary>The node the text gives, or null when it is empty or not JSON.</summary>
		public static JSONNode Parse(string text)
		{
			if (string.IsNullOrEmpty(text))
				return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(text))
					return From(doc.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static JSONNode From(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					return new JSONNode { fields = e.EnumerateObject().ToDictionary(p => p.Name, p => From(p.Value)) };
				case JsonValueKind.Array:
					return new JSONNode { items = e.EnumerateArray().Select(From).ToList() };
				case JsonValueKind.String:
					return new JSONNode { value = e.GetString() };
				default:
					return new JSONNode { value = e.GetRawText() };
			}
		}

		public JSONNode this[string key]
		{
			get
			{
				JSONNode n;
				return fields != null && fields.TryGetValue(key, out n) ? n : new JSONNode();
			}
		}

		/// <summary>Sets key to the value (an object's entry; an array appends it).</summary>
		public void Add(string key, string value)
		{
			if (fields != null)
				fields[key] = new JSONNode { value = value };
			else
				Add(value);
		}

		/// <summary>Appends the value to an array.</summary>
		public void Add(string value)
		{
			if (items != null)
				items.Add(new JSONNode { value = value });
		}

		public override string ToString()
		{
			if (fields != null)
				return "{" + string.Join(",", fields.Select(p => JsonSerializer.Serialize(p.Key) + ":" + p.Value)) + "}";
			if (items != null)
				return "[" + string.Join(",", items) + "]";
			if (value == null)
				return "";
			JSONNode bare = Parse(value);
			return bare != null && (bare.fields != null || bare.items != null || char.IsDigit(value[value.Length - 1]))
				? value : JsonSerializer.Serialize(value);
		}
	}
}
