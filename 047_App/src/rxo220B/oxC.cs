namespace rxo220B
{
	/// <summary>
	/// Wraps one inner oiD child and forwards most calls to it, passing its yT and yw results
	/// through the subclass hooks fT and fw. Qg swaps the child and resets the cached child list.
	/// </summary>
	internal abstract class oxC : oij
	{
		private oiD inner;
		private lxi<oiD> innerList;

		protected oxC(string c, oif d)
			: base(c, d)
		{
		}

		protected oif O()
		{
			return this.inner;
		}

		public override void Qg(oiD c, oiD d)
		{
			this.inner = d;
			// Dropping the cache makes Ey rebuild its list around the new child.
			this.innerList = null;
		}

		public override lxi<oiD> Ey()
		{
			// Built lazily; stays null while no child is set.
			if (this.innerList == null)
			{
				if (this.inner != null)
				{
					this.innerList = new lxi<oiD>();
					this.innerList.Add(this.inner);
				}
			}

			return this.innerList;
		}

		public override bool EE()
		{
			return this.inner.EE();
		}

		public override string fa()
		{
			return this.inner.fa();
		}

		public override void ys(oVl c)
		{
			this.inner.ys(c);
		}

		protected abstract oip fT(oip c);

		protected override oip yd(oiq c)
		{
			return this.fT(this.inner.yT(c));
		}

		protected abstract oip fw(oip c);

		public override oip yw(oiq c)
		{
			return this.fw(this.inner.yw(c));
		}

		protected override opi Qo(int c, int d)
		{
			// With no child, falls back to C(c).
			return (this.inner == null) ? this.C(c) : this.inner.QU(c, d);
		}
	}
}
