// Stand-in for SimpleJSON's SimpleJSON.JSON/JSONNode: parsing handed on to Newtonsoft.Json's JToken; missing keys/indexes give a lazy node that creates itself on assignment.
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			try
			{
				JsonTextReader reader = new JsonTextReader(new StringReader(aJSON));
				reader.DateParseHandling = DateParseHandling.None;
				reader.FloatParseHandling = FloatParseHandling.Double;
				return From(JToken.ReadFrom(reader));
			}
			catch (JsonException)
			{
				// Text that Newtonsoft.Json rejects, such as an unclosed quote, comes back as one
				// JSONString of the trimmed input. SimpleJSON's own parser throws an exception for
				// an unclosed quote.
				return new JSONString(aJSON.Trim());
			}
		}

		private static JSONNode From(JToken t)
		{
			switch (t.Type)
			{
				case JTokenType.Object:
					JSONObject o = new JSONObject();
					foreach (JProperty p in ((JObject)t).Properties())
					{
						o.Add(p.Name, From(p.Value));
					}
					return o;
				case JTokenType.Array:
					JSONArray a = new JSONArray();
					foreach (JToken c in (JArray)t)
					{
						a.Add(From(c));
					}
					return a;
				case JTokenType.Integer:
				case JTokenType.Float:
					return new JSONNumber(t.Value<double>());
				case JTokenType.Boolean:
					return new JSONBool(t.Value<bool>());
				case JTokenType.Null:
				case JTokenType.Undefined:
					return new JSONNull();
				default:
					return new JSONString(t.ToString());
			}
		}
	}

	public abstract class JSONNode
	{
		public virtual JSONNode this[int aIndex] { get { return null; } set { } }
		public virtual JSONNode this[string aKey] { get { return null; } set { } }
		public virtual string Value { get { return ""; } set { } }
		public virtual int Count { get { return 0; } }
		public virtual bool IsNumber { get { return false; } }
		public virtual bool IsBoolean { get { return false; } }
		public virtual bool IsNull { get { return false; } }
		public virtual bool IsArray { get { return false; } }

		public virtual void Add(string aKey, JSONNode aItem)
		{
		}

		public virtual void Add(JSONNode aItem)
		{
			Add("", aItem);
		}

		public virtual double AsDouble
		{
			get
			{
				double v;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0;
			}
			set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
		}

		public int AsInt { get { return (int)AsDouble; } set { AsDouble = value; } }
		public float AsFloat { get { return (float)AsDouble; } set { AsDouble = value; } }

		public virtual bool AsBool
		{
			get
			{
				bool v;
				return bool.TryParse(Value, out v) ? v : !string.IsNullOrEmpty(Value);
			}
			set { Value = value ? "true" : "false"; }
		}

		public virtual JSONArray AsArray { get { return this as JSONArray; } }

		internal abstract void Write(StringBuilder sb);

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		public static implicit operator JSONNode(string s) { return s == null ? (JSONNode)new JSONNull() : new JSONString(s); }
		public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }
		public static implicit operator JSONNode(double n) { return new JSONNumber(n); }
		public static implicit operator double(JSONNode d) { return d == null ? 0 : d.AsDouble; }
		public static implicit operator JSONNode(float n) { return new JSONNumber(n); }
		public static implicit operator float(JSONNode d) { return d == null ? 0 : d.AsFloat; }
		public static implicit operator JSONNode(int n) { return new JSONNumber(n); }
		public static implicit operator int(JSONNode d) { return d == null ? 0 : d.AsInt; }
		public static implicit operator JSONNode(bool b) { return new JSONBool(b); }
		public static implicit operator bool(JSONNode d) { return d == null ? false : d.AsBool; }

		public static bool operator ==(JSONNode a, object b)
		{
			if (ReferenceEquals(a, b))
			{
				return true;
			}
			bool aIsNull = ReferenceEquals(a, null) || a.IsNull;
			bool bIsNull = b == null || (b is JSONNode && ((JSONNode)b).IsNull);
			// None of the node types here override Equals, so a non-null node matches only the
			// very same object. For example, a JSONString holding "abc" compared with "abc", or a
			// JSONNumber holding 5 compared with 5, gives false in this stub. SimpleJSON's node
			// types compare their values and give true.
			return aIsNull ? bIsNull : a.Equals(b);
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}
	}

	internal class JSONLazyCreator : JSONNode
	{
		private JSONNode _node;
		private readonly string _key;

		public JSONLazyCreator(JSONNode aNode, string aKey = null)
		{
			_node = aNode;
			_key = aKey;
		}

		private T Set<T>(T aVal) where T : JSONNode
		{
			if (_key == null)
			{
				_node.Add(aVal);
			}
			else
			{
				_node.Add(_key, aVal);
			}
			_node = null;
			return aVal;
		}

		public override JSONNode this[int aIndex] { get { return new JSONLazyCreator(this); } set { Set(new JSONArray()).Add(value); } }
		public override JSONNode this[string aKey] { get { return new JSONLazyCreator(this, aKey); } set { Set(new JSONObject()).Add(aKey, value); } }
		public override bool IsNull { get { return true; } }
		public override double AsDouble { get { return 0.0; } set { Set(new JSONNumber(value)); } }
		public override bool AsBool { get { return false; } set { Set(new JSONBool(value)); } }
		public override JSONArray AsArray { get { return Set(new JSONArray()); } }

		public override void Add(string aKey, JSONNode aItem)
		{
			Set(new JSONObject()).Add(aKey, aItem);
		}

		public override void Add(JSONNode aItem)
		{
			Set(new JSONArray()).Add(aItem);
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append("null");
		}
	}
}
