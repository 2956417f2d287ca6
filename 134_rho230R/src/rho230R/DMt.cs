/*
 * Holds EdDSA key bytes and builds key objects from them. r needs q or H, sets o to 4, then wraps
 * q in a DMV for evi and H in a DMp for Y; ni prefers the public size.
 */
using System;

namespace rho230R
{
	internal sealed class DMt : DAE
	{
		public DMt()
		{
		}

		public DMt(int algorithm, byte[] publicKey, byte[] privateKey, string comment, string providerName)
		{
			this.K = algorithm;
			this.q = publicKey;
			this.H = privateKey;
			this.g = comment;
			this.r(providerName);
		}

		public override int ni()
		{
			int result;
			if (this.evi != null)
			{
				result = ((DMV)this.evi).B();
			}
			else if (this.Y != null)
			{
				result = ((DMp)this.Y).K();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public void r(string providerName)
		{
			if (this.H == null && this.q == null)
			{
				throw new SWO("EdDsa key data contained no public or private values.");
			}
			this.o = 4;
			// This is created before the try, so an unsupported K fails with DML's own error
			// rather than the generic one.
			DML algorithm = new DML(this.K);
			try
			{
				if (this.q != null)
				{
					this.evi = new DMV(this.q, algorithm);
				}
				if (this.H != null)
				{
					this.Y = new DMp(this.H, this.q, this.g, algorithm);
				}
			}
			catch (Exception)
			{
				throw new SWO(280, "Could not validate EdDSA key data.");
			}
		}

		public static string x(int algorithm)
		{
			string result;
			if (algorithm == 3)
			{
				result = "1.3.101.112";
			}
			else if (algorithm == 4)
			{
				result = "1.3.101.113";
			}
			else
			{
				// Algorithms 5 and 6 pass DML's check but have no identifier here, so they get an
				// empty string.
				result = "";
			}
			return result;
		}

		public int K;

		public byte[] q;

		public byte[] H;

		public string g;
	}
}
