// Stand-in for SimpleJSON: a JSON node tree with implicit conversions, parsing and compact writing.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
	/// <summary>
	/// A JSON value. Nodes convert implicitly to and from int, float, bool and string; a string
	/// node holding a number converts to that number, and a missing key reads as a null node that
	/// converts to 0, false and "".
	/// </summary>
	public abstract class JSONNode
	{
		/// <summary>This node as an object, or null when it is not one.</summary>
		public JSONObject AsObject { get { return this as JSONObject; } }

		/// <summary>This node as an array, or null when it is not one.</summary>
		public JSONArray AsArray { get { return this as JSONArray; } }

		/// <summary>The node's value as text: a string's own text, a number in invariant culture, "" for null.</summary>
		internal virtual string Text { get { return ToString(); } }

		/// <summary>The node's value as a number (0 when it holds none).</summary>
		internal virtual double Number
		{
			get
			{
				double d;
				return double.TryParse(Text, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
			}
		}

		/// <summary>Writes the node as compact JSON.</summary>
		internal abstract void Write(StringBuilder sb);

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		public static implicit operator JSONNode(int n)
		{
			return new JSONNumber(n);
		}

		public static implicit operator JSONNode(float n)
		{
			// Through the float's shortest text, so 0.35f is kept (and written) as 0.35.
			return new JSONNumber(double.Parse(n.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
		}

		public static implicit operator JSONNode(bool b)
		{
			return new JSONBool(b);
		}

		public static implicit operator JSONNode(string s)
		{
			return s == null ? (JSONNode)JSONNull.Instance : new JSONString(s);
		}

		public static implicit operator int(JSONNode node)
		{
			return ReferenceEquals(node, null) ? 0 : (int)node.Number;
		}

		public static implicit operator float(JSONNode node)
		{
			return ReferenceEquals(node, null) ? 0f : (float)node.Number;
		}

		public static implicit operator bool(JSONNode node)
		{
			if (ReferenceEquals(node, null))
			{
				return false;
			}
			bool b;
			if (bool.TryParse(node.Text, out b))
			{
				return b;
			}
			return node.Number != 0;
		}

		public static implicit operator string(JSONNode node)
		{
			return ReferenceEquals(node, null) ? null : node.Text;
		}

		/// <summary>
		/// Compares the node's value as an int with a number (a missing key reads as 0).
		/// </summary>
		public static bool operator ==(JSONNode a, int b)
		{
			return (int)a == b;
		}

		public static bool operator !=(JSONNode a, int b)
		{
			return !(a == b);
		}

		/// <summary>Nodes themselves are equal only to themselves.</summary>
		public override bool Equals(object obj)
		{
			return ReferenceEquals(this, obj);
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		/// <summary>Writes s as a JSON string literal.</summary>
		internal static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ')
						{
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						}
						else
						{
							sb.Append(c);
						}
						break;
				}
			}
			sb.Append('"');
		}
	}

	/// <summary>
	/// A JSON object; keys keep the order they were first set in.
	/// </summary>
	public class JSONObject : JSONNode
	{
		private readonly List<string> keys = new List<string>();
		private readonly Dictionary<string, JSONNode> values = new Dictionary<string, JSONNode>();

		/// <summary>
		/// The value under key; a missing key reads as a null node. Setting null stores a JSON null.
		/// </summary>
		public JSONNode this[string key]
		{
			get
			{
				JSONNode node;
				return values.TryGetValue(key, out node) ? node : JSONNull.Instance;
			}
			set
			{
				if (!values.ContainsKey(key))
				{
					keys.Add(key);
				}
				values[key] = ReferenceEquals(value, null) ? JSONNull.Instance : value;
			}
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < keys.Count; i++)
			{
				if (i > 0)
				{
					sb.Append(',');
				}
				WriteString(sb, keys[i]);
				sb.Append(':');
				values[keys[i]].Write(sb);
			}
			sb.Append('}');
		}
	}

	/// <summary>
	/// A JSON array.
	/// </summary>
	public class JSONArray : JSONNode
	{
		private readonly List<JSONNode> items = new List<JSONNode>();

		public int Count { get { return items.Count; } }

		public JSONNode this[int index]
		{
			get { return items[index]; }
		}

		public void Add(JSONNode item)
		{
			items.Add(ReferenceEquals(item, null) ? JSONNull.Instance : item);
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < items.Count; i++)
			{
				if (i > 0)
				{
					sb.Append(',');
				}
				items[i].Write(sb);
			}
			sb.Append(']');
		}
	}

	/// <summary>A JSON string.</summary>
	internal sealed class JSONString : JSONNode
	{
		private readonly string value;

		public JSONString(string value)
		{
			this.value = value;
		}

		internal override string Text { get { return value; } }

		internal override void Write(StringBuilder sb)
		{
			WriteString(sb, value);
		}
	}

	/// <summary>A JSON number, written in invariant culture.</summary>
	internal sealed class JSONNumber : JSONNode
	{
		private readonly double value;

		public JSONNumber(double value)
		{
			this.value = value;
		}

		internal override double Number { get { return value; } }

		internal override string Text { get { return value.ToString("R", CultureInfo.InvariantCulture); } }

		internal override void Write(StringBuilder sb)
		{
			sb.Append(Text);
		}
	}

	/// <summary>A JSON true or false.</summary>
	internal sealed class JSONBool : JSONNode
	{
		private readonly bool value;

		public JSONBool(bool value)
		{
			this.value = value;
		}

		internal override double Number { get { return value ? 1 : 0; } }

		internal override string Text { get { return value ? "true" : "false"; } }

		internal override void Write(StringBuilder sb)
		{
			sb.Append(Text);
		}
	}

	/// <summary>A JSON null, also what a missing key reads as.</summary>
	internal sealed class JSONNull : JSONNode
	{
		public static readonly JSONNull Instance = new JSONNull();

		internal override string Text { get { return ""; } }

		internal override double Number { get { return 0; } }

		internal override void Write(StringBuilder sb)
		{
			sb.Append("null");
		}
	}

	/// <summary>
	/// Reads JSON text into a node tree.
	/// </summary>
	public static class JSON
	{
		/// <summary>
		/// Parses text into nodes; malformed text throws a JsonException.
		/// </summary>
		public static JSONNode Parse(string text)
		{
			using (JsonDocument doc = JsonDocument.Parse(text))
			{
				return Build(doc.RootElement);
			}
		}

		private static JSONNode Build(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					JSONObject obj = new JSONObject();
					foreach (JsonProperty p in e.EnumerateObject())
					{
						obj[p.Name] = Build(p.Value);
					}
					return obj;
				case JsonValueKind.Array:
					JSONArray arr = new JSONArray();
					foreach (JsonElement item in e.EnumerateArray())
					{
						arr.Add(Build(item));
					}
					return arr;
				case JsonValueKind.String:
					return new JSONString(e.GetString());
				case JsonValueKind.Number:
					return new JSONNumber(e.GetDouble());
				case JsonValueKind.True:
					return new JSONBool(true);
				case JsonValueKind.False:
					return new JSONBool(false);
				default:
					return JSONNull.Instance;
			}
		}
	}
}
