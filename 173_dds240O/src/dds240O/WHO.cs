/*
 * A multi-valued name/value table whose names are lowercased with the invariant culture, so
 * lookups ignore case. Each name maps to a dRs list of values, and keys holds each distinct name
 * once, in the order it was first added.
 */
using System;
using System.Collections;
using dds240O;
namespace dds240O
{
	internal sealed class WHO
	{
		public void T()
		{
			this.table.Clear();
			keys.w(0);
		}
		/// <summary>
		/// A repeated name appends another value instead of replacing the old one. For example,
		/// B("Host","a") then B("HOST","b") gives host -&gt; [a, b].
		/// </summary>
		public void B(string name, string value)
		{
			name = name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			dRs values = v(name);
			if (values == null)
			{
				values = new dRs();
				this.table[name] = values;
				keys.Add(name);
			}
			values.Add(value);
		}
		public dRs Q()
		{
			dRs retVal = keys;
			return retVal;
		}
		/// <summary>
		/// Returns null for a name that was never added.
		/// </summary>
		public dRs v(string name)
		{
			name = name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			dRs retVal = (dRs)this.table[name];
			return retVal;
		}
		/// <summary>
		/// Writes one "name: value" CRLF line per stored value, using the lowercased name and
		/// walking table rather than the keys list.
		/// </summary>
		public override string ToString()
		{
			Ikt str = new Ikt();
			for (IEnumerator e = IIL.v(table); e.MoveNext();)
			{
				string name = (string)e.Current;
				dRs values = v(name);
				for (int i = 0; (i < values.Count); i++)
				{
					str.prX(name + ": " + (string)values[i] + "\r\n");
				}
			}
			string retVal = str.B();
			return retVal;
		}
		private dRs keys = new dRs();
		private Hashtable table = new Hashtable();
	}
}
