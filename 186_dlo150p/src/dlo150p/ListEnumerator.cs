/*
 * A forward-only cursor over an ArrayList that is held by reference, not copied. jW() reports
 * whether an element remains, and ji() returns it and advances. A null list acts as empty: jW() is
 * false and ji() throws NoMoreElementsException, as it also does past the end.
 */
using System;
using System.Collections;

namespace dlo150p
{
	/// <summary>
	/// A Minimal Stateful Typeless Enumerator.
	/// </summary>
	internal class ListEnumerator
	{
		private int t_ndx;
		private System.Collections.ArrayList values;

		internal ListEnumerator()
		{
			t_ndx = 0;
			this.values = null;
		}

		internal ListEnumerator (System.Collections.ArrayList values)
		{
			t_ndx = 0;
			this.values = values;
		}

		public virtual object ji()
		{
			object ret;

			if (this.values == null || ((t_ndx) >= this.values.Count))
			{
				throw new NoMoreElementsException();
			}
	
			ret = this.values[t_ndx++];
			return ret;
		}

		public virtual bool jW()
		{
			return !(this.values == null || !(t_ndx < this.values.Count));
		}
	}
}
