/*
 * bzE clones itself for Ag through its protected copy constructor; jl hands b.cq the builder's
 * result over a one-entry list holding AD's value, and jc returns true.
 */
using cgj381c;
using dsh0016;
using gsc227c;
using rgc082c;
using rhf234c;
using zlf127c;
using hnp701;
using ros645;
using nep971b;
using kic003;
using srg84;
using cgi668;
using tcp183;
using eml8;
using eni399;
using twf355;
using ijt840;
using alg284;
using tuf510b;
using wyb498;

namespace gto170b
{
	class bzE : bva, bvK, bRv, bRR, bRd, bRC
	{
		public bzE(bEE b, bRR c, bGG d) : base ((bhd)b, c, d)
		{
		}

		protected bzE(bzE b) : base ((bvK)b)
		{
		}

		protected override bvC Ag()
		{
			bvC copy = (bvC)new bzE(this);
			return copy;
		}

		public override Jih jl(Jih b)
		{
			bum builder = bum.b();
			bhS<bhd> tables = new bhS<bhd>();
			// Casting via object lets the bEE cast compile whatever AD returns; a value that is
			// not a bEE throws at run time.
			tables.Add((bhd)((bEE)(object)AD()));
			Jih result = b.cq(builder.o(tables));
			return result;
		}

		public override bool jc()
		{
			bool result = (bool)true;
			return result;
		}
	}
}
