/*
 * Keeps an ordered, growable list of SchemaComponent children in an ArrayList; SchemaComponent
 * inherits it to hold its subcomponents.
 */
using System.Collections;

namespace ConnectionProperties
{
	internal class ComponentList : CertificateItemBase
	{
		private IList components = new ArrayList();
		public ComponentList()
		{
		}

		public void ClearItems()
		{
			components.Clear();
		}

		public int GetCount()
		{
			int c;
			c = components.Count;
			return c;
		}

		public void AddItem(SchemaComponent c)
		{
			components.Add(c);
		}

		/// <summary>
		/// The stored object is cast back; an index outside 0..count-1 makes the ArrayList throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public SchemaComponent GetItem(int c)
		{
			SchemaComponent lv;
			lv = (SchemaComponent)components[c];
			return lv;
		}

		public void SetItem(SchemaComponent c, int i)
		{
			components[i] = c;
		}

	}
}
