/*
 * Base for generated items whose attributes hold one value each. The read and write helpers funnel
 * into tI and tZ, which subclasses override, while the other mutators either throw an "rsb:item"
 * CodedException naming the item by Q or do nothing.
 */
using System;

namespace elremex
{
	internal class Amr : Amm
	{
		public string Q = "_dyntemp";

		public override void tN(Amm ti, bool xmlformat)
		{
			throw new CodedException("rsb:item", "CopyFrom operation is not supported by " + Q);
		}

		/// <summary>
		/// Indexes are one-based here: only 1 is accepted and returns tI, while 0 or 2 throws.
		/// </summary>
		public override string Fl(string attrname, bool all, int index)
		{
			string retval;
			// There is only one value for each attribute in this item.
			if (index == 1)
			{
				retval = tI(attrname, all);
			}
			else
			{
				throw new CodedException("rsb:item", "Invalid index, there is only a single value for the attribute " + attrname + " in item " + Q);
			}
			return retval;
		}

		/// <summary>
		/// The count is 0 or 1, depending on whether tI returns null; the base tI throws, so a
		/// subclass must override it first.
		/// </summary>
		public override int tJ(string attrname, bool all)
		{
			int retval = 1;
			if (tI(attrname, all) == null)
			{
				retval = 0;
			}
			return retval;
		}


		public override string tI(string attrname, bool all)
		{
			throw new CodedException("rsb:item", "getAttr operation is not supported by " + Q);
		}

		/// <summary>
		/// Errors from tI are swallowed, so a missing value and a failing read both give null
		/// rather than an empty list.
		/// </summary>
		public override Abt tH(string attrname, bool all)
		{
			// There is only one value for each attribute in this item.
			Abt outlist = new Abt();
			string value = null;
			try
			{
				value = tI(attrname, all);
			}
			catch (System.Exception)
			{
			}
			if (value != null)
			{
				outlist.Add(value);
			}
			else
			{
				outlist = null;
			}
			return outlist;
		}

		/// <summary>
		/// Only the first element of attrlist is written; an empty or null list writes nothing, and
		/// any tZ error is dropped.
		/// </summary>
		public override void WC(string attrname, Abt attrlist)
		{
			// There is only one value for each attribute in this item.
			if (attrlist != null && attrlist.k() > 0)
			{
				try
				{
					tZ(attrname, (string)attrlist.c(0));
				}
				catch (System.Exception)
				{
				}
			}
		}

		public override void WC(string attrname, string attrvalue)
		{
			// There is only one value for each attribute in this item.
			try
			{
				tZ(attrname, attrvalue);
			}
			catch (System.Exception)
			{
			}
		}

		public override Abt tV(string regex, bool all)
		{
			Abt outlist = new Abt();
			return outlist;
		}


		public override void WF(string attrname, string attrvalue)
		{ }

		public override void WX(string attrname, string attrvalue)
		{ }

		/// <summary>
		/// A tZ failure is reported as false instead of being thrown; with the base tZ the result
		/// is always false.
		/// </summary>
		public override bool tK(string attrname, string attrvalue)
		{
			try
			{
				tZ(attrname, attrvalue);
			}
			catch (System.Exception)
			{
				return false;
			}
			return true;
		}

		public override void tZ(string attrname, string attrvalue)
		{
			throw new CodedException("rsb:item", "setAttr operation is not supported by " + Q);
		}

		public override void tO(string attrname, string attrvalue)
		{
			throw new CodedException("rsb:item", "AppendAttr operation is not supported by " + Q);
		}

		public override string YB(string refName)
		{
			string refValue = null;
			return refValue;
		}

		public override void YA(string attrname)
		{
			throw new CodedException("rsb:item", "ClearAttr operation is not supported by " + Q);
		}

		public override AyG qe()
		{
			AyG _attrlist = new AyG();
			return _attrlist;
		}
	}

}
