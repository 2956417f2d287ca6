/*
 * A dsF container whose pHy creates each new part as a WHd tied to it.
 */
using dds240O;

namespace dds240O
{
	internal sealed class WHI : dsF
	{
		public WHI(object w) : base(null, w)
		{
		}

		protected internal override dUy pHy()
		{
			dUy retVal = new WHd(false, this);
			return retVal;
		}
	}

}
