namespace TalmeDor.SimpleJSON
{
	/// <summary>
	/// Stands for a key or index that is absent. It reads as empty and puts a node into its parent
	/// (under its key, or appended when it has none) once something is assigned to it or it is
	/// asked for AsObject or AsArray.
	/// </summary>
	public class JSONLazyCreator : JSONNode
	{
		private JSONNode m_Node;
		private string m_Key;

		public JSONLazyCreator(JSONNode aNode, string aKey = null)
		{
			m_Node = aNode;
			m_Key = aKey;
		}

		private void Set(JSONNode aVal)
		{
			m_Node.Add(m_Key, aVal);
			m_Node = null;
		}

		public override JSONNode this[int aIndex]
		{
			get { return new JSONLazyCreator(this); }
			set { Add(null, value); }
		}

		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, aKey); }
			set { Add(aKey, value); }
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			JSONNode node = (aKey == null) ? (JSONNode)new JSONArray() : new JSONClass();
			node.Add(aKey, aItem);
			Set(node);
		}

		public override JSONArray AsArray
		{
			get
			{
				JSONArray node = new JSONArray();
				Set(node);
				return node;
			}
		}

		public override JSONClass AsObject
		{
			get
			{
				JSONClass node = new JSONClass();
				Set(node);
				return node;
			}
		}
	}
}
