/*
 * Represents an EC public key as a point on named-curve domain parameters. Sj serializes it: the
 * curve name is set on a Dtx, both coordinates are sized to that Dtx's L() through Dtx.H, the
 * point is encoded with I(false), and the result is wrapped in an SLp blob together with the curve
 * name.
 */
using System;

namespace rho230R
{
	internal sealed class DMD : DrO, DpQ, DpN, Dri
	{
		private DrH publicPoint;

		private DrG domainParameters;

		private string curveName;

		public DMD(Dpi x, Dpi y, DrG parameters, string curveName)
		{
			this.publicPoint = new DrH(x, y);
			this.domainParameters = parameters;
			this.curveName = curveName;
		}

		public DrH na()
		{
			DrH result = this.publicPoint;
			return result;
		}

		public byte[] Sj()
		{
			Dtx keyData = new Dtx();
			keyData.x(this.curveName);
			keyData.b = Dtx.H(this.publicPoint.J().T(), keyData.L());
			keyData.W = Dtx.H(this.publicPoint.y().T(), keyData.L());
			byte[] encodedPoint = keyData.I(false);
			SLp publicKeyBlob = new SLp();
			publicKeyBlob.R = this.curveName;
			publicKeyBlob.N = encodedPoint;
			byte[] result = publicKeyBlob.M();
			return result;
		}

		public DrG nW()
		{
			DrG result = this.domainParameters;
			return result;
		}

		public override bool Equals(object obj)
		{
			bool result;
			if (!(obj is DMD))
			{
				result = false;
			}
			else
			{
				DMD other = (DMD)obj;
				// Domain parameters are not compared; two keys match on both coordinates and the
				// curve name.
				result = (this.publicPoint.J().Equals(other.publicPoint.J()) && this.publicPoint.y().Equals(other.publicPoint.y()) && this.curveName.Equals(other.curveName));
			}
			return result;
		}

		public override int GetHashCode()
		{
			int hashCode = base.GetHashCode();
			return hashCode;
		}
	}
}
