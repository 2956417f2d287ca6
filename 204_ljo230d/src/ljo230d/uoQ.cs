/*
 * Grouping node that carries an integer; WO copies the number and deep-copies every child through
 * its own WO.
 */
using System;

namespace ljo230d
{
	internal class uoQ : uoD
	{
		private int number;

		public uoQ(int value)
		{
			number = value;
		}

		public override object WO()
		{
			uoQ copy = new uoQ(number);
			// base.K() is needed because K() in this class returns the number and hides the
			// children accessor of uoD.
			IIx<CoN> enumerator = base.K().x();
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

		public int K()
		{
			int result = number;
			return result;
		}
	}
}
