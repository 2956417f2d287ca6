/*
 * Rule base whose four members default to null or false; EQJ calls only C and v on rules of this
 * type.
 */
namespace sx230X
{
	internal abstract class EQv : EQI
	{
		public virtual EvT Sl(EvW column)
		{
			EvT result = null;
			return result;
		}

		public virtual bool ST(EvW column)
		{
			bool result = false;
			return result;
		}

		public virtual EvT v(EvW column, EQR options)
		{
			EvT result = null;
			return result;
		}

		public virtual bool C(EvW column, EQR options)
		{
			bool result = false;
			return result;
		}
	}
}
