/*
 * Base item whose attribute operations are built on two methods, He for reading and HR for
 * writing, which here both throw a CodedException naming the item T. Subclasses override those
 * two, and the multi-value, count, bool and set helpers then work through them. Most of those
 * helpers catch the exceptions, so an unsupported read or write becomes null, false or no effect
 * instead of an error.
 */
using System;
using System.Web;
using rro150C;

namespace rro150C
{
	/// <summary> base item whose attribute operations are not supported unless overridden </summary>
	class WWI:WWu
	{
		public override void  HB(WWu source, bool flag)
		{
			throw new CodedException("rsb:item", "CopyFrom operation is not supported by " + T);
		}
		
		public override string Kq(string name, bool flag, int index)
		{
			// Indexes are 1-based and only index 1 exists, because each attribute holds a single
			// value.
			if (index == 1)
			{
				return He(name, flag);
			}
			throw new CodedException("rsb:item", "Invalid index, there is only a single value for the attribute " + name + " in item " + T);
		}
		
		public override int HG(string name, bool flag)
		{
			// The count is 1 when He returns a value and 0 when it returns null; an exception from
			// He is not caught here.
			int count = 1;
			if (He(name, flag) == null)
			{
				count = 0;
			}
			return count;
		}
		
		public override string He(string name, bool flag)
		{
			throw new CodedException("rsb:item", "getAttr operation is not supported by " + T);
		}
		
		public override WgM Ht(string name, bool flag)
		{
			WgM values = new WgM();
			string value = null;
			// Errors from He are swallowed so that an unreadable attribute gives the same result
			// as a missing one.
			try
			{
				value = He(name, flag);
			}
			catch (Exception)
			{
			}
			
			if (value != null)
			{
				values.Add(value);
			}
			else
			{
				// A missing value yields null, not an empty list.
				values = null;
			}
			return values;
		}
		
		public override void  HC(string name, WgM values)
		{
			// Only the first value is written; the others are ignored, and write failures are
			// swallowed.
			if (values != null && values.Y() > 0)
			{
				try
				{
					HR(name, (string) values.l(0));
				}
				catch (Exception)
				{
				}
			}
		}
		
		public override void  HC(string name, string value)
		{
			try
			{
				HR(name, value);
			}
			catch (Exception)
			{
			}
		}
		
		public override WgM HN(string pattern, bool flag)
		{
			return new WgM();
		}
		
		public override void  Hw(string name, string value)
		{
		}
		
		public override void  Hy(string name, string value)
		{
		}
		
		public override bool HX(string name, string value)
		{
			// The write's outcome is reported as true, or false if HR throws.
			try
			{
				HR(name, value);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
		
		public override void  HR(string name, string value)
		{
			throw new CodedException("rsb:item", "setAttr operation is not supported by " + T);
		}
		
		public override void  Hq(string name, string value)
		{
			throw new CodedException("rsb:item", "AppendAttr operation is not supported by " + T);
		}
		
		public override string mF(string name)
		{
			return null;
		}
		
		public override void  mA(string name)
		{
			throw new CodedException("rsb:item", "ClearAttr operation is not supported by " + T);
		}

        public override WgQ mm()
        {
            WgQ result = new WgQ();
            return result;
        }
		
		/// <summary>
		/// Name of the item, used in the error messages; subclasses assign their own.
		/// </summary>
		public string T = "_dyntemp";
    }
}
