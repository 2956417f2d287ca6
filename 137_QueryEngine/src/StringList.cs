/*
 * Wraps an ExtensionList of strings with forgiving accessors. GetItem turns out-of-range indices
 * and null items into "", GetInt turns unparsable items into 0, and RemoveAt ignores bad indices.
 * ToString renders the items as a bracketed, comma-separated list.
 */
namespace QueryEngine
{
	using System;

	internal sealed class StringList
	{
		private ExtensionList items = new ExtensionList();

		public string GetItem(int index) 
		{
			string str;
			if (index < 0 || index >= items.Count) 
			{
				str = "";
			} 
			else 
			{
				if (items[index] == null)
				{
					str = "";
				}
				else
				{
					str = items[index].ToString();
				}
			}
			return str;
		}

		public int AddItem(string item)
		{
			items.Add(item);
			int iOK = 0;
			return iOK;
		}

		public int RemoveItemAt(int index)
		{
			items.p(index);
			int iOK = 0;
			return iOK;
		}

		public int InsertItem(int index, string item)
		{
			items.A(item, index);
			int iOK = 0;
			return iOK;
		}

		public int Count() 
		{
			int alength = items.Count;
			return alength;
		}

		public void ClearItems()
		{
			items.p(0);
		}

		public int GetInt(int index)
		{
			int i = 0;
			try 
			{
				// int.Parse uses the current culture and allows surrounding whitespace, so " 12 "
				// gives 12, while "abc" or a missing item gives 0.
				i = int.Parse(GetItem(index));
			} 
			catch (Exception) 
			{
				return 0;
			}
			return i;
		}

		public int IndexOfItem(string item) 
		{
			int j = items.IndexOf(item);
			return j;
		}

		public int RemoveAt(int index) 
		{
			if (index >= 0 && index < items.Count) 
			{
				items.RemoveAt(index);
			}
			int iOK = 0;
			return iOK;
		}

		public string[] ToArray()
		{
			string[] oa = (string[]) items.ToArray(typeof(string));
			return oa;
		}

		public override string ToString() 
		{
			// Items are joined with commas and no spaces, for example [a,b,c].
			System.Text.StringBuilder b = new System.Text.StringBuilder("[");
			if (items.Count > 0)
			{
				b.Append(items[0].ToString());
				for (int i = 1; i < items.Count; i++)
				{
					b.Append(",");
					b.Append(items[i].ToString());
				}
			}
			b.Append("]");
			string result = b.ToString();
			return result;
		}
	}
}
