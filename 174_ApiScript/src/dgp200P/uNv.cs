/*
 * Replaces a column reference with one named by the catalog's other:bsonpath value and attaches
 * the found column info, but only when awc equals lhc.D.
 */
namespace dgp200P
{
	internal sealed class uNv : rE
	{
		private readonly Xd catalog;

		public uNv(Xd b)
		{
			catalog = b;
		}

		protected override lTE FV(lTE b)
		{
			if (awc != lhc.D)
			{
				return b;
			}

			if (!(b is lrh))
			{
				return b;
			}

			laK columnInfo = null;
			try
			{
				// A lookup that throws hT leaves the column unchanged.
				columnInfo = catalog.t(b.s());
			}
			catch (hT)
			{
			}

			if (null == columnInfo)
			{
				return b;
			}

			if (columnInfo.Ub("other:bsonpath") != null)
			{
				lrh mapped = new lrh(b.Yb(), columnInfo.Ub("other:bsonpath"), b.a());
				mapped.u(new lTQ(columnInfo));
				return mapped;
			}

			return b;
		}
	}
}
