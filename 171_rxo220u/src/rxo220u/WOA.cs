/*
 * Keeps names and values in two separate AtJ lists that p appends to side by side, reads them back
 * by index through G and O, and copies them into fresh lists in Clone.
 */
using System;

namespace rxo220u
{
	internal sealed class WOA : ICloneable
	{
		public void p(string name, string value)
		{
			this.names.G(name);
			this.values.G(value);
		}

		public string G(int index)
		{
			string result;
			// An index below zero, or at or past names.E(), returns an empty string instead of a
			// lookup; O applies the same check against values.
			bool flag = index <= -1 || index >= this.names.E();
			if (flag)
			{
				result = "";
			}
			else
			{
				result = this.names.K(index);
			}
			return result;
		}

		public string O(int index)
		{
			string result;
			bool flag = index <= -1 || index >= this.values.E();
			if (flag)
			{
				result = "";
			}
			else
			{
				result = this.values.K(index);
			}
			return result;
		}

		public int h()
		{
			int result = this.names.E();
			return result;
		}

		public void U()
		{
			this.names.m();
			this.values.m();
		}

		public object Clone()
		{
			// The clone gets its own copies of both lists.
			WOA result = (WOA)base.MemberwiseClone();
			result.names = new AtJ();
			result.values = new AtJ();
			for (int i = 0; i < this.names.E(); i++)
			{
				result.names.G(this.names.K(i));
			}
			for (int j = 0; j < this.values.E(); j++)
			{
				result.values.G(this.values.K(j));
			}
			return result;
		}

		private AtJ names = new AtJ();

		private AtJ values = new AtJ();
	}
}
