using System.Collections.Generic;
using System.Text;

namespace TalmeDor.SimpleJSON
{
	/// <summary>
	/// A JSON array. Reading an index out of range (such as -1) gives a node that appends itself
	/// when assigned, and writing one appends.
	/// </summary>
	public class JSONArray : JSONNode
	{
		private List<JSONNode> m_List = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex < 0 || aIndex >= m_List.Count)
				{
					return new JSONLazyCreator(this);
				}
				return m_List[aIndex];
			}
			set
			{
				if (aIndex < 0 || aIndex >= m_List.Count)
				{
					m_List.Add(value);
				}
				else
				{
					m_List[aIndex] = value;
				}
			}
		}

		public override int Count { get { return m_List.Count; } }

		public override void Add(string aKey, JSONNode aItem)
		{
			m_List.Add(aItem);
		}

		public override string ToString()
		{
			StringBuilder result = new StringBuilder("[");
			foreach (JSONNode node in m_List)
			{
				if (result.Length > 1)
				{
					result.Append(",");
				}
				result.Append(node.ToString());
			}
			return result.Append("]").ToString();
		}
	}
}
