/*
 * A list of NameValuePair entries looked up by name through a linear search. e returns the first
 * index whose name matches exactly, or -1. l(name) passes that index straight to v, so a missing
 * name hands -1 to v.
 */
using System;

namespace taldeza
{
	internal class MbW:Myo<NameValuePair>
	{
		public MbW():base()
		{
		}

		public int y()
		{
			return this.l();
		}

		/// <summary>
		/// Forwards to c and always returns true, as x does for Add.
		/// </summary>
		public bool l(int index, NameValuePair item)
		{
			this.c(index, item);
			return true;
		}

		public bool x(NameValuePair item)
		{
			this.Add(item);
			return true;
		}

		public NameValuePair v(int index)
		{
			return this.l(index);
		}

		public NameValuePair l(String name)
		{
			return this.v(this.e(name));
		}

		public int e(String name)
		{
			for (int j = 0; j < this.l(); j++) {
				if (this.l(j).P().Equals(name)) {
					return j;
				}
			}
			return -1;
		}

		public String[] r()
		{
			String[] arrayOfString = new String[this.l()];
			for (int j = 0; j < arrayOfString.Length; j++) {
				arrayOfString[j] = this.l(j).P();
			}
			return arrayOfString;
		}
	}
}
