/*
 * Abstract query node that only groups child CoN nodes: kW ignores its orders, Xl returns null,
 * and kp forwards its target to each child in insertion order.
 */
using System;

namespace ljo230d
{
	internal abstract class uoD : CoN
	{
		private Car<CoN> children = new Car<CoN>();

		protected uoD() : base(null)
		{
		}

		public void P(CoN child)
		{
			children.Add(child);
		}

		public Car<CoN> K()
		{
			Car<CoN> result = children;
			return result;
		}

		public override void kW(CQa<Cxt> orders)
		{
		}

		public override CQa<Cxt> Xl()
		{
			CQa<Cxt> result = null;
			return result;
		}

		public override void kp(CED target)
		{
			IIx<CoN> enumerator = children.x();
			try
			{
				while (enumerator.MoveNext())
				{
					CoN child = enumerator.Current;
					child.kp(target);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
		}
	}
}
