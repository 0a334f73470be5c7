// Stand-in for SimpleJSON's node types: JSONArray, JSONObject, JSONString, JSONNumber, JSONBool, JSONNull.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace SimpleJSON
{
	public class JSONArray : JSONNode
	{
		private readonly List<JSONNode> _list = new List<JSONNode>();

		public override bool IsArray { get { return true; } }
		public override int Count { get { return _list.Count; } }

		public override JSONNode this[int aIndex]
		{
			get { return aIndex < 0 || aIndex >= _list.Count ? new JSONLazyCreator(this) : _list[aIndex]; }
			set
			{
				if (aIndex < 0 || aIndex >= _list.Count)
				{
					Add(value);
				}
				else
				{
					_list[aIndex] = value ?? new JSONNull();
				}
			}
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			_list.Add(aItem ?? new JSONNull());
		}

		public IEnumerator<JSONNode> GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < _list.Count; i++)
			{
				if (i > 0)
				{
					sb.Append(',');
				}
				_list[i].Write(sb);
			}
			sb.Append(']');
		}
	}

	public class JSONObject : JSONNode
	{
		private readonly Dictionary<string, JSONNode> _dict = new Dictionary<string, JSONNode>();

		public override int Count { get { return _dict.Count; } }

		public override JSONNode this[string aKey]
		{
			get
			{
				JSONNode n;
				return _dict.TryGetValue(aKey, out n) ? n : new JSONLazyCreator(this, aKey);
			}
			set { _dict[aKey] = value ?? new JSONNull(); }
		}

		/// <summary>
		/// This property has no setter, so assigning through an index falls to JSONNode's empty
		/// setter and changes nothing. SimpleJSON replaces the value at that position.
		/// </summary>
		public override JSONNode this[int aIndex]
		{
			get { return aIndex < 0 || aIndex >= _dict.Count ? null : _dict.ElementAt(aIndex).Value; }
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			// An empty key is swapped for a new Guid string, so parsing {"":1} loses the "" key.
			// SimpleJSON does this only for a null key and keeps "" as it is.
			_dict[string.IsNullOrEmpty(aKey) ? System.Guid.NewGuid().ToString() : aKey] = aItem ?? new JSONNull();
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			bool first = true;
			foreach (KeyValuePair<string, JSONNode> kv in _dict)
			{
				if (!first)
				{
					sb.Append(',');
				}
				first = false;
				sb.Append(JsonConvert.ToString(kv.Key)).Append(':');
				kv.Value.Write(sb);
			}
			sb.Append('}');
		}
	}

	public class JSONString : JSONNode
	{
		private string _data;

		public JSONString(string aData)
		{
			_data = aData;
		}

		public override string Value { get { return _data; } set { _data = value; } }

		internal override void Write(StringBuilder sb)
		{
			sb.Append(JsonConvert.ToString(_data));
		}
	}

	public class JSONNumber : JSONNode
	{
		private double _data;

		public JSONNumber(double aData)
		{
			_data = aData;
		}

		public override bool IsNumber { get { return true; } }
		public override string Value
		{
			get { return _data.ToString("R", CultureInfo.InvariantCulture); }
			// Text that does not parse sets the number to 0, because TryParse writes its out value
			// even on failure. SimpleJSON leaves the old number in place.
			set { double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _data); }
		}
		public override double AsDouble { get { return _data; } set { _data = value; } }

		internal override void Write(StringBuilder sb)
		{
			sb.Append(Value);
		}
	}

	public class JSONBool : JSONNode
	{
		private bool _data;

		public JSONBool(bool aData)
		{
			_data = aData;
		}

		public override bool IsBoolean { get { return true; } }
		/// <summary>
		/// In the same way, text other than true or false sets false here, whereas SimpleJSON keeps
		/// the old value.
		/// </summary>
		public override string Value { get { return _data ? "true" : "false"; } set { bool.TryParse(value, out _data); } }
		public override bool AsBool { get { return _data; } set { _data = value; } }

		internal override void Write(StringBuilder sb)
		{
			sb.Append(Value);
		}
	}

	public class JSONNull : JSONNode
	{
		public override bool IsNull { get { return true; } }
		public override string Value { get { return "null"; } }
		public override bool AsBool { get { return false; } }

		internal override void Write(StringBuilder sb)
		{
			sb.Append("null");
		}
	}
}
