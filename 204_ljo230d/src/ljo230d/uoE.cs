/*
 * Concrete grouping node whose WO clone copies every child through the child's own WO, then calls
 * kl on the copy with the original.
 */
using System;

namespace ljo230d
{
	internal class uoE : uoD
	{
		public uoE()
		{
		}

		public override object WO()
		{
			uoE copy = new uoE();
			IIx<CoN> enumerator = this.K().x();
			try
			{
				while (enumerator.MoveNext())
				{
					CoN child = enumerator.Current;
					copy.P((CoN)child.WO());
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			copy.kl(this);
			return copy;
		}
	}
}
