/*
 * Holds a titled, labelled list of members and a hashtable that FindDefinition searches by name.
 */
using System.Collections;

namespace Archiving
{
	internal sealed class SchemaTable : ClaimBase
	{
		private Hashtable m_index;
		private string m_title = "";
		private string m_label = "";
		private ObjectList m_members = new ObjectList();
		public SchemaTable ()
		{
		}
		public string Title ()
		{
			string n = m_title;
			return n;
		}
		public void SetTitle (string value)
		{
			m_title = value;
		}
		public string Label ()
		{
			string n = m_label;
			return n;
		}
		public void SetLabel (string value)
		{
			m_label = value;
		}
		public SchemaMember GetMember (int index)
		{
			// Unlike SchemaLoop.GetChild, an index out of range is not checked here.
			SchemaMember n = ((SchemaMember) (m_members[index]));
			return n;
		}
		public int MemberCount ()
		{
			int n = m_members.Count;
			return n;
		}
		public void SetMembers (ObjectList members)
		{
			m_members = members;
		}
		public void SetIndex (Hashtable index)
		{
			m_index = index;
		}
		public SchemaDefinition FindDefinition (string name)
		{
			// m_index stays null until SetIndex is called.
			SchemaDefinition n = ((SchemaDefinition) (CollectionUtil.s(m_index, name)));
			return n;
		}
	}
}
