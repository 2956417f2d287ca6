/*
 * Base for row transforms. FH, FW and FD do nothing by default, and FI is left to subclasses. BD
 * returns true, while BI and BH return the two constructor flags, both false for the parameterless
 * constructor.
 */
using rxo220u;

namespace rxo220u
{
	internal abstract class SXA : SXW
	{
		public abstract void FI(cOA row);

		public SXA() : this(false, false)
		{
		}

		public SXA(bool firstOption, bool secondOption)
		{
			this.firstOption = firstOption;
			this.secondOption = secondOption;
		}

		public virtual void FH(cef context)
		{
		}

		public virtual void FW(cef context)
		{
		}

		public virtual void FD(cOA row)
		{
		}

		public virtual bool BD()
		{
			bool result = true;
			return result;
		}

		public virtual bool BI()
		{
			bool result = this.firstOption;
			return result;
		}

		public virtual bool BH()
		{
			bool result = this.secondOption;
			return result;
		}

		private bool firstOption;

		private bool secondOption;
	}
}
