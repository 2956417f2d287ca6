/*
 * Routes SKd callbacks to an Sr in S. On the first Oy it picks an SZ when H.L() is non-zero and a
 * plain Sr otherwise, and it hands H to S when H.L() is positive. bf passes the path list g and
 * then the map e. SKW and SKo fill S before calling Oy here, which changes the implementation.
 */
namespace ehp200V
{
	internal class SKa : SKd
	{
		public Sr S;

		public SKa()
		{
		}

		public SKa(gMn dBParms)
			: base(dBParms)
		{
		}

		public override void bS()
		{
			base.bS();
			S.Y(R);
		}

		public override void OP(string savedData)
		{
			S.L(savedData);
		}

		public override void Oy(gMn dBParms)
		{
			B(dBParms);
			if (S == null)
			{
				S = ((H.L() != 0) ? new SZ(dBParms) : new Sr(dBParms));
			}
			g.B(p);
			if (H.L() > 0)
			{
				S.fP(H);
			}
		}

		public override void OA(object curWriter)
		{
			if (curWriter != null && curWriter is Sj)
			{
				S.v((SQ)curWriter);
			}
		}

		public override void bf()
		{
			S.B(this.g);
			S.fP(e);
		}

		public override void dz(char[] queueData, int beginProcessing, int charactersProcessed)
		{
			S.U(queueData, beginProcessing, charactersProcessed);
		}

		/// <summary>
		/// Only bg checks for a null S; the other forwarding methods rely on Oy having set it.
		/// </summary>
		public override void bg()
		{
			if (S != null)
			{
				S.B();
			}
		}

		public override string bd()
		{
			string text = S.U();
			return text;
		}
	}
}
