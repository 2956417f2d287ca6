/*
 * Stores named lists of strings, keyed by lowercase name, behind the XCW interface. aU adds or
 * replaces values and et reads them, giving an empty string when a name has none. Many XCW members
 * throw XeW, and several others return fixed results or ignore their argument.
 */
using System;
using System.Collections;

namespace rno150J
{
	internal sealed class pWN : XCW
	{
		private XFF<string, XFW<string>> values = new XFF<string, XFW<string>>();

		/// <summary>
		/// Returns null whatever the name.
		/// </summary>
		public string Lg(string name)
		{
			string result = null;
			return result;
		}

		public void ea(string name, string value)
		{
			throw new XeW("MySqlDataItem", "Not supported.");
		}

		public string LP(string name)
		{
			string result = this.et(name, 0);
			return result;
		}

		/// <summary>
		/// Looks up the lowercased name and returns the entry at index once the list is non-empty;
		/// an out-of-range index is left to XFW.G.
		/// </summary>
		public string et(string name, int index)
		{
			name = name.ToLower();
			string result;
			if (this.values.ContainsKey(name))
			{
				XFW<string> list = this.values.c(name);
				if (list != null && list.b() > 0)
				{
					result = list.G(index);
					return result;
				}
			}
			result = "";
			return result;
		}

		/// <summary>
		/// Returns the number of stored names; the name argument is not read.
		/// </summary>
		public int LY(string name)
		{
			int result = this.values.E();
			return result;
		}

		public string[] Ls()
		{
			string[] result = this.Ld("");
			return result;
		}

		/// <summary>
		/// The prefix is not read; every stored name is returned.
		/// </summary>
		public string[] Ld(string prefix)
		{
			XFW<string> names = new XFW<string>();
			XFG keys = this.values.T();
			while (keys.Ld())
			{
				names.Add((string)keys.LY());
			}
			string[] result = (string[])names.ToArray(typeof(string));
			return result;
		}

		/// <summary>
		/// Index 0 replaces the first value when one exists, otherwise appends.
		/// </summary>
		public void en(string name, string value)
		{
			this.aU(name, value, 0);
		}

		/// <summary>
		/// Appends, by passing -1 as the index, which aU always treats as an add.
		/// </summary>
		public void ee(string name, string value)
		{
			this.aU(name, value, -1);
		}

		/// <summary>
		/// Creates the list on first use; an index inside the list replaces, anything else appends.
		/// E.g. with ["a"], aU(n, "b", 0) gives ["b"] and aU(n, "c", 5) gives ["b", "c"].
		/// </summary>
		public void aU(string name, string value, int index)
		{
			name = name.ToLower();
			XFW<string> list = null;
			if (this.values.ContainsKey(name))
			{
				list = this.values.c(name);
			}
			if (list == null)
			{
				list = new XFW<string>();
				this.values.c(name, list);
			}
			if (index > -1 && index < list.b())
			{
				list[index] = value;
				return;
			}
			list.Add(value);
		}

		/// <summary>
		/// Clears every name, whatever name is passed.
		/// </summary>
		public void LO(string name)
		{
			this.values.Clear();
		}

		/// <summary>
		/// A non-pWN source fails the cast with InvalidCastException, while a null source leaves
		/// this empty; each source list is handed to a new XFW.
		/// </summary>
		public void LZ(XCW source)
		{
			this.LO("");
			pWN other = (pWN)source;
			if (other != null)
			{
				XFG keys = other.values.T();
				while (keys.Ld())
				{
					string name = (string)keys.LY();
					XFW<string> list = other.values.c(name);
					this.values.c(name, new XFW<string>(list));
				}
			}
		}

		public void CI(bool enabled)
		{
		}

		public bool LF()
		{
			bool result = false;
			return result;
		}

		public Hashtable LJ()
		{
			throw new XeW("MySqlDataItem", "Not supported.");
		}

		public void Ca(Hashtable table)
		{
			throw new XeW("MySqlDataItem", "Not supported.");
		}

		public int Ct(string name)
		{
			throw new XeW("MySqlDataItem", "Not supported.");
		}

		public ArrayList LU()
		{
			throw new XeW("MySqlDataItem", "Not supported.");
		}

		public void Cn(ArrayList list)
		{
			throw new XeW("MySqlDataItem", "Not supported.");
		}

		public void eh(string name, ArrayList list)
		{
			throw new XeW("MySqlDataItem", "Not supported.");
		}

		public string LP(int position)
		{
			throw new XeW("MySqlDataItem", "Not supported.");
		}

		public string et(int position, int index)
		{
			throw new XeW("MySqlDataItem", "Not supported.");
		}

		public int LY(int position)
		{
			throw new XeW("MySqlDataItem", "Not supported.");
		}
	}
}
