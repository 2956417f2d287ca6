/*
 * Holds RSA key components and, in r, checks them and builds key objects through a factory from
 * DAE.N for the named provider. V is reported as the modulus and must be set, along with o or X; o
 * yields evi and X yields Y. When o, S and D are all present, any missing G, N and k are derived
 * first so the full form DrV is used; otherwise only V and X go into DrS.
 */
using System;

namespace rho230R
{
	internal sealed class DAz : DAE
	{
		public Dpi V = null;

		public Dpi o = null;

		public Dpi X = null;

		public Dpi S = null;

		public Dpi D = null;

		public Dpi G = null;

		public Dpi N = null;

		public Dpi k = null;

		public DAz()
		{
			base.o = 1;
		}

		public void r(string providerName)
		{
			if (this.V == null)
			{
				string text = "RSA key data contained no modulus.";
				throw new SWO(280, text);
			}
			if (this.o == null && this.X == null)
			{
				string text = "RSA key data contained no public or private values.";
				throw new SWO(280, text);
			}
			try
			{
				Dpz keyFactory = DAE.N("RSA", providerName);
				if (this.o != null)
				{
					this.evi = keyFactory.jz(new DrD(this.V, this.o));
				}
				if (this.X != null)
				{
					if (this.o != null && this.S != null && this.D != null)
					{
						if (this.G == null)
						{
							this.G = this.X.s(this.S.V(Dpi.epy));
						}
						if (this.N == null)
						{
							this.N = this.X.s(this.D.V(Dpi.epy));
						}
						if (this.k == null)
						{
							this.k = this.D.Q(this.S);
						}
						this.Y = keyFactory.iF(new DrV(this.V, this.o, this.X, this.S, this.D, this.G, this.N, this.k));
					}
					else
					{
						this.Y = keyFactory.iF(new DrS(this.V, this.X));
					}
				}
			}
			catch (Exception)
			{
				// Any failure inside the try, including deriving G, N or k, is replaced by this
				// generic error with code 280, and the cause is not kept.
				string text = "Could not validate RSA key data.";
				throw new SWO(280, text);
			}
		}

		public override int ni()
		{
			int result = (this.V != null) ? this.V.o() : 0;
			return result;
		}
	}
}
