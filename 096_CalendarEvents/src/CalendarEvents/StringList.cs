/*
 * Wraps an ObjectList, returning entries as text (empty for out-of-range indexes or null entries)
 * and forwarding removals by name or position.
 */
using System;
using System.Security;
using System.Drawing.Imaging;

namespace CalendarEvents
{
	sealed class StringList
	{
		private ObjectList items = new ObjectList();

		public string GetItemText(int index)
		{
			if ((index < 0) || (index >= items.A())) return String.Empty;

			if (items.O(index) == null) return String.Empty;

			return items.O(index).ToString();
		}

		/// <summary>
		/// Returns 0 on every call, whatever items.r does.
		/// </summary>
		public int RemoveNamed(string name)
		{
			items.r(name);
			return 0;
		}

		public int RemoveAt(int index)
		{
			items.B(index);
			return 0;
		}

		public int GetCount() { return items.A(); }
	}
}
