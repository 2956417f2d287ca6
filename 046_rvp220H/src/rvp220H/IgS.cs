/*
 * Routes each override's work to the Sje in k; Zw creates it from prvc when k is null and
 * configures it, so the other overrides need Zw or outside code to set k first.
 */
namespace rvp220H
{
	internal class IgS : IKg
	{
		public Sje k;
		public IgS()
		{
		}
		public IgS(CWh prvc) : base(prvc)
		{
		}
		public IgS(CWh prvc, bool option) : base(prvc, option)
		{
		}
		public override void ivi()
		{
			base.ivi();
			k.x(G);
		}
		public override void Zh(string text)
		{
			k.I(text);
		}
		public override void Zw(CWh prvc)
		{
			if (k == null)
			{
				k = new Sje(prvc);
			}
			k.C(true);
			k.oI(false);
			b(prvc);
			// A D.Gs() result of 1 sends only D.GL(0) to k.m; any other result hands all of D to
			// k.T.
			if (D.Gs() == 1)
			{
				k.m(D.GL(0));
			}
			else
			{
				k.T(D);
			}
			k.oQ(M);
			k.oo(u);
		}
		public override void ZY(object value)
		{
			if (value != null && value is Sbt)
			{
				k.r((Sbt)value);
			}
		}
		public override void ivL()
		{
			// Same split as in Zw, applied to A: a result of 1 passes only A.GL(0), anything else
			// passes all of A.
			if (A.Gs() == 1)
			{
				k.y(y, A.GL(0), true);
			}
			else
			{
				k.u(y, A, true);
			}
		}
		public override void kf(char[] buffer, int start, int length)
		{
			k.b(buffer, start, length);
		}
		public override void ivU()
		{
			H = k.u();
			if (k != null)
			{
				k.e();
			}
		}
	}
}
