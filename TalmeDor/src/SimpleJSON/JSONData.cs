namespace TalmeDor.SimpleJSON
{
	/// <summary>
	/// A value leaf, held as text and written back as a JSON string.
	/// </summary>
	public class JSONData : JSONNode
	{
		private string m_Data;

		public JSONData(string aData)
		{
			m_Data = aData;
		}

		public override string Value { get { return m_Data; } set { m_Data = value; } }

		public override string ToString()
		{
			return "\"" + Escape(m_Data) + "\"";
		}
	}
}
