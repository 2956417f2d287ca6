/*
 * Function-call variant of uaF. Copies go through the copy constructor, Xn hands target.OG the
 * registry's hW result for the single call, and hf is always true. Ry wraps the base result in a
 * uNx.k entry with empty strings and the inner result's c and XA.
 */
namespace ljo230d
{
	internal class uoP : uaF, uaS, urm, uru, urC, uGK
	{
		public uoP(CtE expression, uru owner, Col column) : base((CQx)expression, owner, column)
		{
		}

		protected uoP(uoP other) : base((uaS)other)
		{
		}

		protected override uaY SM()
		{
			uaY copy = new uoP(this);
			return copy;
		}

		public override Imm Xn(Imm target)
		{
			CQl registry = CQl.x();
			CQa<CQx> items = new CQa<CQx>();
			items.Add((CtE)(object)this.Sv());
			Imm result = target.OG(registry.hW(items));
			return result;
		}

		public override bool hf()
		{
			bool result = true;
			return result;
		}

		public override uNu Ry(int index, int offset)
		{
			uNu inner = base.Ry(index, offset);
			uNu result = uNx.k(index, "", "", inner.c(), inner.XA(), inner);
			return result;
		}
	}
}
