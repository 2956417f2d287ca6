/*
 * Holds DSA key values and, in c, checks them and builds a public key into evi and a private key
 * into Y through the factory from DAE.N. S, evj and d are required, and at least one of h or U.
 */
using System;

namespace rho230R
{
	internal sealed class DMC : DAE
	{
		public Dpi U = null;

		public Dpi S = null;

		public Dpi evj = null;

		public Dpi d = null;

		public Dpi h = null;

		public DMC()
		{
			this.o = 2;
		}

		public void c(string providerName)
		{
			if (this.S == null || this.evj == null || this.d == null)
			{
				string text = "DSA key data is missing one or more parameters.";
				throw new SWO(280, text);
			}
			if (this.h == null && this.U == null)
			{
				string text = "DSA key data contained no public or private values.";
				throw new SWO(280, text);
			}
			if (this.h == null)
			{
				// This runs before the try, so an exception while deriving h is not turned into
				// the generic validation error.
				this.h = this.d.D(this.U, this.S);
			}
			try
			{
				Dpz keyFactory = DAE.N("DSA", providerName);
				if (this.h != null)
				{
					this.evi = keyFactory.jz(new Dry(this.h, this.S, this.evj, this.d));
				}
				if (this.U != null)
				{
					this.Y = keyFactory.iF(new DrA(this.U, this.S, this.evj, this.d));
				}
			}
			catch (Exception)
			{
				string text = "Could not validate DSA key data.";
				throw new SWO(280, text);
			}
		}

		public override int ni()
		{
			int result = (this.S != null) ? this.S.o() : 0;
			return result;
		}
	}
}
