/*
 * Holds EC key values and turns them into key objects: H and N serve as the public point, P as the
 * private value, and S as a curve index where -1 means unset. K needs S and either both
 * coordinates or P. It resolves the curve name and domain parameters from S, then builds a DMD
 * into evi and a DMS into Y. The static helpers map between curve indexes, names and domain
 * parameters.
 */
using System;

namespace rho230R
{
	internal sealed class DMW : DAE
	{
		public Dpi H = null;

		public Dpi N = null;

		public Dpi P = null;

		public int S = -1;

		public DMW()
		{
			this.o = 3;
		}

		public void K(string providerName)
		{
			if (this.S == -1)
			{
				string text = "EC key data contained no EC parameter.";
				throw new SWO(280, text);
			}
			if ((this.H == null || this.N == null) && this.P == null)
			{
				string text = "EC key data contained no public or private values.";
				throw new SWO(280, text);
			}
			try
			{
				string curveName = Dtx.N(this.S);
				DrG domainParameters = DMW.A(this.S);
				if (this.H != null && this.N != null)
				{
					this.evi = new DMD(this.H, this.N, domainParameters, curveName);
				}
				if (this.P != null)
				{
					// H and N may be null here, in which case the private key is built without
					// coordinates.
					this.Y = new DMS(this.P, this.H, this.N, domainParameters, curveName);
				}
			}
			catch (Exception)
			{
				string text = "Could not validate EC key data.";
				throw new SWO(280, text);
			}
		}

		public override int ni()
		{
			int result;
			if (this.S != -1)
			{
				result = Dtx.QJ(this.S);
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public static DrG A(int curve)
		{
			DrG result;
			try
			{
				result = DMW.Q(curve);
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new SWO(280, ex.Message);
			}
			return result;
		}

		public static DrG Q(int curve)
		{
			int curveId = Dtx.e(curve);
			DWL curveData = DWL.K(curveId);
			if (curveData == null)
			{
				// This is thrown when DWL.K has no entry for the id; A turns it into an SWO with
				// code 280.
				throw new System.Security.Cryptography.CryptographicException("Error decoding key: Unsupported EC curve.");
			}
			DrU ecCurve = new DrU(new DrQ(new Dpi(1, curveData.emv)), new Dpi(1, curveData.X), new Dpi(1, curveData.t), null);
			return new DrG(ecCurve, new DrH(new Dpi(1, curveData.G), new Dpi(1, curveData.emw)), new Dpi(1, curveData.emx), curveData.d);
		}

		public static int c(string name)
		{
			int result = Dtx.QQ(name);
			return result;
		}

		public static string J(int curve)
		{
			string result;
			if (curve == -1)
			{
				// -1 is the unset marker and so has no name. Indexes 0 to 2 are named here, and
				// every other index is looked up through Dtx.QI.
				result = null;
			}
			else if (curve == 0)
			{
				result = "nistp256";
			}
			else if (curve == 1)
			{
				result = "nistp384";
			}
			else if (curve == 2)
			{
				result = "nistp521";
			}
			else
			{
				result = Dtx.QI(curve);
			}
			return result;
		}

		public static int V(DrG parameters)
		{
			int result;
			if (parameters == null)
			{
				result = -1;
			}
			else
			{
				DrQ field = (DrQ)parameters.B().o();
				// This is the reverse of Q: the parameters are flattened to byte arrays, matched
				// to an id by DWL.Q(), and mapped back to a curve index.
				DWL curveData = new DWL(DMW.T(field.o()), DMW.T(parameters.B().T()), DMW.T(parameters.B().H()), DMW.T(parameters.c().J()), DMW.T(parameters.c().y()), DMW.T(parameters.x()), parameters.B().P());
				int domainId = curveData.Q();
				result = Dtx.s(domainId);
			}
			return result;
		}

		protected internal static byte[] T(Dpi value)
		{
			byte[] result;
			if (value == null)
			{
				result = null;
			}
			else
			{
				result = value.T();
			}
			return result;
		}
	}
}
