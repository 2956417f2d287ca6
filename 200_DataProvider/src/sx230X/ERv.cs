/*
 * A column entry tied to a derived table ERg, which Ty() returns. It never matches a name through
 * Equals(string), and it reports TA() false and the EpY.E() type. The two-argument constructor
 * marks it as a wildcard, and the table-only constructor gives no name and no wildcard. lG reuses
 * the same ERg instead of cloning it.
 */
using EvdeFen.ODBCm.amazonS3;
using sx2567;
using sx3082;

namespace sx230X
{
	internal sealed class ERv : EvW, EJK
	{
		private readonly ERg table;

		private readonly bool wildcard;

		public ERv(ERg derivedTable) : base(null, null)
		{
			table = derivedTable;
			wildcard = false;
		}

		public ERv(string name, bool isWildcard, ERg derivedTable) : base(name, name)
		{
			table = derivedTable;
			wildcard = isWildcard;
		}

		public ERv(string name, ERg derivedTable) : this(name, true, derivedTable)
		{
		}

		public override EvT Ty()
		{
			EvT c = table;
			return c;
		}

		public override object lG()
		{
			ERv c = new ERv(m(), wildcard, table);
			c.Sx(this);
			object e = c;
			return e;
		}

		public override bool Equals(string name)
		{
			bool e = false;
			return e;
		}

		public override bool TA()
		{
			bool c = false;
			return c;
		}

		public override EpY TR()
		{
			EpY c = EpY.E();
			return c;
		}

		public override bool Tx()
		{
			bool c = wildcard;
			return c;
		}
	}
}
