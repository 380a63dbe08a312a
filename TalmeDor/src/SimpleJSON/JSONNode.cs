using System.Text;

namespace TalmeDor.SimpleJSON
{
	/// <summary>
	/// Any JSON value. Numbers, true, false and null are kept as their text, so Value reads them as
	/// written. A key or index that is absent reads as a node with an empty Value.
	/// </summary>
	public class JSONNode
	{
		public virtual JSONNode this[int aIndex] { get { return null; } set { } }

		public virtual JSONNode this[string aKey] { get { return null; } set { } }

		public virtual string Value { get { return ""; } set { } }

		public virtual int Count { get { return 0; } }

		public virtual void Add(string aKey, JSONNode aItem)
		{
		}

		public virtual int AsInt
		{
			get
			{
				int v;
				return int.TryParse(Value, out v) ? v : 0;
			}
		}

		public virtual bool AsBool
		{
			get
			{
				bool v;
				if (bool.TryParse(Value, out v))
				{
					return v;
				}
				return !string.IsNullOrEmpty(Value);
			}
		}

		public virtual JSONArray AsArray { get { return this as JSONArray; } }

		public virtual JSONClass AsObject { get { return this as JSONClass; } }

		public override string ToString()
		{
			return "";
		}

		public static implicit operator JSONNode(string s)
		{
			return new JSONData(s);
		}

		public static implicit operator string(JSONNode d)
		{
			return (d == null) ? null : d.Value;
		}

		internal static string Escape(string aText)
		{
			StringBuilder result = new StringBuilder();
			foreach (char c in aText)
			{
				switch (c)
				{
					case '\\': result.Append("\\\\"); break;
					case '\"': result.Append("\\\""); break;
					case '\n': result.Append("\\n"); break;
					case '\r': result.Append("\\r"); break;
					case '\t': result.Append("\\t"); break;
					case '\b': result.Append("\\b"); break;
					case '\f': result.Append("\\f"); break;
					default:
						if (c < ' ')
						{
							result.Append("\\u").Append(((int)c).ToString("x4"));
						}
						else
						{
							result.Append(c);
						}
						break;
				}
			}
			return result.ToString();
		}
	}
}
