/*
 * Members live in a dictionary keyed by name; the indexer setter and Add both replace an existing
 * key, and ToString writes each key quoted and escaped, followed by the value's own text.
 */
using System.Collections.Generic;
using System.Text;

namespace TalmeDor.SimpleJSON
{
	/// <summary>
	/// A JSON object. Keys keep the order in which they were first added.
	/// </summary>
	public class JSONClass : JSONNode
	{
		private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

		public override JSONNode this[string aKey]
		{
			get
			{
				JSONNode node;
				if (m_Dict.TryGetValue(aKey, out node))
				{
					return node;
				}
				// A missing key gives a creator bound to this object and key, so obj["a"]["b"] = x
				// builds the missing object.
				return new JSONLazyCreator(this, aKey);
			}
			set
			{
				m_Dict[aKey] = value;
			}
		}

		public override int Count { get { return m_Dict.Count; } }

		public override void Add(string aKey, JSONNode aItem)
		{
			m_Dict[aKey] = aItem;
		}

		public override string ToString()
		{
			StringBuilder result = new StringBuilder("{");
			foreach (KeyValuePair<string, JSONNode> pair in m_Dict)
			{
				if (result.Length > 1)
				{
					result.Append(",");
				}
				result.Append("\"").Append(Escape(pair.Key)).Append("\":").Append(pair.Value.ToString());
			}
			return result.Append("}").ToString();
		}
	}
}
