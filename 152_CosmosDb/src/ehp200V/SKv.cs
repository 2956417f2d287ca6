namespace ehp200V
{
	internal class SKv : SKd
	{
		/// <summary>
		/// Hides SKd.R; bS builds the base Sl and passes it into this Sv.
		/// </summary>
		public Sv R = null;

		public SKv()
		{
		}

		public SKv(gMn dBParms)
			: base(dBParms)
		{
		}

		public override void bS()
		{
			base.bS();
			R.q(base.R);
		}

		public override void OP(string savedData)
		{
			R.J(savedData);
		}

		public override void Oy(gMn dBParms)
		{
			if (R == null)
			{
				R = new Sv(dBParms);
			}
			// N and U get these fixed values on every Oy call, before B runs.
			R.N(true);
			R.U(false);
			B(dBParms);
			if (p.VW() == 1)
			{
				R.G(p.AP(0));
			}
			else
			{
				R.h(p);
			}
			R.Y(H);
			R.p(I);
		}

		public override void OA(object curWriter)
		{
			if (curWriter != null && curWriter is Sj)
			{
				R.F((Sj)curWriter);
			}
		}

		public override void bf()
		{
			if (g.VW() == 1)
			{
				R.m(e, g.AP(0), true);
			}
			else
			{
				R.t(e, g, true);
			}
		}

		public override void dz(char[] queueData, int beginProcessing, int charactersProcessed)
		{
			R.x(queueData, beginProcessing, charactersProcessed);
		}

		public override void bg()
		{
			C = R.T();
			if (R != null)
			{
				R.h();
			}
		}
	}
}
