/*
 * Represents an EC private key: the private value a, optional point coordinates c and F, the
 * domain parameters and the curve name.
 */
namespace rho230R
{
	internal sealed class DMS : DrB, Dpj, DpN, Dri
	{
		private DrG domainParameters;

		private string curveName;

		protected internal Dpi a = null;

		protected internal Dpi c = null;

		protected internal Dpi F = null;

		public DMS(Dpi privateValue, Dpi x, Dpi y, DrG parameters, string curveName)
		{
			this.a = privateValue;
			this.c = x;
			this.F = y;
			this.domainParameters = parameters;
			this.curveName = curveName;
		}

		public Dpi nv()
		{
			Dpi result = this.a;
			return result;
		}

		public byte[] Sj()
		{
			SWL privateKeyBlob = new SWL();
			privateKeyBlob.g = new Dtx();
			privateKeyBlob.g.x(this.curveName);
			privateKeyBlob.g.g = Dtx.H(this.a.T(), privateKeyBlob.g.L());
			// When c or F is null the matching Dtx field stays unset. a is always written, so it
			// must not be null.
			if (this.c != null)
			{
				privateKeyBlob.g.b = Dtx.H(this.c.T(), privateKeyBlob.g.L());
			}
			if (this.F != null)
			{
				privateKeyBlob.g.W = Dtx.H(this.F.T(), privateKeyBlob.g.L());
			}
			byte[] result = privateKeyBlob.M();
			return result;
		}

		public DrG nW()
		{
			DrG result = this.domainParameters;
			return result;
		}
	}
}
